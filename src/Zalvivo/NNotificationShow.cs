/*
 * Message carrying an entity, a notification type and a NotificationWindow; only the entity is
 * exposed through the explicit IEntityMessage getter.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NNotificationShow : SollaVik.Message , IEntityMessage {

        public IGameEntityBehaviour entity;
        public EntityNotificationType type;
        public NotificationWindow window;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
