/*
 * Builds small circuits on a fresh Simulator with helpers that place elements in tile coordinates,
 * runs Update, and checks the currents it solves. It also checks how many separate circuits it
 * finds, how its path search behaves, and whether it can still be used after Dispose. Each helper
 * adds elements straight to sim.Circuit, so a test's circuit is exactly what its calls build.
 */
using Xunit;
using Zalvivo.Sim;
using Zalvivo.Sim.Elements;
using Zalvivo.Sim.Utils;

namespace Game.Tests
{
    /// <summary>
    /// Circuits built with the calls WireManager makes: a producer is a Current source and a Ground,
    /// a consumer a ResistorPower and a Ground, a cable a Resistor between virtual coordinates
    /// (three virtual units per tile).
    /// </summary>
    public class SimulatorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from an empty
        /// Simulator.
        /// </summary>
        private readonly Simulator sim = new Simulator();

        /// <summary>
        /// Scales tile coordinates to virtual ones, for example V(2, 1) = (6, 3).
        /// </summary>
        private static Point V(int x, int y) { return new Point(3 * x, 3 * y); }

        private Current Producer(int x, int y, float production)
        {
            // The ground sits at the tile's origin plus Point.one, inside the same tile, giving
            // each source its own return.
            sim.Circuit.AddElement<Ground>(V(x, y) + Point.one, 0, 0, 1, 1, null);
            Current source = sim.Circuit.AddElement<Current>(V(x, y), 0, 0, 1, 1, null);
            source.SetCurrentValue(production);
            return source;
        }

        private ResistorPower Consumer(int x, int y, float consumption)
        {
            sim.Circuit.AddElement<Ground>(V(x, y) + Point.one, 0, 0, 1, 1, null);
            ResistorPower load = sim.Circuit.AddElement<ResistorPower>(V(x, y), 0, 0, 1, 1, null);
            // The tests expect a consumer's solved current magnitude to equal its consumption
            // value when supply covers demand, as in the 4 and 6 of the first test.
            load.NominalVoltage = 0.1f;
            load.NominalPower = consumption;
            return load;
        }

        private Resistor Wire(int x1, int y1, int x2, int y2)
        {
            Point a = V(x1, y1), b = V(x2, y2);
            // Returns null instead of adding a second cable on the same two points, checked in the
            // order given.
            return sim.Circuit.Exists(a.x, a.y, b.x, b.y) ? null : sim.Circuit.AddElement<Resistor>(a, b, null);
        }

        [Fact]
        public void ConsumersDrawTheirShareAndACableCarriesTheLoadsBehindIt()
        {
            Producer(0, 0, 10);
            Resistor first = Wire(0, 0, 1, 0);
            Wire(1, 0, 2, 0);
            Wire(2, 0, 3, 0);
            Wire(2, 0, 2, 1);
            ResistorPower four = Consumer(3, 0, 4);
            ResistorPower six = Consumer(2, 1, 6);

            // Production of 10 matches demand of 4 + 6. Each consumer gets its full value, and the
            // first cable, which both loads sit behind, carries 10.
            sim.Update();

            Assert.Equal(4f, four.CurrentAbs, 2);
            Assert.Equal(6f, six.CurrentAbs, 2);
            Assert.Equal(10f, first.CurrentAbs, 2);
        }

        [Fact]
        public void SeparateIslandsAreSeparateCircuits()
        {
            Producer(0, 0, 10);
            Wire(0, 0, 1, 0);
            Consumer(1, 0, 10);
            Producer(10, 10, 5);
            Wire(10, 10, 11, 10);
            ResistorPower other = Consumer(11, 10, 5);

            sim.Update();

            // The two islands share no point, so the solver reports two circuits. The 5-unit
            // island keeps its own current.
            Assert.Equal(2, sim.Circuit.GetCircuits().Count);
            Assert.Equal(5f, other.CurrentAbs, 2);
        }

        [Fact]
        public void NoLoadOrAZeroLoadGivesZeroCurrents()
        {
            Current lonely = Producer(0, 0, 10);
            Resistor dead = Wire(0, 0, 1, 0);
            // WireManager's temporary ground on a producer that has no consumer.
            sim.Circuit.AddElement<Ground>(V(0, 0), 0, 0, 1, 0, null);
            // A producer of 0 feeding a consumer of 0 checks the all-zero case apart from the
            // unloaded one.
            Producer(10, 10, 0);
            Wire(10, 10, 11, 10);
            ResistorPower zero = Consumer(11, 10, 0);

            sim.Update();

            Assert.Equal(0f, dead.CurrentAbs);
            Assert.Equal(0f, zero.CurrentAbs);
            // The lone source is only required to have a number here, not any particular value.
            Assert.False(float.IsNaN(lonely.Current));
        }

        [Fact]
        public void PathSearchFindsOnlyRealPathsWithinItsDepth()
        {
            Current source = Producer(0, 0, 10);
            Resistor first = Wire(0, 0, 1, 0);
            Wire(1, 0, 2, 0);
            Consumer(2, 0, 10);
            Resistor dangling = Wire(5, 5, 6, 5);
            sim.Update();
            FindPathInfo path = new FindPathInfo();

            // Around the source: ground, the load and both wires back to its first post.
            path.Reset(FindPathType.INDUCT, source, source.GetNode(0));
            Assert.True(path.FindPath(source.GetNode(1)));
            // Raising the last argument from 2 to 3 turns the result from false to true.
            Assert.True(path.FindPath(0, 3));
            Assert.False(path.FindPath(0, 2));
            Assert.True(path.FindPath(first.GetNode(1), 1));

            // After a reset with no element, a cable that touches nothing else finds no path.
            path.Reset(FindPathType.INDUCT, null, 0);
            Assert.False(path.FindPath(dangling.GetNode(0)));
        }

        [Fact]
        public void DisposeEmptiesTheCircuitAndTheSimulatorStaysUsable()
        {
            // A reference to the circuit is kept so its elements can be checked after Dispose.
            Circuit circuit = sim.Circuit;
            Producer(0, 0, 7);
            Wire(0, 0, 1, 0);
            Consumer(1, 0, 7);
            sim.Update();

            sim.Dispose();
            Assert.Empty(circuit.Elements);
            // Updating the emptied circuit has to work before anything is rebuilt.
            sim.Update();

            // Rebuilding the same shape on the same Simulator solves again: 3 produced gives 3
            // drawn.
            Producer(0, 0, 3);
            Wire(0, 0, 1, 0);
            ResistorPower load = Consumer(1, 0, 3);
            sim.Update();
            Assert.Equal(3f, load.CurrentAbs, 2);
        }
    }
}
