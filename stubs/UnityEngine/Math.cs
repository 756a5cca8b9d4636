// Stand-in for the Unity engine (UnityEngine.dll): values, maths, the camera, textures and UnityEngine.UI.Text.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        /// <summary>
        /// Compares exactly, unlike Unity, whose Vector3 and Color equality also count nearly equal
        /// values as equal; Color's operator below is exact in the same way.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }

        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
    }

    public static class Mathf
    {
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int Abs(int value) { return Math.Abs(value); }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;

        /// <summary>
        /// Gives the first Camera on an active object, with no MainCamera tag or enabled check,
        /// unlike Unity's Camera.main.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        // A plain orthographic mapping: the camera's position is the screen's centre, orthographicSize half its height.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Uses the whole screen and ignores rect, unlike Unity, which maps into the camera's
            // viewport.
            float height = orthographicSize * 2, width = height * Screen.width / Screen.height;
            Vector3 eye = transform.position;
            return new Vector3(((position.x - eye.x) / width + 0.5f) * Screen.width, ((position.y - eye.y) / height + 0.5f) * Screen.height, position.z - eye.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
