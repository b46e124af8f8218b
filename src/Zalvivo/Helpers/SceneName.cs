/*
 * Scene names; UI is zero, so an unset value reads UI.
 */
namespace Zalvivo.Helpers
{
    public enum SceneName
    {
        UI = 0,
        AUDIO,
        NODE_MAP,
        GAME
    }
}
