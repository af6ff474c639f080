// Stand-in for UnityEngine's Debug, Random and Gizmos (engine not available here): Debug writes to Console.Out and raises
// Application.logMessageReceived; Random is a seeded System.Random with Unity's range rules; Gizmos draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        // The host may turn the console echo off and listen to Application.logMessageReceived instead.
        public static bool echoToConsole = true;

        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// Every overload that takes a context ignores it here; in Unity the context is the object
        /// the editor highlights when the log entry is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        private static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            if (echoToConsole)
            {
                string prefix = type switch
                {
                    LogType.Warning => "[Warn] ",
                    LogType.Error => "[Error] ",
                    LogType.Exception => "[Exception] ",
                    LogType.Assert => "[Assert] ",
                    _ => "",
                };
                Console.Out.WriteLine(prefix + text + (stack != null ? Environment.NewLine + stack : ""));
            }
            Application.RaiseLog(text, stack ?? "", type);
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random(0);

        public static void InitState(int seed) => rng = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        // Float range: min and max included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Int range: max excluded; min when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return minInclusive + rng.Next(maxExclusive - minInclusive);
            }
            if (maxExclusive < minInclusive)
            {
                return minInclusive - rng.Next(minInclusive - maxExclusive);
            }
            return minInclusive;
        }

        // Uniform point inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// The draw calls here have empty bodies and only the color is kept, whereas in Unity they
        /// draw into the Scene view during gizmo drawing.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawGUITexture(Rect screenRect, Texture texture)
        {
        }
    }
}
