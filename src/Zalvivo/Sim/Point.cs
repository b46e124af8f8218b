using System;
using UnityEngine;

namespace Zalvivo.Sim
{
    /// <summary>
    /// An integer grid coordinate. y grows upwards (North), so up is (0,1).
    /// default(Point) equals zero and marks an unused connection slot.
    /// </summary>
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int x;
        public int y;

        public static readonly Point zero = new Point(0, 0);
        public static readonly Point one = new Point(1, 1);
        public static readonly Point up = new Point(0, 1);
        public static readonly Point down = new Point(0, -1);
        public static readonly Point left = new Point(-1, 0);
        public static readonly Point right = new Point(1, 0);

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// True when this point is exactly one cell below p.
        /// </summary>
        public bool Below(Point p)
        {
            return x == p.x && y == p.y - 1;
        }

        public bool Above(Point p)
        {
            return x == p.x && y == p.y + 1;
        }

        public bool Left(Point p)
        {
            return y == p.y && x == p.x - 1;
        }

        public bool Right(Point p)
        {
            return y == p.y && x == p.x + 1;
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.x + b.x, a.y + b.y);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }

        public static Point operator -(Point a)
        {
            return new Point(-a.x, -a.y);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public static explicit operator Vector2(Point p)
        {
            return new Vector2(p.x, p.y);
        }

        public bool Equals(Point other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Point && this == (Point)obj;
        }

        /// <summary>
        /// Tiles are keyed by this hash, so it is unique for coordinates in -32768..32767.
        /// </summary>
        public override int GetHashCode()
        {
            return (x << 16) ^ (y & 0xFFFF);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
