/*
 * Empty message; its type alone is the notification for receivers.
 */
namespace Zalvivo {
    public class NCircuitChanged : SollaVik.Message {

    }
}
