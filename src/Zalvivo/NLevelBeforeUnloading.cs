namespace Zalvivo {
    /// <summary>
    /// NLevelBeforeUnloading message.
    /// </summary>
    public class NLevelBeforeUnloading : SollaVik.Message {
    }
}
