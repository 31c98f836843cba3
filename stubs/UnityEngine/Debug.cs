// Stand-in for the Unity engine's Debug and Gizmos: log lines go to the console, gizmos draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Set by a host that wants a silent run.
        internal static bool quiet { get; set; }

        public static void Log(object message)
        {
            if (!quiet)
            {
                Console.Out.WriteLine(Text(message));
            }
        }

        public static void LogWarning(object message)
        {
            if (!quiet)
            {
                Console.Out.WriteLine("Warning: " + Text(message));
            }
        }

        public static void LogError(object message)
        {
            if (!quiet)
            {
                Console.Error.WriteLine("Error: " + Text(message));
            }
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public static class Gizmos
    {
        private static Color colorValue = new Color(1f, 1f, 1f, 1f);

        public static Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }
}
