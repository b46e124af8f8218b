/*
 * Kinds of currency; DEFAULT, being zero, is the unset value.
 */
namespace Zalvivo.Data
{
    public enum CurrencyType
    {
        DEFAULT = 0,
        TRANSMISSION_TOWER_SMALL,
        TRANSMISSION_TOWER_MEDIUM,
        TRANSMISSION_TOWER_LARGE,
        TRANSFORMER,
        WORKER
    }
}
