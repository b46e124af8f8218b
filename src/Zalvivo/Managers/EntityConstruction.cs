/*
 * Runs circuit editing on the level grid: it builds, connects, moves and deletes cables,
 * transformers and other grid entities in response to Messenger commands and notifications. When a
 * circuit entity is selected, SelectEntity places pooled edit buttons on the free or connectable
 * orthogonal neighbours, and each button's CableConnector receives the target coord, mode and
 * owning entity. CConnectCable commands then go through OnConnectCable, which spends currency and
 * raises CAddEntity (handled by OnAddEntity) or links two existing entities. The instance fields
 * entity, moving and verifyCoord carry a build or move from pointer-down to pointer-up. The static
 * EntitySize and hasConnectedIcon are visible to other code.
 */
using System;
using System.Collections.Generic;
using SollaVik;
using Zalvivo;
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Sim;
using Zalvivo.Grids;
using Zalvivo.Interfaces;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Utils;
using Zalvivo.UI;
using Zalvivo.InputSystem;
using Zalvivo.Helpers;

namespace Zalvivo.Managers
{
    /// <summary>
    /// Creating an instance subscribes its handlers to the Messenger, and Dispose removes the same
    /// eight subscriptions.
    /// </summary>
    public class EntityConstruction
    {
		/// <summary>
		/// Maps a mesh index passed to AutoTile to a Y rotation in degrees, filled in the
		/// constructor. An index with no entry gives 0 degrees.
		/// </summary>
		private Dictionary<int, float> meshRotationIndex;

        private ModuleRefs modules;

        private Grid Grid() { return modules.level.Grid; }

        /// <summary>
        /// The entity currently being built or moved. It is set by OnAddEntity, CreateEntity and
        /// PrepareMoving, and cleared by OnPointerUp and by a delete from the build pointer
        /// handler.
        /// </summary>
        private IGameEntityBehaviour entity;
        /// <summary>
        /// True only between PrepareMoving and OnPointerUp. OnUpdate moves the entity only while it
        /// is set.
        /// </summary>
        private bool moving;
        /// <summary>
        /// Placement check chosen by SetCoordVerifier for the current entity's type. OnUpdate moves
        /// the entity to a new cell only when this returns true.
        /// </summary>
        private Predicate<Point> verifyCoord;

        /// <summary>
        /// Button materials: addMaterial for an affordable ADD, noResourcesMaterial for an ADD that
        /// can't be afforded or isn't allowed, connectMaterial or connectDisabledMat for CONNECT,
        /// and connectGlowMaterial for CUSTOM.
        /// </summary>
        private Material addMaterial;
        private Material connectMaterial;
        private Material connectDisabledMat;
        private Material connectGlowMaterial;
        private Material noResourcesMaterial;

        /// <summary>
        /// Pool of edit-button objects. Reset is called before each new set of buttons and on
        /// deselect or unload.
        /// </summary>
        private ObjectPool<GameObject> editButtons;
        /// <summary>
        /// Template for the pooled buttons. It gets its mesh and collider in OnLevelLoaded, once
        /// the grid cell size is known.
        /// </summary>
        private GOAssembler editBtnPrefab;

		private ConnectionManager connectionMan;

        /// <summary>
        /// A single instance of each command or query object is reused on every dispatch, and its
        /// fields are set just before each send.
        /// </summary>
        private CConnectEntity connectEntity;
        private QCurrencyAvailable currencyAvailable;
        private CUpdateCurrency updateCurrency;
        private NDeletedEntity entityDeleted;
        private CDeselectEntity deselectEntity;
        private CAddEntity addEntity;

        public EntityConstruction(Transform parent, ModuleRefs refs)
        {
			this.modules = refs;
			this.moving = false;
			this.connectEntity = new CConnectEntity();
			// The same ConnectionManager is also stored on the shared module refs, so other
			// modules reach this instance through refs.
			this.connectionMan = modules.connectionManager = new ConnectionManager(modules);
			this.currencyAvailable = new QCurrencyAvailable();
			this.updateCurrency = new CUpdateCurrency();
			this.entityDeleted = new NDeletedEntity();
			this.deselectEntity = new CDeselectEntity();
			this.addEntity = new CAddEntity();


			Messenger.AddListener<NSelectedEntity>(OnSelectedEntity);
			Messenger.AddListener<NDeselectedEntity>(OnDeselectedEntity);
			Messenger.AddListener<NLevelLoading>(OnLevelLoaded);
            Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);

            Messenger.AddListener<CConnectCable>(OnConnectCable);
			Messenger.AddListener<CSetEntityBuildSize>(OnSetEntitySize);


			Messenger.AddListener<CDeleteEntity>(OnDeleteEntity);
			Messenger.AddListener<CAddEntity>(OnAddEntity);

			// Keys are mesh indices and values are degrees about Y. For example, index 10 rotates
			// by 90 and index 2 by 270.
			meshRotationIndex = new Dictionary<int, float>();
			meshRotationIndex.Add(00, 00f);
			meshRotationIndex.Add(05, 00f);
			meshRotationIndex.Add(10, 90f);
			meshRotationIndex.Add(04, 00f);
			meshRotationIndex.Add(08, 90f);
			meshRotationIndex.Add(01, 180f);
			meshRotationIndex.Add(02, 270f);
			meshRotationIndex.Add(12, -45f);
			meshRotationIndex.Add(09, 45f);
			meshRotationIndex.Add(03, -45f);
			meshRotationIndex.Add(06, 45f);

            var editBtnParent = GOAssembler.Create().SetName("EditButtons").SetParent(parent).transform;

            // The button template starts inactive, with only a CableConnector. The pool is created
            // without a prefab, and OnLevelLoaded supplies one.
            editBtnPrefab = GOAssembler
                .Create()
                .SetName("EditButton")
				.SetParent(parent)
				.SetActive(false)
                .SetLayer("Default")
                .AddComponent<CableConnector>();

            addMaterial = ResourceManager.LoadMaterial("CableAdd");
            connectMaterial = ResourceManager.LoadMaterial("CableConnect");
            connectDisabledMat = ResourceManager.LoadMaterial("CableConnectDisabled");
            connectGlowMaterial = ResourceManager.LoadMaterial("CableConnectGlow");
            noResourcesMaterial = ResourceManager.LoadMaterial("CableEmpty");

            editButtons = new ObjectPool<GameObject>(editBtnParent, null, 10, true);
		}

        /// <summary>
        /// Static list of neighbours that got a CONNECT button during the last selection. It is
        /// cleared on select, deselect and level unload.
        /// </summary>
        private static List<IGameEntityBehaviour> hasConnectedIcon = new List<IGameEntityBehaviour>();
        public static List<IGameEntityBehaviour> HasConnectedIcon { get { return hasConnectedIcon; } }
        /// <summary>
        /// Build size picked by the player, SMALL until a CSetEntityBuildSize arrives. It decides
        /// the currency type checked and spent, and what an ADD builds.
        /// </summary>
        private static EntityType entitySize = EntityType.SMALL;
        public static EntityType EntitySize { get { return entitySize; } private set { entitySize = value; } }

        /// <summary>
        /// Drops the icon list and recycles all edit buttons so no button outlives the level.
        /// </summary>
        private void OnLevelUnloading(NLevelUnloading msg)
        {
            hasConnectedIcon.Clear();
            editButtons.Reset();
        }


        public void Dispose()
        {
            Messenger.RemoveListener<NSelectedEntity>(OnSelectedEntity);
            Messenger.RemoveListener<NDeselectedEntity>(OnDeselectedEntity);
            Messenger.RemoveListener<NLevelLoading>(OnLevelLoaded);
            Messenger.RemoveListener<NLevelUnloading>(OnLevelUnloading);
            Messenger.RemoveListener<CConnectCable>(OnConnectCable);
            Messenger.RemoveListener<CSetEntityBuildSize>(OnSetEntitySize);
            Messenger.RemoveListener<CDeleteEntity>(OnDeleteEntity);
            Messenger.RemoveListener<CAddEntity>(OnAddEntity);
        }

        /// <summary>
        /// Restores every notification icon to full alpha and removes all edit buttons.
        /// </summary>
        private void OnDeselectedEntity(NDeselectedEntity msg)
        {
            hasConnectedIcon.Clear();
            Messenger.Dispatch(new CSetNotificationIconAlpha() { updateAll = true, reset = true, alpha = 1f });
            editButtons.Reset();
        }
        /// <summary>
        /// Rebuilds the buttons for the current selection, because ADD button materials and build
        /// types depend on the new size.
        /// </summary>
        private void OnSetEntitySize(CSetEntityBuildSize msg)
        {
            EntitySize = msg.size;
            var sel = EntitySelector.CurrentlySelected as ICircuitEntityBehaviour;
            if (sel != null)
                SelectEntity(sel);
        }
		/// <summary>
		/// Only circuit entities get edit buttons. Other selections are ignored here.
		/// </summary>
		private void OnSelectedEntity(NSelectedEntity msg)
        {
			var sel = msg.entity as ICircuitEntityBehaviour;
			if (sel != null)
				SelectEntity(sel);
        }

        /// <summary>
        /// Dims the notification icons of entities at five fixed offsets from the entity's coord to
        /// alpha 0.3. A found entity whose own coord equals this entity's coord is the entity
        /// itself and is skipped.
        /// </summary>
        private void FadeIconsAround(IGameEntityBehaviour entity)
        {
            if (entity == null)
                return;

            var points = new List<Point>(1) {
                entity.Data.Coord + Point.right,
                entity.Data.Coord + Point.down,
                entity.Data.Coord + Point.down + Point.right,
                entity.Data.Coord + Point.down + Point.right + Point.right,
                entity.Data.Coord + Point.down + Point.down + Point.right
            };

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                IGameEntityBehaviour neighbour;
                if (modules.entities.GetEntityAt<IGameEntityBehaviour>(point, out neighbour))
                {
                    if (neighbour.Data.Coord == entity.Data.Coord)
                        continue;

                    Messenger.Dispatch(new CSetNotificationIconAlpha()
                    {
                        entity = neighbour,
                        alpha = 0.3f
                    });
                }
            }
        }


        /// <summary>
        /// Shows the edit buttons around a circuit entity. First all icons are reset and the pool
        /// emptied, so buttons from an earlier selection never remain.
        /// </summary>
        private void SelectEntity(ICircuitEntityBehaviour selected)
        {
            Messenger.Dispatch(new CSetNotificationIconAlpha() { updateAll = true, reset = true, alpha = 1f });
            FadeIconsAround(selected);
            editButtons.Reset();
            hasConnectedIcon.Clear();

            // Candidate cells are the four orthogonal neighbours. Each later pass removes cells
            // that can't get a button.
            var neighbours = new List<Point>(4) {
                selected.Data.Coord + Point.up,
                selected.Data.Coord + Point.right,
                selected.Data.Coord + Point.down,
                selected.Data.Coord + Point.left
            };

            int used = 0;
            // Connections hold offsets relative to the entity's coord. Each offset that lands on
            // one of the four neighbours is removed and counted. For example, a cable at (5,5)
            // with offsets left and right leaves up and down and gives used = 2. A zero offset
            // maps to the entity's own cell and is not counted.
            foreach (var con in selected.Data.Connections)
            {
                if (neighbours.Remove(selected.Data.Coord + con))
                {
                    used++;
                }
            }

            // unvalid coords
            for (int i = neighbours.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards because entries are removed while iterating.
                if (Grid().CoordIsValid(neighbours[i]) == false) neighbours.Remove(neighbours[i]);
            }

            // remove broken
            for (int i = neighbours.Count - 1; i >= 0; i--)
            {
                ICircuitEntityBehaviour neighbour;
                if (modules.entities.GetEntityAt<ICircuitEntityBehaviour>(neighbours[i], out neighbour))
                {
                    // Cells holding an entity tagged BROKEN get no button.
                    if (TagsUtil.HasTag(neighbour.Data.Tags, EntityTags.BROKEN)) neighbours.Remove(neighbours[i]);
                }
            }

            // A CableBehaviour takes at most 2 connections and anything else takes 4. Once that
            // many are used, no buttons are shown at all.
            int connectionNeeded = 4;
            if (selected is CableBehaviour) connectionNeeded = 2;

            if (used >= connectionNeeded) return;

            // unconnected with valid grid loc
            for (int i = 0; i < neighbours.Count; i++)
            {
                var coord = neighbours[i];
                ICircuitEntityBehaviour neighbour;
                if (modules.entities.GetEntityAt<ICircuitEntityBehaviour>(coord, out neighbour))
                {
                    // The neighbour's own limit follows its base type: 2 for a cable, 4 otherwise.
                    // A neighbour already at its limit gets no button.
                    int maxConnections = IsType(neighbour, EntityType.CABLE) ? 2 : 4;
                    if (NumConnections(neighbour) < maxConnections)
                    {
                        // The neighbour's icon is hidden so it doesn't cover the CONNECT button
                        // placed on the same cell.
                        Messenger.Dispatch(new CSetNotificationIconAlpha()
                        {
                            entity = neighbour,
                            alpha = 0f
                        });
                        var status = GenericStatus.CONNECT;
                        ShowCableConnectButton(coord, status, neighbour, selected);

                        // A second CUSTOM button is added on the same cell unless both entities
                        // are cables of different sizes.
                        bool canConvert = true;
                        if (EntityTypeHelper.GetBaseType(neighbour.Data.Type) == EntityType.CABLE && EntityTypeHelper.GetBaseType(selected.Data.Type) == EntityType.CABLE
                            && EntityTypeHelper.GetSizeType(neighbour.Data.Type) != EntityTypeHelper.GetSizeType(selected.Data.Type))
                        {
                            canConvert = false;
                        }

                        if (canConvert)
                        {
                            status = GenericStatus.CUSTOM;
                            ShowCableConnectButton(coord, status, neighbour, selected);
                        }
                    }
                }
                else
                {
                    // No circuit entity was found at this cell, so an ADD button offers to build
                    // one there.
                    ShowCableConnectButton(coord, GenericStatus.ADD, neighbour, selected);
                }
            }
        }


        /// <summary>
        /// Counts non-zero offsets. For example, offsets {right, zero, left} give 2.
        /// </summary>
        private int NumConnections(ICircuitEntityBehaviour entity)
        {
            int count = 0;
            foreach (var point in entity.Data.Connections)
            {
                count += point != Point.zero ? 1 : 0;
            }
            return count;
        }


        /// <summary>
        /// Takes one button from the pool and sets it up for a target cell, mode and owning entity.
        /// When the pool yields nothing, no button appears.
        /// </summary>
        public void ShowCableConnectButton(Point coord, GenericStatus mode, ICircuitEntityBehaviour entity, ICircuitEntityBehaviour owner)
        {
            // The button faces from the target cell toward the owner. Owner (3,3) with coord (3,4)
            // gives diff (0,-1) and 0 degrees. Coord (4,3) gives 90, coord (3,2) gives 180 and
            // coord (2,3) gives 270.
            var diff = (Vector2)owner.Data.Coord - (Vector2)coord;
            float dir = 0f;
            if (diff.y < 0)
            {
                dir = 0f;
            }
            else if (diff.x < 0)
            {
                dir = 90f;
            }
            else if (diff.y > 0)
            {
                dir = 180f;
            }
            else if (diff.x > 0)
            {
                dir = 270f;
            }

            // For an empty cell this is the type an ADD would build: a transformer when EntitySize
            // has no size part, otherwise a cable carrying EntitySize's size.
            var entityType = (entity == null ? EntityTypeHelper.SetBaseType(EntitySize, (EntityTypeHelper.GetSizeType(EntitySize) == EntityType.NONE ? EntityType.TRANSFORMER : EntityType.CABLE)) : entity.Data.Type);
            // Building is allowed except cable next to cable of another size, or transformer next
            // to transformer.
            bool canUpgrade = true;
            if (EntityTypeHelper.GetBaseType(entityType) == EntityType.CABLE && EntityTypeHelper.GetBaseType(owner.Data.Type) == EntityType.CABLE)
            {
                canUpgrade = (EntityTypeHelper.GetSizeType(entityType) == EntityTypeHelper.GetSizeType(owner.Data.Type));
            }
            else if (EntityTypeHelper.GetBaseType(entityType) == EntityType.TRANSFORMER && EntityTypeHelper.GetBaseType(owner.Data.Type) == EntityType.TRANSFORMER)
            {
                canUpgrade = false;
            }


            Material material = null;
            switch (mode)
            {
                case GenericStatus.ADD:
                    // An ADD button looks empty when the player can't pay for the current size or
                    // the type pairing is not allowed.
                    material = (CanAfford() && canUpgrade) ? addMaterial : noResourcesMaterial;
                    break;
                case GenericStatus.CONNECT:
                    material = connectMaterial;
                    // Cables of different sizes can't be joined, so the CONNECT button uses the
                    // disabled material.
                    if (EntityTypeHelper.GetBaseType(owner.Data.Type) == EntityType.CABLE && EntityTypeHelper.GetBaseType(entity.Data.Type) == EntityType.CABLE
                        && EntityTypeHelper.GetSizeType(owner.Data.Type) != EntityTypeHelper.GetSizeType(entity.Data.Type))
                    {
                        material = connectDisabledMat;
                    }
                    break;
                case GenericStatus.CUSTOM:
                    material = connectGlowMaterial;
                    break;
                default:
                    break;
            }

            GameObject editBtn = null;
            bool success = editButtons.Spawn(ref editBtn);

            if (success)
            {
                Vector3 position = Vector3.zero;
                Vector3 scale = Vector3.one;
                Vector3 size = new Vector3(1, 0.02f, 1);
                Vector3 center = Vector3.zero;

                // The button starts at the target cell's world position. CONNECT and CUSTOM then
                // raise it and change its scale or collider.
                Grid().ConvertRealCoordToWorldSpace(coord.x, coord.y, ref position);

                if (mode == GenericStatus.CONNECT)
                {
                    position.y += 0.25f;
                    center = new Vector3(0, -0.1f, 0);
                    size = new Vector3(1.1f, 0.25f, 1.1f);
                    // Records the neighbour whose icon was hidden for this CONNECT button.
                    hasConnectedIcon.Add(entity);
                }
                // The CUSTOM button sits lower than CONNECT, is 1.5 times larger, is never rotated
                // and gets a zero-size collider.
                if (mode == GenericStatus.CUSTOM)
                {
                    position.y += 0.15f;
                    scale *= 1.5f;
                    dir = 0f;
                    size = Vector3.zero;
                    center = Vector3.zero;
                }

                GOAssembler.Modify(editBtn)
                    .SetRotation(Quaternion.Euler(new Vector3(0, dir, 0)))
                    .SetPosition(position)
                    .SetMaterial(material)
                    .SetScale(scale)
                    .GetComponent<CableConnector>((cc) =>
                    {
                        cc.SetCoord(coord).SetMode(mode).SetEntity(owner);
                    })
                    .SetBoxCollider(size, center)
                    ;

            }

        }

		private void OnDeleteEntity(CDeleteEntity msg)
        {
            Delete(msg.entity as ICircuitEntityBehaviour);
        }

        /// <summary>
        /// Handles a button command. ADD builds a new entity next to msg.entity and spends one unit
        /// of currency. CONNECT links msg.entity to the entity already at msg.coord.
        /// </summary>
        private void OnConnectCable(CConnectCable msg)
        {
            if (msg.mode == GenericStatus.ADD)
            {
				// When the player can't pay, an NNotEnoughCurrency notification carrying the
				// current size is dispatched and nothing is built.
				if (!CanAfford())
				{
					Messenger.Dispatch(new NNotEnoughCurrency() { entityType = EntitySize, type = CurrencyType.DEFAULT.SetSameSizeAs(EntitySize) });
					return;
				}
                // The type check uses the neighbour's type and the current size, so a disallowed
                // pairing builds nothing and costs nothing.
                if (!ValidBuildTypes(msg.entity.Data.Type, EntitySize))
                {
                    return;
                }


                // Builds a transformer when EntitySize's base type is TRANSFORMER, otherwise a
                // cable carrying EntitySize's size.
                addEntity.type = (EntityTypeHelper.GetBaseType(EntitySize) == EntityType.TRANSFORMER ? EntityType.TRANSFORMER : EntityTypeHelper.SetSizeType(EntityType.CABLE, EntitySize));


                addEntity.coord = msg.coord;
                addEntity.neighbour = msg.entity;
                // OnAddEntity handles this command and stores the new entity in the entity field.
                // The CSelectEntity below sends that field.
                Messenger.Dispatch(addEntity);
                UpdateCurrency(1, GenericStatus.SPEND, EntitySize);
				Messenger.Dispatch(new CSelectEntity() { entity = entity });
            }

            else if (msg.mode == GenericStatus.CONNECT)
            {
                // A local that hides the entity field: it holds the entity already at the target
                // coord.
                ICircuitEntityBehaviour entity = null;
                modules.entities.GetEntityAt(msg.coord, out entity);

                var newT = msg.entity.Data.Type;
                var oldT = entity.Data.Type;

                // Cables of different sizes are never linked, so the command is dropped.
                if (EntityTypeHelper.GetBaseType(newT) == EntityType.CABLE && EntityTypeHelper.GetBaseType(oldT) == EntityType.CABLE)
                {
                    if (EntityTypeHelper.GetSizeType(newT) != EntityTypeHelper.GetSizeType(oldT))
                    {
                        return;
                    }
                }

                // Each side records the other's coord, so the link is stored in both directions.
                connectionMan.AddRelativeCoord(msg.entity, msg.coord);
                connectionMan.AddRelativeCoord(entity, msg.entity.Data.Coord);

                // Retiles after the link so cable meshes match their new connections.
                modules.entities.AutoTile();

                Messenger.Dispatch(new CShowPanel(null, UIPanelType.DEFAULT));
                Messenger.Dispatch(deselectEntity);
                connectEntity.entity = msg.entity;
                Messenger.Dispatch(connectEntity);

            }
        }

        /// <summary>
        /// Spawns the requested type at msg.coord and links it both ways with msg.neighbour. It
        /// then adds its data to the stage, retiles, places it on the board and keeps it as the
        /// current entity.
        /// </summary>
        private void OnAddEntity(CAddEntity msg)
        {
            var newEntity = modules.entities.Spawn(msg.type) as ICircuitEntityBehaviour;
            modules.entities.SetPosition(newEntity, msg.coord);
            connectionMan.AddRelativeCoord(newEntity, msg.neighbour.Data.Coord);
            connectionMan.AddRelativeCoord(msg.neighbour, msg.coord);
            modules.level.CurrentLevel.stage.Add(newEntity.Data);
            modules.entities.AutoTile();
            modules.entities.PlaceOnBoard(newEntity, msg.coord);
            this.entity = newEntity;
        }


        /// <summary>
        /// Returns false when building buildSize next to neighbourType would not be valid. A buildSize
        /// of NONE means a transformer, anything else means a cable of that size. A transformer is rejected
        /// next to a plain transformer. A cable is rejected next to a cable of another size. Types
        /// with different bases always pass.
        /// </summary>
        private bool ValidBuildTypes(EntityType neighbourType, EntityType buildSize)
        {
			// For example, a buildSize whose size part is NONE becomes TRANSFORMER. Next to a
			// neighbour whose size part is also NONE and whose base is TRANSFORMER, this returns
			// false.
			var buildType = (EntityTypeHelper.GetSizeType(buildSize) == EntityType.NONE ? EntityType.TRANSFORMER : EntityTypeHelper.SetBaseType(buildSize, EntityType.CABLE));
            if (EntityTypeHelper.GetBaseType(neighbourType) == EntityTypeHelper.GetBaseType(buildType))
            {
                if (EntityTypeHelper.GetSizeType(neighbourType) == EntityType.NONE && EntityTypeHelper.GetBaseType(buildType) == EntityType.TRANSFORMER)
                {
                    return false;
                }
                if (EntityTypeHelper.GetSizeType(neighbourType) != EntityType.NONE && EntityTypeHelper.GetSizeType(neighbourType) != EntityTypeHelper.GetSizeType(buildType))
                {
                    return false;
                }
            }

            return true;
        }


		/// <summary>
		/// Asks for the amount of default currency matching EntitySize. The answer is the amount in
		/// the query object after dispatch, and anything above zero counts as affordable.
		/// </summary>
		private bool CanAfford()
		{
			currencyAvailable.type = CurrencyType.DEFAULT.SetSameSizeAs(EntitySize);
			Messenger.Dispatch(currencyAvailable);

			return currencyAvailable.amount > 0;
		}
        /// <summary>
        /// Sends one currency update. Its size comes from entityType, applied to the type the
        /// reused command already holds.
        /// </summary>
        private void UpdateCurrency(int amount, GenericStatus status, EntityType entityType)
        {
            updateCurrency.mode = status;
            updateCurrency.amount = amount;
            updateCurrency.type = updateCurrency.type.SetSameSizeAs(entityType);
            Messenger.Dispatch(updateCurrency);
        }


        /// <summary>
        /// Removes a circuit entity: it refunds cables and transformers, unlinks neighbours,
        /// removes the entity from stage and board, then selects a following node or deselects.
        /// </summary>
        private void Delete(ICircuitEntityBehaviour entity)
        {
            if (entity == null) return;
            // One unit is returned for a cable or transformer. An entity with no size part is
            // refunded as TRANSFORMER currency.
            var type = EntityTypeHelper.GetBaseType(entity.Data.Type);
            if (type == EntityType.CABLE || type == EntityType.TRANSFORMER)
            {
				var cableSize = EntityTypeHelper.GetSizeType(entity.Data.Type);
				if (cableSize == EntityType.NONE) cableSize = EntityType.TRANSFORMER;
                UpdateCurrency(1, GenericStatus.ADD, cableSize);
            }

            // get a node
            var connections = entity.Data.Connections;
            // The first connected offset with an entity on it becomes nextEntity. It is found
            // before any links are removed, and zero offsets are skipped.
            ICircuitEntityBehaviour nextEntity = null;
            foreach (var p in connections)
            {
                if (p == Point.zero) continue;
                if (modules.entities.GetEntityAt<ICircuitEntityBehaviour>(entity.Data.Coord + p, out nextEntity)) break;
            }

            // get connections
            List<Point> neighbours = new List<Point>(4);
            // Offsets are turned into absolute coords so each neighbour can drop its link to the
            // deleted coord.
            foreach (var con in entity.Data.Connections)
            {
                if (con == Point.zero) continue;
                neighbours.Add(con + entity.Data.Coord);
            }

            foreach (var coord in neighbours)
            {
				ICircuitEntityBehaviour neighbour;
				if (modules.entities.GetEntityAt(coord, out neighbour))
				{
					connectionMan.RemoveConnection(neighbour, entity.Data.Coord);
				}
            }

			Messenger.Dispatch(new CShowPanel(null, UIPanelType.DEFAULT));

			// The entity's data leaves the stage before the entity is despawned and the deletion
			// is announced.
			modules.level.CurrentLevel.stage.Remove(entity.Data);

            modules.entities.Despawn(entity);

			entityDeleted.entity = entity;
			Messenger.Dispatch(entityDeleted);

            // After deleting a producer or consumer the selection is cleared. After deleting
            // anything else, selection moves to nextEntity if it is a cable or transformer,
            // otherwise it is cleared.
            switch (type)
            {
                case EntityType.PRODUCER:
                case EntityType.CONSUMER:
				Messenger.Dispatch(deselectEntity);
                    break;
                default:
                    if (nextEntity == null)
                    {
						Messenger.Dispatch(deselectEntity);
                    }
                    else
                    {
                        switch (EntityTypeHelper.GetBaseType(nextEntity.Data.Type))
                        {
                            case EntityType.CABLE:
                            case EntityType.TRANSFORMER:
								Messenger.Dispatch(new CSelectEntity() { entity = nextEntity});
                                break;
                            default:
								Messenger.Dispatch(deselectEntity);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The edit-button template is finished once, on the first level load, because it needs the
        /// grid cell size. Each load also recycles every button.
        /// </summary>
        private void OnLevelLoaded(NLevelLoading loadedLevel)
        {
            int width = Grid().CellWidth;
            int height = Grid().CellHeight;
            // The plane mesh is pivoted at half a cell in each direction, and its collider covers
            // the whole cell, 0.2 units tall.
            if (editButtons.Prefab == null)
            {
                editBtnPrefab
                    .SetMesh(MeshUtils.CreatePlane(width, height, 1, 1, Orientation.Horizontal, new Vector3(width * 0.5f, height * 0.5f, 0)))
                    .SetBoxCollider(new Vector3(width, 0.2f, height), new Vector3(0, 0.1f, 0))
                    ;
                editButtons.SetPrefab(editBtnPrefab.gameObject);
                editButtons.Fill();
            }

            editButtons.Reset();
        }

        /// <summary>
        /// ADD creates an entity at the raycast point, and cables and consumers take the current
        /// build size. MOVE starts a drag, and DELETE removes the entity in the message and clears
        /// the current one.
        /// </summary>
        private void OnPointerDownBuild(NPointerDownBuild msg)
        {
            if (msg.key != null)
            {
                if (msg.key.mode == GenericStatus.ADD)
                {
                    var type = msg.key.entityType;
                    if (msg.key.entityType == EntityType.CABLE || msg.key.entityType == EntityType.CONSUMER)
                    {
                        type = EntityTypeHelper.SetSizeType(type, EntitySize);
                    }
                    CreateEntity(type, msg.pointerData.pointerCurrentRaycast.worldPosition);
                }
                else if (msg.key.mode == GenericStatus.MOVE)
                {
                    PrepareMoving();
                }
                else if (msg.key.mode == GenericStatus.DELETE)
                {
                    Delete(msg.entity as ICircuitEntityBehaviour);
                    this.entity = null;
                }
            }

        }
        /// <summary>
        /// Ends a build or drag. The entity returns to the Entities layer with a 1 by 1 collider,
        /// and the per-frame and pointer-up subscriptions are removed.
        /// </summary>
        private void OnPointerUp(NPointerUp msg)
        {
            if (entity == null) return;

            var go = IGameEntityBehaviourExtensions.GetGameObject(entity);
            GOAssembler.Modify(go)
                .SetLayer("Entities")
                .SetBoxCollider(new Vector3(1, 0.1f, 1), Vector3.zero)
                ;

            modules.level.OnUpdate -= OnUpdate;
            Messenger.RemoveListener<NPointerUp>(OnPointerUp);

            // A moved entity was switched off in PrepareMoving and is switched back on here.
            if (this.moving)
            {
                (this.entity as ICircuitEntityBehaviour).Data.On = true;
                this.moving = false;
            }
            this.entity = null;
        }

        /// <summary>
        /// Starts dragging the entity under the pointer. With no entity component on the hit
        /// object, nothing changes.
        /// </summary>
        private void PrepareMoving()
        {
            var hitGO = InputModes.Instance.CurrentRaycastHit.transform.gameObject;
            entity = hitGO.GetComponent<IGameEntityBehaviour>();

            if (entity == null) return;

            // During the drag the entity sits on the Build layer with a 16 by 16 collider.
            // OnPointerUp later restores its normal layer and 1 by 1 collider.
            GOAssembler.Modify(hitGO)
                .SetLayer("Build")
                .SetBoxCollider(new Vector3(16, 0.1f, 16), Vector3.zero)
                ;

            SetCoordVerifier(entity);
            (this.entity as ICircuitEntityBehaviour).Data.On = false;
            this.moving = true;
            
            // These two subscriptions are removed together in OnPointerUp.
            modules.level.OnUpdate += OnUpdate;
            Messenger.AddListener<NPointerUp>(OnPointerUp);

        }

        /// <summary>
        /// Runs every frame during a drag and moves the entity to the grid cell under the pointer.
        /// </summary>
        private void OnUpdate()
        {
            if (!moving || entity == null) return;

            // move to new position
            // store in entity
            var point = InputModes.Instance.CurrentRaycastHit.point;
            var coord = WorldPosToRealCoord(point);

            // When the pointer is still over the entity's cell, no check or retile is done.
            if (coord == entity.Data.Coord) return;

            // With no verifier set, the entity never moves.
            if (verifyCoord != null)
            {
                if (verifyCoord(coord))
                {
                    modules.entities.SetPosition(entity, coord);
                    modules.entities.AutoTile();
                }
            }
        }


        private bool EntityExistsAt(Point coord)
        {
            IGameEntityBehaviour e;
            return modules.entities.GetEntityAt<IGameEntityBehaviour>(coord, out e);
        }

        /// <summary>
        /// World positions are converted to grid coords. An occupied coord means no entity is
        /// spawned.
        /// </summary>
        public void CreateEntity(EntityType type, Vector3 worldPos)
        {
            CreateEntity(type, WorldPosToRealCoord(worldPos));
        }
        public void CreateEntity(EntityType type, Point coord)
        {
            if (EntityExistsAt(coord)) return;

            CreateEntity(modules.entities.Spawn<IGameEntityBehaviour>(type), coord);
        }

        public void CreateEntity(IGameEntityDefinition def, Vector3 worldPos)
        {
            CreateEntity(def, WorldPosToRealCoord(worldPos));
        }
        public void CreateEntity(IGameEntityDefinition def, Point coord)
        {
            if (EntityExistsAt(coord)) return;

            CreateEntity(modules.entities.Spawn<IGameEntityBehaviour>(def, false), coord);

        }

        /// <summary>
        /// The entity field is set even when the spawn returned null, so a failed spawn leaves no
        /// current entity.
        /// </summary>
        private void CreateEntity(IGameEntityBehaviour entity, Point coord)
        {
            this.entity = entity;

            if (entity == null) return;

            GOAssembler.Modify(IGameEntityBehaviourExtensions.GetGameObject(entity)).SetLayer("Build");
            SetCoordVerifier(entity);

            // Only the pointer-up listener is added here and moving stays false. OnPointerUp then
            // just restores the layer and collider.
            Messenger.AddListener<NPointerUp>(OnPointerUp);

            modules.level.CurrentLevel.stage.Add(entity.Data);
            modules.entities.SetPosition(entity, coord);
            // Links are worked out from the sorted circuit neighbours, via GetSortedNeighbours.
            connectionMan.UpdateConnections(entity as ICircuitEntityBehaviour, GetSortedNeighbours);
            modules.entities.AutoTile();
            modules.entities.PlaceOnBoard(entity);
        }

        /// <summary>
        /// Consumers and producers get VerifyProdConCoord and cables get VerifyCableCoord. The
        /// cable check runs last, so a type tagged as both gets the cable rule. Other types leave
        /// the previous verifier in place.
        /// </summary>
        private void SetCoordVerifier(IGameEntityBehaviour entity)
        {
            if (EntityTypeHelper.HasTag(entity.Data.Type, EntityType.CONSUMER) || EntityTypeHelper.HasTag(entity.Data.Type, EntityType.PRODUCER))
            {
                verifyCoord = VerifyProdConCoord;
            }

            if (EntityTypeHelper.HasTag(entity.Data.Type, EntityType.CABLE))
            {
                verifyCoord = VerifyCableCoord;
            }
        }

        /// <summary>
        /// A cell passes when it is empty or holds the entity being moved.
        /// </summary>
        private bool VerifyProdConCoord(Point realCoord)
        {
            IGameEntityBehaviour existing;
            bool canAdd = false;
            if (modules.entities.GetEntityAt<IGameEntityBehaviour>((float)realCoord.x, (float)realCoord.y, out existing))
            {
                if (existing == entity) canAdd = true;
            }
            else
            {
                canAdd = true;
            }

            return canAdd;
        }

        /// <summary>
        /// An occupied cell is rejected. An empty cell is rejected only when it has more than two
        /// circuit neighbours and ConnectionValidator keeps none of them. For example, 3 neighbours
        /// with none kept gives false, while 2 neighbours with none kept gives true.
        /// </summary>
        private bool VerifyCableCoord(Point realCoord)
        {
            IGameEntityBehaviour existing;
            bool canAdd = false;
            if (modules.entities.GetEntityAt<IGameEntityBehaviour>((float)realCoord.x, (float)realCoord.y, out existing))
            {
                canAdd = false;
            }
            else
            {
                var neighbours = new List<ICircuitEntityBehaviour>(4);
                modules.entities.GetNeighbours<ICircuitEntityBehaviour>(realCoord, ref neighbours);

                var sorted = ConnectionValidator.FilterNeighbours(realCoord, neighbours);

                if (neighbours.Count > 2 && sorted.Count == 0)
                {
                    return false;
                }
                return true;
            }

            return canAdd;
        }

        /// <summary>
        /// Passed as a callback to ConnectionManager.UpdateConnections, which gets the sorted
        /// orthogonal circuit neighbours of a coord.
        /// </summary>
        private List<ICircuitEntityBehaviour> GetSortedNeighbours(Point coord)
        {
            List<ICircuitEntityBehaviour> neighbours = new List<ICircuitEntityBehaviour>(4);
            modules.entities.GetNeighbours(coord, ref neighbours);
            return modules.entities.SortEntities(neighbours);
        }

        /// <summary>
        /// Applies a mesh index to the cable at entityCoord. If no CableBehaviour is found, nothing
        /// happens.
        /// </summary>
        public void AutoTile(Point entityCoord, int meshIndex)
        {
            CableBehaviour neighbour = null;
            modules.entities.GetEntityAt<CableBehaviour>(entityCoord, out neighbour);
            SetMeshAndRotation(neighbour, meshIndex);
        }

        private void SetMeshAndRotation(ICircuitEntityBehaviour entity, int meshIndex)
        {
            if (entity == null) return;

            float rotation = 0.0f;
            // If the index is missing from the table, TryGetValue leaves rotation at 0. For
            // example, index 10 gives 90 and index 7 gives 0.
            meshRotationIndex.TryGetValue(meshIndex, out rotation);

            // Entities with a MastAnimationBehaviour rotate only its mesh and the wire holder. Any
            // other entity rotates its whole object.
            var animationBehaviour = IGameEntityBehaviourExtensions.GetGameObject(entity).GetComponent<MastAnimationBehaviour>();
            if (animationBehaviour != null)
            {
                GOAssembler.Modify(animationBehaviour.mesh)
                    .SetRotation(0, rotation, 0, true)
                    ;

                GOAssembler.Modify(entity.WireHolder.gameObject)
                    .SetRotation(0, rotation, 0, true);

            }
            else
            {
                GOAssembler.Modify(IGameEntityBehaviourExtensions.GetGameObject(entity))
                    .SetRotation(0, rotation, 0, true);
            }

            // After rotation a cable is marked ready and an NCableReady notification is sent.
            if (entity is CableBehaviour)
            {
                var cable = entity as CableBehaviour;
                cable.isReady = true;
                Messenger.Dispatch(new NCableReady() { cable = cable });
            }
        }

        /// <summary>
        /// The grid spans world x and z, so height is ignored.
        /// </summary>
        private Point WorldPosToRealCoord(Vector3 pos)
        {
            var coord = Point.zero;
            Grid().ConvertWorldSpaceToReal(pos.x, pos.z, ref coord);
            return coord;
        }

        /// <summary>
        /// Compares the base type only, so cables of every size match CABLE.
        /// </summary>
        private bool IsType(IGameEntityBehaviour entity, EntityType type)
        {
            return EntityTypeHelper.GetBaseType(entity.Data.Type) == type;
        }
    }
}
