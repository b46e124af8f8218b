/*
 * Message without fields; dispatching an instance is the whole signal.
 */
namespace Zalvivo {
    public class CDeselectEntity : SollaVik.Message {
    }
}
