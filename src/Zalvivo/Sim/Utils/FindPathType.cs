/*
 * Declares a one-member enum; INDUCT, its only value, equals 0.
 */
namespace Zalvivo.Sim.Utils
{
    public enum FindPathType
    {
        INDUCT
    }
}
