/*
 * Declares eight panel kinds with explicit values 0 to 7; UIPanel.type holds one.
 */
namespace Zalvivo.UI
{
    public enum UIPanelType
    {
        DEFAULT = 0,
        MENU = 1,
        MENU_PAUSE = 2,
        GAME_OVER = 3,
        INFO_CABLE = 4,
        INFO_HOUSE = 5,
        MODAL_WINDOW = 6,
        TUTORIAL = 7
    }
}
