/*
 * Three node states; Closed is 0, so default(NodeState) is Closed.
 */
namespace Zalvivo.NodeMenu
{
    public enum NodeState
    {
        Closed = 0,
        Open,
        Complete
    }
}
