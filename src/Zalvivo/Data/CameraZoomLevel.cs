namespace Zalvivo.Data
{
    /// <summary>
    /// Ordered from far to near: the camera compares levels with &lt;.
    /// </summary>
    public enum CameraZoomLevel
    {
        NONE = 0,
        OVERVIEW,
        NORMAL,
        DETAIL
    }
}
