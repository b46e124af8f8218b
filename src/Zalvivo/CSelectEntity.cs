/*
 * Message carrying an entity to select and a byUser flag; the explicit IEntityMessage getter
 * returns the same entity for generic handlers.
 */
using Zalvivo.Interfaces;
using Zalvivo.Data;

namespace Zalvivo {
    public class CSelectEntity : SollaVik.Message , IEntityMessage {

        public IGameEntityBehaviour entity;
        public bool byUser;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
