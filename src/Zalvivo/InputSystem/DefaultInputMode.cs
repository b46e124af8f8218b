using UnityEngine;
using UnityEngine.EventSystems;

using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Data;

namespace Zalvivo.InputSystem {
    /// <summary>
    /// Bottom of the stack. Turns the pointer events that reach it into pointer messages with the
    /// hit object, its layer and its entity; EntitySelector selects or deselects from the click.
    /// </summary>
    public class DefaultInputMode : InputMode {
        private NPointerDown pointerDown;
        private NPointerUp pointerUp;
        private NPointerClick pointerClick;
        private NPointerDoubleClick pointerDoubleClick;

        public DefaultInputMode () {
            Context = GameContext.DEFAULT;
            // The same message objects are refilled and sent on every event, so listeners should
            // not keep them past the dispatch.
            pointerDown = new NPointerDown ();
            pointerUp = new NPointerUp ();
            pointerClick = new NPointerClick ();
            pointerDoubleClick = new NPointerDoubleClick ();
        }

        public override void SwitchTo (PhysicsRaycaster raycaster) {
            raycaster.eventMask = (1 << (int)InputModes.Instance.defaultMask | 1 << (int)InputModes.Instance.entitiesMask | 1 << (int)InputModes.Instance.groundMask);
        }

        public override bool OnPointerDown (PointerEventData data) {
            pointerDown.pointerData = data;
            pointerDown.layer = GetLayer (data.pointerCurrentRaycast.gameObject);
            Messenger.Dispatch (pointerDown);
            return false;
        }

        public override bool OnPointerUp (PointerEventData data) {
            // A release reaches this mode only when the camera mode did not take it as the end of
            // a drag or pinch, so the press was a tap and its click counts.
            InputModes.Instance.ignoreClick = false;
            pointerUp.pointerData = data;
            pointerUp.layer = GetLayer (data.pointerCurrentRaycast.gameObject);
            Messenger.Dispatch (pointerUp);
            return false;
        }

        /// <summary>
        /// A click that hit nothing sends nothing. The second click of a double click also sends
        /// NPointerDoubleClick.
        /// </summary>
        public override bool OnPointerClick (PointerEventData data) {
            var go = data.pointerCurrentRaycast.gameObject;
            if (InputModes.IgnoreClick || go == null) {
                return false;
            }
            pointerClick.pointerData = data;
            pointerClick.layer = GetLayer (go);
            pointerClick.gameObject = go;
            // Null when the hit object has no IGameEntityBehaviour, e.g. the ground.
            pointerClick.entity = go.GetComponent<IGameEntityBehaviour> ();
            Messenger.Dispatch (pointerClick);

            if (data.clickCount == 2) {
                pointerDoubleClick.pointerData = data;
                pointerDoubleClick.layer = pointerClick.layer;
                pointerDoubleClick.gameObject = go;
                pointerDoubleClick.entity = pointerClick.entity;
                Messenger.Dispatch (pointerDoubleClick);
            }
            return false;
        }

        /// <summary>
        /// Nothing hit, or a layer InputModes does not name, gives DEFAULT.
        /// </summary>
        LayerName GetLayer (GameObject go) {
            if (go == null) return LayerName.DEFAULT;
            var im = InputModes.Instance;
            if (go.layer == (int)im.uiMask) return LayerName.UI;
            if (go.layer == (int)im.groundMask) return LayerName.GROUND;
            if (go.layer == (int)im.entitiesMask) return LayerName.ENTITIES;
            if (go.layer == (int)im.cablesMask) return LayerName.CABLES;
            if (go.layer == (int)im.buildMask) return LayerName.BUILD;
            return LayerName.DEFAULT;
        }
    }
}
