/*
 * Message carrying an entity, a UI element, a target vector, a 2D offset and a show flag.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CUpdateTappMarker : SollaVik.Message {

        public IGameEntityBehaviour entity;
        public RectTransform uiElement;
        public Vector3 targetVector;
        public Vector2 ssOffsett;
        public bool show;
    }
}
