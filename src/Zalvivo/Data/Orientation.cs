/*
 * Horizontal or vertical; Horizontal is zero, so it is the default.
 */
namespace Zalvivo.Data
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical
    }
}
