using UnityEngine;
using System;
using System.Collections.Generic;
using Zalvivo.Sim;
using Zalvivo.Interfaces;
using Zalvivo.Data;
using Zalvivo.Behaviours;
using Zalvivo.Behaviours.Entities;
using SollaVik;

namespace Zalvivo.Managers
{
	/// <summary>
	/// Owns the pool of spawnable pieces and the list of live ones, and drives level load and
	/// unload through messenger events.
	/// </summary>
	public class EntityManager
	{
		/// <summary>
		/// All possible entities the player can build
		/// </summary>
		private IEnumerable<IGameEntityDefinition> definitions;

		/// <summary>
		/// All available entities already constructed
		/// </summary>
		private List<IGameEntityBehaviour> spawnedEntities;

		/// <summary>
		/// Parent transform for the spawned entities
		/// </summary>
		private Transform spawnContainer;
		
		/// <summary>
		/// Tells the manager what entities exits
		/// </summary>
		private ModuleRefs modules;
		
		public WireManager wireManager;

		/// <summary>
		/// Creates entity sprites etc.
		/// </summary>
		private EntityFactory factory;

		/// <summary>
		/// Handles the updating of the simulation board
		/// </summary>
		private EntityUpdater updater;

		/// <summary>
		/// Handles mouse selection
		/// </summary>
		private EntitySelector selector;
		
		/// <summary>
		/// Connects power sources to grid
		/// </summary>
		private PowerVizManager powerViz;
		
		private AutoTiler autoTiler;
		
		private NPlacedEntity placedEntity;
		
		private NSpawnedEntity spawnedEntity;
		
		private NRemovedEntity removedEntity;
		
		public EntityManager(Transform parent, ModuleRefs refs)
		{
			modules = refs;
			
			// Live pieces sit under "Entities" in the level parent; the pool container gets no
			// parent, so pooled instances are kept apart from the board.
			spawnContainer = GOAssembler.Create()
				.SetName("Entities")
				.SetParent(parent, true)
				.transform;

			poolContainer = GOAssembler.Create()
				.SetName("Pool")
				.transform;

			poolBoy = new PoolManager<EntityType>();
			
			placedEntity = new NPlacedEntity();
			spawnedEntity = new NSpawnedEntity();
			removedEntity = new NRemovedEntity();
			// The three message objects are reused for every dispatch, so listeners must not keep
			// them after handling.
			spawnedEntities = new List<IGameEntityBehaviour>(100);

			autoTiler = AutoTiler.Create(modules);
			modules.constructor = new EntityConstruction(parent, modules);
			
			factory = new EntityFactory();
			updater = new EntityUpdater(modules);
			selector = new EntitySelector(modules);
			modules.repairer = new EntityRepairer();
			wireManager = new WireManager(modules);
			powerViz = new PowerVizManager(modules, autoTiler);
			
			// Subscribe auto-tilers
			var onProcess = new Action<Point, int>( modules.constructor.AutoTile );
			// Both handlers run for each processed coord, construction first and then power
			// visuals, in the order they were combined here.
			onProcess += new Action<Point, int>( powerViz.AutoTile );
			autoTiler.OnProcess(onProcess);

			// Defaults must arrive before any level loads: Spawn and GetDefinition walk the
			// definitions set here and have nothing to walk before it.
			Messenger.AddListener<NDefaultDataLoaded>(OnDefaultsLoaded);
			Messenger.AddListener<NLevelLoading>(OnLevelLoading);
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);
		}
		
		public void Dispose ()
		{
			Messenger.RemoveListener<NDefaultDataLoaded>(OnDefaultsLoaded);
			Messenger.RemoveListener<NLevelLoading>(OnLevelLoading);
			Messenger.RemoveListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.RemoveListener<NLevelUnloading>(OnLevelUnloading);
			modules.level.OnUpdate -= Update;
			modules.repairer.Dispose();
			modules.constructor.Dispose();
			selector.Dispose();
		}

		/// <summary>
		/// Updates all entities
		/// </summary>
		public void  Update ()
		{
			modules.repairer.Update();
			updater.Update();
		}
		
		private void OnLevelUnloading(NLevelUnloading msg)
		{
			// Unhooked before clearing so no tick runs against a half-cleared board.
			modules.level.OnUpdate -= Update;

			ClearBoard();
		}
		
		private void OnDefaultsLoaded(NDefaultDataLoaded msg)
		{
			// Several definitions may share one type; only the first of each type creates a pool,
			// using its prefab.
			List<EntityType> pooledTypes = new List<EntityType>(10);
			foreach(var entDef in msg.data.entities)
			{
				if(pooledTypes.Contains(entDef.Type))
					continue;

				CreatePool(entDef.Type, entDef.PrefabName, msg.data.poolSize);
				pooledTypes.Add(entDef.Type);
			}
			definitions = msg.data.entities;
		}
		
		private void OnLevelLoading(NLevelLoading msg)
		{
			// Clears, places the stage, then auto-tiles once over everything, so each tile sees
			// all its neighbours already placed.
			ClearBoard();
			PlaceOnBoard(msg.level.stage);
			AutoTile();
		}
		
		private void OnLevelLoaded(NLevelLoaded msg)
		{
			// Ticks start only after loading is done, which keeps Update off a board that is still
			// being filled.
			modules.level.OnUpdate += Update;
		}

		/// <summary>
		/// Auto tiles all spawned entities
		/// </summary>
		public void AutoTile()
		{
			// The list is sized by NumEntities, which counts only circuit pieces; it is just an
			// initial capacity and grows as needed.
			var entities = new List<IGameEntityBehaviour>(NumEntities);
			GetEntities<IGameEntityBehaviour>(ref entities);
			// Producers and consumers get tiled first so cables tile against finished sources and
			// sinks.
			entities = SortEntities(entities);

			foreach(var entity in entities)
			{
				autoTiler.Execute(entity.Data.Coord);
			}
		}

		/// <summary>
		/// Arranges entities so that <seealso cref="IProducer"/>'s and <seealso cref="IConsumer"/>'s are first.
		/// </summary>
		public List<T> SortEntities<T>(List<T> entities) where T : IGameEntityBehaviour
		{
			var sorted = new List<T>(entities.Count);

			for (int i = entities.Count - 1; i >= 0; i--)
			{
				var entity = entities[i];
				if(entity is IProducer || entity is IConsumer)
				{
					sorted.Add(entity);
					entities.RemoveAt(i);
				}
			}

			sorted.AddRange(entities);

			return sorted;
		}
		
		/// <summary>
		/// Spawns a new instance
		/// </summary>
		public IGameEntityBehaviour Spawn(EntityType entType)
		{
			IGameEntityDefinition definition = GetDefinition(entType);
			if (definition == null)
			{
				D.Warn("EntityManager could not find a definition for " + entType);
				return null;
			}

			// A fresh definition from GetDefinition already holds defaults, so copying them again
			// is skipped.
			return Spawn(definition, true);
		}
		
		/// <summary>
		/// Spawns a new instance with default data
		/// </summary>
		public T Spawn<T>(EntityType type) where T : IGameEntityBehaviour
		{
			IGameEntityDefinition definition = GetDefinition(type);
			
			if(definition == null)
			{
				D.Warn("EntityManager could not find a definition for " + type);
				return default(T);
			}
			return Spawn<T>(definition, true);
		}
		
		/// <summary>
		/// Spawns an entity and gets component
		/// </summary>
		public T Spawn<T>(IGameEntityDefinition definition, bool isDefault = false) where T : IGameEntityBehaviour
		{
			IGameEntityBehaviour ge = Spawn(definition, isDefault);
			if(ge == null)
				return default(T);
			
			return (T)ge;
		}
		
		/// <summary>
		/// Spawns an entity
		/// </summary>
		private IGameEntityBehaviour Spawn(IGameEntityDefinition definition, bool isDefault = false)
		{
			EntityType type = definition.Type;
			
			// Every type tagged SWEDEN shares the single SWEDEN pool and default definition.
			if(type.HasTag(EntityType.SWEDEN))
				type = EntityType.SWEDEN;
			
			ObjectPool<GameObject> pool;
			poolBoy.Get(type, out pool);
			if(pool == null)
			{
				D.Warn("EntityManager could not find a pool for " + type);
				return null;
			}
			
			GameObject go = null;
			pool.Spawn(ref go);
			
			if(go == null)
			{
				D.Warn("EntityManager could not spawn an instance for " + type);
				return null;
			}

			// Logic data copying
			if(!isDefault)
			{
				var defaultDefinition = GetDefinition(type);
				if(defaultDefinition == null)
				{
					D.Warn("EntityManager could not find a default for " + type);
				}else{
					// Copies default values onto this new logic
					definition.FillDefaultValues(defaultDefinition);
				}
			}

			factory.SetupInstance(definition, go);
			
			var ge = go.GetComponent<IGameEntityBehaviour>();

			ge.Modules = modules;
			
			// Reparenting matters because pooled instances start under the pool container.
			go.transform.parent = spawnContainer;

			spawnedEntities.Add(ge);
			
			spawnedEntity.entity = ge;
			Messenger.Dispatch(spawnedEntity);

			
			return ge;
		}

		/// <summary>
		/// Removes an entity
		/// </summary>
		public void Despawn (GameObject instance)
		{
			var entity = instance.GetComponent<IGameEntityBehaviour>();
			if(entity == null)
			{
				return;
			}

			Despawn(entity);
		}

		/// <summary>
		///  Removes an entity
		/// </summary>
		public void Despawn(IGameEntityBehaviour instance)
		{
			// Set first, because AutoTile below may dispatch messages that reuse other fields
			// before this one is sent.
			removedEntity.entity = instance;
			
			ObjectPool<GameObject> pool;
			// As in Spawn, every type tagged SWEDEN goes back to the single SWEDEN pool.
			EntityType type = instance.Data.Type;
			if(type.HasTag(EntityType.SWEDEN))
				type = EntityType.SWEDEN;
			if(poolBoy.Get( type, out pool))
				pool.Despawn(instance.GetGameObject());

			if(spawnedEntities.Contains(instance))
				spawnedEntities.Remove(instance);
			
			List<ICircuitEntityBehaviour> affectedConnections = null;
			
			var circuitEnt = instance as ICircuitEntityBehaviour;
			if(circuitEnt != null)
			{
				// Its connection list is copied before re-tiling and the removed message, so the
				// wires can still be redrawn after those change it.
				circuitEnt.Data.On = true;
				affectedConnections = new List<ICircuitEntityBehaviour>(circuitEnt.Connections);
			}
			
			// Re-tiles the whole board after every removal, so clearing N pieces tiles the board N
			// times.
			AutoTile();
			
			Messenger.Dispatch(removedEntity);
			
			if(affectedConnections != null)
				modules.lineManager.RedrawWires(affectedConnections);
		}
		
		/// <summary>
		/// Gets definition by type
		/// </summary>
		public IGameEntityDefinition GetDefinition(EntityType type)
		{
			foreach(var def in definitions)
			{
				if(def.Type == type)
				{
					// Each call gets its own clone, so changing the result never touches the
					// shared default.
					return def.Clone();
				}
			}

			return null;
		}

		/// <summary>
		/// Counts the neighbours
		/// </summary>
		public int CountNeighbours<T>(T entity) where T : IGameEntityBehaviour
		{
			return CountNeighbours<T>(entity.Data.Coord);
		}

		/// <summary>
		/// Counts the neighbours
		/// </summary>
		public int CountNeighbours<T>(Point coord) where T : IGameEntityBehaviour
		{
			var neighbours = new List<T>(4);
			GetNeighbours<T>(coord, ref neighbours);
			return neighbours.Count;
		}

		/// <summary>
		/// Gets all neighbour of an entity
		/// </summary>
		public void GetNeighbours<T>(T entity, ref List<T> neighbours) where T : IGameEntityBehaviour
		{
			GetNeighbours<T>(entity.Data.Coord, ref neighbours);
		}

		/// <summary>
		/// Gets neighbours at a certain coord
		/// </summary>
		public void GetNeighbours<T>(Point coord, ref List<T> neighbours) where T : IGameEntityBehaviour
		{
			neighbours.Clear();

			T ent = default(T);
			for (int i = 0, n = spawnedEntities.Count; i < n; i++)
			{
				// Pieces that are not a T are skipped.
				ent = spawnedEntities[i] is T ? (T)spawnedEntities[i] : default(T);
					
				if(ent == null) 
					continue;

				// Only the four orthogonal cells count, so at most 4 results.
				if (ent.Data.Coord.Below(coord) ||
					ent.Data.Coord.Right(coord) ||
					ent.Data.Coord.Above(coord) ||
					ent.Data.Coord.Left(coord))
				{
					neighbours.Add(ent);
				}
			}
		}

		/// <summary>
		/// Gets the entity at
		/// </summary>
		public bool GetEntityAt<T>(Point coord, out T entity) where T : IGameEntityBehaviour
		{
			return GetEntityAt<T>(coord.x, coord.y, out entity);
		}

		/// <summary>
		/// Gets the entity at virtual coordinates
		/// </summary>
		public bool GetEntityAt<T>(float x, float y, out T entity) where T : IGameEntityBehaviour
		{
			// Returns the first match in spawn order if two pieces share a cell.
			for (int i = 0, n = spawnedEntities.Count; i < n; i++)
			{
				IGameEntityBehaviour ige = spawnedEntities[i];
				if(ige is T)
				{
					T other = (T)ige;
					if(other.Data.Coord.x == x && other.Data.Coord.y == y)
					{
						entity = other;
						return true;
					}
				}
			}

			entity = default(T);
			return false;
		}

		/// <summary>
		/// Returns all playing entities
		/// </summary>
		public void GetEntities<T>(ref List<T> entities)
		{
			for (int i = 0, n = spawnedEntities.Count; i < n; i++)
			{
				IGameEntityBehaviour ige = spawnedEntities[i];

				if(ige == null) continue;

				if(ige is T)
				{
					entities.Add((T)ige);
				}
			}
		}

		/// <summary>
		/// Returns all playing entities
		/// </summary>
		public void GetEntities<T>(Predicate<T> valid, ref List<T> entities)
		{
			for (int i = 0, n = spawnedEntities.Count; i < n; i++)
			{
				// Pieces that are not a T are skipped.
				if(!(spawnedEntities[i] is T))
					continue;
				T ige = (T)spawnedEntities[i];

				if(valid(ige))
				{
					entities.Add(ige);
				}
			}
		}
		
		/// <summary>
		/// Counts circuit pieces only, not all spawned entities.
		/// </summary>
		public int NumEntities
		{
			get 
			{
				int count = 0;
				for (int i = 0, n = spawnedEntities.Count; i < n; i++)
				{
					if(spawnedEntities[i] is ICircuitEntityBehaviour == false)
						continue;

					count++;
				}
				return count;
			}
		}

		/// <summary>
		/// Used to override spawn position
		/// </summary>
		public void PlaceOnBoard(IGameEntityBehaviour entity)
		{
			PlaceOnBoard(entity, entity.Data.Coord);
		}

		/// <summary>
		/// Used to override spawn position
		/// </summary>
		public void PlaceOnBoard(IGameEntityBehaviour entity, Point realGridCoord)
		{
			// Coord is set before Placed and the placed message, so listeners, including weather
			// setup, see the final cell.
			entity.GetGameObject().transform.parent = spawnContainer;
			SetPosition(entity, realGridCoord);
			entity.Placed();
			placedEntity.entity = entity;
			Messenger.Dispatch(placedEntity);
		}

		/// <summary>
		/// Despawns all entities that belongs to the spawn container
		/// </summary>
		private void ClearBoard()
		{
			// Works on a copy because Despawn removes from spawnedEntities while this loop runs.
			var spawned = new List<IGameEntityBehaviour>(spawnContainer.childCount);
			GetEntities<IGameEntityBehaviour>(ref spawned);

			for(int i = 0, n = spawned.Count; i < n; i++)
			{
				var entity = spawned[i];
				// Despawn sends the removed message, once per piece.
				Despawn(entity);
			}
		}

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="ige">Ige.</param>
		/// <param name="worldPos">World position.</param>
		public void SetPosition (IGameEntityBehaviour ige, Vector3 worldPos)
		{
			Point realCoord = Point.zero;
			
			// World x and z map to grid x and y; height is ignored.
			modules.level.Grid.ConvertWorldSpaceToReal(worldPos.x, worldPos.z, ref realCoord);
			
			SetPosition(ige, realCoord);
		}
		
		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="ige">Ige.</param>
		/// <param name="realCoord">Real coord.</param>
		public void SetPosition (IGameEntityBehaviour ige, Point realCoord)
		{
			ICircuitEntityBehaviour circuitEntity = ige as ICircuitEntityBehaviour;
			if(circuitEntity != null)
			{
				// Circuit pieces also keep a virtual-grid coord, derived from the same real coord.
				Point virtCoord = Point.zero;
				modules.level.Grid.ConvertRealCoordToVirtual(realCoord.x, realCoord.y, ref virtCoord);
				circuitEntity.Data.VirtualCoord = new Point(virtCoord.x, virtCoord.y);
			}
			
			ige.Data.Coord = new Point(realCoord.x, realCoord.y);

			Vector3 newPos = Vector3.zero;
			modules.level.Grid.ConvertRealCoordToWorldSpace(realCoord.x, realCoord.y, ref newPos);
			ige.GetGameObject().transform.position = newPos;
		}

		private void PlaceOnBoard(List<IGameEntityDefinition> stage)
		{
			if(stage == null)
				return;

			foreach(var entData in stage)
			{
				// The stage definitions are not default, so each one gets its defaults filled in
				// before setup.
				PlaceOnBoard(Spawn<IGameEntityBehaviour>(entData), entData.Coord);
			}
		}

		private void CreatePool(EntityType type, string prefabName, int count)
		{
			var pool = poolBoy.Add<GameObject>( type, count, true);
			if(pool == null)
				return;

			GameObject prefab = ResourceManager.LoadPrefab(prefabName);
			if(prefab == null)
			{
				D.Warn("Could not find prefab with name " + prefabName);
				// A missing prefab becomes an empty placeholder object, so the pool still fills
				// and spawns.
				prefab = new GameObject("MISSING");
			}
			
			pool.SetPrefab(prefab);

			GameObject goContainer = new GameObject(type.ToString());
			goContainer.transform.SetParent(poolContainer.transform);

			pool.SetParent(goContainer.transform);
			pool.Fill();
			prefab = null;
		}
		
		private Transform poolContainer;
		
		private PoolManager<EntityType> poolBoy;
	}
}
