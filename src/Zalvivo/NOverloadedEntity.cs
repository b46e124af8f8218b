/*
 * Message carrying one circuit entity; the explicit IEntityMessage getter returns it as an
 * IGameEntityBehaviour.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NOverloadedEntity : SollaVik.Message , IEntityMessage {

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
