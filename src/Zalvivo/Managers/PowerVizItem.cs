/*
 * Draws the power overlay for one grid entity and animates pulses that travel along cables. Each
 * PowerVizType value gets its own child object: a ground quad, a cable outline and stream, and a
 * building outline and stream. Setup must run first to create the children and dictionaries, and
 * SetupPrefab fills the shared gradients and module refs. Initialise then builds meshes for a
 * producer, consumer or cable, and the Update methods recolour, rescale, show or hide those
 * children from the entity's live state. Meshes live in _meshes with cached colour buffers in
 * _colours, and Reset tears them down so the item can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Zalvivo.Interfaces;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Grids;
using SollaVik;
using Zalvivo.Data;
using DG.Tweening;

namespace Zalvivo.Managers {
	/// <summary>
	/// One child GameObject per PowerVizType hangs under this transform; Setup creates them and
	/// they are reused across Initialise and Reset cycles.
	/// </summary>
	public class PowerVizItem : MonoBehaviour {
		/// <summary>
		/// Values start at 1 and, cast to int, are the keys of _children, _meshes and _colours;
		/// Setup and Reset both enumerate every value, so a new value also gets a child.
		/// </summary>
		public enum PowerVizType
		{
			Ground = 1,
			CableOutline,
			CableStream,
			BuildingOutline,
			BuildingStream
		}

        /// <summary>
        /// Chooses how CreateMesh builds a mesh: a quad from CreateSimpleMesh, a 20-point disc from
        /// CreateCircleMesh, or the loaded DottedLine mesh, which is sized through its transform
        /// instead of its geometry.
        /// </summary>
        public enum MeshType
        {
            ScriptedMesh = 1,
            Circle,
            DottedCircle
        }

        /// <summary>
        /// Snapshot of the on, connected and disrupted flags from the last update; UpdateCable and
        /// UpdateHouse compare against it to skip repeated work.
        /// </summary>
        private class Data
        {
            public bool On;
            public bool isConnected;
            public bool isDisrupted;
        }

        /// <summary>
        /// Keys compared with the hash code of a cable's Data.Type to pick a size tier; a type
        /// matching none of the three keys gets a scale of 0.
        /// </summary>
        public static int CABLE_SMALL_TYPE = EntityType.CABLE.GetHashCode() + EntityType.SMALL.GetHashCode();
        public static int CABLE_MEDIUM_TYPE = EntityType.CABLE.GetHashCode() + EntityType.MEDIUM.GetHashCode();
        public static int CABLE_LARGE_TYPE = EntityType.CABLE.GetHashCode() + EntityType.LARGE.GetHashCode();

        /// <summary>
        /// Full cable width as a fraction of a cell width. Small and medium outlines use a third
        /// and two thirds of it, while stream meshes are built at this full width and narrowed by
        /// scaling.
        /// </summary>
        private const float CABLE_LARGE_SCALE = 0.25f;

        /// <summary>
        /// Building disc diameters per cable tier: small 0.25 + 0.18333334 ≈ 0.433, medium 0.25 + 2
        /// × 0.18333334 ≈ 0.617, large 0.8, so the three tiers step evenly up to 0.8.
        /// </summary>
        private const float CABLE_BUILDING_MIN_SCALE = 0.25f;
        private const float CABLE_BUILDING_LARGE_SCALE = 0.8f;
        private const float CABLE_BUILDING_INCREMENT = 0.18333334f;
        private const float CABLE_BUILDING_SCALE_OFFSET = 1.3636364f;

        /// <summary>
        /// Moving pulses are held at 70% of their tier-derived size.
        /// </summary>
        private const float CABLE_PULSE_MOVE_SCALE = 0.7f;

        /// <summary>
        /// GROUND_PRESSURED and GROUND_BROKEN are the two ends of _groundGradient, which
        /// UpdateCable samples by tension when it is non-zero.
        /// </summary>
        private static Color32 GROUND_ACTIVE = new Color32(57, 228, 226, 43);
        private static Color32 GROUND_INACTIVE = new Color32(55, 46, 76, 43);
        private static Color32 GROUND_PRESSURED = new Color32(225, 152, 103, 43);
        private static Color32 GROUND_BROKEN = new Color32(255, 80, 80, 255);

        private static Color32 CABLE_OUTLINE_OFF_COLOUR = new Color32(74, 62, 86, 255);
        private static Color32 CABLE_OUTLINE_COLOUR = new Color32(255, 255, 255, 43);
        /// <summary>
        /// CABLE_ACTIVE is used when tension is exactly zero; CABLE_PRESSURED and CABLE_BROKEN are
        /// the ends of _cableGradient for every other tension.
        /// </summary>
        private static Color32 CABLE_ACTIVE = new Color32(0, 223, 255, 255);
        private static Color32 CABLE_PRESSURED = new Color32(252, 250, 150, 255);
        private static Color32 CABLE_BROKEN = new Color32(255, 80, 80, 255);

        /// <summary>
        /// Consumer size keys, matched against the hash code of a consumer's Data.Type the same way
        /// as the cable keys; a consumer matching none ends up with a base scale of 0.
        /// </summary>
        private static int HOUSE_SMALL_TYPE = EntityType.CONSUMER.GetHashCode() + EntityType.SMALL.GetHashCode();
        private static int HOUSE_MEDIUM_TYPE = EntityType.CONSUMER.GetHashCode() + EntityType.MEDIUM.GetHashCode();
        private static int HOUSE_LARGE_TYPE = EntityType.CONSUMER.GetHashCode() + EntityType.LARGE.GetHashCode();

        /// <summary>
        /// Base disc scale per consumer size, before it is enlarged by the consumer's Consumption.
        /// </summary>
        private const float HOUSE_SMALL_SCALE = 1f;
        private const float HOUSE_MEDIUM_SCALE = 1.25f;
        private const float HOUSE_LARGE_SCALE = 1.5f;

        /// <summary>
        /// PULSE_MIN_DURATION is the length of each half of the grow-then-shrink scale tween in
        /// AnimatePulse.
        /// </summary>
        private const float PULSE_MIN_DURATION = 0.15f;
        private const float PULSE_MAX_DURATION = 1f;

        /// <summary>
        /// Shared by every instance and filled once by SetupPrefab. UpdateCable and SetPulseColour
        /// read _cableGradient, so SetupPrefab must have run on some instance before the first
        /// non-zero tension is drawn.
        /// </summary>
        private static Gradient _groundGradient;
		private static Gradient _cableGradient;
        /// <summary>
        /// Stored together with the gradients; KillPulse uses it to hand a pulse back to
        /// linePulseManager.
        /// </summary>
        private static ModuleRefs _modules;

        public ICircuitEntityBehaviour entity;
        /// <summary>
        /// Index of the mesh variant currently applied, or -1 for none. SetMeshData ignores a
        /// repeated index, and the values 3, 6, 9 and 12 select the corner stream mesh and the
        /// corner pulse path.
        /// </summary>
        public int meshIndex = -1;

        /// <summary>
        /// All three dictionaries are keyed by (int)PowerVizType. _meshes holds the meshes attached
        /// to each child so they can be destroyed when replaced, and _colours keeps one Color32
        /// buffer per mesh so recolouring does not allocate each time.
        /// </summary>
        private Dictionary<int, GameObject> _children;
        private Dictionary<int, Mesh> _meshes;
        private Dictionary<int, Color32[]> _colours;
        private Grid _grid;

        /// <summary>
        /// Initialise sets at most one of these, depending on the entity kind; producers set
        /// neither.
        /// </summary>
        private CableBehaviour _cable;
        private ConsumerBehaviour _house;
        private bool _isInitialised = false;

        /// <summary>
        /// Last-seen values used for change detection. The null snapshot and -1 values mean nothing
        /// has been recorded yet, so the first update always runs in full.
        /// </summary>
        private Data _prevData;
        private float _prevCableTension = -1;
        private float _prevCableCurrent = -1;
        private float _prevConsumption = -1;
        private float _prevActualConsumption = -1;

        /// <summary>
        /// Outline width fraction for the current cable tier, set in SetCableMeshData and used for
        /// the outline meshes only.
        /// </summary>
        private float _cableScale;

        //Cable Pulsing
        private Tweener _currentTweenMove;
        /// <summary>
        /// State of the pulse currently running on this item, cleared when it completes or is
        /// killed. While it is set, UpdateCable recolours its mesh together with the cable.
        /// </summary>
        private Tweener _currentTweenScale;
        private PulseData _currentPulseData;

        #region Setup
		/// <summary>
		/// Stores the module refs and builds both gradients only while _groundGradient is still
		/// null. The first call therefore sets _modules for all instances, and later calls change
		/// nothing. Each gradient runs from its pressured colour at 0 to its broken colour at 1.
		/// </summary>
		public void SetupPrefab(ModuleRefs modules)
		{
            if(_groundGradient == null)
            {
                _modules = modules;

                _groundGradient = GradientUtil.Create().SetColor(GROUND_PRESSURED, 0f).SetColor(GROUND_BROKEN, 1f).gradient;
                _cableGradient = GradientUtil.Create().SetColor(CABLE_PRESSURED, 0f).SetColor(CABLE_BROKEN, 1f).gradient;
            }
        }

        /// <summary>
        /// Creates the three dictionaries and one empty child per PowerVizType, then marks the
        /// instance initialised. A second call returns at once, so the children are created only
        /// once per component.
        /// </summary>
        public void Setup() {
            if(_isInitialised)
            {
                return;
            }

            _isInitialised = true;

            _children = new Dictionary<int, GameObject>();
            _meshes = new Dictionary<int, Mesh>();
            _colours = new Dictionary<int, Color32[]>();

            // GetNames and GetValues list the members in the same order, so types[i] is the name
            // of values[i].
            string[] types = Enum.GetNames(typeof(PowerVizType));
            PowerVizType[] values = (PowerVizType[])Enum.GetValues(typeof(PowerVizType));
            for (int i = 0; i < types.Length; i++)
            {
                GameObject newGO = new GameObject();
                newGO.name = types[i];
                newGO.transform.parent = transform;
                newGO.transform.position = Vector3.zero;
                newGO.transform.localEulerAngles = Vector3.zero;
                newGO.transform.localScale = Vector3.one;

                _children.Add((int)values[i], newGO);
            }
        }

        /// <summary>
        /// Builds the starting meshes for one entity kind. A producer gets a ground quad. A
        /// consumer gets a dotted outline and a stream disc sized by type and consumption. A cable
        /// gets a ground quad, a tier-sized outline disc and a stream disc at the large diameter.
        /// The grid is kept for later mesh sizes, and the ground starts in the broken colour until
        /// an update recolours it.
        /// </summary>
        public void Initialise(Grid grid, IGameEntityBehaviour entity)
        {
            _grid = grid;

            // Building setup
            if(entity is IProducer)
            {
                // Width and height of -1 make CreateSimpleMesh use one full grid cell.
                CreateMesh(PowerVizType.Ground, MeshType.ScriptedMesh, -1, -1, 0, 0);
                SetMeshColour(PowerVizType.Ground, GROUND_BROKEN);

                _children[(int)PowerVizType.Ground].SetActive(true);
            } else if(entity is IConsumer)
            {
                _house = (ConsumerBehaviour)entity;
                int houseType = _house.Data.Type.GetHashCode();
                // Example: a medium consumer with Consumption 200 gets 1.25 × (1 + 200/200) = 2.5.
                float baseScale = houseType == HOUSE_SMALL_TYPE ? HOUSE_SMALL_SCALE : (houseType == HOUSE_MEDIUM_TYPE ? HOUSE_MEDIUM_SCALE : (houseType == HOUSE_LARGE_TYPE ? HOUSE_LARGE_SCALE : 0));
                baseScale *= (1f + _house.Data.Consumption / 200);

                // DottedCircle is sized through the child's localScale X and Z rather than through
                // its geometry, so UpdateHouse can rescale the outline without rebuilding it.
                CreateMesh(PowerVizType.BuildingOutline, MeshType.DottedCircle, baseScale, baseScale);
                _children[(int)PowerVizType.BuildingOutline].SetActive(true);

                // The stream disc is built with diameter baseScale, the same factor as the
                // outline, and UpdateHouse later scales it by the supplied fraction.
                CreateMesh(PowerVizType.BuildingStream, MeshType.Circle, baseScale, baseScale);
                SetMeshColour(PowerVizType.BuildingStream, CABLE_ACTIVE);
            } else if (entity is CableBehaviour)
            {
                _cable = (CableBehaviour)entity;
                CreateMesh(PowerVizType.Ground, MeshType.ScriptedMesh, -1, -1, 0, 0);
                SetMeshColour(PowerVizType.Ground, GROUND_BROKEN);

                _children[(int)PowerVizType.Ground].SetActive(true);

				int cableType = _cable.Data.Type.GetHashCode();
				// Outline disc diameter by tier: about 0.433 for small, 0.617 for medium and 0.8
				// for large.
				float baseScale = cableType == CABLE_SMALL_TYPE ? CABLE_BUILDING_MIN_SCALE + CABLE_BUILDING_INCREMENT : (cableType == CABLE_MEDIUM_TYPE ? CABLE_BUILDING_MIN_SCALE + CABLE_BUILDING_INCREMENT * 2 : (cableType == CABLE_LARGE_TYPE ? CABLE_BUILDING_LARGE_SCALE : 0));

                CreateMesh(PowerVizType.BuildingOutline, MeshType.Circle, baseScale, baseScale);
                SetMeshColour(PowerVizType.BuildingOutline, CABLE_OUTLINE_OFF_COLOUR);
                _children[(int)PowerVizType.BuildingOutline].SetActive(true);

                // The stream disc is always built at the large diameter. UpdateCable scales it to
                // between 0.25/0.8 = 0.3125 and 1, so a full small cable and a large cable share
                // one mesh.
                CreateMesh(PowerVizType.BuildingStream, MeshType.Circle, CABLE_BUILDING_LARGE_SCALE, CABLE_BUILDING_LARGE_SCALE);
            } 
        }
        #endregion Setup
        #region Update
        /// <summary>
        /// Recolours and resizes a cable's overlay. It returns early when the on, connected and
        /// disrupted flags, the tension and the current all match the previous call. Needs
        /// Initialise with a cable beforehand; SetMeshColour quietly skips types whose mesh has not
        /// been built yet.
        /// </summary>
        public void UpdateCable(CableDefinition data)
		{
            if(_prevData != null)
            {
                Data prev = _prevData;

                // Tension and current are compared exactly, so any change, however small, triggers
                // a full refresh.
                if(_cable.Data.On == prev.On && _cable.isConnected == prev.isConnected && _cable.isDisrupted == prev.isDisrupted && _prevCableTension == _cable.LoadTension.Tension && _prevCableCurrent == _cable.Current)
                {
                    return;
                }
            }

            // Three states. Not connected greys everything and drops the pulse. Connected but
            // disrupted greys the outlines and hides the streams. Connected and intact sizes the
            // streams by current and colours them by tension.
            if(_cable.isConnected)
            {
                if (_cable.isDisrupted)
                {
                    // While disrupted, the ground shows the inactive colour if the cable is
                    // switched on and the broken colour if it is off.
                    SetMeshColour(PowerVizType.Ground, _cable.Data.On ? GROUND_INACTIVE : GROUND_BROKEN);
                    SetMeshColour(PowerVizType.CableOutline, CABLE_OUTLINE_OFF_COLOUR);
                    SetMeshColour(PowerVizType.BuildingOutline, CABLE_OUTLINE_OFF_COLOUR);
                    _children[(int)PowerVizType.CableStream].SetActive(false);
                    _children[(int)PowerVizType.BuildingStream].SetActive(false);
                } else
                {
                    // Set cable and building scale depending on cable current capacity
                    if (_cable.Current > 0.01f)
                    {
                        // The scale is the smaller of maxCapacity/90, Current/90 and 1, so the
                        // stream never looks fuller than the cable's capacity allows or than full
                        // width.
                        float maxCap = _cable.Data.maxCapacity / 90;
                        float scale = Mathf.Min(maxCap, (_cable.Current / 90));
                        scale = Mathf.Min(scale, 1f);

                        //Round corners max to half cell
                        if (meshIndex == 3 || meshIndex == 6 || meshIndex == 12 || meshIndex == 9)
                        {
                            if (_meshes.ContainsKey((int)PowerVizType.CableStream))
                            {
                                Mesh previousMesh = _meshes[(int)PowerVizType.CableStream];

                                Destroy(previousMesh);
                                _meshes.Remove((int)PowerVizType.CableStream);
                            }
                            // Example on a unit cell at scale 1: width 0.5, corner 0.125, height
                            // 0.625 and offset 0.1875, giving a 0.25-wide L from the cell edge
                            // through the centre.
                            float meshWidth = _grid.CellWidth * CABLE_LARGE_SCALE * 2 * scale;
                            float cableCorner = meshWidth * 0.25f;

                            // The half-cell length plus half the strip thickness makes the L reach
                            // from the cell edge to the far side of the centre strip.
                            float meshHeight = _grid.CellHeight * 0.5f + cableCorner;
                            float offsetY = meshHeight * 0.5f - cableCorner;
                            Mesh newMesh = CreateCornerMesh(meshWidth, meshHeight, offsetY, -offsetY);

                            AddMesh(PowerVizType.CableStream, newMesh);
                            _meshes.Add((int)PowerVizType.CableStream, newMesh);
                        } else
                            GOAssembler.Modify(_children[(int)PowerVizType.CableStream]).SetScale(new Vector3(scale, 1, 1));

                        // Maps scale from 0..1 onto 0.25..0.8 and then divides by 0.8, because the
                        // disc mesh was built at diameter 0.8. Example: scale 0.5 gives 0.525 /
                        // 0.8 ≈ 0.656.
                        float cableBuildingScale = CABLE_BUILDING_MIN_SCALE + (CABLE_BUILDING_LARGE_SCALE - CABLE_BUILDING_MIN_SCALE) * scale;

                        //If the scale is the same as the large cable, we want it to scale just as much
                        cableBuildingScale /= CABLE_BUILDING_LARGE_SCALE;

                        GOAssembler.Modify(_children[(int)PowerVizType.BuildingStream]).SetScale(Vector3.one * (cableBuildingScale));

                        _children[(int)PowerVizType.CableStream].SetActive(true);
                        _children[(int)PowerVizType.BuildingStream].SetActive(true);
                    } else
                    {
                        // A pulse in flight on a cable with no current is stopped and returned to
                        // the pulse manager.
                        KillPulse();

                        // If no cable current, kill the mesh
                        _children[(int)PowerVizType.CableStream].SetActive(false);
                        _children[(int)PowerVizType.BuildingStream].SetActive(false);
                    }

                    // Zero tension uses the fixed active colours. Any other tension samples both
                    // gradients, which run from pressured at 0 to broken at 1.
                    if (_cable.LoadTension.Tension == 0)
                    {
                        SetMeshColour(PowerVizType.Ground, GROUND_ACTIVE);
                        if (_meshes.ContainsKey((int)PowerVizType.CableStream))
                            SetMeshColour(PowerVizType.CableStream, CABLE_ACTIVE);
                        SetMeshColour(PowerVizType.BuildingStream, CABLE_ACTIVE);

						// The running pulse is recoloured too, so it matches the cable it travels
						// along.
						if(_currentPulseData != null)
						{
							SetMeshColour(_currentPulseData.pulseMesh, CABLE_ACTIVE);
						}
					}
                    else
                    {
                        Color32 cableColour = _cableGradient.Evaluate(_cable.LoadTension.Tension);
                        SetMeshColour(PowerVizType.Ground, _groundGradient.Evaluate(_cable.LoadTension.Tension));
                        if (_meshes.ContainsKey((int)PowerVizType.CableStream))
                            SetMeshColour(PowerVizType.CableStream, cableColour);
                        SetMeshColour(PowerVizType.BuildingStream, cableColour);

						if(_currentPulseData != null)
						{
							SetMeshColour(_currentPulseData.pulseMesh, cableColour);
						}
					}
                    // When intact, both outlines get the light outline colour whether or not
                    // current flows.
                    SetMeshColour(PowerVizType.CableOutline, CABLE_OUTLINE_COLOUR);
                    SetMeshColour(PowerVizType.BuildingOutline, CABLE_OUTLINE_COLOUR);
                }
            } else
            {
                KillPulse();

                // If not connected, disable all other children but ground outline
                _children[(int)PowerVizType.CableStream].SetActive(false);
                _children[(int)PowerVizType.BuildingStream].SetActive(false);
                // When not connected, the ground shows the inactive colour whatever the cable's on
                // flag is.
                SetMeshColour(PowerVizType.Ground, GROUND_INACTIVE);
                SetMeshColour(PowerVizType.CableOutline, CABLE_OUTLINE_OFF_COLOUR);
                SetMeshColour(PowerVizType.BuildingOutline, CABLE_OUTLINE_OFF_COLOUR);
            }

            // The state is recorded after it has been applied, on every path that gets here, so
            // the next call compares against what is now drawn.
            _prevData = new Data() { isConnected = _cable.isConnected, isDisrupted = _cable.isDisrupted, On = _cable.Data.On };
            _prevCableTension = _cable.LoadTension.Tension;
            _prevCableCurrent = _cable.Current;
        }

        /// <summary>
        /// Updates a consumer's overlay. When Consumption has changed since a recorded previous
        /// call, the outline is rescaled and the stream disc rebuilt at the new base size. Then the
        /// stream is scaled by ActualConsumption / Consumption if the house is on and connected,
        /// and hidden otherwise. On the first call, with no snapshot, only the supply part runs.
        /// </summary>
        public void UpdateHouse(ConsumerBehaviour house)
        {
            if (_prevData != null)
            {
                Data prev = _prevData;

                // The call is skipped entirely when the flags and both consumption values are
                // unchanged.
                if (_house.Data.On == prev.On && _house.isConnected == prev.isConnected && _house.isDisrupted == prev.isDisrupted && _house.Data.Consumption == _prevConsumption && _prevActualConsumption == _house.ActualConsumption)
                {
                    return;
                }

                if (_house.Data.Consumption != _prevConsumption)
                {
                    // Zero consumption hides the outline; the stream is hidden further down by the
                    // Consumption <= 0 check.
                    if (_house.Data.Consumption == 0)
                    {
                        _children[(int)PowerVizType.BuildingOutline].SetActive(false);
                    }
                    else
                    {
                        GameObject outlineGO = _children[(int)PowerVizType.BuildingOutline];

                        int houseType = _house.Data.Type.GetHashCode();
                        float baseScale = houseType == HOUSE_SMALL_TYPE ? HOUSE_SMALL_SCALE : (houseType == HOUSE_MEDIUM_TYPE ? HOUSE_MEDIUM_SCALE : (houseType == HOUSE_LARGE_TYPE ? HOUSE_LARGE_SCALE : 0));
                        baseScale *= (1f + _house.Data.Consumption / 200);

                        // Only X and Z change, and the child's current Y scale is kept.
                        outlineGO.transform.localScale = new Vector3(baseScale, outlineGO.transform.localScale.y, baseScale);

                        _children[(int)PowerVizType.BuildingOutline].SetActive(true);

                        // The old disc is destroyed and removed first, because CreateMesh adds to
                        // _meshes with Dictionary.Add, which throws on an existing key.
                        if (_meshes.ContainsKey((int)PowerVizType.BuildingStream))
                        {
                            Mesh previousMesh = _meshes[(int)PowerVizType.BuildingStream];

                            Destroy(previousMesh);
                            _meshes.Remove((int)PowerVizType.BuildingStream);
                        }

                        CreateMesh(PowerVizType.BuildingStream, MeshType.Circle, baseScale, baseScale);
                        SetMeshColour(PowerVizType.BuildingStream, CABLE_ACTIVE);
                    }
                }
            }

                // Set building scale depending on actual consumption
                if (house.Data.On && house.isConnected)
            {
                // Also prevents division by zero in the ratio below.
                if(_house.ActualConsumption <= 0 || _house.Data.Consumption <= 0)
                {
                    _children[(int)PowerVizType.BuildingStream].SetActive(false);
                } else
                {
                    // The fraction of demand actually supplied. Example: ActualConsumption equal
                    // to Consumption gives 1, the disc's built size.
                    float scale = _house.ActualConsumption / _house.Data.Consumption;

                    GOAssembler.Modify(_children[(int)PowerVizType.BuildingStream]).SetScale(new Vector3(scale, 1, scale));

                    _children[(int)PowerVizType.BuildingStream].SetActive(true);
                }
            } else
            {
                // If not supplied, hide the stream mesh
                _children[(int)PowerVizType.BuildingStream].SetActive(false);
            }

            // Snapshot for the next call's change check.
            _prevData = new Data() { isConnected = _house.isConnected, isDisrupted = _house.isDisrupted, On = _house.Data.On };
            _prevConsumption = _house.Data.Consumption;
            _prevActualConsumption = _house.ActualConsumption;
        }

        /// <summary>
        /// Colours a producer's ground quad from its on flag and the frequency status of its
        /// circuit. It runs in full on every call, with no change detection. When on, an unbalanced
        /// status gives the broken colour; otherwise the active colour is used, made opaque while
        /// ProductionPercentage is non-zero. When off, the ground gets the inactive colour.
        /// </summary>
        public void UpdatePlant(ProducerDefinition data)
        {
            CircuitData circuit = data.Owner.Modules.circuitMonitor.GetCircuit(data.Owner);

            // A producer without a circuit gets the status enum's value 0 instead of a lookup;
            // when on, only NoData and Balanced count as healthy.
            HzMonitor.HzBalanceStatus status = circuit == null ? 0 : HzMonitor.GetStatus(circuit.Hz);

            if (data.On)
            {
                if (status != HzMonitor.HzBalanceStatus.NoData && status != HzMonitor.HzBalanceStatus.Balanced)
                    SetMeshColour(PowerVizType.Ground, GROUND_BROKEN);
                else
                {
                    if(data.ProductionPercentage == 0) { 
                        SetMeshColour(PowerVizType.Ground, GROUND_ACTIVE);
                    } else
                    {
                        Color32 progressColour = GROUND_ACTIVE;
                        // Same hue as GROUND_ACTIVE, with alpha raised from 43 to 255.
                        progressColour.a = 255;
                        SetMeshColour(PowerVizType.Ground, progressColour);
                    }
                }
            }
            else if (!data.On)
            {
                SetMeshColour(PowerVizType.Ground, GROUND_INACTIVE);
            }
        }
        #endregion Update
        #region Mesh
        /// <summary>
        /// Applies a mesh variant for this cell and ignores a repeated index. The index is recorded
        /// for every entity, but only cables rebuild meshes from it.
        /// </summary>
        public void SetMeshData(int index, string meshName, float meshRotation)
        {
            if (meshIndex == index)
                return;

            meshIndex = index;

            if (_cable != null)
            {
                SetCableMeshData(meshName, meshRotation);
                return;
            }
        }

        /// <summary>
        /// Discards the old outline and stream meshes, rotates the whole item about Y, picks the
        /// outline width for the cable tier, then builds meshes for the variant name. NoMesh and
        /// unknown names build nothing; the outline child is still activated, and its recolour does
        /// nothing without a mesh.
        /// </summary>
        private void SetCableMeshData(string meshName, float meshRotation)
        {
            if (_meshes.ContainsKey((int)PowerVizType.CableOutline))
            {
                //Destroy the previous mesh if there is one
                Mesh previousMesh = _meshes[(int)PowerVizType.CableOutline];

                Destroy(previousMesh);
                _meshes.Remove((int)PowerVizType.CableOutline);
            }

            if (_meshes.ContainsKey((int)PowerVizType.CableStream))
            {
                //Destroy the previous mesh if there is one
                Mesh previousMesh = _meshes[(int)PowerVizType.CableStream];

                Destroy(previousMesh);
                _meshes.Remove((int)PowerVizType.CableStream);
            }

            // The rotation applies to the whole item, so the ground and building discs turn with
            // the cable variant.
            GOAssembler.Modify(gameObject).SetRotation(0f, meshRotation, 0f, true);

            int cableType = _cable.Data.Type.GetHashCode();
            // Example with CellWidth 1: small outlines are about 0.083 wide, medium about 0.167
            // and large 0.25.
            _cableScale = cableType == CABLE_SMALL_TYPE ? CABLE_LARGE_SCALE / 3 : (cableType == CABLE_MEDIUM_TYPE ? CABLE_LARGE_SCALE / 1.5f : (cableType == CABLE_LARGE_TYPE ? CABLE_LARGE_SCALE : 0));

            if (meshName == "FlowHalf")
            {
                // FlowHalf builds half-cell quads shifted a quarter cell toward -Z, so they run
                // from the cell centre to one edge; the stream starts hidden.
                CreateMesh(PowerVizType.CableOutline, MeshType.ScriptedMesh, _grid.CellWidth * _cableScale, _grid.CellHeight * 0.5f, 0, -_grid.CellHeight * 0.25f);
				CreateMesh(PowerVizType.CableStream, MeshType.ScriptedMesh, _grid.CellWidth * CABLE_LARGE_SCALE, (_grid.CellHeight * 0.5f), 0, -_grid.CellHeight * 0.25f);

				GOAssembler.Modify(_children[(int)PowerVizType.CableStream]).SetActive(false);
			}
			else if(meshName == "FlowFull")
            {
                // FlowFull builds quads spanning the whole cell length; the stream is built at
                // full width, and UpdateCable narrows it through its X scale.
                CreateMesh(PowerVizType.CableOutline, MeshType.ScriptedMesh, _grid.CellWidth * _cableScale, _grid.CellHeight);
                CreateMesh(PowerVizType.CableStream, MeshType.ScriptedMesh, _grid.CellWidth * CABLE_LARGE_SCALE, (_grid.CellHeight));
            } else if(meshName == "FlowTurn")
            {
                // FlowTurn builds only the outline here. The stream child is reset and hidden, and
                // UpdateCable builds its corner mesh when meshIndex is 3, 6, 9 or 12. Example for
                // a small cable on a unit cell: width ≈ 0.167, corner ≈ 0.042, height ≈ 0.542,
                // offset ≈ 0.229.
                float meshWidth = _grid.CellWidth * _cableScale * 2;
                float cableCorner = meshWidth * 0.25f;

                float meshHeight = _grid.CellHeight * 0.5f + cableCorner;
                float offsetY = meshHeight * 0.5f - cableCorner;
                Mesh newMesh = CreateCornerMesh(meshWidth, meshHeight, offsetY, -offsetY);

                AddMesh(PowerVizType.CableOutline, newMesh);
                _meshes.Add((int)PowerVizType.CableOutline, newMesh);

                GOAssembler.Modify(_children[(int)PowerVizType.CableStream]).SetScale(Vector3.one).SetActive(false);
            } else if(meshName == "NoMesh")
            {
            }

            SetMeshColour(PowerVizType.CableOutline, CABLE_OUTLINE_OFF_COLOUR);
            _children[(int)PowerVizType.CableOutline].SetActive(true);
        }

        /// <summary>
        /// Paints every vertex of the mesh stored for vizType one colour. It reuses the cached
        /// buffer while its length matches the vertex count and allocates a new one otherwise. It
        /// does nothing if that type has no mesh yet.
        /// </summary>
        private void SetMeshColour(PowerVizType vizType, Color32 colour)
        {
            Mesh mesh;
            Color32[] meshColours;

            if (!_meshes.TryGetValue((int)vizType, out mesh))
            {
                return;
            }

            int vertexCount = mesh.vertexCount;

            if (_colours.TryGetValue((int)vizType, out meshColours))
            {
                if (meshColours.Length != vertexCount)
                {
                    meshColours = new Color32[vertexCount];
                    _colours[(int)vizType] = meshColours;
                }
            }
            else
            {
                meshColours = new Color32[vertexCount];
                _colours.Add((int)vizType, meshColours);
            }

            if (meshColours != null)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    meshColours[i] = colour;
                }

                _colours[(int)vizType] = meshColours;
                mesh.colors32 = meshColours;
            }
        }

        /// <summary>
        /// Static variant for meshes not tracked in _meshes, such as pulse discs; it allocates a
        /// fresh buffer on every call.
        /// </summary>
        private static void SetMeshColour(Mesh mesh, Color32 colour)
        {
            Color32[] meshColours = new Color32[mesh.vertices.Length];

            if (meshColours != null)
            {
                int vertexCount = meshColours.Length;

                for (int i = 0; i < vertexCount; i++)
                {
                    meshColours[i] = colour;
                }

                if (mesh != null)
                {
                    mesh.colors32 = meshColours;
                }
            }
        }

        /// <summary>
        /// Builds the mesh for vizType, attaches it to that child with its material and records it
        /// in _meshes, so that key must not be present already. A width or height of -1 means one
        /// grid cell for quads and circles, and leaves that axis's scale at 1 for the dotted
        /// circle.
        /// </summary>
        private void CreateMesh(PowerVizType vizType, MeshType meshType, float width = -1, float height = -1, float offsetX = 0, float offsetY = 0)
        {
            GameObject parent = _children[(int)vizType];
            Mesh mesh = null;

            bool modScale = false;
            switch (meshType)
            {
                case MeshType.Circle:
                    modScale = false;
                    mesh = CreateCircleMesh(width == -1 ? _grid.CellWidth : width, 20);
                    break;
                case MeshType.DottedCircle:
                    modScale = true;
                    // A shared loaded asset, which is why Reset leaves it alone when destroying
                    // meshes.
                    mesh = ResourceManager.LoadMesh("DottedLine");
                    break;
                case MeshType.ScriptedMesh:
                    mesh = CreateSimpleMesh(width == -1 ? _grid.CellWidth : width, height == -1 ? _grid.CellHeight : height, offsetX, offsetY);
                    break;
                default:
                    break;
            }

            if (modScale)
                parent.transform.localScale = new Vector3(width == -1 ? 1 : width, parent.transform.localScale.y, height == -1 ? 1 : height);

            AddMesh(vizType, mesh);
            _meshes.Add((int)vizType, mesh);
        }

        /// <summary>
        /// Attaches the mesh to the child for type, using a material named VertexColorAlpha plus a
        /// number per type. The numbers rise from ground 2550 through building stream 2600,
        /// building outline 2650 and cable outline 2700 up to cable stream 2750. Pulses use 2775,
        /// set in CreateMesh(PulseData).
        /// </summary>
        private void AddMesh(PowerVizType type, Mesh mesh)
        {
            string material = "VertexColorAlpha";

            int renderQueue = -1;

            switch (type)
            {
                case PowerVizType.BuildingOutline:
                    renderQueue = 2650;
                    break;
                case PowerVizType.BuildingStream:
                    renderQueue = 2600;
                    break;
                case PowerVizType.CableOutline:
                    renderQueue = 2700;
                    break;
                case PowerVizType.CableStream:
                    renderQueue = 2750;
                    break;
                case PowerVizType.Ground:
                    renderQueue = 2550;
                    break;
                default:
                    break;
            }

            if (renderQueue != -1)
                material += renderQueue;

            GOAssembler.Modify(_children[(int)type])
                .SetMesh(mesh)
                .SetMaterial(ResourceManager.LoadMaterial(material), true, UnityEngine.Rendering.ShadowCastingMode.On);
        }

        /// <summary>
        /// Flat quad at y = 0.01 in the XZ plane, with width along X and height along Z, centred on
        /// (offsetX, offsetY) and split into the two triangles 0-1-2 and 0-2-3.
        /// </summary>
        private Mesh CreateSimpleMesh(float width, float height, float offsetX = 0, float offsetY = 0, string name = "ScriptedMesh")
        {
            width /= 2;
            height /= 2;

            Mesh mesh = new Mesh();

            mesh.name = name;
            mesh.vertices = new Vector3[] {
                    new Vector3(width + offsetX, 0.01f, -height + offsetY),
                    new Vector3(-width + offsetX, 0.01f, -height + offsetY),
                    new Vector3(-width + offsetX, 0.01f, height + offsetY),
                    new Vector3(width + offsetX, 0.01f, height + offsetY)
                };
            mesh.uv = new Vector2[] {
                new Vector2(0f, 0f),
                new Vector2(0f, 1f),
                new Vector2(1f, 1f),
                new Vector2(1f, 0f)
            };
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Flat L-shaped mesh of six triangles at y = 0.01. The half height is the half-extent on
        /// both X and Z, so the outer square is height × height, and the strip is width/2 thick
        /// along its -X and +Z sides. Example: width 0.5, height 0.625 and offsets (0.1875,
        /// -0.1875) cover x -0.125..0.125 from z -0.5 up, then turn to run to x 0.5 between z
        /// -0.125 and 0.125.
        /// </summary>
        private Mesh CreateCornerMesh(float width, float height, float offsetX = 0, float offsetY = 0, string name = "ScriptedMesh")
        {
            width /= 2;
            height /= 2;

            Mesh mesh = new Mesh();

            mesh.name = name;
            mesh.vertices = new Vector3[] {
                    new Vector3(-height + offsetX, 0.01f, -height + offsetY),
                    new Vector3(-height + offsetX, 0.01f, height - width + offsetY),
                    new Vector3(-height + offsetX, 0.01f, height + offsetY),
                    new Vector3(-height + width + offsetX, 0.01f, height + offsetY),
                    new Vector3(height + offsetX, 0.01f, height + offsetY),
                    new Vector3(height + offsetX, 0.01f, height - width + offsetY),
                    new Vector3(-height + width + offsetX, 0.01f, height - width + offsetY),
                    new Vector3(-height + width + offsetX, 0.01f, -height + offsetY)
                };
            // In UV space the strip edge falls at ratio = width/height, which matches the strip's
            // share of the square.
            float ratio = width / height;
            mesh.uv = new Vector2[] {
                new Vector2(0f, 0f),
                new Vector2(0, 1 - ratio),
                new Vector2(0f, 1f),
                new Vector2(ratio, 1f),
                new Vector2(1f, 1f),
                new Vector2(1f, 1 - ratio),
                new Vector2(ratio, 1 - ratio),
                new Vector2(ratio, 0f),
            };
            mesh.triangles = new int[] {
                0, 1, 6,
                6, 7, 0,
                1, 2, 3,
                3, 6, 1,
                3, 4, 6,
                4, 5, 6 };
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Triangle fan in the XZ plane at y = 0, centred on the origin; each new rim point is the
        /// last one rotated by 360/numOfPoints degrees about Y. With 20 points the loop adds 19 rim
        /// vertices, giving 22 vertices and 20 triangles, and the last rim point lands back on the
        /// first.
        /// </summary>
        private static Mesh CreateCircleMesh(float diameter, int numOfPoints)
        {
            float radius = diameter / 2;

            float deg = 360f / numOfPoints;

            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();

            Quaternion rotation = Quaternion.Euler(0, deg, 0);

            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(0, 0, radius));
            vertices.Add(rotation * vertices[1]);
            triangles.Add(0);
            triangles.Add(1);
            triangles.Add(2);

            for (int i = 0; i < numOfPoints - 1; i++)
            {
                triangles.Add(0);
                triangles.Add(vertices.Count - 1);
                triangles.Add(vertices.Count);
                vertices.Add(rotation * vertices[vertices.Count - 1]);
            }

            Mesh mesh = new Mesh();

            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();

            mesh.RecalculateNormals();

            return mesh;
        }
        #endregion Mesh
        #region AnimatePulses
        /// <summary>
        /// Prepares a pulse object: it gives it a disc mesh if it has none and places it at the
        /// source entity's position, just above the ground at y 0.0005.
        /// </summary>
        public void SetupPulseGO(PulseData data, ICircuitEntityBehaviour sourceEntity)
        {
            CreateMesh(data);

            GameObject entityGO = sourceEntity.GetGameObject();
            Vector3 pos = entityGO.transform.position;
            pos.y = 0.0005f;

            GOAssembler.Modify(data.pulseGO).SetPosition(pos, false);
        }

        /// <summary>
        /// Builds the pulse disc once per PulseData, at the large building diameter 0.8 and in the
        /// active colour; later calls for the same data return at once.
        /// </summary>
        public void CreateMesh(PulseData data)
        {
            if (data.pulseMesh != null)
                return;

            Mesh newMesh = CreateCircleMesh(CABLE_BUILDING_LARGE_SCALE, 20);

            SetMeshColour(newMesh, CABLE_ACTIVE);

            string material = "VertexColorAlpha2775";

            GOAssembler.Modify(data.pulseGO).SetMesh(newMesh).SetMaterial(ResourceManager.LoadMaterial(material), true, UnityEngine.Rendering.ShadowCastingMode.On);

            data.pulseMesh = newMesh;
        }

        /// <summary>
        /// First leg of a pulse. The target is this item's position minus half the vector from the
        /// current node's object to the cable. Example: node at (0,0,0) and cable and this item at
        /// (1,0,0) give (0.5,0,0). The pulse moves there linearly in 0.5 s before time scaling,
        /// then AnimatePulseComplete runs the callback.
        /// </summary>
        public void AnimatePulseFromStart(PulseData data, Action<PulseData> callback)
        {
            _currentPulseData = data;
			GameObject entityGO = data.currentNode.Value.GetGameObject();
            CableBehaviour cable = data.currentCable;
            GameObject pulseGO = data.pulseGO;

            SetPulseColour(cable);

            //Find direction between, and offset by half a grid cell
            float centerX = cable.transform.position.x - entityGO.transform.position.x;
            float centerZ = cable.transform.position.z - entityGO.transform.position.z;

            Vector3 targetPos = transform.position;
            targetPos.x -= (centerX * 0.5f);
            targetPos.z -= (centerZ * 0.5f);

            // DOKill stops any tween still running on the pulse's transform before new ones start.
            pulseGO.transform.DOKill();

            float maxCap = cable.Data.maxCapacity / 90;
            // Same capacity- and current-limited scale as in UpdateCable, so the pulse matches the
            // building stream disc.
            float scale = Mathf.Min(maxCap, (cable.Current / 90));
            scale = Mathf.Min(scale, 1);

            float cableBuildingScale = CABLE_BUILDING_MIN_SCALE + (CABLE_BUILDING_LARGE_SCALE - CABLE_BUILDING_MIN_SCALE) * scale;

            //If the scale is the same as the large cable, we want it to scale just as much
            cableBuildingScale /= CABLE_BUILDING_LARGE_SCALE;

            Vector3 pulseTargetScale = (Vector3.one * (cableBuildingScale));

			// The pulse starts invisible at scale zero.
			GOAssembler.Modify(data.pulseGO).SetScale(Vector3.zero);

			_currentTweenMove = data.pulseGO.transform.DOMove(targetPos, 0.5f).OnComplete(() =>
			{
				AnimatePulseComplete(data, callback);
			}).SetEase(Ease.Linear);
			// The scale grows from zero to 70% of the target during the last 0.1 s of the 0.5 s
			// move, before the time scale speeds both up.
			_currentTweenScale = data.pulseGO.transform.DOScale((pulseTargetScale * CABLE_PULSE_MOVE_SCALE), 0.1f).SetDelay(0.4f).SetEase(Ease.InQuad);

			UpdateTweenTimeScale(cable.Current, cable.LoadTension.Tension);
		}

        /// <summary>
        /// Middle leg across a cable cell, from the cable's position to the point halfway toward
        /// the next node, over one second before time scaling. currentNode.Next must exist. Corner
        /// cells use a two-point linear DOPath instead of DOMove. The size is taken from _cable,
        /// the cable this item was initialised with.
        /// </summary>
        public void AnimatePulse(PulseData data, Action<PulseData> callback)
        {
            _currentPulseData = data;

			CableBehaviour cable = data.currentCable;
			LinkedListNode<ICircuitEntityBehaviour> currentNode = data.currentNode;

			GameObject pulseGO = data.pulseGO;

            SetPulseColour(cable);

            //Find direction between, and offset by half a grid cell
            float centerX = currentNode.Next.Value.GetGameObject().transform.position.x - cable.transform.position.x;
            float centerZ = currentNode.Next.Value.GetGameObject().transform.position.z - cable.transform.position.z;

            Vector3 targetPos = cable.transform.position;
            targetPos.x += (centerX * 0.5f);
            targetPos.z += (centerZ * 0.5f);

            pulseGO.transform.DOKill();

            float maxCap = _cable.Data.maxCapacity / 90;
            float current = _cable.Current;
            float scale = Mathf.Min(maxCap, (current / 90));
            scale = Mathf.Min(scale, 1);

            float cableBuildingScale = CABLE_BUILDING_MIN_SCALE + (CABLE_BUILDING_LARGE_SCALE - CABLE_BUILDING_MIN_SCALE) * scale;

            //If the scale is the same as the large cable, we want it to scale just as much
            cableBuildingScale /= CABLE_BUILDING_LARGE_SCALE;

            Vector3 startScale = (Vector3.one * (cableBuildingScale));

            // The pulse snaps to 70% of the tier-derived size before the move begins.
            GOAssembler.Modify(data.pulseGO).SetScale(startScale * CABLE_PULSE_MOVE_SCALE);

            //if rounded corner
            if (meshIndex == 3 || meshIndex == 6 || meshIndex == 12 || meshIndex == 9)
            {
                List<Vector3> path = new List<Vector3>();

                path.Add(cable.transform.position);
                path.Add(targetPos);

                _currentTweenMove = pulseGO.transform.DOPath(path.ToArray(), 1f, PathType.Linear, PathMode.Full3D, 10)
                    .OnComplete(() =>
                    {
                        AnimatePulseComplete(data, callback);
                    })
                    .SetEase(Ease.Linear);

            } else
            {
                _currentTweenMove = pulseGO.transform.DOMove(targetPos, 1f).OnComplete(() =>
                {
                    AnimatePulseComplete(data, callback);
                }).SetEase(Ease.Linear);
            }

            // After 0.3 s the pulse grows to 1.1× and then shrinks back to 0.7× over another 0.15
            // s. The shrink starts from the callback and is not kept in _currentTweenScale, so
            // only the next DOKill on the transform reaches it.
            _currentTweenScale = pulseGO.transform.DOScale((startScale * 1.1f), PULSE_MIN_DURATION).SetDelay(0.3f).SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    pulseGO.transform.DOScale((startScale * CABLE_PULSE_MOVE_SCALE), PULSE_MIN_DURATION).SetEase(Ease.InQuad);
                });

            UpdateTweenTimeScale(_cable.Current, _cable.LoadTension.Tension);

        }

		/// <summary>
		/// Final leg: moves the pulse from where it is to this item's position in 0.5 s, while its
		/// scale tween to zero runs over the first 0.1 s, both before time scaling.
		/// </summary>
		public void AnimatePulseToEnd(PulseData data, Action<PulseData> callback)
		{
            _currentPulseData = data;
            CableBehaviour cable = data.currentCable;
            GameObject pulseGO = data.pulseGO;
			Vector3 targetPos = transform.position;

			SetPulseColour(cable);

			pulseGO.transform.DOKill();

			float maxCap = cable.Data.maxCapacity / 90;
			float current = cable.Current;
			float scale = Mathf.Min(maxCap, (current / 90));
			scale = Mathf.Min(scale, 1);

			float cableBuildingScale = CABLE_BUILDING_MIN_SCALE + (CABLE_BUILDING_LARGE_SCALE - CABLE_BUILDING_MIN_SCALE) * scale;

			//If the scale is the same as the large cable, we want it to scale just as much
			cableBuildingScale /= CABLE_BUILDING_LARGE_SCALE;

			Vector3 startScale = (Vector3.one * (cableBuildingScale));

			GOAssembler.Modify(data.pulseGO).SetScale(startScale * CABLE_PULSE_MOVE_SCALE);

            _currentTweenMove = pulseGO.transform.DOMove(targetPos, 0.5f).OnComplete(() =>
            {
				AnimatePulseComplete(data, callback);
			}).SetEase(Ease.Linear);
            _currentTweenScale = pulseGO.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InQuad);

            UpdateTweenTimeScale(cable.Current, cable.LoadTension.Tension);
        }

        /// <summary>
        /// Speeds up the stored pulse tweens with current and tension, using timeScale = 1 +
        /// 6.6666666 × (current/180 + tension/2). Example: current 90 with tension 0 gives 1 +
        /// 6.667 × 0.5 ≈ 4.33, and current 0 with tension 1 gives the same. Every caller sets both
        /// tweens together before calling.
        /// </summary>
        private void UpdateTweenTimeScale(float current, float tension)
        {
            if (_currentTweenMove == null)
                return;

            float scaleCurrent = (current / 90) * 0.5f;
            float scaleTension = tension * 0.5f;
            float scale = (scaleCurrent + scaleTension);

            float timeScale = 1 + 6.6666666f * scale;

            _currentTweenMove.timeScale = timeScale;
            _currentTweenScale.timeScale = timeScale;
        }

        /// <summary>
        /// Clears the pulse state before invoking the callback. A callback that starts the next leg
        /// on this same item therefore sets fresh state rather than having it wiped afterwards.
        /// </summary>
        private void AnimatePulseComplete(PulseData data, Action<PulseData> callback)
        {
            _currentTweenMove = null;
            _currentTweenScale = null;
            _currentPulseData = null;

            if (callback != null)
                callback(data);
        }

        /// <summary>
        /// Stops this item's pulse tweens and gives its PulseData to linePulseManager to despawn;
        /// it does nothing when no pulse is running. Relies on SetupPrefab having set _modules.
        /// </summary>
        private void KillPulse()
        {
            if (_currentPulseData == null)
                return;

            if (_currentTweenMove != null)
                _currentTweenMove.Kill();
            if (_currentTweenScale != null)
                _currentTweenScale.Kill();

            _currentTweenMove = null;
            _currentTweenScale = null;

            _modules.linePulseManager.DespawnPulse(_currentPulseData);
            _currentPulseData = null;
        }

        /// <summary>
        /// Colours the current pulse's mesh by the cable's tension; each Animate method sets
        /// _currentPulseData before calling it.
        /// </summary>
        private void SetPulseColour(CableBehaviour cable)
        {
            if (cable.LoadTension.Tension == 0)
            {
				SetMeshColour(_currentPulseData.pulseMesh, CABLE_ACTIVE);
			} else
            {
                Color32 cableColour = _cableGradient.Evaluate(cable.LoadTension.Tension);
				SetMeshColour(_currentPulseData.pulseMesh, cableColour);
			} 
        }
        #endregion AnimatePulses
        #region Misc
        /// <summary>
        /// Returns the item to its post-Setup state for reuse. It clears the tracked values and
        /// entity references, resets and hides every child, strips each child's renderer and
        /// filter, destroys the meshes it built and empties the colour cache. The children and
        /// dictionaries from Setup survive, so Initialise can run again. DestroyImmediate removes
        /// the components at once rather than at the end of the frame.
        /// </summary>
        public void Reset()
        {
            meshIndex = -1;
            _grid = null;
            _prevData = null;
            _prevCableTension = -1;
            _prevCableCurrent = -1;
            _prevConsumption = -1;
            _prevActualConsumption = -1;
            _cable = null;
            _house = null;

            PowerVizType[] types = (PowerVizType[])Enum.GetValues(typeof(PowerVizType));
            for (int i = 0; i < types.Length; i++)
            {
                GameObject child = _children[(int)types[i]];

                child.transform.localScale = Vector3.one;

                child.SetActive(false);

                DestroyImmediate(child.GetComponent<MeshRenderer>());
                DestroyImmediate(child.GetComponent<MeshFilter>());
            }

            // Meshes built here are destroyed; the shared dotted outline asset is kept.
            foreach (Mesh mesh in _meshes.Values)
                if (mesh != ResourceManager.LoadMesh("DottedLine"))
                    Destroy(mesh);
            // Emptying _meshes lets the next CreateMesh calls add their keys without clashing.
            _meshes.Clear();

            _colours.Clear();
        }
        #endregion Misc
    }
}
