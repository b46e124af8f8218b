using Zalvivo.Managers;

namespace Zalvivo {
    /// <summary>
    /// NLevelBeforeLoading message.
    /// </summary>
    public class NLevelBeforeLoading : SollaVik.Message {
    }
}
