/*
 * Message carrying a circuit entity and a list of neighbouring circuit entities; generic
 * IEntityMessage handlers see only the entity, not the neighbours.
 */
using Zalvivo.Interfaces;
using System.Collections.Generic;

namespace Zalvivo {

    /// <summary>
    /// NEntityConnected message.
    /// </summary>
    public class NEntityConnected : SollaVik.Message , IEntityMessage {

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
