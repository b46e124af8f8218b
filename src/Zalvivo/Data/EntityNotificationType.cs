/*
 * Kinds of entity notification; an unset value, being zero, reads NONE.
 */
namespace Zalvivo.Data
{
    public enum EntityNotificationType
    {
        NONE = 0,
        POWER_SHORTAGE,
        BREAKDOWN,
        OVERLOADED,
        UNDER_CONSTRUCTION,
        NOT_CONNECTED,
        HAPPY,
        PRODUCER
    }
}
