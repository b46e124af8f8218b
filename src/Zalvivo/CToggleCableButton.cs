/*
 * Message carrying a currency type and a flag saying whether to hide.
 */
using Zalvivo.Data;

namespace Zalvivo {
    public class CToggleCableButton : SollaVik.Message {

        public CurrencyType type;
        public bool hide;
    }
}
