/*
 * Message carrying an entity, a UI element, a target vector, a 2D offset, and show and up flags.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CUpdateSwipeMarker : SollaVik.Message {

        public IGameEntityBehaviour entity;
        public RectTransform uiElement;
        public Vector3 targetVector;
        public Vector2 ssOffsett;
        public bool show;
        public bool up;
    }
}
