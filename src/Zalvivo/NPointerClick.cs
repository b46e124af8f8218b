/*
 * Message describing a pointer click with the Unity pointer event data, a LayerName, the
 * GameObject involved and an entity field that stays null unless assigned; the explicit
 * IEntityMessage getter returns that entity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NPointerClick message for input system
    /// </summary>
    public class NPointerClick : SollaVik.Message , IEntityMessage {

        public PointerEventData pointerData;
        public LayerName layer;
        public GameObject gameObject;
        public IGameEntityBehaviour entity;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
