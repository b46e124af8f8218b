/*
 * Message carrying one game entity; the explicit IEntityMessage getter returns the same reference
 * to generic handlers.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NRemovedEntity : SollaVik.Message , IEntityMessage {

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
