/*
 * Message carrying one circuit entity, which the explicit IEntityMessage getter exposes unchanged
 * to generic entity handlers.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NEntityDisconnectedFromCircuit : SollaVik.Message , IEntityMessage {

        public ICircuitEntityBehaviour entity;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
