/*
 * Message carrying ModuleRefs; the empty constructor leaves modules null until set.
 */
using Zalvivo;
using Zalvivo.Managers;

namespace Zalvivo {
    public class NLevelManagerSetupComplete : SollaVik.Message {
        public ModuleRefs modules;

        public NLevelManagerSetupComplete() { }

    }
}
