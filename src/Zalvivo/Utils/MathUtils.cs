/*
 * Tests integer parity by the lowest bit; -3 counts as odd.
 */
namespace Zalvivo.Utils
{
    public static class MathUtils
    {
        public static bool IsOdd(int value)
        {
            return (value & 1) != 0;
        }
    }
}
