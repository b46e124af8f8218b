/*
 * Message carrying an entity and a notification type; generic IEntityMessage handlers get the
 * entity through the explicit getter.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NNotificationClose : SollaVik.Message, IEntityMessage {

        public IGameEntityBehaviour entity;
        public EntityNotificationType type;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
