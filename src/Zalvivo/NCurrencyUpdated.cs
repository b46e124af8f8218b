using Zalvivo.Data;

namespace Zalvivo {

    /// <summary>
    /// Currency updated message.
    /// </summary>
    public class NCurrencyUpdated : SollaVik.Message {

        public CurrencyType type;
        /// <summary>
        /// Currency and its amount after the update.
        /// </summary>
        public int amount;
    }
}
