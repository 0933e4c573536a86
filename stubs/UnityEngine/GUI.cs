// Engine stand-in: immediate-mode GUI and Gizmos keep their settings and draw nothing.
namespace UnityEngine
{
    /// <summary>
    /// Only UpperLeft is defined here, while Unity's TextAnchor has nine values, from UpperLeft to
    /// LowerRight.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft = 0
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
