/*
 * Handles camera gestures driven by a MobileTouchCamera component on the input camera. While that
 * camera is dragging or pinching, this mode consumes pointer-up, exit, drag and drop events, so
 * the default mode below never sees them. When no gesture is active, every event passes through.
 * It also raises InputModes.ignoreClick on every press and on a release that ends a gesture.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using SyvoTra;
using Zalvivo.Data;

namespace Zalvivo.InputSystem {
    public class CameraInputMode : InputMode {
        private NPointerUp pointerUp;
        private MobileTouchCamera touchcam;
        
        public CameraInputMode () {
            Context = GameContext.CAMERA_CONTROL;
            // Reads InputModes.Instance.Camera, so InputModes.Init must store the camera before
            // this constructor runs, which it does before building its modes.
            touchcam = InputModes.Instance.Camera.GetComponent<MobileTouchCamera> ();
        }
        
        public override void SwitchTo (PhysicsRaycaster raycaster) {
            raycaster.eventMask = (1 << (int)InputModes.Instance.defaultMask | 1 << (int)InputModes.Instance.entitiesMask | 1 << (int)InputModes.Instance.groundMask);
        }
        
        public override bool OnPointerDown (PointerEventData data) {
            // Sets the flag but returns true, so the press still reaches the default mode.
            InputModes.Instance.ignoreClick = true;
            return true;
        }
        
        public override bool OnPointerUp (PointerEventData data) {
            if (CameraControllActive ()) {
                InputModes.Instance.ignoreClick = true;
                return false;
            }
            return true;
        }
        
        public override bool OnPointerClick (PointerEventData data) {
            return true;
        }

        public override bool OnPointerExit (PointerEventData data) {
            return (CameraControllActive ()? false : true);
        }
        public override bool OnBeginDrag (PointerEventData data) {
            return (CameraControllActive ()? false : true);
        }
        public override bool OnDrag (PointerEventData data) {
            return (CameraControllActive ()? false : true);
        }
        public override bool OnEndDrag (PointerEventData data) {
            return (CameraControllActive ()? false : true);
        }
        public override bool OnDrop (PointerEventData data) {
            return (CameraControllActive ()? false : true);
        }
        
        bool LayerMatch (PointerEventData data) {
            return (data.pointerCurrentRaycast.gameObject != null)? ((int)InputModes.Instance.entitiesMask == data.pointerCurrentRaycast.gameObject.layer) : false;
        }

        bool CameraControllActive () {
            // Without a touch camera component, no gesture is ever reported and all events pass
            // through.
            if (touchcam == null) {
                return false;
            }
            return (touchcam.IsDragging || touchcam.IsPinching)? true : false;
        }
    }
}
