// Stand-in for the Unity engine (UnityEngine.dll), which can't be had here: only the members that
// DrawPlanet.cs calls. Input is set by the stand-in host (Host.cs) for each frame, and GUI does
// plain hit-testing and records what it drew, a line a control, for the host's "screen".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class MonoBehaviour { }

    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
        /// <summary>
        /// Prints r,g,b to three decimals with no alpha, unlike Unity's Color, which has an alpha
        /// and prints as RGBA(...).
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###}", r, g, b);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D
    {
        private readonly int width;
        private readonly Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
        public override string ToString() => "colour " + pixels[0];
    }

    public class GUIStyle { }

    public enum KeyCode { LeftAlt, Alpha2, F9 }

    public static class Screen
    {
        public static int height = 768;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool mouseHeld, mouseDown, mouseUp;
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// The same as GetKey here, true on every frame the key is in the set; Unity's GetKeyDown
        /// is true only on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static readonly List<string> drawn = new List<string>();
        public static string typed;
        private static string focus;
        private static float originX, originY;

        private static bool Draw(string kind, Rect rect, object content)
        {
            float x = originX + rect.x, y = originY + rect.y;
            drawn.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", kind, x, y, rect.width, rect.height, content));
            float mouseX = Input.mousePosition.x, mouseY = Screen.height - Input.mousePosition.y;
            // A control counts as clicked on the frame the mouse goes down over it, while Unity's
            // GUI.Button reports a click on release.
            return Input.mouseDown && mouseX >= x && mouseX < x + rect.width && mouseY >= y && mouseY < y + rect.height;
        }

        public static Rect Window(int id, Rect rect, WindowFunction func, string text)
        {
            Draw("window", rect, text);
            Offset(rect, 1);
            func(id);
            Offset(rect, -1);
            return rect;
        }

        public static bool Button(Rect rect, string text) => Draw("button", rect, text);
        public static bool Button(Rect rect, Texture2D image, GUIStyle style) => Draw("button", rect, image);
        public static void Label(Rect rect, string text) => Draw("label", rect, text);
        public static bool Toggle(Rect rect, bool value, string text) => Draw("toggle", rect, text + (value ? " on" : " off")) ? !value : value;

        public static string TextArea(Rect rect, string text)
        {
            string key = (originX + rect.x) + " " + (originY + rect.y);
            if (Draw("textarea", rect, text)) focus = key;
            return focus == key && typed != null ? typed : text;
        }

        internal static void Offset(Rect rect, int sign) { originX += sign * rect.x; originY += sign * rect.y; }
    }

    public static class GUILayout
    {
        private static readonly Stack<Rect> areas = new Stack<Rect>();
        public static void BeginArea(Rect rect) { areas.Push(rect); GUI.Offset(rect, 1); }
        public static void EndArea() => GUI.Offset(areas.Pop(), -1);
    }
}
