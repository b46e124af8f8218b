/*
 * Input contexts; DefaultInputMode, bottom of the input stack, uses DEFAULT.
 */
namespace Zalvivo.Data
{
    public enum GameContext
    {
        DEFAULT = 0,
        CAMERA_CONTROL,
        BUILD_ENTITY
    }
}
