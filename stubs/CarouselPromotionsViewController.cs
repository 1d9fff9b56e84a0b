// Stand-in for the maker's cross-promotion carousel: a scene component that says whether it shows
// its promotions on start and, when it does, closes once the delay has passed. It shows nothing.
using System.Collections;
using UnityEngine;

namespace AlleTro
{
    public class CarouselPromotionsViewController : MonoBehaviour
    {
        /// <summary>
        /// Set in the scene: whether there are promotions to show on start.
        /// </summary>
        public bool showOnStart;

        public void ShowIfMustShowOnStart(Action<bool> shown, Action closed, float delay)
        {
            Debug.Log("Carousel shows on start: " + showOnStart);
            shown(showOnStart);
            if (showOnStart)
            {
                StartCoroutine(CloseAfter(closed, delay));
            }
        }

        private IEnumerator CloseAfter(Action closed, float delay)
        {
            yield return new WaitForSeconds(delay);
            closed();
        }
    }
}
