/// <summary>
/// Localization ids used from code, for Loc.Get.
/// </summary>
public static class StringID
{
    public const int MENU_PLAY = 1011;
    public const int MENU_CONTINUE = 1012;
}
