/*
 * Message carrying a notification type, the entity it concerns and a show flag; IEntityMessage
 * handlers receive the same entity reference.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NEntityNotification : SollaVik.Message , IEntityMessage {

        public EntityNotificationType type;
        public IGameEntityBehaviour entity;
        public bool show;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
