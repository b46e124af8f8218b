/*
 * Declares thirteen enum values, from GREEN at 0 up to HZ_MIN_OVER at 12.
 */
namespace Zalvivo.UI
{
    public enum ColorName
    {
        GREEN = 0,
        RED,
        RED_FLASH,
        ORANGE,
        ORANGE_REAL,
        GREY,
        BLUE,
        BLACK,
        PURPLE,
        HZ_MAX_UNDER,
        HZ_MIN_UNDER,
        HZ_MAX_OVER,
        HZ_MIN_OVER
    }
}
