using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim.Elements
{
    /// <summary>
    /// A wire between two entities. Nothing sets a wire's resistance, so every cable has the
    /// default one; it decides how current splits over parallel paths.
    /// </summary>
    public class Resistor : CircuitElement
    {
        public const float DefaultResistance = 0.001f;

        public float Resistance { get; set; }

        public Resistor() : this(ElementType.RESISTOR)
        {
        }

        protected Resistor(ElementType type) : base(type)
        {
            Resistance = DefaultResistance;
        }

        public override void Stamp(Stamp stamp)
        {
            stamp.Resistor(nodes[0], nodes[1], Resistance);
        }

        public override void CalculateCurrent()
        {
            current = (volts[0] - volts[1]) / Resistance;
        }
    }
}
