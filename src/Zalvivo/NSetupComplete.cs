/*
 * Message carrying ModuleRefs; ZoomManager reads the touch camera from it.
 */
using Zalvivo;
using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NSetupComplete message.
    /// </summary>
    public class NSetupComplete : SollaVik.Message {

        public ModuleRefs modules;
    }
}
