using System;

namespace Zalvivo.Sim
{
	/// <summary>
	/// Width and height are inclusive, so a box from 2 to 5 has width 4 and a single point has
	/// width 1.
	/// </summary>
	public class BoundingBox: Rectangle
	{
		public float dpx1;
		public float dpy1;

		public BoundingBox(int x, int y, int x2, int y2)
		{
			this.x = Math.Min(x, x2);
			this.y = Math.Min(y, y2);
			this.width = Math.Abs(x2 - x) + 1;
			this.height = Math.Abs(y2 - y) + 1;
		}

		/// <summary>
		/// Changes the bounding box to match the supplied points.
		/// The bounding box loses all previous size information.
		/// </summary>
		/// <param name="x1">The first x coordinate</param>
		/// <param name="y1">The first y coordinate</param>
		/// <param name="x2">The second x coordinate</param>
		/// <param name="y2">The second y coordinate</param>
		public void Set(int x1, int y1, int x2, int y2)
		{
			// Orders the corners so x1 and y1 are the minima; the +1 then keeps the inclusive size
			// positive.
			if (x1 > x2)
			{
				int tmp = x1;
				x1 = x2;
				x2 = tmp;
			}
			
			if (y1 > y2)
			{
				int tmp = y1;
				y1 = y2;
				y2 = tmp;
			}

			SetBounds(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
		}

		/// <summary>
		/// Changes the bounding box to the supplied points.
		/// The bounding box loses previous position information.
		/// </summary>
		/// <param name="x1">The new x coordinate</param>
		/// <param name="y1">The new y coordinate</param>
		public void Set(int x1, int y1)
		{
			// Moves the box to a new corner and keeps its current width and height.
			SetBounds(x1, y1, width, height);
		}

		/// <summary>
		/// Changes the bounding box to match the supplied points.
		/// The bounding box loses all previous size information.
		/// </summary>
		/// <param name="p1">The first point</param>
		/// <param name="p2">The second point</param>
		/// <param name="w">The width factor</param>
		public void Set(Point p1, Point p2, double w)
		{
			Set(p1.x, p1.y, p2.x, p2.y);

			// Offsets scale dpx1 and dpy1 by w and truncate toward zero, so 1.5 times 3 gives 4.
			int pdx = (int)(dpx1 * w);
			int pdy = (int)(dpy1 * w);

			// Grows the box by the offset on both sides of p1 only; p2 gets no such margin.
			Adjust(p1.x + pdx, p1.y + pdy, p1.x - pdx, p1.y - pdy);
		}


		/// <summary>
		/// Adjusts the bounding box to match the supplied points.
		/// The new position contains the original position, and the new point.
		/// </summary>
		/// <param name="x1">The first x coordinate</param>
		/// <param name="y1">The first y coordinate</param>
		/// <param name="x2">The second x coordinate</param>
		/// <param name="y2">The second y coordinate</param>
		public void Adjust(int x1, int y1, int x2, int y2)
		{
			if (x1 > x2)
			{
				int tmp = x1;
				x1 = x2;
				x2 = tmp;
			}
			
			if (y1 > y2)
			{
				int tmp = y1;
				y1 = y2;
				y2 = tmp;
			}
			
			// Unites the new points with the current box, so the box can only grow, never shrink.
			x1 = Math.Min(x, x1);
			y1 = Math.Min(y, y1);
			
			x2 = Math.Max(x + width - 1, x2);
			y2 = Math.Max(y + height - 1, y2);
			
			SetBounds(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
		}


		/// <summary>
		/// Adjusts the bounding box using the supplied points.
		/// This function allows for a rectange to be created using
		/// two extreme opitons, i.e. (1000, 20) (5, 400)
		/// </summary>
		/// <param name="p1">The first point</param>
		/// <param name="p2">The second point</param>
		public void Adjust(Point p1, Point p2)
		{
			Adjust(p1.x, p1.y, p2.x, p2.y);
		}

		public override string ToString()
		{
			return "BoundingBox {x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + "}";
		}
	}
}
