/*
 * Shows a one-cell plane at the grid cell under a tap and hides it after a tenth of a second,
 * ignoring releases that end a camera drag. Create stores the grid and module references in static
 * fields and builds a plane mesh at the grid's cell size. On its first call it also creates the
 * GameObject carrying this component; later calls only swap the mesh. The renderer is fetched only
 * when a level-loaded message arrives, so taps rely on a level having loaded first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

using SollaVik;
using Zalvivo.Grids;
using Zalvivo.Data;
using Zalvivo.Managers;
using Zalvivo.Utils;

using Grid = Zalvivo.Grids.Grid;

namespace Zalvivo.Helpers
{
    public class GridCellVisualizer : MonoBehaviour
    {
        MeshRenderer meshRenderer;
        bool cameraPan;

        static Grid grid;
        static ModuleRefs modules;
        static GOAssembler assembler;

        void Awake()
        {
            Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
            Messenger.AddListener<CUnloadLevel>(OnLevelUnloaded);
            Messenger.AddListener<NPointerDown>(OnPointerDown);
            Messenger.AddListener<NPointerUp>(OnPointerUp);
        }

        void OnLevelLoaded(NLevelLoaded msg)
        {
            meshRenderer = assembler.gameObject.GetComponent<MeshRenderer>();
            meshRenderer.enabled = false;
        }

        void OnLevelUnloaded(CUnloadLevel msg)
        {
            meshRenderer.enabled = false;
        }

        void OnPointerDown(NPointerDown msg)
        {
            // Each press clears the drag flag. Update sets it if the touch camera drags before
            // release, and the release is then ignored as a pan.
            cameraPan = false;
        }

        void Update()
        {
            if(modules.mobileTouchCamera.IsDragging) 
            {
                cameraPan = true;
            }
        }

        void OnPointerUp(NPointerUp msg)
        {
            if(cameraPan) 
            {
                return;
            } 

            Vector3 worldPoint = msg.pointerData.pointerCurrentRaycast.worldPosition;
            grid.SnapWorldSpaceToGrid(worldPoint.x, 
                    worldPoint.z, 
                    ref worldPoint);

            // Lifted just above the ground, at the same height used when the object is created.
            worldPoint.y = 0.001f;
            assembler.SetPosition(worldPoint);

            meshRenderer.enabled = true;
            Run.Coroutine(Fadeout());
        }

        IEnumerator Fadeout()
        {
            // This is Unity's own WaitForSeconds, so the fade follows scaled Time rather than
            // HyperTime.
            yield return new WaitForSeconds(0.1f);
            meshRenderer.enabled = false;
            yield return null;
        }
        
        public static void Create(Transform parent, Grid grid, 
                ModuleRefs mods)
        {
            GridCellVisualizer.grid = grid;
            GridCellVisualizer.modules = mods;

            Mesh mesh = MeshUtils.CreatePlane(grid.CellWidth, grid.CellHeight, 
                    1, 1, Orientation.Horizontal, new Vector2(0.5f, 0.5f));

            mesh.name = "GridCell";

            // The GameObject is built only once. AddComponent makes Unity run this component's
            // Awake, which registers the listeners.
            if(assembler == null) 
            {
                assembler = GOAssembler.Create()
                    .SetName("GridCellVisualizer")
                    .SetParent(parent, true)
                    .SetPosition(new Vector3(0, 0.001f, 0))
                    .SetMaterial(ResourceManager.LoadMaterial("GridCellViz"), false, ShadowCastingMode.Off)
                    .AddComponent<GridCellVisualizer>();
            }

            assembler.SetMesh(mesh);
        }
    }
}
