/*
 * Drives the game's screens through whole runs. UiTest builds the "UI/ScreenSpace" root, sends
 * console output into buffers that tests search for exceptions, and builds components inactive,
 * fills their null serialized fields with generated widgets, runs the setup and only then
 * activates them. ScreenTests makes its panels, node map and HUD widgets and adds its message
 * listeners before Boot, so they exist and can change the loaded defaults when the game starts.
 * Each test then steps frames, dispatches messages, presses Escape or invokes button clicks, and
 * asserts on panel visibility, saved stars, sound volumes, time and the messages captured through
 * Last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SollaVik;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using UnityEngine.UI;
using Zalvivo;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Helpers;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.NodeMenu;
using Zalvivo.Sim;
using Zalvivo.UI;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests of screens, which live in the unwritten engine scenes: the UI scene
    /// loads with a root "UI/ScreenSpace" that holds the panels a test makes before Boot, and
    /// Make builds a component with the widgets it reads, as the scene would.
    /// </summary>
    public abstract class UiTest : GameTest
    {
        /// <summary>
        /// The ScreenSpace transform; Panel makes every panel under it.
        /// </summary>
        protected readonly Transform screen;
        /// <summary>
        /// Console error and output go into these buffers for the life of the test; Errors and Log
        /// read them back.
        /// </summary>
        private readonly StringWriter errors = new StringWriter(), log = new StringWriter();
        /// <summary>
        /// The real writers are kept so that Dispose can put them back; otherwise later tests would
        /// keep writing into this test's buffers.
        /// </summary>
        private readonly TextWriter stderr = Console.Error, stdout = Console.Out;

        protected UiTest()
        {
            GameObject ui = new GameObject("UI");
            screen = new GameObject("ScreenSpace").transform;
            // Passing false keeps the child's local position instead of preserving its world
            // position.
            screen.SetParent(ui.transform, false);
            // SceneLoader sends NSceneLoaded with the scene's roots; the first listener gives the UI scene this root.
            Messenger.AddListener<NSceneLoaded>(msg => { if (msg.sceneName == SceneName.UI) msg.sceneRoots = new[] { ui }; });
            // Everything the game writes from here on is captured, which is where the checks for
            // "Exception" look.
            Console.SetError(errors);
            Console.SetOut(log);
        }

        public override void Dispose()
        {
            // The writers are restored before base.Dispose, so anything the base teardown writes
            // goes to the real console.
            Console.SetError(stderr);
            Console.SetOut(stdout);
            base.Dispose();
        }

        /// <summary>What the engine and the game logged as errors (exceptions caught in callbacks included).</summary>
        protected string Errors { get { return errors.ToString(); } }

        /// <summary>What the game logged (Debug.Log).</summary>
        protected string Log { get { return log.ToString(); } }

        /// <summary>
        /// Makes T on a new object under parent. Null widget fields (public or [SerializeField])
        /// get a child carrying the widget, serializable fields a new value, before Awake runs.
        /// </summary>
        protected static T Make<T>(Transform parent = null, Action<T> setup = null) where T : Component
        {
            // Depth starts at 0 and limits how deep Fill nests generated components.
            return (T)Make(typeof(T), parent, o => setup?.Invoke((T)o), 0);
        }

        private static Component Make(Type type, Transform parent, Action<Component> setup, int depth)
        {
            // Built inactive, so the component's Awake waits until fields are filled and setup has
            // run.
            GameObject go = new GameObject(type.Name);
            go.SetActive(false);
            // Replaces the plain Transform with a RectTransform, so UI components and anchoring
            // work on the object.
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            // A Transform cannot be added as a component, so for RectTransform or Transform the
            // object's own transform is returned; Make<RectTransform> is how callers get bare UI
            // children.
            Component c = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
            // Fill runs before setup, so setup sees the generated widgets and can replace or
            // extend them, as the menu test does with levelPrefab.scoreImages.
            Fill(c, go.transform, depth);
            // Activating here runs Awake and OnEnable with every field already set.
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        private static void Fill(object target, Transform owner, int depth)
        {
            // Walks the type and its base types, stopping at the first type outside the game's
            // assembly, so engine classes such as MonoBehaviour or ScrollRect never have their
            // fields filled; DeclaredOnly visits each field once.
            for (Type t = target.GetType(); t != null && t.Assembly == typeof(ModuleRefs).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips fields that already hold a value, private fields without
                    // SerializeField, and NonSerialized fields, matching what Unity's serializer
                    // would fill.
                    if (f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    // Strings become empty and arrays get zero elements of their element type;
                    // callers that need entries add them in setup.
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft == typeof(GameObject)) value = Make(typeof(RectTransform), owner, null, depth + 1).gameObject;
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth < 3) value = Make(ft, owner, null, depth + 1);
                    else if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false)
                        && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(ft);
                        // A UnityEvent field ends up as a fresh empty event that setup can add
                        // listeners to, as the node map test does with onOpenGate.
                        if (!(value is UnityEventBase)) Fill(value, owner, depth + 1);
                    }
                    // Abstract types, engine assets and depth-limited components get nothing and
                    // stay null.
                    if (value != null) f.SetValue(target, value);
                }
        }

        /// <summary>Adds T to an object not yet active, with its widgets made as Make does.</summary>
        protected static T Add<T>(GameObject go) where T : Component
        {
            // The object should still be inactive, as it is inside a Make setup, so Awake waits
            // until Fill has run and the object is activated.
            T c = go.AddComponent<T>();
            Fill(c, go.transform, 0);
            return c;
        }

        /// <summary>Reads or sets a serialized field, as the inspector does.</summary>
        protected static object Serialized(object target, string field, object value = null)
        {
            // Only fields declared on the runtime type itself are found, public or not.
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A null value only reads, so this cannot clear a field.
            if (value != null) f.SetValue(target, value);
            return f.GetValue(target);
        }
    }

    public class ScreenTests : UiTest
    {
        /// <summary>
        /// Set by Boot; At reads entities through it, so At works only after Boot.
        /// </summary>
        private ModuleRefs modules;

        private T Panel<T>(UIPanelType type, Action<T> setup = null) where T : UIPanel
        {
            // The type is set in setup, before activation, so it is already in place when the
            // panel's Awake runs.
            return Make<T>(screen, p => { p.type = type; setup?.Invoke(p); });
        }

        private T At<T>(int x, int y) where T : class, IGameEntityBehaviour
        {
            T entity;
            // Cells with nothing on them give null, which the cable test relies on after deleting
            // a cable.
            modules.entities.GetEntityAt(new Point(x, y), out entity);
            return entity;
        }

        /// <summary>Presses Escape for one frame.</summary>
        private static void PressEscape()
        {
            Input.SetKey(KeyCode.Escape, true);
            Step(Frame);
            // Releasing the key after the frame lets two calls in a row count as two presses.
            Input.SetKey(KeyCode.Escape, false);
        }

        /// <summary>Loads the first level as a level button does; without the start screen it is straight in play.</summary>
        private void LoadLevel(bool startScreen = true)
        {
            // The third argument decides whether the start screen comes up before play.
            Messenger.Dispatch(new CLoadLevel("01_01_village", GenericStatus.CUSTOM, startScreen));
            Step(Frame);
        }

        [Fact]
        public void MenuBuildsCappedLevelButtonsLocksGroupsByStarsAndLoadsTheClickedLevel()
        {
            // Defaults that cap the playable levels at four.
            Messenger.AddListener<NDefaultDataLoaded>(msg => msg.data.playableLevelsCap = 4);
            // Added before Boot, so unlocks sent while the menu is built are recorded too.
            List<int> unlocks = new List<int>();
            Messenger.AddListener<NUnlockLevelButton>(msg => unlocks.Add(msg.sequence));
            MenuPanel menu = Panel<MenuPanel>(UIPanelType.MENU, m =>
            {
                // With two levels per grid, buttons 0 and 1 form the open first group, and buttons
                // 2 and 3 the group locked behind ten stars, as the asserts below check.
                m.levelsPerGrid = 2;
                // The ScrollRect is an engine type, which Fill does not fill, so its content is
                // made here.
                m.scrollView.content = Make<RectTransform>(m.transform);
                // Fill leaves this array empty, so three star entries are made by hand under the
                // prefab; each button copy then carries its own images.
                m.levelPrefab.scoreImages = new LoadLevelButton.StarImage[3];
                for (int i = 0; i < 3; i++)
                    m.levelPrefab.scoreImages[i] = new LoadLevelButton.StarImage { active = Make<Image>(m.levelPrefab.transform), inactive = Make<Image>(m.levelPrefab.transform) };
            });
            modules = Boot();

            LoadLevelButton[] buttons = menu.gridContainer.GetComponentsInChildren<LoadLevelButton>();
            // Only four buttons exist, though the level list may hold more, because of the cap.
            Assert.Equal(4, buttons.Length);
            Assert.Equal(modules.saveData.LevelList[3].levelName, buttons[3].levelName);
            Assert.True(buttons[1].button.interactable);
            Assert.False(buttons[2].button.interactable);
            Assert.True(buttons[3].lockedButton.activeSelf);
            Assert.StartsWith("You have 0 of the 10 stars", menu.lockedInfoText.text);

            // Clicking a button loads its level and hides the menu.
            buttons[1].button.onClick.Invoke();
            Assert.Equal(buttons[1].levelName, modules.level.CurrentLevel.levelName);
            Assert.False(menu.Visible);

            // Ten stars saved (by game-over screens), then back to the menu: the second group opens.
            for (int i = 0; i < 4; i++) modules.saveData.UpdateScoreData(buttons[i].levelName, new ScoreData { time = 30, score = 100, stars = i < 3 ? 3 : 1 });
            MenuButtons.GotoMenuDel();
            // One step lets the menu rebuild from the new save data.
            Step(1);
            Assert.Equal("10", menu.totalStarsText.text);
            Assert.True(buttons[2].button.interactable);
            Assert.True(buttons[3].activeButton.activeSelf);
            Assert.False(buttons[3].lockedButton.activeSelf);
            Assert.Equal(new[] { 0, 1 }, unlocks);
            // Each button shows its own best stars on its own images: three on the first, one on the last.
            Assert.All(buttons, b => Assert.All(b.scoreImages, star => Assert.True(star.active.transform.IsChildOf(b.transform))));
            Assert.True(buttons[0].scoreImages[2].active.gameObject.activeSelf);
            Assert.True(buttons[3].scoreImages[0].active.gameObject.activeSelf);
            Assert.False(buttons[3].scoreImages[1].active.gameObject.activeSelf);
            Assert.True(buttons[3].scoreImages[1].inactive.gameObject.activeSelf);

            // The message sets the content's anchored position directly.
            Messenger.Dispatch(new CScrollMainMenu { position = new Vector2(0, 250) });
            Assert.Equal(new Vector2(0, 250), menu.scrollContent.anchoredPosition);

            // Released with snapping set to no steps, the scroll view stays where it was let go.
            ScrolRectSimpleSnap snap = menu.scrollView.gameObject.AddComponent<ScrolRectSimpleSnap>();
            snap.snapSteps = 0;
            menu.scrollView.verticalNormalizedPosition = 0.6f;
            // Releasing the pointer is what triggers snapping.
            snap.OnPointerUp(new PointerEventData(EventSystem.current));
            Assert.Equal(0.6f, menu.scrollView.verticalNormalizedPosition);
        }

        [Fact]
        public void MenuWithACapAboveTheLevelCountBuildsAButtonPerLevel()
        {
            // A cap of 50 is above the level count, so the button count falls back to the list
            // length, and no exception is logged.
            Messenger.AddListener<NDefaultDataLoaded>(msg => msg.data.playableLevelsCap = 50);
            MenuPanel menu = Panel<MenuPanel>(UIPanelType.MENU);
            modules = Boot();

            Assert.Equal(modules.saveData.LevelList.Count, menu.gridContainer.GetComponentsInChildren<LoadLevelButton>().Length);
            Assert.DoesNotContain("Exception", Errors);
        }

        [Fact]
        public void PanelsUnderEveryChildOfTheUiRootAreShownAndShowPanelReturnsTheOneShown()
        {
            UIPanel pause = Panel<UIPanel>(UIPanelType.MENU_PAUSE);
            Panel<UIPanel>(UIPanelType.GAME_OVER);
            // A sibling of ScreenSpace under the UI root; its panel must be found too.
            Transform world = new GameObject("WorldSpace").transform;
            world.SetParent(screen.parent, false);
            UIPanel info = Make<UIPanel>(world, p => p.type = UIPanelType.INFO_HOUSE);
            modules = Boot();

            Assert.Same(pause, modules.ui.ShowPanel(UIPanelType.MENU_PAUSE));
            Assert.True(pause.Visible);
            // Showing the house info hides the pause panel shown before it.
            Messenger.Dispatch(new CShowPanel(null, UIPanelType.INFO_HOUSE));
            Assert.True(info.Visible);
            Assert.False(pause.Visible);
        }

        [Fact]
        public void IdleOnTheMenuScrollsItBackToTheTop()
        {
            // Read after Boot, so returnToMenuSeconds comes from the loaded defaults rather than a
            // fixed number.
            Func<NDefaultDataLoaded> defaults = Last<NDefaultDataLoaded>();
            MenuPanel menu = Panel<MenuPanel>(UIPanelType.MENU);
            Boot();
            Messenger.Dispatch(new CScrollMainMenu { position = new Vector2(0, 250) });

            // For example, with returnToMenuSeconds of 30, t takes the values 0 through 30: 31
            // calls of RunFrame(1), one more than the threshold.
            for (float t = 0; t <= defaults().data.returnToMenuSeconds; t++) Engine.RunFrame(1);

            Assert.Equal(Vector2.zero, menu.scrollContent.anchoredPosition);
            Assert.DoesNotContain("Exception", Errors);
        }

        [Fact]
        public void NodeMapShowsBestStarsSendsThemToTheGateWhichOpensTheNextNodeForLoading()
        {
            // Saved from an earlier run: two stars on the first level.
            new SaveDataManager().UpdateScoreData("01_01_village", new ScoreData { time = 30, score = 100, stars = 2 });
            Func<NUnlockLevelButton> unlocked = Last<NUnlockLevelButton>();
            Func<CLoadLevel> load = Last<CLoadLevel>();
            // The second node has no defaultToOpen, so it starts closed.
            NodeButtonBehaviour second = Make<NodeButtonBehaviour>(null, n => Serialized(n, "level", "01_02_coast"));
            NodeGateBehaviour gate = Make<NodeGateBehaviour>(null, g =>
            {
                // The gate opens at three stars and its event opens the second node; the first
                // node's completion reaches the gate, so the stars flow from node to gate to next
                // node.
                Serialized(g, "requiredStars", 3);
                ((UnityEvent)Serialized(g, "onOpenGate")).AddListener(second.OpenNode);
            });
            NodeButtonBehaviour first = Make<NodeButtonBehaviour>(null, n =>
            {
                Serialized(n, "level", "01_01_village");
                Serialized(n, "defaultToOpen", true);
                ((UnityEvent)Serialized(n, "onCompleteNode")).AddListener(gate.OpenNode);
            });
            Make<NodeMap>(null, m =>
            {
                ((Camera)Serialized(m, "cam")).gameObject.AddComponent<PhysicsRaycaster>();
                // These parts are added while the map's object is still inactive, so their Awake
                // runs after their fields are set. The star prefab is named "Star", so its copies
                // are named "Star(Clone)", the name Stars counts.
                Serialized(Add<NodeMapPools>(m.gameObject), "starPrefab", new GameObject("Star"));
                Serialized(Add<NodeMapGates>(m.gameObject), "gates", new[] { gate });
                Add<NodeStarAnim>(m.gameObject);
            });
            modules = Boot();
            Assert.Equal(2, Stars(first));
            // Two stars are below the three required, so the gate stays shut.
            Assert.Equal(2, gate.GetNumStars());

            second.OnPointerClick(null);
            // The closed second node loads nothing when clicked.
            Assert.Null(load());
            first.OnPointerClick(null);
            Assert.Equal("01_01_village", load().levelName);
            // A node loads with the start screen.
            Assert.True(load().showPauseMenu);

            // Won again with three stars (as the game-over screen saves it), then back to the map.
            modules.saveData.UpdateScoreData("01_01_village", new ScoreData { time = 20, score = 200, stars = 3 });
            MenuButtons.GotoMenuDel();
            // Three steps let the map, gate and stars refresh from the save.
            Step(3);
            Assert.Equal(3, Stars(first));
            Assert.Equal(3, gate.GetNumStars());
            // Reaching three stars opens the gate, which sends the unlock and opens the second
            // node.
            Assert.NotNull(unlocked());
            second.OnPointerClick(null);
            Assert.Equal("01_02_coast", load().levelName);
        }

        private static int Stars(NodeButtonBehaviour node)
        {
            int stars = 0;
            // Unity names each copy with a "(Clone)" suffix; only active stars count, so hidden
            // ones add nothing.
            foreach (Transform child in node.transform) if (child.name == "Star(Clone)" && child.gameObject.activeSelf) stars++;
            return stars;
        }

        [Fact]
        public void StartScreenNamesTheLevelAndPausesGameTimeUntilItsPlayButton()
        {
            Panel<DefaultPanel>(UIPanelType.DEFAULT);
            // The start button gets a BtnDefaultPanel, which its click below relies on to leave
            // the start screen.
            PausePanel pause = Panel<PausePanel>(UIPanelType.MENU_PAUSE, p => p.menuButtons.Start.gameObject.AddComponent<BtnDefaultPanel>());
            modules = Boot();
            LoadLevel();

            Assert.True(pause.Visible);
            Assert.Equal("Village", pause.levelName.text);
            Assert.Equal("Bring power from the river to the village.", pause.levelDescription.text);
            Assert.True(pause.menuButtons.Start.gameObject.activeSelf);
            Assert.Equal(BackButtonManager.State.START, BackButtonManager.state);
            // Game time stands still while the start screen waits.
            float time = HyperTime.time;
            Step(1);
            Assert.Equal(time, HyperTime.time);

            pause.menuButtons.Start.onClick.Invoke();
            Assert.False(pause.Visible);
            Step(1);
            Assert.True(HyperTime.time > time);
            // Play moves the back-button state from START to GAME.
            Assert.Equal(BackButtonManager.State.GAME, BackButtonManager.state);
        }

        [Fact]
        public void EscapePausesTheLevelLeavesPauseAndEndScreensForTheMenuAndQuitsFromTheMenu()
        {
            Panel<DefaultPanel>(UIPanelType.DEFAULT);
            PausePanel pause = Panel<PausePanel>(UIPanelType.MENU_PAUSE);
            GameOverPanel end = Panel<GameOverPanel>(UIPanelType.GAME_OVER);
            MenuPanel menu = Panel<MenuPanel>(UIPanelType.MENU);
            modules = Boot();
            Assert.True(menu.Visible);

            LoadLevel(false);
            // One more step into play before Escape.
            Step(1);
            PressEscape();
            Assert.True(pause.Visible);
            Assert.Equal(BackButtonManager.State.PAUSE, BackButtonManager.state);
            // Escape from the pause screen goes to the menu and unloads the level.
            PressEscape();
            Assert.True(menu.Visible);
            Assert.Null(modules.level.CurrentLevel);

            LoadLevel(false);
            // A won game brings up the end screen, from which Escape also leads to the menu.
            Messenger.Dispatch(new NGameOver { status = GenericStatus.WON, stars = 2, score = 500, time = 60 });
            Assert.True(end.Visible);
            PressEscape();
            Assert.True(menu.Visible);
            Assert.False(Engine.QuitRequested);
            // Escape on the menu itself requests quitting.
            PressEscape();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void PauseAndStartScreensMuteTheLevelAndGiveEachSoundBusBackItsOwnVolume()
        {
            Panel<DefaultPanel>(UIPanelType.DEFAULT);
            PausePanel pause = Panel<PausePanel>(UIPanelType.MENU_PAUSE, p => p.smallPlayButton.gameObject.AddComponent<BtnDefaultPanel>());
            Panel<MenuPanel>(UIPanelType.MENU);
            modules = Boot();
            // Read after Boot, once the controllers exist.
            AudioManager.VolumeController sfx = AudioManager.ObjectReferences.SFXController, amb = AudioManager.ObjectReferences.AmbController;

            // The level fades in while its start screen waits; playing on gives full sound.
            LoadLevel();
            // Four steps let the fade-in run while the start screen waits.
            Step(4);
            pause.smallPlayButton.onClick.Invoke();
            Step(Frame);
            Assert.Equal(1f, sfx.Volume);

            // The player's ambience is at half: pausing mutes both, playing on gives each its own.
            amb.SetVolume(0.5f);
            PressEscape();
            Assert.Equal(0f, amb.Volume);
            pause.smallPlayButton.onClick.Invoke();
            Step(Frame);
            Assert.Equal(1f, sfx.Volume);
            Assert.Equal(0.5f, amb.Volume);

            // Leaving from the pause screen for the menu, then loading a level, brings both back.
            PressEscape();
            // The first Escape pauses and the second leaves for the menu.
            PressEscape();
            LoadLevel(false);
            Step(4);
            Assert.Equal(1f, sfx.Volume);
            Assert.Equal(0.5f, amb.Volume);
        }

        [Fact]
        public void PausingOrRefocusingTheApplicationInALevelAsksForThePauseScreen()
        {
            Panel<DefaultPanel>(UIPanelType.DEFAULT);
            PausePanel pause = Panel<PausePanel>(UIPanelType.MENU_PAUSE, p => p.smallPlayButton.gameObject.AddComponent<BtnDefaultPanel>());
            Make<AppFocusManager>();
            modules = Boot();
            // Outside a level, the application pause brings up no pause screen.
            Engine.SendApplicationPause(true);
            Assert.False(pause.Visible); // in the menu

            LoadLevel(false);
            Engine.SendApplicationPause(true);
            Assert.True(pause.Visible);
            // The pause screen also pauses game time.
            Assert.True(HyperTime.paused);

            pause.smallPlayButton.onClick.Invoke();
            Assert.False(pause.Visible);
            // Regaining focus after play resumes brings the pause screen back.
            Engine.SendApplicationFocus(true);
            Assert.True(pause.Visible);
        }

        [Fact]
        public void InfoPanelsOpenOnTheirSelectionAndTheCableDeleteButtonRemovesIt()
        {
            Panel<DefaultPanel>(UIPanelType.DEFAULT);
            CableInfoPanel cableInfo = Panel<CableInfoPanel>(UIPanelType.INFO_CABLE);
            HouseInfoPanel houseInfo = Panel<HouseInfoPanel>(UIPanelType.INFO_HOUSE);
            modules = Boot();
            LoadLevel(false);

            // Building a cable selects it.
            Messenger.Dispatch(new CConnectCable { mode = GenericStatus.ADD, coord = new Point(1, 1), entity = At<ICircuitEntityBehaviour>(0, 1) });
            Assert.NotNull(At<ICircuitEntityBehaviour>(1, 1));
            Assert.True(cableInfo.Visible);
            Assert.True(cableInfo.btnDelete.gameObject.activeSelf);
            cableInfo.btnDelete.onClick.Invoke();
            Assert.Null(At<ICircuitEntityBehaviour>(1, 1));
            Assert.False(cableInfo.Visible);

            // The level's house stands at (4,1).
            IGameEntityBehaviour house = At<IGameEntityBehaviour>(4, 1);
            // Selecting the house switches panels: its info shows and the cable info hides.
            Messenger.Dispatch(new CSelectEntity { entity = house, byUser = true });
            Assert.True(houseInfo.Visible);
            Assert.False(cableInfo.Visible);
            Assert.True(houseInfo.preview.gameObject.activeSelf);
            Assert.NotEqual("", houseInfo.preview.entityTitle.text);
            Messenger.Dispatch(new CDeselectEntity());
            Assert.False(houseInfo.Visible);
        }

        [Fact]
        public void HudFollowsTheFrequencyTheScoreAndTheCableButtonCommands()
        {
            // Two spheres are given by hand, since Fill leaves arrays empty.
            HzMeter meter = Make<HzMeter>(null, h => h.spheres = new[] { Make<RectTransform>(h.transform), Make<RectTransform>(h.transform) });
            LevelProgressBar bar = Make<LevelProgressBar>();
            SetCableSizeButton small = null, medium = null;
            // The buttons are made inside setup, so they exist before the container's Awake runs.
            Make<CableSizeButtons>(null, c =>
            {
                c.gameObject.AddComponent<VerticalLayoutGroup>();
                small = Make<SetCableSizeButton>(c.transform, b => b.size = EntityType.SMALL);
                medium = Make<SetCableSizeButton>(c.transform, b => b.size = EntityType.MEDIUM);
            });
            Func<NHzUpdated> hz = Last<NHzUpdated>();
            Func<NScoreUpdated> score = Last<NScoreUpdated>();
            Func<CSetEntityBuildSize> buildSize = Last<CSetEntityBuildSize>();
            modules = Boot();
            LoadLevel(false);

            // Connects the producer at (0,1) to the consumer at (4,1).
            ICircuitEntityBehaviour end = At<ICircuitEntityBehaviour>(0, 1);
            // Each new cable becomes the end the next one is built from.
            for (int x = 1; x <= 3; x++)
            {
                Messenger.Dispatch(new CConnectCable { mode = GenericStatus.ADD, coord = new Point(x, 1), entity = end });
                end = At<ICircuitEntityBehaviour>(x, 1);
            }
            // The last cell holds the consumer, so it is connected rather than added.
            Messenger.Dispatch(new CConnectCable { mode = GenericStatus.CONNECT, coord = new Point(4, 1), entity = end });
            // Half production keeps the grid off its nominal frequency, so the arrows land on a
            // measurable spot.
            At<ProducerBehaviour>(0, 1).Data.ProductionPercentage = 0.5f;
            // Four steps let the grid frequency and score update.
            Step(4);

            // One arrow each for the producer and the consumer, at the grid frequency on a 49-51 Hz scale.
            int arrows = 0;
            foreach (Transform arrow in meter.arrowContainer)
            {
                if (!arrow.gameObject.activeSelf) continue;
                arrows++;
                // The arrow sits at (hz - 49) / 2 of the width, clamped to 0..1: 50.5 Hz gives
                // 0.75, and 48 Hz gives 0. The check allows three decimals.
                Assert.Equal(Mathf.Clamp01((hz().hz - 49f) / 2f), ((RectTransform)arrow).anchorMax.x, 3);
            }
            Assert.Equal(2, arrows);
            // The bar shows progress as its x scale.
            Assert.Equal(score().progress, bar.progressBar.rectTransform.localScale.x);
            Assert.True(score().progress > 0);
            Assert.Equal(score().hint, bar.hintText.text);

            small.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(EntityType.SMALL, buildSize().size);
            // A query message that a listener fills in when it is dispatched.
            QVisibleCableButtons visible = new QVisibleCableButtons();
            Messenger.Dispatch(new CToggleCableButton { type = CurrencyType.TRANSMISSION_TOWER_MEDIUM, hide = true });
            Messenger.Dispatch(new CToggleCableButton { type = CurrencyType.TRANSMISSION_TOWER_SMALL, hide = true });
            Messenger.Dispatch(visible);
            // With both sizes hidden, the query answers false.
            Assert.False(medium.gameObject.activeSelf);
            Assert.False(visible.value);
            Messenger.Dispatch(new CToggleCableButton { type = CurrencyType.TRANSMISSION_TOWER_MEDIUM, hide = false });
            // Showing the medium size again is enough for the query to answer true.
            Messenger.Dispatch(visible);
            Assert.True(medium.gameObject.activeSelf);
            Assert.True(visible.value);
        }

        [Fact]
        public void TextboxShowsTheTutorialTextAndItsButtonAdvancesTheTutorial()
        {
            Canvas canvas = Make<Canvas>();
            // The Button is an engine type that Fill does not fill, so the label Text is made
            // under it here.
            Textbox box = Make<Textbox>(canvas.transform, t => Make<Text>(t.button.transform));
            RectTransform target = Make<RectTransform>(canvas.transform);
            Func<CAdvanceTutorial> advanced = Last<CAdvanceTutorial>();
            Assert.False(box.gameObject.activeSelf);

            Messenger.Dispatch(new CShowTextBox { uiElement = target, text = "first", showButton = true, buttonLabel = "OK" });
            // Two texts are shown; the box shows the latest.
            Messenger.Dispatch(new CShowTextBox { uiElement = target, text = "second", showButton = true, buttonLabel = "Next" });
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("second", box.text.text);
            Assert.Equal("Next", box.button.GetComponentInChildren<Text>().text);

            // Each shown text is advanced once; the box hides when none is left.
            box.button.onClick.Invoke();
            Assert.NotNull(advanced());
            Assert.True(box.gameObject.activeSelf);
            // The second click uses up the last text and the box hides.
            box.button.onClick.Invoke();
            Assert.False(box.gameObject.activeSelf);

            // A target left of and just below the middle band is nearer to it vertically: the box
            // goes above the target, with the arrow pointing straight down.
            target.position = new Vector3(100, 300, 0);
            Messenger.Dispatch(new CShowTextBox { uiElement = target, text = "corner" });
            Step(Frame);
            // A z of 0 means the arrow points straight down.
            Assert.Equal(0f, box.arrow.eulerAngles.z, 3);
        }

        [Fact]
        public void ModalWindowOpensOnRequestAndRunsTheCallbackOfTheButtonClickedOnce()
        {
            // The modal window is given its own Canvas.
            ModalWindow modal = Make<ModalWindow>(null, m => m.gameObject.AddComponent<Canvas>());
            int ok = 0, cancel = 0;
            COpenModalWindow open = new COpenModalWindow { message = "Quit?", labelOK = "Yes", labelCancel = "No", OnOK = () => ok++, OnCancel = () => cancel++ };

            Messenger.Dispatch(open);
            Assert.True(modal.Visible);
            Assert.Equal("Quit?", modal.message.text);
            Assert.Equal("No", modal.labelBtnCancel.text);
            modal.btnOK.onClick.Invoke();
            // The second click of OK after the window has closed calls OK again; the count stays
            // at 1.
            modal.btnOK.onClick.Invoke();
            Assert.False(modal.Visible);
            Assert.Equal(1, ok);

            // The same request can be sent again, and the window opens afresh.
            Messenger.Dispatch(open);
            modal.btnCancel.onClick.Invoke();
            Assert.Equal(1, cancel);
            Assert.Equal(1, ok);

            // A callback that opens another window leaves that window's buttons working.
            COpenModalWindow sure = new COpenModalWindow { message = "Sure?", OnOK = () => ok++, OnCancel = () => Messenger.Dispatch(open) };
            // OK on "Really?" opens "Sure?", whose OK adds one more to ok.
            Messenger.Dispatch(new COpenModalWindow { message = "Really?", OnOK = () => Messenger.Dispatch(sure) });
            modal.btnOK.onClick.Invoke();
            Assert.Equal("Sure?", modal.message.text);
            modal.btnOK.onClick.Invoke();
            Assert.Equal(2, ok);
            // Cancel on "Sure?" opens the first window again, so it stays visible until that
            // window's Cancel makes the count 2.
            Messenger.Dispatch(sure);
            modal.btnCancel.onClick.Invoke();
            Assert.True(modal.Visible);
            modal.btnCancel.onClick.Invoke();
            Assert.Equal(2, cancel);
        }
    }
}
