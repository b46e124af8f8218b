namespace Zalvivo.Sim.Elements
{
    /// <summary>
    /// Ties its one post to node 0. The "to" end only gives a direction.
    /// </summary>
    public class Ground : CircuitElement
    {
        public Ground() : base(ElementType.GROUND)
        {
        }

        /// <summary>
        /// The post in virtual units (multiplier 1).
        /// </summary>
        public int XFromUnMult
        {
            get { return posts[0].x; }
        }

        public int YFromUnMult
        {
            get { return posts[0].y; }
        }

        public override int GetPostCount()
        {
            return 1;
        }

        public override bool HasGroundConnection(int n)
        {
            return n == 0;
        }
    }
}
