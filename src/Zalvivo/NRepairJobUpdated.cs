/*
 * Message carrying an entity and a GenericStatus for its repair job; generic IEntityMessage
 * handlers get the entity through the explicit getter.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NRepairJobUpdated message.
    /// </summary>
    public class NRepairJobUpdated : SollaVik.Message , IEntityMessage {

        public IGameEntityBehaviour entity;
        public GenericStatus status;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
