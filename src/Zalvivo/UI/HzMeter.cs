/*
 * Frequency meter. Each producer or consumer entity gets a pooled arrow whose horizontal anchor
 * maps its circuit's Hz into 0..1 around normalValue, and a row of spheres grows where the arrows
 * sit. NCircuitsUpdated runs UpdateMeter, which places new arrows and tweens existing ones; tween
 * steps set _hzUpdated so Update rescales the spheres. Load and unload messages clear the arrow
 * map and reset the pool, and selection narrows the spheres to one chosen entity. modules arrives
 * with NSetupComplete and is read once a level is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;

using DG.Tweening;

namespace Zalvivo.UI {
	public class HzMeter : MonoBehaviour {
		public RectTransform[] spheres;

		private ObjectPool<GameObject> arrowPool;
		public Transform arrowContainer;
		public GameObject arrowPrefab;
		Dictionary<ICircuitEntityBehaviour, GameObject> arrows;
		ModuleRefs modules;
		bool inLevel;
		ICircuitEntityBehaviour selectedBehaviour;

		void Start() {
			Messenger.AddListener<NCircuitsUpdated>(msg => {
				UpdateMeter();
			});

			arrowPool = new ObjectPool<GameObject>(arrowContainer, arrowPrefab, 20, true);
			arrowPool.Fill();
			arrowPrefab.SetActive(false);
			arrows = new Dictionary<ICircuitEntityBehaviour, GameObject>(20);

			Messenger.AddListener<NSetupComplete>(OnSetupComplete);
			Messenger.AddListener<NLevelLoading>(OnLoad);
			Messenger.AddListener<NLevelUnloading>(OnUnload);
			Messenger.AddListener<NLevelLoaded>(OnLoaded);
			Messenger.AddListener<NLevelBeforeUnloading>(OnUnloading);
			Messenger.AddListener<NSelectedEntity>(OnSelect);
			Messenger.AddListener<NDeselectedEntity>(OnDeselect);
		}

		void OnSelect(NSelectedEntity msg) {
			SetSelectedCircuit(msg.entity);

			UpdateBubbles();
		}

		void OnDeselect(NDeselectedEntity msg) {
			SetSelectedCircuit(null);
			
			UpdateBubbles();
		}

		/// <summary>
		/// Chooses the entity whose arrow drives the spheres. Non-circuit entities, or circuits the
		/// monitor cannot find, clear the choice. In a circuit with producers or consumers it keeps
		/// the last such member seen, stopping at the first one that is on, e.g. [off consumer A,
		/// on producer B, consumer C] stops at B. Otherwise the entity itself is chosen.
		/// </summary>
		void SetSelectedCircuit(IGameEntityBehaviour entity) {
			if (!(entity is ICircuitEntityBehaviour)) {
				selectedBehaviour = null;
				return;
			}
			
			if (entity is IConsumer || entity is IProducer) {
				selectedBehaviour = entity as ICircuitEntityBehaviour;
			}

			CircuitData circuit = modules.circuitMonitor.GetCircuit(entity as ICircuitEntityBehaviour);
			if (circuit == null) {
				selectedBehaviour = null;
				return; 
			}

			if (circuit.consumers + circuit.producers > 0) {
				foreach(ICircuitEntityBehaviour member in circuit) {
					if ((member.Data.Type & (EntityType.PRODUCER | EntityType.CONSUMER)) == 0) continue;
					selectedBehaviour = member;
					if (!member.Data.On) continue;
					else {
						return;
					}
				}
			}
			else {
				selectedBehaviour = entity as ICircuitEntityBehaviour;
			}
		}

		/// <summary>
		/// Makes UpdateMeter and UpdateBubbles return early until the next NLevelLoaded.
		/// </summary>
		void OnUnloading(NLevelBeforeUnloading msg) {
			inLevel = false;
		}

		void OnLoaded(NLevelLoaded msg) {
			inLevel = true;
			UpdateMeter();
			UpdateBubbles();
		}

		/// <summary>
		/// Emptying the map means every entity in the next level gets a fresh arrow that snaps into
		/// place rather than tweening.
		/// </summary>
		void OnLoad(NLevelLoading msg) {
			arrows.Clear();
			arrowPool.Reset();
			SetSelectedCircuit(null);
		}

		void OnUnload(NLevelUnloading msg) {
			arrows.Clear();
			arrowPool.Reset();
			SetSelectedCircuit(null);
		}
		
		void OnSetupComplete(NSetupComplete msg) {
			modules = msg.modules;
		}

		public float normalValue = 50f;
		public float maxDeviation = 1f;
		public float animationSpeed = 3f;
		void UpdateMeter() {
			if (!inLevel) return;

			List<ICircuitEntityBehaviour> circuitEntities = new List<ICircuitEntityBehaviour>(100);
			modules.entities.GetEntities(ref circuitEntities);

			// Filter out entities that are not producers or consumers
			for (int i = circuitEntities.Count-1; i >= 0; i--) {
				if ((circuitEntities[i].Data.Type & (EntityType.PRODUCER | EntityType.CONSUMER )) == 0) {
					circuitEntities.RemoveAt(i);
				}
			}

			foreach (ICircuitEntityBehaviour behaviour in circuitEntities) {
				CircuitData circuit = modules.circuitMonitor.GetCircuit(behaviour);

				GameObject marker;
				bool alreadyExist = arrows.TryGetValue(behaviour, out marker);

				if (!alreadyExist) {
					// New entities take an arrow from the pool and are recorded, so later updates
					// tween it instead of snapping.
					arrowPool.Spawn(ref marker);
					arrows.Add(behaviour, marker);
				}

				RectTransform rt = marker.transform as RectTransform;
				// Stops the arrow's earlier tween, including one left from before the pool recycled it.
				rt.DOKill();
				// E.g. normalValue 50 and maxDeviation 1: Hz 50.5 gives (50.5-49)/2 = 0.75, Hz 48
				// clamps to 0, and no circuit gives 0.5.
				float pos = circuit != null ? Mathf.Clamp01((circuit.Hz - (normalValue - maxDeviation)) / (2*maxDeviation)) : .5f;
				if (behaviour is IProducer) {
					// A producer's arrow shows only when it is on and its circuit exists and has
					// some production or consumption; an arrow turning visible snaps to pos first.
					bool shouldBeActive = circuit != null && behaviour.Data.On && !(circuit.production == 0 && circuit.consumption == 0);
					if (!marker.activeSelf && shouldBeActive) {
						rt.anchorMax = rt.anchorMin = new Vector2(pos, 0f);
					}
					marker.SetActive(shouldBeActive);
				}

				if (!alreadyExist) {
					rt.anchorMax = rt.anchorMin = new Vector2(pos, 0f);
					rt.anchoredPosition = Vector2.zero;
					// New arrows snap straight to pos and are flipped vertically by the negative y
					// scale.
					rt.localScale = new Vector3(1f, -1f, 1f);
				}
				else {
					// animationSpeed is the tween duration in seconds, so larger values move more
					// slowly; each step sets _hzUpdated so the spheres follow.
					DOTween.To(() => rt.anchorMax, 
								value => {rt.anchorMax = rt.anchorMin = value;
										_hzUpdated = true;
										},
								new Vector2(pos, 0f),
								animationSpeed).SetTarget(rt);
				}
			}
		}

		bool _hzUpdated;
		/// <summary>
		/// Batches the many tween steps into at most one sphere update per frame.
		/// </summary>
		void Update() {
			if (!_hzUpdated) return;

			UpdateBubbles();

			_hzUpdated = false;
		}

		/// <summary>
		/// Sphere i sits at x = i/(n-1) and takes the largest f(x, arrow position) over the
		/// selected arrow, or over every active arrow when nothing is selected, never below 0.3.
		/// E.g. with 5 spheres and one arrow at 0.5, sphere 2 gets 1 while spheres 1 and 3 get
		/// exp(-1.25) ≈ 0.29, so 0.3.
		/// </summary>
		void UpdateBubbles() {
			if (!inLevel) return;

			for (int i = 0; i < spheres.Length; i++) {
				float scale = .3f;
				if (selectedBehaviour != null) {
					GameObject marker;
					if (arrows.TryGetValue(selectedBehaviour, out marker) && marker.activeSelf) {
						float meter = (marker.transform as RectTransform).anchorMax.x;
						scale = Mathf.Max(scale, f((float)i / (float)(spheres.Length - 1), meter));
					}
				}
				else {
					foreach(GameObject marker in arrows.Values) {
						if (!marker.activeSelf) continue;
						float meter = (marker.transform as RectTransform).anchorMax.x;
						scale = Mathf.Max(scale, f((float)i / (float)(spheres.Length-1), meter));
					}
				}
				spheres[i].DOScale(Vector3.one * scale, .5f);
			}
		}

		/// <summary>
		/// Gaussian bump exp(-20·d²): 1 at distance 0 and about 0.37 at distance 0.22.
		/// </summary>
		float f(float x, float b){
			return Mathf.Exp(-(x-b)*(x-b) * 20);
		}
	}
}
