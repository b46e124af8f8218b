/*
 * Message carrying a cable with old and new float values; the public entity property returns the
 * cable.
 */
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;

namespace Zalvivo {

    public class NTensionUpdated : SollaVik.Message , IEntityMessage {

        public CableBehaviour cable;
        public float oldvalue;
        public float newvalue;

        #region IEntityMessage

        public IGameEntityBehaviour entity {
            get { return cable; }
        }
        #endregion
    }
}
