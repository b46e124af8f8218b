/*
 * Element kinds; the Simulator solves RESISTOR as a wire and RESISTOR_POWER as a load.
 */
namespace Zalvivo.Sim.Elements
{
    public enum ElementType
    {
        NONE,
        RESISTOR,
        RESISTOR_POWER,
        CURRENT,
        GROUND
    }
}
