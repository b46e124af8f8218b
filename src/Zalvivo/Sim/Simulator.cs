using System;
using System.Collections.Generic;
using Zalvivo.Sim.Elements;
using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim
{
    /// <summary>
    /// Solves the circuit once a frame by modified nodal analysis. Posts at one coordinate form a
    /// node, and every ground coordinate is node 0.
    /// Wires are far better conductors than loads, too far apart for one float matrix, so the
    /// solve takes two steps. First the loads share the sources' current as if the wires were
    /// ideal: each group of nodes joined by wires is one node. Then the sources' and loads'
    /// currents flow through the wires, which split them over parallel paths by their resistance.
    /// </summary>
    public class Simulator : IDisposable
    {
        Circuit circuit;
        Stamp stamp;
        List<int> permute;

        /// <summary>
        /// Per node, its group of nodes joined by wires, numbered from 0 (the group of ground).
        /// </summary>
        int[] wireGroup;
        int groupCount;

        /// <summary>
        /// Per node, the lowest node joined to it through wires or loads; 0 when it reaches
        /// ground. A source between two of these parts has no way back and gives nothing.
        /// </summary>
        int[] part;

        /// <summary>
        /// One node of each wire group, and one group of each part, that does not reach ground.
        /// Each is tied to ground so its matrix stays solvable; no current flows there.
        /// </summary>
        List<int> nodeTies;
        List<int> groupTies;

        float[,] groupMatrix;
        float[,] nodeMatrix;
        float[] groupVolts;
        float[] nodeVolts;

        public Simulator()
        {
            circuit = new Circuit();
            stamp = new Stamp(circuit);
            permute = new List<int>();
            nodeTies = new List<int>();
            groupTies = new List<int>();
            Clear();
            FindPathInfo.Init(circuit);
        }

        /// <summary>
        /// The same instance for the simulator's whole life.
        /// </summary>
        public Circuit Circuit
        {
            get { return circuit; }
        }

        public void Update()
        {
            if (circuit.Changed)
            {
                Analyse();
                circuit.Changed = false;
            }

            if (circuit.NodeList.Count <= 1)
                return;

            List<CircuitElement> elements = circuit.Elements;

            // Step 1: the loads' share, one node per wire group.
            circuit.Matrix = groupMatrix;
            ClearMatrix(groupCount - 1);
            foreach (CircuitElement e in elements)
            {
                int a = wireGroup[e.GetNode(0)];
                int b = wireGroup[e.GetNode(1)];
                if (e.type == ElementType.RESISTOR_POWER && a != b)
                    stamp.Conductance(a, b, 1f / ((Resistor)e).Resistance);
                else if (IsActiveSource(e))
                    stamp.CurrentSource(b, a, ((Current)e).GetCurrentValue());
            }
            foreach (int g in groupTies)
            {
                stamp.Conductance(g, 0, 1f);
            }
            if (!Solve(groupCount - 1, groupVolts))
                return;

            // Step 2: the currents of sources and loads through the wires.
            circuit.Matrix = nodeMatrix;
            ClearMatrix(circuit.NodeList.Count - 1);
            foreach (CircuitElement e in elements)
            {
                if (e.type == ElementType.RESISTOR)
                {
                    e.Stamp(stamp);
                }
                else if (e.type == ElementType.RESISTOR_POWER)
                {
                    float v = groupVolts[wireGroup[e.GetNode(0)]] - groupVolts[wireGroup[e.GetNode(1)]];
                    stamp.CurrentSource(e.GetNode(0), e.GetNode(1), v / ((Resistor)e).Resistance);
                }
                else if (IsActiveSource(e))
                {
                    e.Stamp(stamp);
                }
            }
            foreach (int node in nodeTies)
            {
                stamp.Resistor(node, 0, Resistor.DefaultResistance);
            }
            if (!Solve(circuit.NodeList.Count - 1, nodeVolts))
                return;

            // Wires read the voltages of step 2, everything else those of step 1.
            foreach (CircuitElement e in elements)
            {
                if (e.type == ElementType.CURRENT && !IsActiveSource(e))
                {
                    e.Reset();
                    continue;
                }
                for (int p = 0; p < e.GetPostCount(); p++)
                {
                    int node = e.GetNode(p);
                    e.SetNodeVoltage(p, e.type == ElementType.RESISTOR ? nodeVolts[node] : groupVolts[wireGroup[node]]);
                }
                e.CalculateCurrent();
            }
        }

        /// <summary>
        /// Numbers the nodes, sizes the matrices and finds the wire groups and the parts.
        /// </summary>
        void Analyse()
        {
            List<CircuitElement> elements = circuit.Elements;
            List<CircuitNode> nodeList = circuit.NodeList;
            nodeList.Clear();
            nodeList.Add(new CircuitNode(Point.zero));

            Dictionary<Point, int> nodeAt = new Dictionary<Point, int>();
            foreach (CircuitElement e in elements)
            {
                if (e.type == ElementType.GROUND)
                    nodeAt[e.GetPost(0)] = 0;
            }
            foreach (CircuitElement e in elements)
            {
                for (int p = 0; p < e.GetPostCount(); p++)
                {
                    Point pos = e.GetPost(p);
                    int node;
                    if (!nodeAt.TryGetValue(pos, out node))
                    {
                        node = nodeList.Count;
                        nodeAt.Add(pos, node);
                        nodeList.Add(new CircuitNode(pos));
                    }
                    e.SetNode(p, node);
                }
                e.Reset();
            }

            int count = nodeList.Count;
            wireGroup = NewUnion(count);
            part = NewUnion(count);
            foreach (CircuitElement e in elements)
            {
                if (e is Resistor)
                {
                    Union(part, e.GetNode(0), e.GetNode(1));
                    if (e.type == ElementType.RESISTOR)
                        Union(wireGroup, e.GetNode(0), e.GetNode(1));
                }
            }

            // Wire groups are numbered in order of their lowest node, so ground's group is 0.
            nodeTies.Clear();
            groupTies.Clear();
            groupCount = 0;
            int[] roots = wireGroup;
            wireGroup = new int[count];
            for (int i = 0; i < count; i++)
            {
                int root = Find(roots, i);
                if (root == i)
                {
                    wireGroup[i] = groupCount++;
                    if (i != 0)
                        nodeTies.Add(i);
                }
                else
                {
                    wireGroup[i] = wireGroup[root];
                }
                part[i] = Find(part, i);
                if (part[i] == i && i != 0)
                    groupTies.Add(wireGroup[i]);
            }

            groupMatrix = new float[groupCount - 1, groupCount - 1];
            nodeMatrix = new float[count - 1, count - 1];
            groupVolts = new float[groupCount];
            nodeVolts = new float[count];
            while (circuit.RightSide.Count < count - 1)
            {
                circuit.RightSide.Add(0f);
            }
            while (circuit.RowInfoList.Count < count - 1)
            {
                circuit.RowInfoList.Add(new RowInfo());
            }
            while (permute.Count < count - 1)
            {
                permute.Add(0);
            }
        }

        bool IsActiveSource(CircuitElement e)
        {
            return e.type == ElementType.CURRENT && part[e.GetNode(0)] == part[e.GetNode(1)];
        }

        void ClearMatrix(int n)
        {
            Array.Clear(circuit.Matrix, 0, circuit.Matrix.Length);
            for (int i = 0; i < n; i++)
            {
                circuit.RightSide[i] = 0f;
            }
        }

        /// <summary>
        /// Solves the n rows stamped in the circuit's matrix into volts, where volts[0] is ground.
        /// A singular matrix or a result that is not a number zeroes every result instead.
        /// </summary>
        bool Solve(int n, float[] volts)
        {
            List<float> rightSide = circuit.RightSide;
            if (n > 0)
            {
                if (!Lu.Factor(circuit.Matrix, n, permute))
                {
                    ResetResults();
                    return false;
                }
                Lu.Solve(circuit.Matrix, n, permute, rightSide);
            }
            volts[0] = 0f;
            for (int i = 0; i < n; i++)
            {
                if (float.IsNaN(rightSide[i]) || float.IsInfinity(rightSide[i]))
                {
                    ResetResults();
                    return false;
                }
                volts[i + 1] = rightSide[i];
            }
            return true;
        }

        void ResetResults()
        {
            foreach (CircuitElement e in circuit.Elements)
            {
                e.Reset();
            }
        }

        static int[] NewUnion(int count)
        {
            int[] parent = new int[count];
            for (int i = 0; i < count; i++)
            {
                parent[i] = i;
            }
            return parent;
        }

        /// <summary>
        /// The lower root becomes the root of both, so a set holding 0 has root 0.
        /// </summary>
        static void Union(int[] parent, int a, int b)
        {
            a = Find(parent, a);
            b = Find(parent, b);
            parent[Math.Max(a, b)] = Math.Min(a, b);
        }

        static int Find(int[] parent, int i)
        {
            while (parent[i] != i)
            {
                i = parent[i];
            }
            return i;
        }

        void Clear()
        {
            wireGroup = new int[] { 0 };
            part = new int[] { 0 };
            groupCount = 1;
            groupMatrix = new float[0, 0];
            nodeMatrix = new float[0, 0];
            groupVolts = new float[1];
            nodeVolts = new float[1];
            nodeTies.Clear();
            groupTies.Clear();
        }

        /// <summary>
        /// Clears the elements and the analysis. The Circuit stays the same instance, and the
        /// simulator stays usable.
        /// </summary>
        public void Dispose()
        {
            circuit.RemoveAllElements();
            circuit.NodeList.Clear();
            circuit.RightSide.Clear();
            circuit.RowInfoList.Clear();
            circuit.Matrix = new float[0, 0];
            Clear();
        }
    }
}
