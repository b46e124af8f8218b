/*
 * Switches every path line under linesParent between active and deactivated looks by swapping the
 * material and vertex colour and then rebuilding each terrain. Init must run first to cache the
 * paths.
 */
using System;
using UnityEngine;

namespace Zalvivo.NodeMenu
{
    [Serializable]
    public class NodePaths
    {
        [SerializeField]
        private Ferr2DT_TerrainMaterial materialActive;
        [SerializeField]
        private Ferr2DT_TerrainMaterial materialDeactive;

        [SerializeField]
        private Transform linesParent;

        private Ferr2DT_PathTerrain[] paths;

        public void Init()
        {
            paths = new Ferr2DT_PathTerrain[linesParent.childCount];
            for (int i = 0; i < paths.Length; i++)
            {
                // Each direct child is expected to carry a Ferr2DT_PathTerrain; a child without
                // one leaves a null entry.
                paths[i] = linesParent.GetChild(i).GetComponent<Ferr2DT_PathTerrain>();
            }
        }

        public void Enable(Color32 color)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                Ferr2DT_PathTerrain path = paths[i];
                path.SetMaterial(materialActive);
                path.vertexColor = color;
                path.Build(false);
            }
        }

        public void Disable(Color32 color)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                Ferr2DT_PathTerrain path = paths[i];
                path.SetMaterial(materialDeactive);
                path.vertexColor = color;
                path.Build(false);
            }
        }
    }
}
