/*
 * Message carrying an entity and a notification type, with the entity also exposed through the
 * explicit IEntityMessage getter.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NNotificationOpen : SollaVik.Message , IEntityMessage {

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
