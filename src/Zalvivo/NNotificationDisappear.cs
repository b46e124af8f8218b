/*
 * Message pairing an entity with a notification type; the explicit IEntityMessage getter returns
 * that entity unchanged.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NNotificationDisappear : SollaVik.Message , IEntityMessage {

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
