/*
 * Message carrying pointer event data, a LayerName, a GameObject and an entity, null unless
 * assigned, which the explicit IEntityMessage getter returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NPointerDoubleClick : SollaVik.Message , IEntityMessage {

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
