/*
 * Message carrying one circuit entity, which the explicit IEntityMessage getter returns unchanged
 * as an IGameEntityBehaviour.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CConnectEntity : SollaVik.Message , IEntityMessage {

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
