// Stand-in for the native dialog (AlleTro.Dialog): it prints the dialog and keeps it open until
// the host answers it, as a tap on one of its buttons would. It is not the device's dialog.
using UnityEngine;

namespace AlleTro
{
    public class Dialog
    {
        /// <summary>
        /// The dialog on top of the screen, until it is answered.
        /// </summary>
        public static Dialog Current;

        public event Action<bool> OnComplete;

        public static Dialog Create(string title, string message, string yes, string no)
        {
            Debug.Log("Dialog " + title + ": " + message + " [" + yes + "] [" + no + "]");
            Current = new Dialog();
            return Current;
        }

        /// <summary>
        /// Taps a button: true for the first one.
        /// </summary>
        public void Answer(bool yes)
        {
            Debug.Log("Dialog answered " + (yes ? "yes" : "no"));
            if (Current == this)
            {
                Current = null;
            }
            OnComplete?.Invoke(yes);
        }
    }
}
