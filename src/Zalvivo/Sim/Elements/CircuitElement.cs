using System;
using Zalvivo.Interfaces;
using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim.Elements
{
    /// <summary>
    /// A part of the circuit with its posts at virtual grid coordinates. Posts at the same
    /// coordinate share one node. The simulator sets the nodes, stamps the element and writes its
    /// post voltages back. A load's current is positive from post 0 to post 1; a source's is its value.
    /// </summary>
    public abstract class CircuitElement
    {
        public ElementType type;

        /// <summary>
        /// The entity this element was added for.
        /// </summary>
        public ICircuitEntityBehaviour Owner;

        protected Point[] posts = new Point[2];
        protected int[] nodes = new int[2];
        protected float[] volts = new float[2];
        protected float current;

        protected CircuitElement(ElementType type)
        {
            this.type = type;
        }

        public void SetPosts(Point from, Point to, ICircuitEntityBehaviour owner)
        {
            posts[0] = from;
            posts[1] = to;
            Owner = owner;
        }

        public virtual int GetPostCount()
        {
            return 2;
        }

        public Point GetPost(int n)
        {
            return posts[n];
        }

        public bool HasPost(Point p)
        {
            for (int i = 0; i < GetPostCount(); i++)
            {
                if (posts[i] == p)
                    return true;
            }
            return false;
        }

        public int GetNode(int n)
        {
            return nodes[n];
        }

        public void SetNode(int post, int node)
        {
            nodes[post] = node;
        }

        /// <summary>
        /// False for a post index out of range.
        /// </summary>
        public virtual bool HasGroundConnection(int n)
        {
            return false;
        }

        /// <summary>
        /// Whether current can pass between posts n1 and n2; false for an index out of range.
        /// </summary>
        public virtual bool GetConnection(int n1, int n2)
        {
            int pc = GetPostCount();
            return n1 >= 0 && n1 < pc && n2 >= 0 && n2 < pc;
        }

        /// <summary>
        /// Adds this element to the matrix and the right side. Called on every solve.
        /// </summary>
        public virtual void Stamp(Stamp stamp)
        {
        }

        public void SetNodeVoltage(int post, float v)
        {
            volts[post] = v;
        }

        /// <summary>
        /// Called once every post voltage is set.
        /// </summary>
        public virtual void CalculateCurrent()
        {
        }

        /// <summary>
        /// Zero voltages and current, for an unsolved circuit.
        /// </summary>
        public void Reset()
        {
            volts[0] = volts[1] = 0f;
            current = 0f;
        }

        public float VoltageDiff
        {
            get { return volts[0] - volts[1]; }
        }

        public float VoltageDiffAbs
        {
            get { return Math.Abs(VoltageDiff); }
        }

        public float Current
        {
            get { return current; }
        }

        public float CurrentAbs
        {
            get { return Math.Abs(current); }
        }

        public float Power
        {
            get { return VoltageDiff * current; }
        }
    }
}
