using UnityEngine;
using Zalvivo.Data;

namespace Zalvivo.Utils
{
    public static class MeshUtils
    {
        /// <summary>
        /// Builds a flat plane of cols x rows quads. Horizontal lies in XZ facing up, Vertical in
        /// XY facing -z. The pivot is a fraction of the size: (0.5, 0.5) centres the plane on the
        /// origin, (0, 0) puts its first corner there.
        /// </summary>
        public static Mesh CreatePlane(float width, float height, int cols, int rows, Orientation orientation, Vector3 pivot)
        {
            Vector3[] vertices = new Vector3[(cols + 1) * (rows + 1)];
            Vector2[] uv = new Vector2[vertices.Length];
            int[] triangles = new int[cols * rows * 6];

            for (int r = 0; r <= rows; r++)
            {
                for (int c = 0; c <= cols; c++)
                {
                    int i = r * (cols + 1) + c;
                    float u = (float)c / cols;
                    float v = (float)r / rows;
                    float x = (u - pivot.x) * width;
                    float y = (v - pivot.y) * height;
                    vertices[i] = orientation == Orientation.Horizontal ? new Vector3(x, 0, y) : new Vector3(x, y, 0);
                    uv[i] = new Vector2(u, v);
                }
            }

            int t = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    int i = r * (cols + 1) + c;
                    int above = i + cols + 1;
                    // Clockwise seen from the front, as the engine expects.
                    triangles[t++] = i;
                    triangles[t++] = above;
                    triangles[t++] = above + 1;
                    triangles[t++] = i;
                    triangles[t++] = above + 1;
                    triangles[t++] = i + 1;
                }
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            return mesh;
        }
    }
}
