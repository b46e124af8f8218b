/*
 * Manages the lifetime of a playable level. It creates the per-level modules in the shared
 * ModuleRefs, answers load and unload commands sent through Messenger, and drives the per-frame
 * update of the simulator and the frequency monitor. Loading by path reads the level JSON.
 * Load(Level) then unloads any current level, clones the grid and dispatches NLevelLoading, whose
 * handler instantiates the environment and tutorial prefabs, followed by NLevelLoaded. Unloading
 * sends its notices before it destroys prefabs and disposes the grid builder and simulator. Time
 * stays paused from construction until a level loads.
 */
using System;
using Zalvivo.Data;
using Zalvivo.Utils;
using Zalvivo.Interfaces;
using Zalvivo.Grids;
using Zalvivo.UI;
using Zalvivo.Sim;
using Zalvivo.Events;
using SollaVik;
using UnityEngine;

namespace Zalvivo.Managers {
	public class LevelManager : IDisposable {
		/// <summary>
		/// Invoked at the end of each Update, after the simulator and the frequency monitor.
		/// </summary>
		public UpdateDelegate OnUpdate;

		Transform parent;
		Level currentLevel;
		/// <summary>
		/// Path of the loaded level, used to reload it or to find the next one; it is empty after
		/// an unload.
		/// </summary>
		string currentLevelFilePath;
		ModuleRefs modules;

		GridBuilder gridBuilder;
		NLevelLoading levelLoading;
		NLevelLoaded levelLoaded;

		Transform environment;
		Transform tutorial;

		GameObject curEnvironment;
		GameObject curTutorial;

		public delegate void UpdateDelegate ();

		/// <summary>
		/// Creation order matters where constructors read ModuleRefs: circuitMonitor is assigned
		/// before HzMonitor, which keeps a reference to it. The setup-complete message is sent only
		/// after the listeners are registered.
		/// </summary>
		public LevelManager (Transform parent, ModuleRefs modRefs) {
			this.parent = parent;
			currentLevel = null;

			this.modules = modRefs;
			modules.level = this;
			modules.simulator = new Simulator ();
			modules.entities = new EntityManager (parent, modules);
			modules.circuitMonitor = new CircuitMonitor (modules);
			modules.currency = new CurrencyManager ();
			modules.hzMonitor = new HzMonitor (modules);
			modules.scoreManager = new ScoreManager (modules);
			modules.weather = new WeatherManager ();
			modules.zoomManager = new ZoomManager ();

			OpinionManager.Init (modules);
			ConnectionValidator.Init (modules);

			gridBuilder = new GridBuilder (parent);

			modules.eventManager = new EventManager (modules);

			environment = GOAssembler.Create ().SetName ("Environment").SetParent (parent, true).transform;
			tutorial = GOAssembler.Create ().SetName ("Tutorial").SetParent (parent, true).transform;
			// A wide, flat collider on the Ground layer under the level.
			GOAssembler.Create ().SetName ("Ground").SetParent (parent, true).SetBoxCollider (new Vector3 (1000, 0, 1000), new Vector3 (0.5f, 0, 0.5f)).SetLayer ("Ground");

			// --- Messenger listeners ---
			Messenger.AddListener<CLoadLevel>(OnLoadLevel);
			Messenger.AddListener<NLevelLoading>(OnLevelLoading);
			Messenger.AddListener<CUnloadLevel> (OnUnloadLevel);

			Messenger.Dispatch (new NLevelManagerSetupComplete () { modules = modules });

			HyperTime.Pause ();
		}
			

		/// <summary>
		/// Broadcasts the defaults data once the JSON asset has loaded.
		/// </summary>
		public void LoadDefaults () {
			SerializationUtil.LoadJSONAsset<DefaultData> ("defaults", ResourceManager.LoadData,
				(defaults) => {
					Messenger.Dispatch (new NDefaultDataLoaded () { data = defaults });
				});
		}

		void OnLevelLoading (NLevelLoading msg) {
			if (msg.level.levelData != null) {
				// Levels without levelData get no prefabs.
				LoadPrefab (msg.level.levelData.environmentPrefab, ref curEnvironment, environment);
				LoadPrefab (msg.level.levelData.tutorialPrefab, ref curTutorial, tutorial);
			}
		}

		void LoadPrefab (string assetPath, ref GameObject owner, Transform prefabParent) {
			// An empty path leaves the previous owner reference untouched.
			if (string.IsNullOrEmpty (assetPath)) return;
			GameObject prefab = ResourceManager.LoadPrefab (assetPath);
			owner = GOAssembler.Instantiate (prefab).SetParent (prefabParent, true).gameObject;
		}

		void OnUnloadLevel (CUnloadLevel msg) {
			// The notices go out before anything is torn down, so listeners still see the old
			// level.
			Messenger.Dispatch (new NLevelBeforeUnloading ());
			Messenger.Dispatch (new NLevelUnloading (this));

			UnityEngine.GameObject.Destroy (curEnvironment);
			curEnvironment = null;

			UnityEngine.GameObject.Destroy (curTutorial);
			curTutorial = null;

			gridBuilder.Dispose ();
			currentLevel = null;
			currentLevelFilePath = string.Empty;
			Resources.UnloadUnusedAssets ();
			modules.simulator.Dispose ();
		}

		void OnLoadLevel (CLoadLevel msg) {
			string levelName = msg.levelName;

			// level could be what is already loaded, don't load json of the same file path in this case
			if (msg.type == GenericStatus.CURRENT) {
				levelName = currentLevelFilePath;
			} else if (msg.type == GenericStatus.NEXT) {
				// Null when no open level follows the current one; nothing is loaded then.
				levelName = modules.saveData.GetNextLevel (currentLevelFilePath);
				if (levelName == null) return;
			}
				
			// Any other type loads the path given in the message.
			Load (levelName);

			if (msg.showPauseMenu) {
				Messenger.Dispatch (new CShowPanel (null, UIPanelType.MENU_PAUSE));
			}
		}

		/// <summary>
		/// The level's name is set to its file path, which LeaderBoardName and the NEXT lookup use
		/// later.
		/// </summary>
		public void Load (string levelFilePath) {
			SerializationUtil.LoadJSONAsset<Level> (levelFilePath, ResourceManager.LoadLevel,
				(level) => {
					currentLevelFilePath = levelFilePath;
					level.levelName = levelFilePath;

					Zalvivo.Hacks.LocalizationHacks.SetLevel (level);
					SollaVik.Loc.Get (level.levelData.localizedLevelName, Zalvivo.Hacks.LocalizationHacks.LevelName);
					SollaVik.Loc.Get (level.levelData.localizedLevelDesc, Zalvivo.Hacks.LocalizationHacks.LevelDescription);

					Load (level);
				}
			);
		}

		public void Load (Level level) {
			// A loaded level is torn down through the same command that an explicit unload uses.
			if (currentLevel != null) {
				Messenger.Dispatch (new CUnloadLevel ());
			}
				
			Messenger.Dispatch (new NLevelBeforeLoading ());

			levelLoaded = new NLevelLoaded (this);
			levelLoading = new NLevelLoading (this);
	
			currentLevel = level;
			// Taken from the level, so loading a Level object directly treats its name as the
			// path.
			currentLevelFilePath = level.levelName;

			HyperTime.Start ();
			// The simulator is reset before the new grid is cloned and before the load notices go
			// out.
			modules.simulator.Dispose ();
			gridBuilder.CloneDefinition (level.grid);

			levelLoading.level = currentLevel;
			levelLoaded.level = currentLevel;
			// NLevelLoading comes first, so prefabs exist before NLevelLoaded handlers run.
			Messenger.Dispatch (levelLoading);
			Messenger.Dispatch (levelLoaded);

			HyperTime.Start ();
		}

		public void Save (string fileName) {
			// Written under Levels/ with the given file name.
			SerializationUtil.SaveJSONAsset<Level> ("Levels/" + fileName, currentLevel, true);
		}

		public Grid Grid { 
			get {
				return (currentLevel == null) ? null : currentLevel.grid;
			}
		}

		public Transform root { get { return parent; } }

		public ModuleRefs Modules { get { return modules; } }

		public Level CurrentLevel { get { return currentLevel; } }


		public void Update () {
			modules.simulator.Update ();
			modules.hzMonitor.Update ();

			if (OnUpdate != null) {
				OnUpdate.Invoke ();
			}
		}

		/// <summary>
		/// Removes the three listeners added in the constructor and disposes the simulator and
		/// entities; the other modules stay as they are.
		/// </summary>
		public void Dispose () {
			Messenger.RemoveListener<CLoadLevel>(OnLoadLevel);
			Messenger.RemoveListener<NLevelLoading>(OnLevelLoading);
			Messenger.RemoveListener<CUnloadLevel> (OnUnloadLevel);
			modules.simulator.Dispose ();
			modules.entities.Dispose ();
		}
	}
}
