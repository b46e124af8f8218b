using System;
using System.Collections.Generic;

using Zalvivo.Sim; using Zalvivo.Sim.Elements; using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim.Utils
{
  /// <summary>
  /// LU decomposition with partial pivoting, computed in place by Crout's method.
  /// </summary>
  public class Lu
  {
    public Lu()
    {
    }

    /// <summary>
    /// Static, so every call reuses it. Only its first n entries are meaningful for a given call.
    /// </summary>
    private static List<float> scaleFactors = new List<float>();
		
		/// <summary>
		/// Overwrites a with U on and above the diagonal and L below it, with L's unit diagonal
		/// implied. ipvt needs at least n entries; ipvt[j] receives the row swapped with row j.
		/// Returns false if any row is all zeros.
		/// </summary>
		public static bool Factor(float[,] a, int n, List<int> ipvt) 
    {
      // roughly based on the "gaussian elimination" code in
      // Numerical Recipes, with changes for pivoting

      if (n > scaleFactors.Capacity)
      {
        scaleFactors.Capacity = n;
      }
      int i, j;

      // construct an implicit scaling matrix to make sure each row's
      // largest element is 1
      int sz = scaleFactors.Count;
      // Zero the first n entries, appending where the list is still shorter than n.
      for (i = 0; i < n; i++)
      {
        if (i < sz)
          scaleFactors[i] = 0;
        else
          scaleFactors.Add(0);
      }
      for(i = 0; i != n; i++) 
      {
        float largest = 0f;
        for(j = 0; j != n; j++) 
        {
          float x = Math.Abs(a[i,j]);
          if (x > largest)
            largest = x;
        }
        // if all zeros, it's a singular matrix
        if (largest == 0)
          return false;
        // For example, a row whose largest magnitude is 4 gets 0.25.
        scaleFactors[i] = 1f/largest;
      }

      // use Crout's method; loop through the columns
      for (j = 0; j != n; j++) 
      {

        // calculate upper triangular elements for this column
        for (i = 0; i != j; i++) 
        {
          float q = a[i,j];
          for (int k = 0; k != i; k++)
            q -= a[i,k]*a[k,j];
          a[i,j] = q;
        }

        // calculate lower triangular elements for this column
        float largest = 0;
        int largestRow = -1;
        for (i = j; i < n; i++) 
        {
          float q = a[i,j];
          for (int k = 0; k != j; k++)
            q -= a[i,k]*a[k,j];
          a[i,j] = q;
          float x = Math.Abs(q);
          // Since x is never negative, largestRow is always set to a row from j on. Ties go to the
          // later row.
          if (x >= largest) 
          {
            largest = x;
            largestRow = i;
          }
        }

        // pivoting
        if (j != largestRow) 
        {
          float x;
          for (int k = 0; k != n; k++) 
          {
            x = a[largestRow,k];
            a[largestRow,k] = a[j,k];
            a[j,k] = x;
          }
          scaleFactors[largestRow] = scaleFactors[j];
        }

        // keep track of row interchanges
        ipvt[j] = largestRow;

        // avoid zeros
        if (a[j,j] == 0.0) 
        {
          // Keeps the divisions below and the back-substitution in Solve from dividing by zero.
          a[j,j] = 1e-18f;
        }

        if (j != n-1) 
        {
          // Dividing the entries below the pivot by it yields L's column.
          float mult = 1/a[j,j];
          for (i = j+1; i != n; i++)
            a[i,j] *= mult;
        }
      }
      return true;
    }

    /// <summary>
    /// Expects a and ipvt exactly as Factor left them. b is replaced by the solution.
    /// </summary>
    public static void Solve(float[,] a, int n, List<int> ipvt, List<float> b) 
    {
      // find first nonzero b element
      int i;
      // Applies the row swaps in Factor's order. It stops at the first nonzero entry, since
      // leading zeros contribute nothing to forward substitution.
      for (i = 0; i != n; i++) 
      {
        int row = ipvt[i];
        float swap = b[row];
        b[row] = b[i];
        b[i] = swap;
        if (swap != 0.0)
          break;
      }
      // Forward substitution starts at bi. If b is all zeros, bi is n, the loop is skipped and the
      // result is all zeros.
      int bi = i++;
      for (; i < n; i++) 
      {
        int row = ipvt[i];
        int j;
        float tot = b[row];
        b[row] = b[i];
        // forward substitution using the lower triangular matrix
        for (j = bi; j < i; j++)
          tot -= a[i,j]*b[j];
        b[i] = tot;
      }
      for (i = n-1; i >= 0; i--) 
      {
        float tot = b[i];

        // back-substitution using the upper triangular matrix
        for (int j = i+1; j != n; j++)
          tot -= a[i,j]*b[j];
        // The diagonal is never zero here because Factor replaced zeros with 1e-18.
        b[i] = tot/a[i,i];
      }
    }
	}

  /// <summary>
  /// Per-row data used to map or simplify matrix rows. A ROW_CONST column is folded into the right
  /// side by Stamp.Matrix using value.
  /// </summary>
  public class RowInfo
  {
    public const int ROW_NORMAL = 0;       // ordinary value
    public const int ROW_CONST = 1;        // value is constant
    public const int ROW_EQUAL = 2;        // value is equal to another row
    public int nodeEq;
    public int type;
    public int mapCol;
    public int mapRow;
    public float value;
    public bool rsChanges; // does the right side vary?
    public bool lsChanges; // does the left side vary (ie a nonlinear row)?
    public bool dropRow;   // true if the row can be eliminated
    public RowInfo()
    {
      type = ROW_NORMAL;
    }

    public void Reset()
    {
      nodeEq = 0;
      type = ROW_NORMAL;
      mapCol = 0;
      mapRow = 0;
      value = 0;
      rsChanges = false;
      lsChanges = false;
      dropRow = false;
    }
  }

  /// <summary>
  /// Adds element contributions to the circuit matrix. Node 0 is ground and is never stamped;
  /// without mapping, node i uses row i-1.
  /// </summary>
  public class Stamp
  {
    private Circuit circuit;
    public Stamp(Circuit p_circuit)
    {
      circuit = p_circuit;
    }

    // stamp independent voltage source #vs, from n1 to n2, amount v
    public void VoltageSource(int n1, int n2, int vs, float v)
    {
      // Voltage-source rows follow the node rows. With 5 nodes and vs 0, vn is 5, which becomes
      // row 4 once the ground offset is removed.
      int vn = circuit.NodeList.Count + vs;
      Matrix(vn, n1, -1);
      Matrix(vn, n2, 1);
      RightSide(vn, v);
      Matrix(n1, vn, 1);
      Matrix(n2, vn, -1);
    }

    /// <summary>
    /// Same stamp, but the right side is only flagged as changing, so its value is set later.
    /// </summary>
    public void VoltageSource(int n1, int n2, int vs)
    {
      int vn = circuit.NodeList.Count + vs;
      Matrix(vn, n1, -1);
      Matrix(vn, n2, 1);
      RightSide(vn);
      Matrix(n1, vn, 1);
      Matrix(n2, vn, -1);
    }

    /// <summary>
    /// The current leaves n1 and enters n2.
    /// </summary>
    public void CurrentSource(int n1, int n2, float i)
    {
      RightSide(n1, -i);
      RightSide(n2, i);
    }

    // stamp a conductance of r0 mhos from n1 to n2
    public void Conductance(int n1, int n2, float r0)
    {
      Matrix(n1, n1, r0);
      Matrix(n2, n2, r0);
      Matrix(n1, n2, -r0);
      Matrix(n2, n1, -r0);
    }
    /// <summary>
    /// g is the transconductance: the current between cn1 and cn2 follows the voltage vn1 - vn2.
    /// </summary>
    public void VCCurrentSource (int cn1, int cn2, int vn1, int vn2, float g) 
    {
      Matrix(cn1, vn1, g);
      Matrix(cn2, vn2, g);
      Matrix(cn1, vn2, -g);
      Matrix(cn2, vn1, -g);
    }

    // stamp a resistor of r ohms from n1 to n2
    public void Resistor(int n1, int n2, float r)
    {
      // A zero r makes r0 infinite and a NaN r makes it NaN. The block below then divides an int
      // by zero, which throws DivideByZeroException.
      float r0 = 1 / r;
      if (float.IsNaN(r0) || float.IsInfinity(r0))
      {
        D.Log("bad resistance " + r + " " + r0 + "\n");
        int a = 0;
        a /= a;
      }
      Matrix(n1, n1, r0);
      Matrix(n2, n2, r0);
      Matrix(n1, n2, -r0);
      Matrix(n2, n1, -r0);
    }

    // stamp value x on row i, column j, meaning that a voltage change
    // of dv[j] in node j will increase the current into node i by x dv.
    // (Unless i or j is a voltage source node.)
    private void Matrix(int i, int j, float x)
    {
      // Ground (index 0) rows and columns are skipped.
      if (i > 0 && j > 0)
      {
        if (circuit.NeedsMap)
        {
          i = circuit.RowInfoList[i - 1].mapRow;
          RowInfo ri = circuit.RowInfoList[j - 1];
          if (ri.type == RowInfo.ROW_CONST)
          {
            // Make x the right side instead
            circuit.RightSide[i] -= x * ri.value;
            return;
          }
          j = ri.mapCol;
        }
        else
        {
          i--;
          j--;
        }
        // Uses += so that several elements stamping the same entry add up.
        circuit.Matrix[i, j] += x;
      }
    }

    // stamp value x on the right side of row i, representing an
    // independent current source flowing into node i
    public void RightSide(int i, float x)
    {
      if (i > 0)
      {
        if (circuit.NeedsMap)
        {
          i = circuit.RowInfoList[i - 1].mapRow;
        }
        else
        {
          i--;
        }
        circuit.RightSide[i] += x;
      }
    }

    // indicate that the value on the right side of row i changes in doStep()
    public void RightSide(int i)
    {
      if (i > 0)
      {
        circuit.RowInfoList[i - 1].rsChanges = true;
      }
    }

    // indicate that the values on the left side of row i change in doStep()
    public void NonLinear(int i)
    {
      if (i > 0)
      {
        circuit.RowInfoList[i - 1].lsChanges = true;
      }
    }
  }
}
