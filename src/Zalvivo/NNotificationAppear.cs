/*
 * Message carrying an entity, a notification type and a NotificationWindow; the explicit
 * IEntityMessage getter returns the entity, not the window.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NNotificationAppear : SollaVik.Message, IEntityMessage {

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
