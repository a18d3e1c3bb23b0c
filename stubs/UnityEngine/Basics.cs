// Stand-in for the Unity engine: vectors, colours, time, input, random numbers, the log and the
// script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public static Vector3 operator *(Vector3 v, float d)
        {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    // Only passed to DrawRay, which draws nothing.
    public struct Color
    {
        public static Color red => new Color();
    }

    // Scaled time: at timeScale 0 it stops, while frames and Updates go on.
    public static class Time
    {
        internal static double now;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float time => (float)now;

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            now += deltaTime;
        }

        internal static void Reset()
        {
            now = 0;
            deltaTime = 0;
            timeScale = 1;
        }
    }

    public static class Application
    {
        // Sets the frame step; -1 leaves it at 60 frames a second.
        public static int targetFrameRate { get; set; } = -1;
    }

    public enum KeyCode
    {
        Space,
        UpArrow,
        DownArrow,
        A
    }

    // Keys are held and pressed by the host; each axis is bound to one key.
    public static class Input
    {
        internal static readonly Dictionary<string, KeyCode> axes = new Dictionary<string, KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static float GetAxisRaw(string axisName)
        {
            return held.Contains(axes[axisName]) ? 1 : 0;
        }

        // True only in the frame the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // max is excluded.
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Show("log: " + message);
        }

        // Draws nothing: there is no screen.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
