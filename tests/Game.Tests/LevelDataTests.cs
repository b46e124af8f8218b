/*
 * Checks level data without booting the game. A level file is read back into its own definition,
 * trigger and event classes, and the test checks its timeline. A grid must map a world point to
 * the same cell, with x and y swapped, as its transposed grid does. Events reads the field named
 * events from an object, or from the nearest base type that declares it, by reflection, and gives
 * null when no type in the chain has one.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Assets.Scripts.EventSystem.Events;
using Xunit;
using Zalvivo.Data;
using Zalvivo.Grids;
using Zalvivo.Sim;
using Zalvivo.EventTriggers;
using Zalvivo.Managers;
using Zalvivo.Utils;

namespace Game.Tests
{
    public class LevelDataTests
    {
        private static object[] Events(object owner)
        {
            // GetField with these flags does not return private fields declared in a base class,
            // so the loop climbs the hierarchy itself; the first type that declares events wins.
            for (System.Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField("events", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // Any IEnumerable is accepted, so a list or an array of any element type works; if
                // the field holds null, Cast throws.
                if (field != null) return ((IEnumerable)field.GetValue(owner)).Cast<object>().ToArray();
            }
            return null;
        }

        [Fact]
        public void ALevelFileComesBackWithItsOwnDefinitionTriggerAndEventClasses()
        {
            // As LevelManager reads a level.
            Level level = null;
            // The level is read straight after this call, so the test relies on the callback
            // having run before LoadJSONAsset returns; otherwise level stays null.
            SerializationUtil.LoadJSONAsset<Level>("02_01_breakdown", ResourceManager.LoadLevel, l => level = l);

            Assert.Contains(level.stage, d => d is ProducerDefinition);
            Assert.Contains(level.stage, d => d is ConsumerDefinition);
            Assert.Contains(level.stage, d => d is CableDefinition);
            // The first event must be the level-loaded trigger, and one of its events a camera
            // zoom. Across all timeline entries there must be a breakdown event, and the first
            // entry fires at time 10.
            Assert.IsType<LevelLoadedMessageTrigger>(level.events[0]);
            Assert.Contains(Events(level.events[0]), e => e is ZoomToCoordEvent);
            Assert.Contains(level.timeLine.TimeLineEntries.SelectMany(Events), e => e is BreakDownEvent);
            Assert.Equal(10, level.timeLine.TimeLineEntries[0].time);
        }

        [Fact]
        public void AGridConvertsAWorldPointToTheSameCellAsItsTransposedGrid()
        {
            // The 8 by 5 grid of the 02 levels, and the same turned on its side.
            Grid wide = new Grid(8, 5, 1, 1, 2, 2), tall = new Grid(5, 8, 1, 1, 2, 2);
            // Both cells start at Point.zero and are filled through ref; (0.3, 0.2) on the 8 by 5
            // grid must land on the transpose of (0.2, 0.3) on the 5 by 8 grid.
            Point cell = Point.zero, turned = Point.zero;
            wide.ConvertWorldSpaceToReal(0.3f, 0.2f, ref cell);
            tall.ConvertWorldSpaceToReal(0.2f, 0.3f, ref turned);
            Assert.Equal(new Point(turned.y, turned.x), cell);
        }
    }
}
