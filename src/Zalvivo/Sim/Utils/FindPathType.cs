namespace Zalvivo.Sim.Utils
{
    public enum FindPathType
    {
        INDUCT,
        VOLTAGE,
        SHORT,
        CAP_V
    }
}
