// Stands in for Ferr2D terrain (Ferr2DT_*): builds no mesh; keeps the material and vertex colour set on a path.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject
{
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
    public Color vertexColor = Color.white;

    public Ferr2DT_TerrainMaterial TerrainMaterial { get; private set; }

    public void SetMaterial(Ferr2DT_TerrainMaterial material)
    {
        TerrainMaterial = material;
    }

    public void Build(bool fullBuild)
    {
    }
}
