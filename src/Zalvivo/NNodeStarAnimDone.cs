/*
 * Message carrying a NodeGateBehaviour gate; the field starts null.
 */
using Zalvivo.NodeMenu;

namespace Zalvivo {
    /// <summary>
    /// NNodeStarAnimDone.
    /// </summary>
    public class NNodeStarAnimDone : SollaVik.Message {

        public NodeGateBehaviour gate;
    }
}
