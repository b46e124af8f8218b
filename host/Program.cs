using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using SollaVik;
using SyvoTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;
using Zalvivo;
using Zalvivo.Behaviours;
using Zalvivo.Helpers;

namespace Host
{
    /// <summary>
    /// The start: does what the engine would do with the game's first scene, then runs its frames.
    /// Usage: Host [SECONDS] [--autoplay]
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            bool autoplay = Array.IndexOf(args, "--autoplay") >= 0;
            double seconds = double.PositiveInfinity;
            foreach (string arg in args)
            {
                double value;
                if (double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    seconds = value;
                }
            }

            Boot(autoplay);
            Stopwatch clock = Stopwatch.StartNew();
            for (int frame = 1; !Engine.QuitRequested && frame * FrameTime <= seconds; frame++)
            {
                Engine.RunFrame(FrameTime);
                int wait = (int)(frame * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
            Application.Quit();
            return 0;
        }

        /// <summary>
        /// Creates the first scene's objects: the main camera, then the game object whose
        /// GameBehaviour builds the game. Returns the game object.
        /// </summary>
        public static GameObject Boot(bool autoplay = false)
        {
            // The camera rig: the level moves the rig (CameraBounds), the camera pans its anchor,
            // and ZoomManager moves the audio listener's holder between anchor and camera.
            GameObject rig = new GameObject("Camera Rig");
            GameObject anchor = new GameObject("Camera Anchor");
            anchor.transform.SetParent(rig.transform);
            GameObject listener = new GameObject("Audio Listener");
            listener.transform.SetParent(new GameObject("Listener Holder").transform);
            listener.transform.parent.SetParent(anchor.transform);
            GameObject focusPoint = new GameObject("Focus Point");

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.SetParent(anchor.transform);
            // It looks down on the board from above.
            camera.transform.localPosition = new Vector3(0, 20, -20);
            camera.transform.localRotation = Quaternion.Euler(45, 0, 0);
            camera.AddComponent<Camera>();
            camera.AddComponent<PhysicsRaycaster>();
            camera.AddComponent<TouchInputController>();
            MobileTouchCamera touchCamera = camera.AddComponent<MobileTouchCamera>();
            touchCamera.audioListener = listener.AddComponent<AudioListener>();
            touchCamera.focusPoint = focusPoint.transform;
            camera.AddComponent<Antialiasing>();
            camera.AddComponent<ColorCorrectionCurves>();
            camera.AddComponent<BloomOptimized>();
            rig.AddComponent<CameraBounds>().mobileTouchCamera = touchCamera;

            GameObject game = new GameObject("Game");
            game.AddComponent<SceneLoader>();
            game.AddComponent<Geolocation>();
            game.AddComponent<HyperTimeBehaviour>();
            game.AddComponent<GameBehaviour>();
            if (autoplay)
            {
                game.AddComponent<AutoPlayer>();
            }
            return game;
        }
    }
}
