/*
 * Message carrying an entity, a float percentage and a GenericStatus; the explicit IEntityMessage
 * getter returns the entity so generic entity handlers can route it.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NHouseWindowUpdated message.
    /// </summary>
    public class NHouseWindowUpdated : SollaVik.Message , IEntityMessage {

        public IGameEntityBehaviour entity;
        public float percentage;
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
