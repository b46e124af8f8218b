/*
 * Message carrying pointer event data, a Key and an entity; unlike NPointerDown it has no layer
 * but does implement IEntityMessage, returning the entity from the explicit getter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.Interfaces;
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// NPointerDown message for cable button
    /// </summary>
    public class NPointerDownBuild : SollaVik.Message , IEntityMessage {

        public PointerEventData pointerData;
        public Key key;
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
