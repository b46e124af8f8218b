using Zalvivo.Managers;

namespace Zalvivo {

    /// <summary>
    /// Frequency updated message
    /// </summary>
    public class NHzUpdated : SollaVik.Message {

        /// <summary>
        /// Current grid frequency.
        /// </summary>
        public float hz;
    }
}
