/*
 * Message carrying a CableBehaviour, exposed as its entity through a public IEntityMessage
 * property rather than an explicit one.
 */
using Zalvivo.Interfaces;
using Zalvivo.Behaviours.Entities;

namespace Zalvivo {
    public class NMastAnimationComplete : SollaVik.Message , IEntityMessage  {

        public CableBehaviour cable;

        #region IEntityMessage

        public IGameEntityBehaviour entity {
            get { return cable; }
        }

        #endregion
    }
}
