/*
 * Plays each world-03 tutorial level with LevelTest's helpers and follows the tutorial step by
 * step through the markers and text boxes it sends. All<T>() collects those messages into lists,
 * and Tap reads the latest tap marker. UI(path) makes the scene objects that a tutorial looks up
 * by path, so a marker's uiElement can be compared by reference. UI objects must exist before Play
 * for a tutorial to find them. When they are left out, the tutorials are expected to skip those
 * steps. Boxes that pause the game stay open until CAdvanceTutorial is sent, which is checked
 * through HyperTime.paused.
 */
using System.Collections.Generic;
using System.Linq;
using SollaVik;
using UnityEngine;
using Xunit;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.UI;

namespace Game.Tests
{
    /// <summary>
    /// Each tutorial in its world-03 level, from the level's load through its steps as the player
    /// does what it asks. Markers and text boxes are checked as the messages the tutorial sends.
    /// </summary>
    public class TutorialTests : LevelTest
    {
        /// <summary>
        /// Both lists keep every message for the whole test, across repeated Play calls. Only the
        /// transformer test clears boxes between levels.
        /// </summary>
        private readonly List<CUpdateTappMarker> taps;
        private readonly List<CShowTextBox> boxes;

        public TutorialTests()
        {
            taps = All<CUpdateTappMarker>();
            boxes = All<CShowTextBox>();
        }

        /// <summary>
        /// Last() throws on an empty list, so Tap is read only after a tutorial has sent a marker.
        /// </summary>
        private CUpdateTappMarker Tap { get { return taps.Last(); } }

        /// <summary>The UI scene's object at UI/ScreenSpace/path, which the tutorial finds by path.</summary>
        private static RectTransform UI(string path)
        {
            // The existing UI root is reused, or a new one made. Each path part is found or
            // created under the previous one, and SetParent with false keeps local placement. For
            // example, "CableInfoPanel/BtnDelete" ends at UI/ScreenSpace/CableInfoPanel/BtnDelete,
            // and the same path returns the same object again.
            Transform parent = (GameObject.Find("UI") ?? new GameObject("UI")).transform;
            foreach (string name in ("ScreenSpace/" + path).Split('/'))
            {
                Transform child = parent.Find(name) ?? new GameObject(name).transform;
                child.SetParent(parent, false);
                parent = child;
            }
            return parent.GetComponent<RectTransform>() ?? parent.gameObject.AddComponent<RectTransform>();
        }

        private T Tutorial<T>() where T : TutorialBase
        {
            // The tutorial lives under the level root's Tutorial child, so this only works while a
            // tutorial level is loaded.
            return modules.level.root.Find("Tutorial").GetComponentInChildren<T>();
        }

        [Fact]
        public void Tutorial01PointsAtThePlantThenAtItsSliderAndEndsOnUnload()
        {
            var swipes = All<CUpdateSwipeMarker>();
            // Made before Play so the tutorial can find the slider when it starts.
            RectTransform slider = UI("PowerPlantInfoPanel/Adjuster/Scroll View/Viewport");
            Play("03_01_tutorial01");
            PowerAdjuster adjuster = Adjuster();
            ICircuitEntityBehaviour plant = At(20, 17);
            Assert.Same(plant, Tap.entity);
            Assert.True(Tap.show);

            // Selecting the plant hides the tap and swaps it for an upward swipe on the slider.
            // Moving the slider to 0.4 hides the swipe.
            Select(plant);
            Assert.False(Tap.show);
            Assert.Same(slider, swipes.Last().uiElement);
            Assert.True(swipes.Last().up);
            adjuster.OnValueChanged(0.4f);
            Assert.False(swipes.Last().show);

            // At 40 MW the plant is in range: deselecting points at nothing.
            int count = taps.Count;
            Messenger.Dispatch(new CDeselectEntity());
            Assert.Equal(count, taps.Count);

            Tutorial01 tutorial = Tutorial<Tutorial01>();
            Messenger.Dispatch(new CUnloadLevel());
            Step(Frame);
            // Compared with == so that Unity's destroyed-object equality applies after the unload.
            Assert.True(tutorial == null);
            // Ended, it no longer starts on the next level's load.
            Play("02_01_breakdown");
            Assert.Equal(count, taps.Count);
        }

        [Fact]
        public void Tutorial02PointsAtAPlantOffFiftyHertzUntilItIsBalanced()
        {
            Play("03_02_tutorial02");
            PowerAdjuster adjuster = Adjuster();
            ICircuitEntityBehaviour plant = At(2, 2);
            // One frame runs before the tutorial's first marker is checked.
            Step(Frame);
            Assert.Same(plant, Tap.entity);
            Assert.True(Tap.show);

            Select(plant);
            Assert.False(Tap.show);
            // After moving the plant to 0.1 and deselecting, no new tap points at it.
            adjuster.OnValueChanged(0.1f);
            Step(Frame);
            Messenger.Dispatch(new CDeselectEntity());
            Step(Frame);
            Assert.False(Tap.show);
        }

        [Fact]
        public void Tutorial03PointsTheWayForTheLinesFromTheVillageToThePlant()
        {
            Play("03_03_tutorial03");
            ICircuitEntityBehaviour village = At(2, 1), plant = At(2, 4);
            Assert.Same(village, Tap.entity);

            Select(village);
            // Selecting the village aims the marker at the next tile, (2, 2). Each line built
            // moves the guide one step until the connection onto the plant at (2, 4) ends it.
            Assert.Equal(World(2, 2), Tap.targetVector);
            Build(GenericStatus.ADD, 2, 2, village);
            Assert.False(Tap.show);
            Build(GenericStatus.ADD, 2, 3, At(2, 2));
            Assert.Same(plant, Tap.entity);
            Assert.True(Tap.show);
            Build(GenericStatus.CONNECT, 2, 4, At(2, 3));
            Step(Frame);
            Assert.False(Tap.show);
            Assert.True(modules.circuitMonitor.GetCircuit((ICircuitEntityBehaviour)plant).consumers > 0);
        }

        [Fact]
        public void Tutorial05ExplainsTheOverloadAndGuidesTheReplacementByAMediumLine()
        {
            // Both buttons are made before Play, so box and marker targets can be compared with
            // them.
            RectTransform medium = UI("DefaultPanel/CableSize/LayoutElement/BtnMedium");
            RectTransform delete = UI("CableInfoPanel/BtnDelete");
            Play("03_04_tutorial05");
            ICircuitEntityBehaviour line = At(17, 19), town = At(18, 19);
            Assert.True(line.Data.Locked);

            // A second after the first tension the box opens on the line and the game waits.
            Assert.True(StepUntil(() => boxes.Count == 1));
            Assert.Equal(Text(3000), boxes[0].text);
            Assert.Same(line, boxes[0].entity);
            Assert.Equal(Text(3001), boxes[0].buttonLabel);
            Assert.True(HyperTime.paused);
            Messenger.Dispatch(new CAdvanceTutorial());
            Assert.False(HyperTime.paused);

            // The second box comes once the line is overloaded. By then the line is unlocked so it
            // can be replaced.
            Assert.True(StepUntil(() => boxes.Count == 2));
            Assert.True(line.Data.Tags.HasTag(EntityTags.OVERLOADED));
            Assert.Equal(Text(3002), boxes[1].text);
            Assert.False(line.Data.Locked);
            Messenger.Dispatch(new CAdvanceTutorial());
            // The third box points at the medium button, and one medium tower is there to spend.
            Assert.Same(medium, boxes[2].uiElement);
            var query = new QCurrencyAvailable { type = CurrencyType.TRANSMISSION_TOWER_MEDIUM };
            Messenger.Dispatch(query);
            Assert.Equal(1, query.amount);
            Messenger.Dispatch(new CAdvanceTutorial());
            Assert.Same(line, Tap.entity);

            // Select and delete the line, choose the medium size, select the town, build.
            Select(line);
            // Each action moves the tap to the next target: delete button, medium button, then the
            // town, then the line's tile.
            Assert.Same(delete, Tap.uiElement);
            Messenger.Dispatch(new CDeleteEntity { entity = line });
            Assert.Same(medium, Tap.uiElement);
            Messenger.Dispatch(new CSetEntityBuildSize { size = EntityType.MEDIUM });
            Assert.Same(town, Tap.entity);
            Select(town);
            Assert.Equal(World(17, 19), Tap.targetVector);
            Build(GenericStatus.ADD, 17, 19, town);
            Assert.False(Tap.show);
            Assert.Equal(EntityType.CABLE | EntityType.MEDIUM, At(17, 19).Data.Type);
        }

        [Fact]
        public void Tutorial07JudgesTheGridWhenTheBreakdownCardCloses()
        {
            // The event card is set up and given a frame before the level loads.
            EventCard();
            Step(Frame);
            // One line only: the village is cut off, and the box waits at the broken line.
            Play("03_05_tutorial07");
            Assert.True(StepUntil(() => HyperTime.paused));
            Messenger.Dispatch(new CCloseEventCard());
            Step(1.1f);
            Assert.True(HyperTime.paused);
            // The first play leaves exactly one box, so boxes[1] later is the second play's first
            // box. The list is not cleared between the plays.
            Assert.Equal(Text(3004), boxes.Single().text);
            Assert.Same(At(2, 1), boxes[0].entity);
            Messenger.Dispatch(new CAdvanceTutorial());
            Assert.False(HyperTime.paused);

            // A second, small path keeps the village on, until it overloads.
            Play("03_05_tutorial07");
            ICircuitEntityBehaviour plant = At(1, 1);
            Select(plant);
            Build(GenericStatus.ADD, 1, 2, plant);
            Build(GenericStatus.ADD, 2, 2, At(1, 2));
            Build(GenericStatus.ADD, 3, 2, At(2, 2));
            Build(GenericStatus.CONNECT, 3, 1, At(3, 2));
            Assert.True(StepUntil(() => HyperTime.paused));
            Messenger.Dispatch(new CCloseEventCard());
            Assert.True(StepUntil(() => boxes.Count == 2));
            Assert.True(HyperTime.paused);
            Assert.Equal(Text(3005), boxes[1].text);
            // With the small path in place, the box waits at the overloaded small cable, not at
            // the village.
            Assert.Equal(EntityType.CABLE | EntityType.SMALL, boxes[1].entity.Data.Type);
        }

        [Fact]
        public void Tutorials25And26ShowTheTransformerAfterTwoLines()
        {
            RectTransform button = UI("DefaultPanel/CableSize/LayoutElement/BtnTransformer");
            var query = new QCurrencyAvailable { type = CurrencyType.TRANSFORMER };
            foreach (string level in new[] { "03_06_tutorial25", "03_07_tutorial26" })
            {
                // Cleared for each level so Single and Empty only count that level's boxes.
                boxes.Clear();
                Play(level);
                ICircuitEntityBehaviour plant = At(1, 2);
                Select(plant);
                Build(GenericStatus.ADD, 2, 2, plant);
                // The first line brings no box, and the second shows one at the transformer
                // button. The third brings no further box, and one transformer is available.
                Assert.Empty(boxes);
                Build(GenericStatus.ADD, 3, 2, At(2, 2));
                Assert.Same(button, boxes.Single().uiElement);
                Build(GenericStatus.ADD, 3, 3, At(3, 2));
                Assert.Single(boxes);
                Messenger.Dispatch(query);
                Assert.Equal(1, query.amount);
            }
            // boxes holds only the last level's box here, so this checks the second tutorial's
            // text.
            Assert.Equal(Text(3007), boxes[0].text);
        }

        [Fact]
        public void MarkersAndBoxesAtUIElementsTheSceneLacksAreSkipped()
        {
            // No UI element is made, as in the headless start: each tutorial goes on without them.
            var swipes = All<CUpdateSwipeMarker>();
            // Without the slider object the tap still hides, but no swipe is ever shown.
            Play("03_01_tutorial01");
            Select(At(20, 17));
            Assert.False(Tap.show);
            Assert.DoesNotContain(swipes, swipe => swipe.show);

            // With no towers left, a selected line would point at the missing delete button.
            Play("03_03_tutorial03");
            ICircuitEntityBehaviour village = At(2, 1);
            Select(village);
            Build(GenericStatus.ADD, 2, 2, village);
            Build(GenericStatus.ADD, 2, 3, At(2, 2));
            // Selecting a built line would aim at the delete button, which does not exist here, so
            // no tap shows.
            Select(At(2, 2));
            Assert.False(Tap.show);

            Play("03_06_tutorial25");
            ICircuitEntityBehaviour plant = At(1, 2);
            Select(plant);
            Build(GenericStatus.ADD, 2, 2, plant);
            Build(GenericStatus.ADD, 3, 2, At(2, 2));
            // The transformer button is missing, so the box that would appear after two lines is
            // not sent.
            Assert.Empty(boxes);
        }

        [Fact]
        public void Tutorial36ShowsSwedenInThreeStepsAndTheLevelTurnsItsTrade()
        {
            Play("03_08_tutorial36");
            PowerAdjuster adjuster = Adjuster();
            ICircuitEntityBehaviour sweden = At(8, -2), plant = At(6, -2);
            Assert.Equal(Text(3008), boxes.Single().text);
            Assert.Same(sweden, boxes[0].entity);

            Messenger.Dispatch(new CAdvanceTutorial());
            // At 2.9 s after advancing there is still one box. The second arrives within the small
            // extra bound passed to StepUntil, around the three-second mark.
            Step(2.9f);
            Assert.Single(boxes);
            Assert.True(StepUntil(() => boxes.Count == 2, 0.2f));
            Assert.Equal(Text(3009), boxes[1].text);
            Assert.True(HyperTime.paused);
            // While the second box holds the game, Sweden is still a producer.
            Assert.Equal(EntityType.PRODUCER | EntityType.SWEDEN, sweden.Data.Type);

            Messenger.Dispatch(new CAdvanceTutorial());
            Assert.True(StepUntil(() => boxes.Count == 3, 2.1f));
            Assert.Equal(Text(3010), boxes[2].text);
            Messenger.Dispatch(new CAdvanceTutorial());
            // After the third box is dismissed, three more seconds bring no fourth.
            Step(3);
            Assert.Equal(3, boxes.Count);

            // Balanced without its own production, the grid reaches 50 %, where Sweden starts buying.
            Select(plant);
            // With the plant set to 0, Sweden is expected to turn into a consumer, with progress
            // between 50 and 52.
            adjuster.OnValueChanged(0);
            Assert.True(StepUntil(() => sweden.Data.Type.HasTag(EntityType.CONSUMER)));
            Assert.InRange(Progress, 50, 52);
        }
    }
}
