// Stand-in for the Unity engine's Time, Debug, Random, RenderSettings and script attributes.
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0 in this stub, so each run gives the same sequence; Unity seeds its
        /// generator differently at each start.
        /// </summary>
        private static System.Random _random = new System.Random(0);

        public static int seed
        {
            set
            {
                _random = new System.Random(value);
            }
        }

        public static float value { get { return (float)_random.NextDouble(); } }

        // The int overload leaves out max; the float one may return it.
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public enum FogMode
    {
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static float flareFadeSpeed { get; set; }
        public static float flareStrength { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogEndDistance { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float haloStrength { get; set; }
        public static Material skybox { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is dropped in this stub; Unity's attribute keeps it in min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
