/*
 * Message carrying a grid point, a GenericStatus mode and a circuit entity; the explicit
 * IEntityMessage getter returns that entity, since ICircuitEntityBehaviour converts implicitly to
 * IGameEntityBehaviour.
 */
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using Zalvivo.Data;

namespace Zalvivo {
    public class CConnectCable : SollaVik.Message, IEntityMessage {

        public Point coord;
        public GenericStatus mode;
        public ICircuitEntityBehaviour entity;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
