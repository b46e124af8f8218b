using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Advance the tutorial
    /// </summary>
    public class CAdvanceTutorial : SollaVik.Message {
    }
}
