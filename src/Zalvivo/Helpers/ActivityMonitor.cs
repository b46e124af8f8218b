using System;
using UnityEngine;
using SollaVik;

namespace Zalvivo.Helpers
{
    /// <summary>
    /// Calls back once the player has given no input (touch, mouse button, mouse movement or the
    /// back key) for DefaultData.returnToMenuSeconds of real time, then waits for new input before
    /// it can call back again. Until the defaults are loaded, or while the value is 0 or less, it
    /// never calls back.
    /// </summary>
    public class ActivityMonitor : MonoBehaviour
    {
        private Action onInactive;
        private float timeout;
        private float lastInputTime;
        private Vector3 lastMousePosition;
        private bool reported;

        public static ActivityMonitor Create()
        {
            return GOAssembler.Create()
                .SetName("ActivityMonitor")
                .gameObject
                .AddComponent<ActivityMonitor>();
        }

        public ActivityMonitor OnInactive(Action callback)
        {
            onInactive += callback;
            return this;
        }

        private void Awake()
        {
            lastInputTime = Time.realtimeSinceStartup;
            lastMousePosition = Input.mousePosition;
            Messenger.AddListener<NDefaultDataLoaded>(OnDefaultsLoaded);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<NDefaultDataLoaded>(OnDefaultsLoaded);
        }

        private void OnDefaultsLoaded(NDefaultDataLoaded msg)
        {
            timeout = msg.data.returnToMenuSeconds;
            lastInputTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            Vector3 mousePosition = Input.mousePosition;
            bool hasInput = Input.touchCount > 0
                || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)
                || mousePosition != lastMousePosition
                || Input.GetKey(KeyCode.Escape);
            lastMousePosition = mousePosition;

            if (hasInput)
            {
                lastInputTime = Time.realtimeSinceStartup;
                reported = false;
                return;
            }

            if (reported || timeout <= 0f || Time.realtimeSinceStartup - lastInputTime < timeout)
                return;

            reported = true;
            if (onInactive != null)
                onInactive();
        }
    }
}
