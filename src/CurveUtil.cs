using UnityEngine;

/// <summary>
/// Builds hanging cable strands as meshes.
/// </summary>
public static class CurveUtil
{
    /// <summary>
    /// Puts a flat strand of the given width from one world point to the other on the MeshFilter
    /// of wire (added if missing). The strand is a parabola whose middle lies sag times the
    /// length above the straight line, so a negative sag hangs down. It has segmentsPerUnit
    /// segments per unit of length, and at least two.
    /// </summary>
    public static void DrawSpline(GameObject wire, Vector3 from, Vector3 to, float sag, int segmentsPerUnit, float width)
    {
        float length = Vector3.Distance(from, to);
        int segments = Mathf.Max(2, Mathf.CeilToInt(length * segmentsPerUnit));
        // Level with the ground and across the strand.
        Vector3 side = new Vector3(from.z - to.z, 0f, to.x - from.x).normalized * (width * 0.5f);

        Vector3[] vertices = new Vector3[(segments + 1) * 2];
        int[] triangles = new int[segments * 6];
        for (int i = 0; i <= segments; i++)
        {
            float t = (float)i / segments;
            Vector3 point = Vector3.Lerp(from, to, t) + Vector3.up * (sag * length * 4f * t * (1f - t));
            vertices[i * 2] = wire.transform.InverseTransformPoint(point - side);
            vertices[i * 2 + 1] = wire.transform.InverseTransformPoint(point + side);

            if (i < segments)
            {
                int v = i * 2;
                int k = i * 6;
                triangles[k] = v;
                triangles[k + 1] = v + 2;
                triangles[k + 2] = v + 1;
                triangles[k + 3] = v + 1;
                triangles[k + 4] = v + 2;
                triangles[k + 5] = v + 3;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = wire.name;
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        MeshFilter filter = wire.GetComponent<MeshFilter>();
        if (filter == null)
            filter = wire.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;
    }
}
