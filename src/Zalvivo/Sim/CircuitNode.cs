namespace Zalvivo.Sim
{
    /// <summary>
    /// One node of the solved circuit: every post at pos. Node 0 is ground.
    /// </summary>
    public class CircuitNode
    {
        public Point pos;

        public CircuitNode(Point pos)
        {
            this.pos = pos;
        }
    }
}
