/*
 * Message carrying a circuit entity and a bool status; IEntityMessage handlers get the entity
 * through the explicit getter.
 */
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NTurnOnOffEntity : SollaVik.Message , IEntityMessage {

        public ICircuitEntityBehaviour entity;
        public bool status;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
