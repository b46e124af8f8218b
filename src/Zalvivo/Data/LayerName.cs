/*
 * DefaultInputMode.GetLayer maps hits here; misses and unnamed layers give DEFAULT.
 */
namespace Zalvivo.Data
{
    public enum LayerName
    {
        DEFAULT = 0,
        UI,
        GROUND,
        ENTITIES,
        CABLES,
        BUILD
    }
}
