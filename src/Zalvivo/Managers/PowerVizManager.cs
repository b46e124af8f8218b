/*
 * Lays a pooled flow tile over each placed grid entity and updates these tiles from entity state
 * every frame. Placement spawns a tile, positions it just above the entity and records it under
 * the hash of the entity's coordinate. Removal looks the tile up by the same hash and returns it
 * to the pool. Each update lists the circuit entities and passes consumers, producers and cables
 * to their tile by type. AutoTile picks a tile's mesh and rotation from an index table built in
 * the constructor.
 */
using SollaVik;
using UnityEngine;
using System.Collections.Generic;

using Zalvivo.Interfaces;
using Zalvivo.Behaviours.Entities;

using Zalvivo;
using Zalvivo.Sim;

namespace Zalvivo.Managers
{
	public class PowerVizManager
	{
		private Transform parent;
		/// <summary>
		/// Maps every index from 0 to 15 to a flow mesh name and a rotation. AddIndex throws if an
		/// index is added twice.
		/// </summary>
		private Dictionary<int, MeshRotation> meshRotationIndex = new Dictionary<int, MeshRotation>();
		/// <summary>
		/// Tiles keyed by Coord.GetHashCode(), at most one per key.
		/// </summary>
		private Dictionary<int, PowerVizItem> vizItems;
		private ObjectPool<GameObject> pool;
		private ModuleRefs modules;
		private List<ICircuitEntityBehaviour> entities;
		public PowerVizManager(ModuleRefs modules, AutoTiler autoTiler)
		{	
			this.modules = modules;
			modules.level.OnUpdate += Update;			
			
			Messenger.AddListener<NPlacedEntity>(OnPlacedEntity);
			Messenger.AddListener<NRemovedEntity>(OnRemovedEntity);
			
			//Root
			parent = GOAssembler.Create().SetName("PowerViz").SetParent(modules.level.root, true).transform;
			
			//Setup Viz Prefab
			var go = GOAssembler.Create()
				.SetName("Flow")
				.SetParent(parent, true)
				.SetActive(false)
				.SetMaterial(ResourceManager.LoadMaterial("VertexColor"), false, UnityEngine.Rendering.ShadowCastingMode.Off)
				.SetRotation(270, 0, 0, true)
				.gameObject;
			
			var viz = go.AddComponent<PowerVizItem>();
			// The hidden template has its PowerVizItem prepared once, and the pool of 30 is built
			// from it.
			viz.SetupPrefab(modules);
			
			
			pool = new ObjectPool<GameObject>(parent, go, 30, true);
			pool.Fill();
			
			this.vizItems = new Dictionary<int, PowerVizItem>(100);
			this.entities = new List<ICircuitEntityBehaviour>(300);
			
			//MeSH
			AddIndex(0, string.Empty, 0);			
			// Example: 6 selects FlowTurn at 0 degrees, and 12 selects the same mesh at 90. The
			// empty name for index 0 is never used, because AutoTile handles 0 separately.
			AddIndex(5,  "FlowFull", 0);			
			AddIndex(10, "FlowFull", 90);			
			
			AddIndex(1, "FlowHalf", 180);			
			AddIndex(2, "FlowHalf", 270);			
			AddIndex(4, "FlowHalf", 0);			
			AddIndex(8, "FlowHalf", 90);			
			
			AddIndex(3,  "FlowTurn", 270);			
			AddIndex(6,  "FlowTurn", 0);			
			AddIndex(12, "FlowTurn", 90);			
			AddIndex(9,  "FlowTurn", 180);			
			
			AddIndex(11,  "FlowIntersectTri", 180);			
			AddIndex(7,  "FlowIntersectTri", 270);			
			AddIndex(14,  "FlowIntersectTri", 0);			
			AddIndex(13,  "FlowIntersectTri", 90);			

			AddIndex(15,  "FlowIntersectQuad", 0);		

		}
		
		private void OnInitialiseViz(GameObject go)
		{
			var viz = go.GetComponent<PowerVizItem>();
			viz.Setup();
		}
		
		private void Update()
		{
			// The list is reused each frame: it is cleared, then refilled by reference.
			entities.Clear();
			modules.entities.GetEntities(ref entities);
			var count = entities.Count;
			
		    for (int i = 0; i < count; i++)
			{		
				var circuitEntity = entities[i];
				PowerVizItem viz = null;
				
				int hash = -1;
				
				// Types are checked in the order consumer, producer, cable. An entity of none of
				// these types, or one with no tile, is skipped.
				ConsumerBehaviour consumer = circuitEntity as ConsumerBehaviour;
				ProducerBehaviour producer = circuitEntity as ProducerBehaviour;
				CableBehaviour    cable    = circuitEntity as CableBehaviour;
				
				if (consumer != null)
				{
					hash = consumer.Data.Coord.GetHashCode();
					if (vizItems.TryGetValue(hash, out viz))
					{
						viz.UpdateHouse(consumer);						
					}
				}
				else if (producer != null)
				{
					hash = producer.Data.Coord.GetHashCode();
					if (vizItems.TryGetValue(hash, out viz))
					{
						viz.UpdatePlant(producer.Data);
					}
				}
				else if (cable != null)
				{
					hash = cable.Data.Coord.GetHashCode();
					if (vizItems.TryGetValue(hash, out viz))
					{
						viz.UpdateCable(cable.Data);
					}
				}
			}
		}
		
		private void OnRemovedEntity(NRemovedEntity msg)
		{
			PowerVizItem viz = null;
		
			// The tile is found by the same coordinate hash used at placement.
			if (vizItems.TryGetValue(msg.entity.Data.Coord.GetHashCode(), out viz))
			{				
				modules.entities.Despawn(viz.gameObject);
				pool.Despawn(viz.gameObject);
				viz.Reset();
				
				vizItems.Remove(msg.entity.Data.Coord.GetHashCode());	
				viz.entity = null;
				((ICircuitEntityBehaviour)msg.entity).vizItem = null;				
			}
		}
		
		private void OnPlacedEntity(NPlacedEntity msg)
		{
			GameObject go = null;
			// A tile is spawned before the duplicate check. If the pool yields none, the entity
			// gets no tile.
			if(pool.Spawn(ref go))
			{
				var viz = go.GetComponent<PowerVizItem>();				
				viz.Setup();
				Vector3 pos = msg.entity.GetGameObject().transform.position;
				pos.y += 0.0005f;
				GOAssembler.Modify(go).SetPosition(pos, false);
				// If the coordinate already has a tile, the spawned one goes back to the pool.
				if (!vizItems.ContainsKey(msg.entity.Data.Coord.GetHashCode()))
				{
					// Only the first entity placed at a coordinate claims it. Tile and entity then
					// reference each other until OnRemovedEntity clears both links.
					viz.Initialise(modules.level.Grid, msg.entity);
					vizItems.Add(msg.entity.Data.Coord.GetHashCode(), viz);
					viz.entity = (ICircuitEntityBehaviour)msg.entity;
					viz.entity.vizItem = viz;
				}
				else
					pool.Despawn(go);
			}
		}
		
		public void AutoTile(Point entityCoord, int meshIndex)
		{
			PowerVizItem viz = null;

			if (!vizItems.TryGetValue(entityCoord.GetHashCode(), out viz))
			{
				return;
			}			
			
			// Index 0 always gets NoMesh, whatever the table holds for it.
			if(meshIndex == 0)
			{
				viz.SetMeshData(meshIndex, "NoMesh", 0);
				return;
			}
			
			MeshRotation rot = null;
			// An index missing from the table leaves the tile's mesh unchanged.
			if (meshRotationIndex.TryGetValue(meshIndex, out rot))
			{
				viz.SetMeshData(meshIndex, rot.meshName, rot.rotation);
			}			
		}
		
		private void AddIndex(int meshIndex, string meshName, float rotation)
		{
			meshRotationIndex.Add(meshIndex, new MeshRotation(meshName, rotation));
		}
		
		private class MeshRotation
		{
			public string meshName;
			public float rotation;
			
			public MeshRotation(string mName, float rot)
			{
				meshName = mName;
				rotation = rot;
			}
		}
	}
}
