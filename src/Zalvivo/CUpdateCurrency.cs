using Zalvivo;
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// Request to update a currency.
    /// </summary>
    public class CUpdateCurrency : SollaVik.Message {

        public GenericStatus mode;
        public CurrencyType type;
        /// <summary>
        /// Applied according to mode for the given currency.
        /// </summary>
        public int amount;
    }
}
