using System;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Sim.Elements;
using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim
{
    /// <summary>
    /// The live list of elements, their posts at virtual grid coordinates, and the matrix the
    /// Simulator solves. Queries read the live list, so they are right straight after a change.
    /// </summary>
    public class Circuit
    {
        public List<CircuitElement> Elements { get; private set; }

        /// <summary>
        /// Node 0 is ground; node j is matrix row j-1.
        /// </summary>
        public List<CircuitNode> NodeList { get; private set; }

        /// <summary>
        /// Rows are never simplified, so rows map one to one.
        /// </summary>
        public bool NeedsMap { get; private set; }

        public List<RowInfo> RowInfoList { get; private set; }

        public List<float> RightSide { get; private set; }

        public float[,] Matrix { get; set; }

        /// <summary>
        /// Set by every add or remove, cleared by the Simulator once it has analysed the circuit.
        /// </summary>
        internal bool Changed { get; set; }

        public Circuit()
        {
            Elements = new List<CircuitElement>();
            NodeList = new List<CircuitNode>();
            RowInfoList = new List<RowInfo>();
            RightSide = new List<float>();
            Matrix = new float[0, 0];
        }

        /// <summary>
        /// Adds a T from a to b.
        /// </summary>
        public T AddElement<T>(Point a, Point b, ICircuitEntityBehaviour owner) where T : CircuitElement
        {
            T element = Activator.CreateInstance<T>();
            element.SetPosts(a, b, owner);
            Elements.Add(element);
            Changed = true;
            return element;
        }

        /// <summary>
        /// Adds a T from at+(offX,offY) to that point plus (dirX,dirY).
        /// </summary>
        public T AddElement<T>(Point at, int offX, int offY, int dirX, int dirY, ICircuitEntityBehaviour owner) where T : CircuitElement
        {
            Point from = at + new Point(offX, offY);
            return AddElement<T>(from, from + new Point(dirX, dirY), owner);
        }

        /// <summary>
        /// Null or an element already removed is ignored.
        /// </summary>
        public void RemoveElement(CircuitElement element)
        {
            if (element != null && Elements.Remove(element))
                Changed = true;
        }

        public void RemoveAllElements()
        {
            Elements.Clear();
            Changed = true;
        }

        /// <summary>
        /// A new list of every element with a post at v.
        /// </summary>
        public List<CircuitElement> GetElements(Point v)
        {
            List<CircuitElement> result = new List<CircuitElement>();
            foreach (CircuitElement e in Elements)
            {
                if (e.HasPost(v))
                    result.Add(e);
            }
            return result;
        }

        /// <summary>
        /// The wire between (x1,y1) and (x2,y2), in either direction, or null.
        /// </summary>
        public CircuitElement GetElement(int x1, int y1, int x2, int y2)
        {
            Point a = new Point(x1, y1);
            Point b = new Point(x2, y2);
            foreach (CircuitElement e in Elements)
            {
                if (e.type != ElementType.RESISTOR)
                    continue;
                Point p0 = e.GetPost(0);
                Point p1 = e.GetPost(1);
                if ((p0 == a && p1 == b) || (p0 == b && p1 == a))
                    return e;
            }
            return null;
        }

        public bool Exists(int x1, int y1, int x2, int y2)
        {
            return GetElement(x1, y1, x2, y2) != null;
        }

        /// <summary>
        /// The islands: elements joined through shared post coordinates. Islands never join
        /// through ground (node 0), and an island of grounds only is left out.
        /// </summary>
        public List<List<CircuitElement>> GetCircuits()
        {
            Dictionary<Point, Point> parent = new Dictionary<Point, Point>();
            foreach (CircuitElement e in Elements)
            {
                for (int i = 1; i < e.GetPostCount(); i++)
                {
                    Point r0 = Find(parent, e.GetPost(0));
                    Point r1 = Find(parent, e.GetPost(i));
                    if (r0 != r1)
                        parent[r1] = r0;
                }
            }

            List<List<CircuitElement>> circuits = new List<List<CircuitElement>>();
            Dictionary<Point, List<CircuitElement>> byRoot = new Dictionary<Point, List<CircuitElement>>();
            foreach (CircuitElement e in Elements)
            {
                Point root = Find(parent, e.GetPost(0));
                List<CircuitElement> circuit;
                if (!byRoot.TryGetValue(root, out circuit))
                {
                    circuit = new List<CircuitElement>();
                    byRoot.Add(root, circuit);
                    circuits.Add(circuit);
                }
                circuit.Add(e);
            }

            circuits.RemoveAll(c => c.TrueForAll(e => e.type == ElementType.GROUND));
            return circuits;
        }

        static Point Find(Dictionary<Point, Point> parent, Point p)
        {
            Point up;
            while (parent.TryGetValue(p, out up) && up != p)
            {
                p = up;
            }
            return p;
        }
    }
}
