/*
 * Message carrying a CableBehaviour; its public entity property returns that cable, so
 * CableBehaviour must be an IGameEntityBehaviour.
 */
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;

namespace Zalvivo {

    public class NCableReady : SollaVik.Message, IEntityMessage {

        public CableBehaviour cable;

        #region IEntityMessage

        public IGameEntityBehaviour entity {
            get { return cable; }
        }
        #endregion
    }
}
