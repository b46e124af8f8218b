using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Zalvivo.UI
{
    /// <summary>
    /// The start splash, shown once per run. Not a UIPanel, so showing the menu panel does not
    /// hide it.
    /// </summary>
    public class SplashPanel : MonoBehaviour
    {
        /// <summary>
        /// Seconds the splash stays up before it leaves.
        /// </summary>
        private const float splashTime = 2f;

        [HideInInspector]
        public bool didSplash = false;
        /// <summary>
        /// Invoked when the splash is shown.
        /// </summary>
        public UnityEvent onSplashReset = new UnityEvent();
        /// <summary>
        /// Invoked as the splash leaves; didSplash is set after it.
        /// </summary>
        public UnityEvent onSplashStart = new UnityEvent();

        private bool showing = false;

        /// <summary>
        /// Does nothing once the splash is showing or done.
        /// </summary>
        public void Show()
        {
            if (didSplash || showing)
            {
                return;
            }
            showing = true;
            gameObject.SetActive(true);
            onSplashReset.Invoke();
            StartCoroutine(Leave());
        }

        IEnumerator Leave()
        {
            yield return new WaitForSeconds(splashTime);
            onSplashStart.Invoke();
            didSplash = true;
            showing = false;
            gameObject.SetActive(false);
        }
    }
}
