/*
 * Message carrying a circuit entity and the list of its neighbours; through IEntityMessage only
 * the entity is visible, the neighbour list is not.
 */
using Zalvivo.Interfaces;
using System.Collections.Generic;

namespace Zalvivo {

    /// <summary>
    /// NEntityDisconnected message.
    /// </summary>
    public class NEntityDisconnected : SollaVik.Message , IEntityMessage {

        public ICircuitEntityBehaviour entity;
        public List<ICircuitEntityBehaviour> neighbours;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
