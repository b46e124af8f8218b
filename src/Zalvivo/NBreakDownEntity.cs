/*
 * Message carrying one circuit entity; the explicit IEntityMessage getter hands the same object to
 * generic entity handlers.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NBreakDownEntity : SollaVik.Message , IEntityMessage {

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
