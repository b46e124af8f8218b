namespace Zalvivo.Sim.Elements
{
    /// <summary>
    /// A consumer's load: R = NominalVoltage² / NominalPower, so its conductance is in proportion
    /// to the power it asks for. No demand gives a tiny conductance, never an open or a short.
    /// </summary>
    public class ResistorPower : Resistor
    {
        const float MinPower = 1e-4f;

        float nominalVoltage = 0.1f;
        float nominalPower;

        public ResistorPower() : base(ElementType.RESISTOR_POWER)
        {
            UpdateResistance();
        }

        public float NominalVoltage
        {
            get { return nominalVoltage; }
            set { nominalVoltage = value; UpdateResistance(); }
        }

        public float NominalPower
        {
            get { return nominalPower; }
            set { nominalPower = value; UpdateResistance(); }
        }

        void UpdateResistance()
        {
            float r = nominalVoltage * nominalVoltage / System.Math.Max(nominalPower, MinPower);
            Resistance = (r > 0f && !float.IsInfinity(r)) ? r : 0.01f / MinPower;
        }
    }
}
