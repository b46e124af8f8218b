using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Request to unload the level.
    /// </summary>
    public class CUnloadLevel : SollaVik.Message {
    }
}
