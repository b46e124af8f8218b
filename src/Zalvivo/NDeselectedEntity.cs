/*
 * Message carrying one deselected game entity; the explicit IEntityMessage getter returns that
 * same reference so generic entity handlers can route the message.
 */
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NDeselectedEntity message
    /// </summary>
    public class NDeselectedEntity : SollaVik.Message , IEntityMessage {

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
