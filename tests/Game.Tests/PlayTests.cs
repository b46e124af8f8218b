/*
 * Plays real levels by sending the same messages the UI and touch input send, then checks
 * entities, currency, Hz, progress, saves and panels. Play boots, keeps the ModuleRefs in modules
 * and loads a level; At, Currency and the assertions then read through modules, so Play or Boot
 * must come first. Cable and Line build and join cables with CConnectCable and look up the result
 * at the target cell. Queries are answered by the handler filling in the dispatched object. Step
 * runs frames wherever an effect only lands in an update, such as a delete, a reload or the
 * simulation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using SollaVik;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.EventSystem.Events;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Sim;
using Zalvivo.Interfaces;
using Zalvivo.InputSystem;
using Zalvivo.Managers;
using Zalvivo.Behaviours.Entities;
using Zalvivo.UI;

namespace Game.Tests
{
    /// <summary>
    /// Plays the levels of world 01 and 20_puzzle3: load, select, build, simulate, adjust, win,
    /// save, retry and next, and the auto-player.
    /// </summary>
    public class PlayTests : GameTest
    {
        /// <summary>
        /// Set by Play or Boot; every helper below that looks up entities or currency goes through
        /// it.
        /// </summary>
        ModuleRefs modules;

        /// <summary>Boots and loads a level as the level buttons do.</summary>
        void Play(string level)
        {
            modules = Boot();
            Messenger.Dispatch(new CLoadLevel(level));
            // Each test reads the loaded level only after this one frame has run.
            Step(Frame);
        }

        T At<T>(int x, int y) where T : IGameEntityBehaviour
        {
            T entity;
            // A null result stands for an empty cell or one holding another kind of entity; the
            // tests use this to assert that a cable or node is gone.
            modules.entities.GetEntityAt(new Point(x, y), out entity);
            return entity;
        }

        int Currency(CurrencyType type)
        {
            // The handler writes amount into this same object, so it is read back once Dispatch
            // returns.
            QCurrencyAvailable query = new QCurrencyAvailable { type = type };
            Messenger.Dispatch(query);
            return query.amount;
        }

        /// <summary>Sends what a CableConnector edit button sends.</summary>
        ICircuitEntityBehaviour Cable(GenericStatus mode, ICircuitEntityBehaviour from, int x, int y)
        {
            // The new or joined entity is looked up at the target cell afterwards, so a build that
            // did not happen gives null (see the empty-purse case).
            Messenger.Dispatch(new CConnectCable { mode = mode, coord = new Point(x, y), entity = from });
            return At<ICircuitEntityBehaviour>(x, y);
        }

        /// <summary>Builds cables from an entity through the cells given, then connects the last to the end cell.</summary>
        void Line(ICircuitEntityBehaviour from, int endX, int endY, params int[] cells)
        {
            // cells holds x, y pairs, so an odd count reads past the end of the array. Each built
            // cable becomes from for the next one, making a chain; the end cell is joined with
            // CONNECT, not built.
            for (int i = 0; i < cells.Length; i += 2)
                from = Cable(GenericStatus.ADD, from, cells[i], cells[i + 1]);
            Cable(GenericStatus.CONNECT, from, endX, endY);
        }

        /// <summary>01_01: producer (0,1) to consumer (4,1) through three cables.</summary>
        void BuildVillage()
        {
            // Builds (1,1), (2,1) and (3,1) from the producer at (0,1), then joins (3,1) to the
            // consumer at (4,1). This uses all three small towers the level starts with.
            Line(At<ICircuitEntityBehaviour>(0, 1), 4, 1, 1, 1, 2, 1, 3, 1);
        }

        /// <summary>A tap as the touch input sends it: down, up, click on what the ray hit.</summary>
        static void Tap(GameObject hit)
        {
            // The one event object goes through down, up and click in that order, with the raycast
            // result pointing at hit, as a single tap would.
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                pointerCurrentRaycast = new RaycastResult { gameObject = hit },
                clickCount = 1
            };
            InputModes.Instance.OnPointerDown(data);
            InputModes.Instance.OnPointerUp(data);
            InputModes.Instance.OnPointerClick(data);
        }

        [Fact]
        public void LevelLoadsReloadsGoesToNextSurvivesAnUnknownNameAndUnloads()
        {
            Play("01_01_village");
            Assert.NotNull(At<ProducerBehaviour>(0, 1));
            Assert.NotNull(At<ConsumerBehaviour>(4, 1));
            Assert.Equal(3, Currency(CurrencyType.TRANSMISSION_TOWER_SMALL));

            // One cable spends a tower (3 to 2); reloading the CURRENT level below removes the
            // cable and gives the tower back.
            Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 1), 1, 1);
            Assert.Equal(2, Currency(CurrencyType.TRANSMISSION_TOWER_SMALL));
            Messenger.Dispatch(new CLoadLevel(null, GenericStatus.CURRENT));
            Step(Frame);
            Assert.Null(At<CableBehaviour>(1, 1));
            Assert.Equal(3, Currency(CurrencyType.TRANSMISSION_TOWER_SMALL));
            Assert.Equal("01_01_village", modules.level.CurrentLevel.levelName);

            // An orthographic camera tells of the zoom that a load sets too.
            var zoomed = Last<NCameraZoomChange>();
            modules.mobileTouchCamera.Cam.orthographic = true;
            Messenger.Dispatch(new CLoadLevel(null, GenericStatus.NEXT));
            Step(Frame);
            Assert.Equal("01_02_coast", modules.level.CurrentLevel.levelName);
            // The NEXT load went to 01_02_coast and announced a zoom of 0.2 while the camera was
            // orthographic. Its pieces replace the village's, so nothing is left at (0,1).
            Assert.Equal(0.2f, zoomed().cameraZoom, 3);
            Assert.NotNull(At<SwedenBehaviour>(5, 0));
            Assert.Null(At<ProducerBehaviour>(0, 1));
            // A rebuild while a level is loaded gives a Grid object; the same command after the
            // unload below gives none.
            Messenger.Dispatch(new CRebuildGrid(6, 4, 1, 1, 2, 2));
            Assert.NotNull(GameObject.Find("Grid"));

            // An unknown name is ignored. A second later the previous level and its consumer at
            // (5,2) are still there.
            Messenger.Dispatch(new CLoadLevel("01_99_nowhere"));
            Step(1);
            Assert.Equal("01_02_coast", modules.level.CurrentLevel.levelName);
            Assert.NotNull(At<ConsumerBehaviour>(5, 2));

            Messenger.Dispatch(new CUnloadLevel());
            Step(Frame);
            Assert.Null(modules.level.CurrentLevel);
            Assert.Null(At<ConsumerBehaviour>(5, 2));
            // The grid went with the level, and a rebuild with no level loaded builds none.
            Messenger.Dispatch(new CRebuildGrid(6, 4, 1, 1, 2, 2));
            // The frame after the rebuild is run before looking for the Grid, so a grid made in an
            // update would also be found.
            Step(Frame);
            Assert.Null(GameObject.Find("Grid"));

            // Quitting disposes the level manager, which then loads nothing more.
            Application.Quit();
            Messenger.Dispatch(new CLoadLevel("01_01_village"));
            Assert.Null(modules.level.CurrentLevel);
        }

        [Fact]
        public void PointerClickSelectsGroundClickAndDeselectCommandDeselect()
        {
            Play("01_01_village");
            ProducerBehaviour producer = At<ProducerBehaviour>(0, 1);
            Func<NSelectedEntity> selected = Last<NSelectedEntity>();
            Func<NDeselectedEntity> deselected = Last<NDeselectedEntity>();

            // Tapping an entity selects it and announces it in NSelectedEntity. Tapping the Ground
            // object clears the selection and names the entity that lost it in NDeselectedEntity.
            Tap(producer.gameObject);
            Assert.Same(producer, EntitySelector.CurrentlySelected);
            Assert.Same(producer, selected().entity);

            Tap(GameObject.Find("Ground"));
            Assert.Null(EntitySelector.CurrentlySelected);
            Assert.Same(producer, deselected().entity);

            // The consumer is selected only so that CDeselectEntity has a selection to clear.
            Tap(At<ConsumerBehaviour>(4, 1).gameObject);
            Messenger.Dispatch(new CDeselectEntity());
            Assert.Null(EntitySelector.CurrentlySelected);
        }

        [Fact]
        public void BuildingSpendsConnectingJoinsDeletingRefundsAndAnEmptyPurseBuildsNothing()
        {
            Play("01_01_village");
            ICircuitEntityBehaviour first = Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 1), 1, 1);
            // With the default build size the new cable is a small one, and building makes it the
            // selection.
            Assert.Equal(EntityType.CABLE | EntityType.SMALL, first.Data.Type);
            Assert.Same(first, EntitySelector.CurrentlySelected);
            ICircuitEntityBehaviour second = Cable(GenericStatus.ADD, first, 2, 1);
            // The third cable starts from the consumer, so two chains exist until CONNECT joins
            // (2,1) to (3,1). All three towers are now spent (3 to 0).
            ICircuitEntityBehaviour third = Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(4, 1), 3, 1);
            Assert.Equal(0, Currency(CurrencyType.TRANSMISSION_TOWER_SMALL));

            Cable(GenericStatus.CONNECT, second, 3, 1);
            Assert.Contains(third, second.Connections);
            // While the consumer is joined into the line its Ground is null; once the middle cable
            // is deleted below, it has one again.
            Assert.Null(At<ConsumerBehaviour>(4, 1).Ground);

            Func<NNotEnoughCurrency> notEnough = Last<NNotEnoughCurrency>();
            // With no towers left, an ADD builds nothing at (0,2), so Cable returns null and
            // NNotEnoughCurrency is sent.
            Assert.Null(Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 1), 0, 2));
            Assert.NotNull(notEnough());

            // Deleting takes a frame, then refunds one tower (0 to 1). The first cable is left
            // with a single connection, to the producer.
            Messenger.Dispatch(new CDeleteEntity { entity = second });
            Step(Frame);
            Assert.Null(At<CableBehaviour>(2, 1));
            Assert.Equal(1, Currency(CurrencyType.TRANSMISSION_TOWER_SMALL));
            Assert.Equal(1, ((CableBehaviour)first).Data.ConnectionCount);
            Assert.NotNull(At<ConsumerBehaviour>(4, 1).Ground);
        }

        [Fact]
        public void DeletedPiecesGoBackToTheirPoolsAndACellCanBeBuiltAgain()
        {
            Play("01_02_coast");
            SwedenBehaviour sweden = At<SwedenBehaviour>(5, 0);
            // A deleted piece is deactivated rather than left in the scene, which the test reads
            // as its return to the pool.
            Messenger.Dispatch(new CDeleteEntity { entity = sweden });
            Step(Frame);
            Assert.False(sweden.gameObject.activeSelf);

            ICircuitEntityBehaviour cable = Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 2), 1, 2);
            PowerVizItem tile = cable.vizItem;
            Messenger.Dispatch(new CDeleteEntity { entity = cable });
            Step(Frame);
            Assert.False(tile.gameObject.activeSelf);
            // After the cable and its viz tile are deleted, a new cable at the same cell gets a
            // viz tile again.
            Assert.NotNull(Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 2), 1, 2).vizItem);
        }

        [Fact]
        public void NeighboursAndFilteredEntitiesOfOneKindSkipTheOtherPieces()
        {
            Play("01_01_village");
            BuildVillage();
            // Of the neighbours of (2,1), only (1,1) and (3,1) hold cables, hence 2.
            Assert.Equal(2, modules.entities.CountNeighbours<CableBehaviour>(new Point(2, 1)));
            List<ProducerBehaviour> producers = new List<ProducerBehaviour>();
            // Only ProducerBehaviour entities that pass the filter are added; the village has one
            // producer, and it is on.
            modules.entities.GetEntities<ProducerBehaviour>(p => p.Data.On, ref producers);
            Assert.Single(producers);
        }

        [Fact]
        public void DisposedEntityManagerNoLongerHandlesLevelsOrCommands()
        {
            Play("01_01_village");
            ICircuitEntityBehaviour cable = Cable(GenericStatus.ADD, At<ICircuitEntityBehaviour>(0, 1), 1, 1);
            // After Dispose neither the delete nor the unload has any effect: the cable and the
            // producer stay at their cells.
            modules.entities.Dispose();
            Messenger.Dispatch(new CDeleteEntity { entity = cable });
            Messenger.Dispatch(new CUnloadLevel());
            Step(Frame);
            Assert.Same(cable, At<CableBehaviour>(1, 1));
            Assert.NotNull(At<ProducerBehaviour>(0, 1));
        }

        [Fact]
        public void ConnectedConsumerDrawsPowerAndHzFollowsProductionAgainstConsumption()
        {
            Play("01_01_village");
            ConsumerBehaviour consumer = At<ConsumerBehaviour>(4, 1);
            Step(1);
            Assert.Equal(0f, consumer.ActualConsumption);
            // 48 Hz is the reading while the consumer is not connected.
            Assert.Equal(48f, modules.hzMonitor.Hz);

            BuildVillage();
            Step(1);
            // Production 9 (20 x 0.45) against consumption 10 (5..15 at 0.5).
            Assert.Equal(9f, consumer.ActualConsumption, 1);
            Assert.Equal(49.95f, modules.hzMonitor.Hz, 2);
        }

        [Fact]
        public void ARingOfCablesJoinsItsProducersLineAndStandsAloneOnceCutOff()
        {
            Play("01_02_coast");
            ProducerBehaviour water = At<ProducerBehaviour>(0, 2);
            ICircuitEntityBehaviour tail = Cable(GenericStatus.ADD, water, 1, 2);
            ICircuitEntityBehaviour corner = Cable(GenericStatus.ADD, tail, 2, 2);
            // From the corner through (3,2), (3,3), (2,3) and back: a ring with no node in it.
            Line(corner, 2, 2, 3, 2, 3, 3, 2, 3);
            ICircuitEntityBehaviour last = At<ICircuitEntityBehaviour>(2, 3);
            // The corner joins tail, the cable at (3,2) and the ring's last cable at (2,3), hence
            // three connections, and the whole ring shares the water producer's line.
            Assert.Equal(3, ((CableBehaviour)corner).Data.ConnectionCount);
            Assert.Same(tail.Line, last.Line);
            Assert.Contains(water, last.Line.producers);

            // Once tail is cut, the ring stays one line, shared by the corner and (2,3), but that
            // line now has no producers.
            Messenger.Dispatch(new CDeleteEntity { entity = tail });
            Step(Frame);
            Assert.Same(corner.Line, last.Line);
            Assert.Empty(last.Line.producers);
        }

        [Fact]
        public void OverloadedCableIsCutAndReconnectingSwitchesItBackOn()
        {
            Play("01_02_coast");
            ProducerBehaviour water = At<ProducerBehaviour>(0, 2);
            // Small cables carry 30; the house needs more than that.
            Line(water, 5, 2, 1, 2, 2, 2, 3, 2, 4, 2);
            // At full output the flow exceeds the small cable's 30. Within six seconds the cable
            // next to the producer, at (1,2), is cut, switched off and tagged OVERLOADED, and the
            // house gets a Ground again.
            water.Data.ProductionPercentage = 1f;
            Func<NOverloadedEntity> overloaded = Last<NOverloadedEntity>();
            Step(6);
            CableBehaviour cut = At<CableBehaviour>(1, 2);
            Assert.Same(cut, overloaded().entity);
            Assert.False(cut.Data.On);
            Assert.True(TagsUtil.HasTag(cut.Data.Tags, EntityTags.OVERLOADED));
            Assert.NotNull(At<ConsumerBehaviour>(5, 2).Ground);

            // Joining the cut cable back to the producer switches it on within a frame, drops the
            // tag and takes the house's Ground away again.
            Cable(GenericStatus.CONNECT, cut, 0, 2);
            Step(Frame);
            Assert.True(cut.Data.On);
            Assert.False(TagsUtil.HasTag(cut.Data.Tags, EntityTags.OVERLOADED));
            Assert.Null(At<ConsumerBehaviour>(5, 2).Ground);
        }

        [Fact]
        public void WeatherSetsWindAndSunProduction()
        {
            Play("01_02_coast");
            WeatherEvent weather = new WeatherEvent();
            // The event is used directly, Init with the modules and then Activate, instead of
            // coming from a level timeline.
            weather.Init(modules);
            ProducerBehaviour sun = At<ProducerBehaviour>(0, 3), wind = At<ProducerBehaviour>(0, 0);

            // Min equal to max fixes sun at 100 and wind at 20, which gives 10 from the sun
            // producer at (0,3) and 30 from the wind producer at (0,0).
            weather.weatherData = new WeatherManager.WeatherControllData { minSun = 100, maxSun = 100, minWind = 20, maxWind = 20 };
            weather.Activate();
            Assert.Equal(10f, sun.Data.Production, 2);
            Assert.Equal(30f, wind.Data.Production, 2);

            // A fresh WeatherControllData with nothing set brings both outputs to 0.
            weather.weatherData = new WeatherManager.WeatherControllData();
            weather.Activate();
            Assert.Equal(0f, sun.Data.Production, 2);
            Assert.Equal(0f, wind.Data.Production, 2);
        }

        [Fact]
        public void SwedenFeedsTheGridInProducerModeAndDrawsFromItInConsumerMode()
        {
            Play("01_02_coast");
            ProducerBehaviour water = At<ProducerBehaviour>(0, 2);
            SwedenBehaviour sweden = At<SwedenBehaviour>(5, 0);
            // The water line is built of medium cables; the build size then goes back to small for
            // the short link from Sweden at (5,0) through (5,1) to the house.
            Messenger.Dispatch(new CSetEntityBuildSize { size = EntityType.MEDIUM });
            Line(water, 5, 2, 1, 2, 2, 2, 3, 2, 4, 2);
            Messenger.Dispatch(new CSetEntityBuildSize { size = EntityType.SMALL });
            Line(sweden, 5, 2, 5, 1);
            // The event finds Sweden by its coordinate; the value it sets and then activates
            // decides whether Sweden draws from the grid or feeds it.
            UpdateSwedenValuesEvent swedenValue = new UpdateSwedenValuesEvent { coord = new Point(5, 0) };
            swedenValue.Init(modules);
            Step(1);
            CircuitData grid = modules.circuitMonitor.GetCircuit(water);
            float house = At<ConsumerBehaviour>(5, 2).Data.Consumption;

            // As the level starts: buying 0.2 x 50.
            Assert.Equal(house + 10f, grid.consumption, 1);
            Assert.Equal(12f, grid.production, 1);
            Assert.True(sweden.ActualConsumption > 0);
            float hzBuying = grid.Hz;

            // At 0.5 Sweden feeds 25 (0.5 x 50) instead of drawing 10. Consumption falls to the
            // house alone, production rises from 12 to 37, and the Hz goes up.
            swedenValue.value = 0.5f;
            swedenValue.Activate();
            Step(1);
            grid = modules.circuitMonitor.GetCircuit(water);
            Assert.Equal(house, grid.consumption, 1);
            Assert.Equal(12f + 25f, grid.production, 1);
            Assert.True(grid.Hz > hzBuying);
        }

        [Fact]
        public void AdjusterSetsTheSelectedProducersOutputAndTheHz()
        {
            Play("01_01_village");
            BuildVillage();
            // The adjuster acts only on the selected producer. OnValueChanged(1) sets the full 20,
            // and after a frame the Hz reads 50.5. With nothing selected, the later change to 0.5
            // leaves the producer at 20.
            PowerAdjuster adjuster = new GameObject("Adjuster").AddComponent<PowerAdjuster>();
            ProducerBehaviour producer = At<ProducerBehaviour>(0, 1);

            Messenger.Dispatch(new CSelectEntity { entity = producer, byUser = true });
            adjuster.OnValueChanged(1f);
            Step(Frame);
            Assert.Equal(20f, producer.Data.Production, 2);
            Assert.Equal(50.5f, modules.hzMonitor.Hz, 2);

            Messenger.Dispatch(new CDeselectEntity());
            adjuster.OnValueChanged(0.5f);
            Assert.Equal(20f, producer.Data.Production, 2);
        }

        /// <summary>
        /// Makes a named child of parent that holds one new T; the test uses it to give the
        /// game-over panel the labels, images and buttons it writes to.
        /// </summary>
        static T Widget<T>(string name, Transform parent) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        [Fact]
        public void BalancedLevelIsWonWithStarsAndTheGameOverPanelSavesShowsRetriesAndGoesNext()
        {
            // The panel and all its widgets are built by hand before Play, so they exist when the
            // level ends.
            GameOverPanel panel = new GameObject("GameOverPanel").AddComponent<GameOverPanel>();
            Transform t = panel.transform;
            panel.labelLevel = Widget<Text>("Level", t);
            panel.labelScore = Widget<Text>("Score", t);
            panel.labelBestScore = Widget<Text>("Best", t);
            panel.labelTime = Widget<Text>("Time", t);
            panel.oneStarEnabled = Widget<Image>("1", t); panel.oneStarDisabled = Widget<Image>("1off", t);
            panel.twoStarEnabled = Widget<Image>("2", t); panel.twoStarDisabled = Widget<Image>("2off", t);
            panel.threeStarEnabled = Widget<Image>("3", t); panel.threeStarDisabled = Widget<Image>("3off", t);
            GameObject buttons = new GameObject("MenuButtons");
            // The buttons object stays inactive while its fields are filled and is activated
            // afterwards. In Unity, AddComponent on an inactive object holds back Awake until
            // activation, so MenuButtons would start with its buttons already set.
            buttons.SetActive(false);
            MenuButtons menu = panel.menuButtons = buttons.AddComponent<MenuButtons>();
            foreach (string name in new[] { "Menu", "Restart", "Retry", "Sound", "Highscore", "Next", "Start", "Continue" })
                typeof(MenuButtons).GetField(name).SetValue(menu, Widget<Button>(name, buttons.transform));
            buttons.SetActive(true);

            Play("01_01_village");
            BuildVillage();
            // Half of the producer's 20 is 10, which meets the consumer's 10, so 25 seconds are
            // enough for a win with three stars.
            At<ProducerBehaviour>(0, 1).Data.ProductionPercentage = 0.5f;
            Func<NGameOver> over = Last<NGameOver>();
            Step(25);
            Assert.Equal(GenericStatus.WON, over().status);
            Assert.Equal(3, over().stars);
            Assert.True(over().score > 0);

            // The win is saved: the best score equals the one sent, saveData.json is written to
            // the test's data folder, and the panel's best label contains its score text.
            Assert.Equal(over().score, modules.saveData.GetLevelScore("01_01_village").best.score);
            Assert.True(File.Exists(Path.Combine(dataDir, "saveData.json")));
            Assert.Contains(panel.labelScore.text.Trim(), panel.labelBestScore.text);
            Assert.True(panel.threeStarEnabled.enabled);

            // Retry reloads the same level without the built cables and with progress back at 0;
            // Next then moves on to 01_02_coast.
            menu.Retry.onClick.Invoke();
            Step(Frame);
            Assert.Equal("01_01_village", modules.level.CurrentLevel.levelName);
            Assert.Null(At<CableBehaviour>(1, 1));
            Assert.Equal(0f, modules.scoreManager.Progress);

            menu.Next.onClick.Invoke();
            Step(Frame);
            Assert.Equal("01_02_coast", modules.level.CurrentLevel.levelName);
        }

        [Fact]
        public void ProgressHoldsWhileTheHzIsSlightlyOffAndFallsWhenItIsFarOff()
        {
            Play("01_01_village");
            BuildVillage();
            ProducerBehaviour producer = At<ProducerBehaviour>(0, 1);
            // Five balanced seconds build some progress to compare against.
            Step(5);
            float progress = modules.scoreManager.Progress;
            Assert.True(progress > 0);

            // 50.5 Hz: over production, but within the band that neither gains nor loses.
            producer.Data.ProductionPercentage = 1f;
            Step(2);
            Assert.Equal(progress, modules.scoreManager.Progress);

            // At zero output the Hz is far off, so two seconds lower progress.
            producer.Data.ProductionPercentage = 0f;
            Step(2);
            Assert.True(modules.scoreManager.Progress < progress);
        }

        [Fact]
        public void AutoPlayerBuildsBothLinesRaisesProductionWinsAndStartsAgain()
        {
            // Both listeners are added before Boot(true), so they catch the first game over and
            // count every NLevelLoaded from the start.
            Func<NGameOver> over = Last<NGameOver>();
            int loads = 0;
            Messenger.AddListener<NLevelLoaded>(msg => loads++);
            modules = Boot(true);
            // Plays for at most 60 seconds of game time, stopping at the first game over.
            for (int i = 0; i < 60 && over() == null; i++) Step(1);

            Assert.Equal(GenericStatus.WON, over().status);
            List<CableBehaviour> cables = new List<CableBehaviour>();
            modules.entities.GetEntities(ref cables);
            // The won level holds 16 cables, each joined to exactly two others, and the
            // auto-player left the producer at (17,19) at 0.6, all within the one load counted so
            // far.
            Assert.Equal(16, cables.Count);
            Assert.All(cables, cable => Assert.Equal(2, cable.Data.ConnectionCount));
            Assert.Equal(0.6f, At<ProducerBehaviour>(17, 19).Data.ProductionPercentage);
            Assert.Equal(1, loads);

            // 3.5 more seconds bring a second load, of 20_puzzle3, with progress back at 0.
            Step(3.5f);
            Assert.Equal(2, loads);
            Assert.Equal("20_puzzle3", modules.level.CurrentLevel.levelName);
            Assert.Equal(0f, modules.scoreManager.Progress);
        }
    }
}
