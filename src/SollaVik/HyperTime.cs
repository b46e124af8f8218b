/*
 * A game clock driven by real time since startup that reports a zero delta while paused, unfocused
 * or application-paused. HyperTimeBehaviour copies the static paused flag each frame and calls
 * Pause or Start when it changes. It then calls HyperTime.Update, which measures the frame's
 * delta, adds it to time and dispatches a shared NTimeUpdate message. Unity's focus and pause
 * callbacks set the static flags that Update reads. WaitForSeconds sums these deltas, so it stalls
 * while the clock is stopped.
 */
using System;
using UnityEngine;
using System.Collections;

using Zalvivo;

namespace SollaVik
{
    public static class HyperTime
    {
        public static Action OnPaused;
        public static Action OnPlaying;

        private static float previousTime;

        public static bool gameHasFocus = true;
        public static bool gameIsApplicationPaused = false;
        /// <summary>
        /// Stops time for a single frame; Update clears it right after reading it.
        /// </summary>
        public static bool gameShouldPauseOneFrame = false;

        public static bool paused
        {
            get;
            set;
        }

        public static float deltaTime
        {
            get;
            private set;
        }

        public static float time
        {
            get;
            private set;
        }

        /// <summary>
        /// Remembers whether the previous Update saw a stopped system, so the first frame after a
        /// restart is skipped too.
        /// </summary>
        private static bool wasSystemStopped = false;

        /// <summary>
        /// One message instance is reused for every dispatch.
        /// </summary>
        private static NTimeUpdate timeUpdateEvent = new NTimeUpdate();

        public static void Pause()
        {
            paused = true;
            
            if(OnPaused != null)
            {
                OnPaused();
            }
        }

        public static void Start()
        {
            previousTime = Time.realtimeSinceStartup;
            deltaTime = 0f;
            paused = false;
            
            if(OnPlaying != null)
            {
                OnPlaying();
            }
        }

        public static void Update()
        {
            bool isSystemStopped = gameIsApplicationPaused || 
                    !gameHasFocus || 
                    gameShouldPauseOneFrame;

            // Check if the system was stopped, but just restarted.
            bool systemJustRestarted = wasSystemStopped && !isSystemStopped;
            wasSystemStopped = isSystemStopped;

            gameShouldPauseOneFrame = false;

            if(paused || gameIsApplicationPaused || 
                    isSystemStopped || systemJustRestarted) 
            {
                deltaTime = 0;
                // Resetting previousTime on every skipped frame means the first counted frame
                // measures only from the last skipped one, not across the whole stop.
                previousTime = Time.realtimeSinceStartup;
                return;
            }

            float now = Time.realtimeSinceStartup;
            deltaTime = now - previousTime;
            previousTime = now;

            time += deltaTime;

            // Delta is incorrect if minus.
            if(deltaTime < 0) 
            {
                deltaTime = 0;
            }

            // Listeners are only notified on counted frames, because skipped frames return early.
            Messenger.Dispatch(timeUpdateEvent);
        }

        /// <summary>
        /// Implementation of WaitForSeconds that is dependent
        /// on HyperTime instead of Time.
        /// </summary>
        public static IEnumerator WaitForSeconds(float seconds)
        {
            float elapsedTime = 0f;
            while(elapsedTime < seconds)
            {
                yield return null;
                // Example: with seconds 0.5 at 60 counted frames per second, this takes about 30
                // frames. Paused frames add 0 and lengthen the wait.
                elapsedTime += deltaTime;
            }
        }
    }

    /// <summary>
    /// Managed HyperTime class.
    /// It makes it easier to manage HyperTime and minimizes class
    /// reference error.
    /// </summary>
    [AddComponentMenu("Toolkit/Time/HyperTime")] 
    public class HyperTimeBehaviour : MonoBehaviour
    {
        public bool paused;
        private bool lastPaused;

        private void Awake()
        {
            HyperTime.OnPaused += OnPaused;

            lastPaused = paused;
        }

        private void OnDestroy()
        {
            HyperTime.OnPaused -= OnPaused;
        }

        void OnPaused()
        {
            paused = HyperTime.paused;
            // Syncing lastPaused here stops the next Update from seeing a change and calling Pause
            // a second time.
            lastPaused = paused;
        }

        private void Update()
        {
            // The inspector field is overwritten from HyperTime.paused every frame. Pausing must
            // therefore go through HyperTime.paused, and this check then runs Pause or Start.
            paused = HyperTime.paused;

            if(lastPaused != paused) 
            {
                lastPaused = paused;
                
                if(paused) 
                {
                    HyperTime.Pause();
                } 
                else 
                {
                    HyperTime.Start();
                }
            }

            HyperTime.Update();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            HyperTime.gameHasFocus = hasFocus;
        }
        
        private void OnApplicationPause(bool isPaused)
        {
            HyperTime.gameIsApplicationPaused = isPaused;
        }
    }
}
