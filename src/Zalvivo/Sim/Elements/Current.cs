using Zalvivo.Sim.Utils;

namespace Zalvivo.Sim.Elements
{
    /// <summary>
    /// A current source: it drives its value out of post 0 into the circuit and takes it back in at
    /// post 1. The value stays 0 until SetCurrentValue.
    /// </summary>
    public class Current : CircuitElement
    {
        float currentValue;

        public Current() : base(ElementType.CURRENT)
        {
        }

        public void SetCurrentValue(float value)
        {
            currentValue = value;
        }

        public float GetCurrentValue()
        {
            return currentValue;
        }

        public override void Stamp(Stamp stamp)
        {
            stamp.CurrentSource(nodes[1], nodes[0], currentValue);
        }

        public override void CalculateCurrent()
        {
            current = currentValue;
        }
    }
}
