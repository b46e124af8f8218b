using System;
using UnityEngine;

using Zalvivo.Sim; using Zalvivo.Sim.Elements; using Zalvivo.Sim.Utils;
namespace Zalvivo.Sim.Utils
{
  /// <summary>
  /// Depth-first search over circuit nodes from a start node towards dest. The search skips
  /// firstElm, and used marks the nodes on the current path.
  /// </summary>
  public class FindPathInfo
  {
    public FindPathInfo()
    {
      // Starts with room for 100 nodes. Reset grows the array to the node count and never shrinks
      // it.
      used = new bool[100];

      checkUsed = Branch<int, int>.
        Create((n1, depth) => Convert.ToInt32(used[n1])).
        Left((n1, depth) => ExpandNode(n1, depth)).
        Right((n1, depth) => false);

      checkDepth = Branch<int, int>.
        Create((n1, depth) => {
          // For an integer, Clamp01(Abs(x)) is 0 when x is 0 and 1 otherwise. So depth 0 gives 0,
          // and the default -1 gives 1. The search goes on with one less.
          return (int) Mathf.Clamp01(Mathf.Abs(depth));
        }).
        Left((n1, depth) => false).
        Right((n1, depth) => checkUsed.Validate(n1, depth - 1));

      // The checks are chained: destination is tested first, then depth, then the used flag, and
      // only then ExpandNode searches on from the node.
      checkDest = Branch<int, int>.
        Create((n1, depth) => (int) Mathf.Clamp01(Mathf.Abs(n1 - dest))).
        Left((n1, depth) => true).
        Right(checkDepth.Validate);
    }

    /// <summary>
    /// Sets a static circuit shared by every instance. It must run before Reset, which reads
    /// NodeList.
    /// </summary>
    public static void Init(Circuit p_circuit)
    {
      circuit = p_circuit;
    }

    public void Reset(FindPathType pathType, CircuitElement firstElement, int destination)
    {
      dest = destination;
      type = pathType;
      firstElm = firstElement;
      if (used.Length < circuit.NodeList.Count)
      {
        used = new bool[circuit.NodeList.Count];
      }
    }

    public bool FindPath(int n1)
    {
      return FindPath(n1, -1);
    }

    public bool FindPath(int n1, int depth)
    {
      return checkDest.Validate(n1, depth);
    }

    private bool ExpandNode(int n1, int depth)
    {
      // The node stays marked only while its branches are explored. Every return clears it, so
      // other paths may pass through it again.
      used[n1] = true;
      for (int i = 0; i != circuit.Elements.Count; i++)
      {
        CircuitElement ce = circuit.Elements[i];
        // something is wrong if we find ourselves on the path!
        if (ce == firstElm ||
            type == FindPathType.INDUCT && ce.type == ElementType.CURRENT)
          continue;
        int j;
        int pc = ce.GetPostCount();
        int gotoPost = -1;
        for (j = 0; j != pc; j++)
        {
          int next = ce.GetNode(j);
          // From ground, the path may go on at any post with a ground connection.
          if (n1 == 0 && ce.HasGroundConnection(j) && FindPath(next, depth))
          {
            used[n1] = false;
            return true;
          }
          if (next == n1)
            gotoPost = j;
        }
        if (gotoPost == -1)
          continue; // goes to node not in path
        if (ce.HasGroundConnection(gotoPost) && FindPath(0, depth))
        {
          used[n1] = false;
          return true;
        }
        for (int k = 0; k != pc; k++)
        {
          if (gotoPost == k)
            continue;
          if (ce.GetConnection(gotoPost, k) && FindPath(ce.GetNode(k), depth))
          {
            used[n1] = false;
            return true;
          }
        }
      }
      used[n1] = false;
      return false;
    }

    private static Circuit circuit;

    private bool[] used;
    private int dest;
    private CircuitElement firstElm;
    private FindPathType type;

    private Branch<int, int> checkDest;
    private Branch<int, int> checkDepth;
    private Branch<int, int> checkUsed;
  }
}
