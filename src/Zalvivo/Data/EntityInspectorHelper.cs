namespace Zalvivo.Data
{
    /// <summary>
    /// Inspector switches for entity definitions.
    /// </summary>
    public static class EntityInspectorHelper
    {
        /// <summary>
        /// Shows the connection coordinates of definitions in the inspector.
        /// </summary>
        public static bool ShowCoordField;
    }
}
