/*
 * Message with no fields, so receiving an instance is all the information it gives.
 */
namespace Zalvivo {
    public class NCircuitsUpdated : SollaVik.Message {

    }
}
