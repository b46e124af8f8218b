// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState, GUILayer and Gizmos: immediate-mode drawing that draws nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUILayer : Behaviour { }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
