/*
 * Message carrying an EntityType alongside the selected entity; the type is a separate field and
 * is not read from the entity here.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NSelectedEntity message
    /// </summary>
    public class NSelectedEntity : SollaVik.Message , IEntityMessage {

        public EntityType type;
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
