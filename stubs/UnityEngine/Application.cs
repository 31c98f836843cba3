// Stand-in for the Unity engine's Application, Screen and Time: scene loading, the data folder, the frame clock.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string loadedLevelNameValue = "";
        private static string dataPath;

        public static bool isEditor
        {
            // Always false here; Unity gives true when the game runs inside its editor.
            get { return false; }
        }

        public static string loadedLevelName
        {
            get { return loadedLevelNameValue; }
        }

        // GAME_DATA_PATH, else a folder "persistent" under the current directory; the host can set it.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "persistent") : env;
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            internal set
            {
                dataPath = value;
            }
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return QueueLoad(levelName, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return QueueLoad(levelName, true);
        }

        private static AsyncOperation QueueLoad(string levelName, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            op.sceneName = levelName;
            op.additive = additive;
            EngineLoop.PendingLoads.Add(op);
            return op;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 unless the host sets these fields; Unity reports the real screen
        /// size.
        /// </summary>
        internal static int widthValue = 1024;
        internal static int heightValue = 768;

        public static int width
        {
            get { return widthValue; }
        }

        public static int height
        {
            get { return heightValue; }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return EngineLoop.DeltaTime; }
        }

        public static float smoothDeltaTime
        {
            // Unsmoothed here: the same value as deltaTime.
            get { return EngineLoop.DeltaTime; }
        }

        public static float time
        {
            get { return (float)EngineLoop.Now; }
        }
    }
}
