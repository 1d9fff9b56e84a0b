// Plays the Unity player for the game's first scene on Android: one GameObject with UIManager,
// AppEventHandler and AdsManager, then one frame of one second for each line of standard input.
// "escape" releases the Escape key in its frame; "yes" or "no" answers the open dialog.
using AlleTro;
using UnityEngine;

Application.platform = RuntimePlatform.Android;
GameObject scene = new GameObject();
scene.AddComponent<UIManager>();
scene.AddComponent<AppEventHandler>();
scene.AddComponent<AdsManager>();

string line;
while ((line = Console.ReadLine()) != null)
{
    if (line == "escape")
    {
        Input.keysUp.Add(KeyCode.Escape);
    }
    else if ((line == "yes" || line == "no") && Dialog.Current != null)
    {
        Dialog.Current.Answer(line == "yes");
    }
    if (!scene.Frame(1f))
    {
        return;
    }
}
// The player leaves the game.
scene.SendMessage("OnApplicationPause", true);
