/*
 * Message carrying a currency type and an entity type as plain enum values.
 */
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// NNotEnoughCurrency
    /// </summary>
    public class NNotEnoughCurrency : SollaVik.Message {

        public CurrencyType type;
        public EntityType entityType;
    }
}
