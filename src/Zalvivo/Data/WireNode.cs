/*
 * Wire data that joins two grid points, a and b, each given a new Point in the constructor.
 */
using UnityEngine;
using Zalvivo.Sim;

namespace Zalvivo.Data
{
    public class WireNode
    {
        public Point a;
        public Point b;

        public WireNode()
        {
            a = new Point();
            b = new Point();
        }
    }
}
