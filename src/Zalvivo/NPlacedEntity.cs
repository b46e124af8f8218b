/*
 * Message carrying one game entity; generic IEntityMessage handlers read the same reference
 * through the explicit getter.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NPlacedEntity : SollaVik.Message, IEntityMessage {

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
