using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SollaVik;
using UnityEngine;
using Xunit;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Sim;
using Zalvivo.UI;
using Zalvivo.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Plays a level as the player does: loads it as the level buttons do, then steps frames and
    /// sends the messages of the game's own buttons.
    /// </summary>
    public abstract class LevelTest : GameTest
    {
        protected ModuleRefs modules;

        protected void Play(string level)
        {
            modules = modules ?? Boot();
            Messenger.Dispatch(new CLoadLevel(level));
            Step(Frame);
        }

        /// <summary>Runs frames until the condition holds; false if it did not within the seconds.</summary>
        protected static bool StepUntil(Func<bool> condition, float seconds = 30)
        {
            for (float t = 0; t < seconds; t += Frame)
            {
                if (condition()) return true;
                Engine.RunFrame(Frame);
            }
            return condition();
        }

        protected static List<T> All<T>() where T : Message
        {
            var list = new List<T>();
            Messenger.AddListener<T>(msg => list.Add(msg));
            return list;
        }

        protected ICircuitEntityBehaviour At(int x, int y)
        {
            ICircuitEntityBehaviour entity;
            modules.entities.GetEntityAt(new Point(x, y), out entity);
            return entity;
        }

        protected Vector3 World(int x, int y)
        {
            Vector3 world = Vector3.zero;
            modules.level.Grid.ConvertRealCoordToWorldSpace(x, y, ref world);
            return world;
        }

        protected static int Workers()
        {
            var query = new QCurrencyAvailable { type = CurrencyType.WORKER };
            Messenger.Dispatch(query);
            return query.amount;
        }

        protected static string Text(int id)
        {
            string text = null;
            Loc.Get(id, str => text = str);
            return text;
        }

        protected float Progress { get { return modules.scoreManager.Progress * 100; } }

        protected static void Select(IGameEntityBehaviour entity)
        {
            Messenger.Dispatch(new CSelectEntity { entity = entity, byUser = true });
        }

        /// <summary>An edit button's click: build at coord from the entity, or connect it to coord.</summary>
        protected static void Build(GenericStatus mode, int x, int y, ICircuitEntityBehaviour from)
        {
            Messenger.Dispatch(new CConnectCable { mode = mode, coord = new Point(x, y), entity = from });
        }

        /// <summary>The production slider of the selected plant.</summary>
        protected static PowerAdjuster Adjuster()
        {
            return new GameObject("Adjuster").AddComponent<PowerAdjuster>();
        }

        /// <summary>Boots and makes the UI scene's event card window with its widgets.</summary>
        protected EventCardWindow EventCard()
        {
            modules = Boot();
            GameObject window = new GameObject("EventCardWindow");
            window.AddComponent<RectTransform>();
            EventCardWindow card = window.AddComponent<EventCardWindow>();
            card.canvasScaler = window.AddComponent<CanvasScaler>();
            card.minicardPrefab = new GameObject("MiniCard");
            card.minicardPrefab.AddComponent<RectTransform>();
            card.bigCard = Widget<RectTransform>(window, "BigCard");
            card.closeButton = Widget<Button>(window, "CloseButton");
            card.closeButton.gameObject.AddComponent<Image>();
            card.icon = Widget<Image>(window, "Icon");
            card.title = Widget<Text>(window, "Title");
            card.body = Widget<Text>(window, "Body");
            return card;
        }

        /// <summary>
        /// The UI scene's notification panel with a window prefab holding the widgets the window
        /// reads, built by UIManager's Init call.
        /// </summary>
        protected static NotificationPanel Notifications()
        {
            GameObject prefab = new GameObject("NotificationWindow");
            prefab.AddComponent<RectTransform>();
            prefab.SetActive(false);
            NotificationWindow window = prefab.AddComponent<NotificationWindow>();
            window.textField = Widget<Text>(prefab, "Text");
            window.icon = Widget<Image>(prefab, "Icon");
            window.Rotation = Widget<RectTransform>(prefab, "Rotation");
            window.Content = Widget<RectTransform>(prefab, "Content");
            window.Padding = new RectOffset();
            window.iconContainer = Widget<CanvasGroup>(prefab, "IconContainer");
            window.DefaultIcon = Widget<RectTransform>(prefab, "DefaultIcon");
            window.ProducerIcon = Widget<RectTransform>(prefab, "ProducerIcon");
            window.producerArrow = Widget<RectTransform>(prefab, "ProducerArrow");
            window.producerTextContainer = Widget<RectTransform>(prefab, "ProducerText");
            foreach (string field in new[] { "mainValueText", "decimalValueText", "noDecimalValueText" })
                typeof(NotificationWindow).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, Widget<Text>(prefab, field));
            typeof(NotificationWindow).GetField("hzDisplay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, Widget<Image>(prefab, "HzDisplay"));
            window.iconOnly = Icon(prefab, "IconOnly");
            window.Progress = Icon(prefab, "Progress");
            window.ProgressWithIcon = Icon(prefab, "ProgressWithIcon");
            window.selectButton = Widget<Button>(prefab, "SelectButton").gameObject.AddComponent<SelectBtn>();

            GameObject go = new GameObject("NotificationPanel");
            go.AddComponent<RectTransform>();
            go.AddComponent<CanvasScaler>();
            NotificationPanel panel = go.AddComponent<NotificationPanel>();
            panel.windowPrefab = prefab;
            panel.Init();
            return panel;
        }

        private static IconVisualization Icon(GameObject parent, string name)
        {
            IconVisualization icon = Widget<IconVisualization>(parent, name);
            icon.colorObjects = new Image[0];
            icon.icon = Widget<Image>(icon.gameObject, "Icon");
            icon.progressBar = Widget<Image>(icon.gameObject, "Bar");
            return icon;
        }

        /// <summary>The notification window shown for the entity, if any.</summary>
        protected static NotificationWindow WindowOf(NotificationPanel panel, IGameEntityBehaviour entity)
        {
            return panel.GetComponentsInChildren<NotificationWindow>().FirstOrDefault(w => w.owner == entity && w.gameObject.activeSelf);
        }

        protected static T Widget<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<RectTransform>();
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }

    /// <summary>
    /// The scripted levels of world 02 played through: timeline entries, message triggers, repairs,
    /// the event card, notification windows and opinions, line pulses and camera focus.
    /// </summary>
    public class ScriptedContentTests : LevelTest
    {
        [Fact]
        public void TimelineEntriesFireAsProgressCrossesThemAndDoTheirWork()
        {
            var repairs = All<NRepairJobUpdated>();
            var gameOver = Last<NGameOver>();
            var boxes = All<CShowTextBox>();
            var zoom = Last<CZoomToCoord>();
            Play("02_01_breakdown");
            ICircuitEntityBehaviour first = At(2, 1), second = At(3, 1);
            // The level-loaded trigger flies to the village with the camera locked; the first
            // progress shows a box there once.
            Assert.Equal(new Point(4, 1), zoom().coord);
            Assert.True(modules.mobileTouchCamera.LockedFromUserInput);
            Step(0.5f);
            Assert.Same(At(4, 1), boxes.Single().entity);

            // 10 %: the first line breaks and a worker goes to repair it.
            Assert.True(StepUntil(() => repairs.Count == 1));
            Assert.InRange(Progress, 10, 11);
            Assert.True(first.Data.Tags.HasTag(EntityTags.BROKEN | EntityTags.UNDER_CONSTRUCTION));
            Assert.False(first.Data.On);
            Assert.Equal(0, Workers());
            Assert.Same(first, boxes.Last().entity);

            // Progress falls back past 5 %, which hires a worker; on the way up again it does not.
            Assert.True(StepUntil(() => Progress < 5));
            Assert.Equal(1, Workers());
            Assert.True(StepUntil(() => repairs.Count == 2));
            Assert.True(first.Data.On);
            Assert.Equal(2, Workers());
            Assert.False(modules.mobileTouchCamera.LockedFromUserInput);
            Assert.True(StepUntil(() => Progress > 6));
            Assert.Equal(2, Workers());

            // 30 %: the line beside the village breaks; the repeating entry hires again on the way down.
            Assert.True(StepUntil(() => repairs.Count == 3));
            Assert.Same(second, repairs[2].entity);
            Assert.True(StepUntil(() => repairs.Count == 4));
            Assert.Equal(3, Workers());

            // 50 %: the weather changes; 60 % and a second later: the level is won.
            Assert.True(StepUntil(() => Progress >= 50));
            Step(Frame);
            Assert.Equal(-10f, modules.weather.CurrentTemperature);
            Assert.True(StepUntil(() => gameOver() != null));
            Assert.Equal(GenericStatus.WON, gameOver().status);
            Assert.InRange(Progress, 65, 75);
        }

        [Fact]
        public void ARepairSpendsAWorkerForItsDurationInGameTimeAndWithoutOneIsRefused()
        {
            var repairs = All<NRepairJobUpdated>();
            var refused = Last<NNotEnoughCurrency>();
            Play("02_01_breakdown");
            ICircuitEntityBehaviour house = At(4, 1), line = At(3, 1);
            house.Data.Tags = house.Data.Tags.AddTag(EntityTags.BROKEN);
            var request = new QRepairRequest { entity = house, duration = 2 };
            Messenger.Dispatch(request);

            Assert.NotNull(request.job);
            Assert.Equal(0, Workers());
            Assert.True(house.Data.Tags.HasTag(EntityTags.UNDER_CONSTRUCTION));
            // Game time stands still while paused, and so does the repair.
            HyperTime.Pause();
            Step(3);
            Assert.Single(repairs);
            HyperTime.Start();
            Step(1.5f);
            Assert.Single(repairs);

            // A second request finds no worker.
            var refusedRequest = new QRepairRequest { entity = line, duration = 2 };
            Messenger.Dispatch(refusedRequest);
            Assert.Null(refusedRequest.job);
            Assert.Equal(CurrencyType.WORKER, refused().type);

            Step(0.6f);
            Assert.Equal(GenericStatus.END, repairs.Last().status);
            Assert.True(house.Data.On);
            Assert.Equal(EntityTags.NONE, house.Data.Tags);
            Assert.Equal(1, Workers());
        }

        [Fact]
        public void AnEventCardPausesGameTimeUntilItHasClosed()
        {
            EventCardWindow card = EventCard();
            GameObject window = card.gameObject;
            var opened = Last<NEventCardOpen>();
            var closed = Last<NEventCardClosed>();
            var zoom = Last<CZoomToCoord>();
            Step(Frame);
            Play("02_01_breakdown");
            Assert.Single(window.transform.Find("MiniCards").Cast<Transform>());

            Assert.True(StepUntil(() => opened() != null));
            Assert.True(HyperTime.paused);
            Assert.True(card.bigCard.gameObject.activeSelf);
            Assert.Equal("Out of order", card.title.text);
            Assert.Equal("EventRepair", card.icon.sprite.name);
            float progress = Progress;
            Step(2);
            Assert.Equal(progress, Progress);

            // The auto player's close: time runs again once the card has flown back.
            Messenger.Dispatch(new CCloseEventCard());
            Assert.Equal(new Point(2, 1), zoom().coord);
            Step(0.5f);
            Assert.True(HyperTime.paused);
            Assert.Null(closed());
            Step(0.6f);
            Assert.False(HyperTime.paused);
            Assert.NotNull(closed());
            Assert.False(card.bigCard.gameObject.activeSelf);
        }

        [Fact]
        public void ATornadoBreaksTheTilesOnItsPathAndTheLevelIsLostWhenTheGridFails()
        {
            var broken = All<NBreakDownEntity>();
            var refused = Last<NNotEnoughCurrency>();
            var gameOver = Last<NGameOver>();
            Play("02_02_tornado");
            Transform buttons = GameObject.Find("EditButtons").transform;
            Func<Point, bool> buttonAt = coord =>
            {
                Vector3 world = World(coord.x, coord.y);
                return buttons.Cast<Transform>().Any(b => b.gameObject.activeSelf
                    && Mathf.Approximately(b.position.x, world.x) && Mathf.Approximately(b.position.z, world.z));
            };
            Select(At(1, 1));
            Assert.True(buttonAt(new Point(1, 2)));

            // 20 %: the storm closes the row above the line and breaks one tile per second.
            Assert.True(StepUntil(() => broken.Count == 1));
            Assert.InRange(Progress, 20, 21);
            Assert.Same(At(2, 1), broken[0].entity);
            GameObject tornado = GameObject.Find("Tornado(Clone)");
            Assert.NotNull(tornado);
            Select(At(1, 1));
            Assert.False(buttonAt(new Point(1, 2)));
            Step(1);
            Assert.Same(At(3, 1), broken[1].entity);
            // The second breakdown hires a worker (the trigger's sequence), the third finds none.
            Assert.Null(refused());
            Step(1);
            Assert.Same(At(4, 1), broken[2].entity);
            Assert.NotNull(refused());
            Assert.Equal(3, broken.Count);

            // The tornado is gone 4 s after its last tile; the tiles open 6 s after the storm began.
            Step(3.8f);
            Assert.NotNull(tornado);
            Step(0.4f);
            Assert.Null(GameObject.Find("Tornado(Clone)"));
            Assert.True(tornado == null);
            Select(At(1, 1));
            Assert.True(buttonAt(new Point(1, 2)));

            // With a tile left broken progress falls back to 1 %, and the level is lost.
            Assert.True(StepUntil(() => gameOver() != null));
            Assert.Equal(GenericStatus.LOST, gameOver().status);
            Assert.InRange(Progress, 0, 1);
        }

        /// <summary>The edit buttons' clicks: a line from the plant to (2,1), then on to the village.</summary>
        private void BuildLine()
        {
            Select(At(1, 1));
            Build(GenericStatus.ADD, 2, 1, At(1, 1));
            Build(GenericStatus.CONNECT, 3, 1, At(2, 1));
        }

        [Fact]
        public void TriggersLeadThePlayerToConnectAndBalanceTheVillage()
        {
            var boxes = All<CShowTextBox>();
            var taps = All<CUpdateTappMarker>();
            var swipes = All<CUpdateSwipeMarker>();
            var advances = All<CAdvanceTutorial>();
            Play("02_03_triggers");
            PowerAdjuster adjuster = Adjuster();
            ICircuitEntityBehaviour plant = At(1, 1), village = At(3, 1);

            // Level loaded: the plant is pointed at and is all the player may select.
            Assert.Equal("Tap the power plant.", boxes.Single().text);
            Assert.Same(plant, boxes[0].entity);
            Assert.Same(plant, taps.Last().entity);
            Select(village);
            Assert.Null(EntitySelector.CurrentlySelected);

            // Selecting it frees the selection and points at the cell for the line, once only.
            Select(plant);
            Assert.Same(plant, EntitySelector.CurrentlySelected);
            Assert.True(taps.Last().show);
            Assert.Null(taps.Last().entity);
            Select(village);
            Select(plant);
            Assert.Equal(2, taps.Count);

            // The line at (2,1) connects to the plant; then it reaches the village.
            BuildLine();
            Assert.False(taps.Last().show);
            Assert.Equal("Now connect the line to the village.", boxes[1].text);
            Assert.Same(At(2, 1), boxes[1].entity);
            Step(Frame);
            Assert.Single(advances);
            Assert.StartsWith("The village uses 10 MW", boxes[2].text);
            Assert.Same(plant, swipes.Last().entity);
            Assert.True(swipes.Last().show);

            // The slider: 20 MW is not yet below 10, 10 MW is.
            Select(plant);
            adjuster.OnValueChanged(0.2f);
            Assert.Single(advances);
            adjuster.OnValueChanged(0.1f);
            Assert.False(swipes.Last().show);
            Assert.Equal(2, advances.Count);
            Assert.Equal(3, boxes.Count);
        }

        [Fact]
        public void TriggersGuideThePlayerThroughAHeatWaveAndTheOverloadItCauses()
        {
            var boxes = All<CShowTextBox>();
            var limits = All<CLimitEntitySelect>();
            var toggled = Last<CToggleCableButton>();
            Play("02_03_triggers");
            PowerAdjuster adjuster = Adjuster();
            ICircuitEntityBehaviour plant = At(1, 1), village = At(3, 1);
            BuildLine();
            ICircuitEntityBehaviour line = At(2, 1);
            Select(plant);
            adjuster.OnValueChanged(0.1f);

            // 10 %: a heat wave, and the game waits for the box's button.
            Assert.True(StepUntil(() => HyperTime.paused));
            Assert.Equal(40f, ((IConsumer)village).Data.Consumption);
            Assert.True(boxes.Last().showButton);
            Messenger.Dispatch(new CAdvanceTutorial());
            Assert.False(HyperTime.paused);

            // 40 MW over a small line: it warns once, overloads, and the village goes dark.
            Select(plant);
            adjuster.OnValueChanged(0.4f);
            Func<string, int> shown = text => boxes.Count(b => b.text == text);
            Assert.True(StepUntil(() => limits.Last().entities != null));
            Assert.Same(line, limits.Last().entities.Single());
            Assert.Equal(1, shown("This line carries more than it can take."));
            Assert.True(StepUntil(() => shown("No power here!") == 1));
            Assert.Same(village, boxes.Last().entity);
            // A second later the box points at the line.
            Assert.True(StepUntil(() => shown("The line is overloaded. Remove it.") == 1, 1.1f));
            Assert.Same(line, boxes.Last().entity);

            // Removing the line frees the selection and gives a medium one; connecting it grows the village.
            Select(line);
            Messenger.Dispatch(new CDeleteEntity { entity = line });
            Assert.Null(limits.Last().entities);
            Assert.Equal(CurrencyType.TRANSMISSION_TOWER_MEDIUM, toggled().type);
            Assert.False(toggled().hide);
            Messenger.Dispatch(new CSetEntityBuildSize { size = EntityType.MEDIUM });
            BuildLine();
            Assert.Null(At(3, 2));
            Step(0.6f);
            Assert.Equal(EntityType.CABLE | EntityType.MEDIUM, At(2, 1).Data.Type);
            Assert.Equal(EntityType.CONSUMER | EntityType.SMALL, At(3, 2).Data.Type);
            Assert.Equal(EntityType.CONSUMER | EntityType.MEDIUM, At(4, 1).Data.Type);
            Assert.Equal(5f, ((IConsumer)At(4, 1)).Data.Consumption);
        }

        [Fact]
        public void NotificationWindowsFollowTheStateOfTheirEntityAndShowOpinions()
        {
            modules = Boot();
            NotificationPanel panel = Notifications();
            var repairs = All<NRepairJobUpdated>();
            var opened = Last<NNotificationOpen>();
            Play("02_01_breakdown");
            ICircuitEntityBehaviour line = At(2, 1), village = At(4, 1);

            // 10 %: the broken line gets a wrench, and the village, out of power, its own window.
            Assert.True(StepUntil(() => repairs.Count == 1));
            Assert.Equal(EntityNotificationType.BREAKDOWN, WindowOf(panel, line).notificationType);
            Assert.Equal("IconWrench", WindowOf(panel, line).icon.sprite.name);
            Assert.True(StepUntil(() => WindowOf(panel, village) != null));
            Assert.Equal(EntityNotificationType.POWER_SHORTAGE, WindowOf(panel, village).notificationType);

            // Repaired, both windows go.
            Assert.True(StepUntil(() => repairs.Count == 2));
            Assert.Null(WindowOf(panel, line));
            Assert.True(StepUntil(() => WindowOf(panel, village) == null, 1.5f));

            // At the next breakdown the player has been idle long enough: the village complains.
            Assert.True(StepUntil(() => opened() != null));
            Assert.Same(village, opened().entity);
            NotificationWindow window = WindowOf(panel, village);
            Assert.Contains(window.textField.text, Enumerable.Range(2017, 9).Select(Text));
            // Its button selects the village as the player would.
            Step(Frame);
            window.selectButton.GetComponent<Button>().onClick.Invoke();
            Assert.Same(village, EntitySelector.CurrentlySelected);

            // An overload shows the wrench with its text, until it is cleared.
            Messenger.Dispatch(new NEntityNotification { entity = line, type = EntityNotificationType.OVERLOADED, show = true });
            Assert.Equal(Text(2033), WindowOf(panel, line).textField.text);
            Messenger.Dispatch(new NEntityNotification { entity = line, type = EntityNotificationType.OVERLOADED, show = false });
            Step(0.3f);
            Assert.Null(WindowOf(panel, line));
        }

        [Fact]
        public void APulseWalksAPoweredLineAndTheCameraZoomsAndFocuses()
        {
            var zoomed = Last<NCameraZoomChange>();
            var focused = Last<NFocusedEntityChanged>();
            Play("02_01_breakdown");
            Step(Frame);
            Transform pulse = modules.level.root.Find("Pulse");
            Assert.True(pulse.gameObject.activeSelf);
            float start = pulse.position.x;
            Step(0.5f);
            Assert.True(pulse.position.x > start);
            Assert.InRange(pulse.position.x, World(1, 1).x, World(4, 1).x);

            // The first line breaks: the pulse is returned once its leg ends.
            Assert.True(StepUntil(() => At(2, 1).Data.Tags.HasTag(EntityTags.BROKEN)));
            Step(1);
            Assert.False(pulse.gameObject.activeSelf);

            // The level-loaded trigger's CZoomToCoord has taken the camera to the village (its
            // anchor a tile left and up of a consumer it looks at) and zoomed in.
            Vector3 offset = modules.mobileTouchCamera.transform.parent.position - World(4, 1);
            Assert.Equal(-1, offset.x, 2);
            Assert.Equal(1, offset.z, 2);
            Assert.True(zoomed().cameraZoom > 0.3f);

            // A double tap on the village zooms in and focuses it.
            var tap = new PointerEventData(EventSystem.current) { clickCount = 2 };
            tap.pointerCurrentRaycast = new RaycastResult { gameObject = At(4, 1).GetGameObject(), worldPosition = World(4, 1) };
            InputModes.Instance.OnPointerClick(tap);
            Assert.True(StepUntil(() => focused() != null, 5));
            Assert.Same(At(4, 1), focused().entity);
            Assert.Equal(CameraZoomLevel.DETAIL, modules.zoomManager.ZoomLevel);
        }
    }
}
