/*
 * Field-free message; receivers act on its type and get no button data.
 */
namespace Zalvivo {
    public class NGUIButtonClick: SollaVik.Message {

    }
}
