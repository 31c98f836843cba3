// Stand-in for the Unity engine's host side (the player): what a test or the example uses to drive the game.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EngineHost
{
    public static class Host
    {
        // Destroys everything and clears registries, time, input, scene name and screen; fresh PlayerPrefs folder.
        public static void Reset(string persistentDataPath = null)
        {
            EngineLoop.Reset();
            UnityEngine.Resources.Clear();
            Input.Clear();
            Application.loadedLevelNameValue = "";
            Screen.widthValue = 1024;
            Screen.heightValue = 768;
            if (persistentDataPath == null)
            {
                persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-host-" + Guid.NewGuid().ToString("N"));
            }
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
        }

        // Exceptions that scripts threw (logged and swallowed as Unity does), since the last Reset.
        public static IReadOnlyList<Exception> Errors
        {
            get { return EngineLoop.Errors; }
        }

        // When true, a script's exception propagates out of the engine call instead of being logged.
        public static bool RethrowErrors
        {
            get { return EngineLoop.RethrowErrors; }
            set { EngineLoop.RethrowErrors = value; }
        }

        public static void Step(float dt = 1f / 60f)
        {
            EngineLoop.Step(dt);
        }

        // Steps until that much time has passed.
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            double end = EngineLoop.Now + seconds - 1e-6;
            while (EngineLoop.Now < end)
            {
                EngineLoop.Step(dt);
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                EngineLoop.Step(1f / 60f);
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        public static Touch MakeTouch(int fingerId, TouchPhase phase, Vector2 position, Vector2 deltaPosition = default(Vector2))
        {
            Touch t = new Touch();
            t.fingerId = fingerId;
            t.phase = phase;
            t.position = position;
            t.deltaPosition = deltaPosition;
            return t;
        }

        public static void SetMouse(Vector3 position, bool button)
        {
            Input.SetMouse(position, button);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        // One frame with a Began touch, one with it Ended, then no touches.
        public static void Tap(Vector2 screenPos)
        {
            SetTouches(MakeTouch(0, TouchPhase.Began, screenPos));
            Step();
            SetTouches(MakeTouch(0, TouchPhase.Ended, screenPos));
            Step();
            SetTouches();
        }

        // Began at from, `steps` Moved frames to `to`, then Ended; a frame each, then no touches.
        public static void Drag(int fingerId, Vector2 from, Vector2 to, int steps = 10)
        {
            SetTouches(MakeTouch(fingerId, TouchPhase.Began, from));
            Step();
            Vector2 previous = from;
            int n = Math.Max(1, steps);
            for (int i = 1; i <= n; i++)
            {
                float k = (float)i / n;
                Vector2 p = new Vector2(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k);
                SetTouches(MakeTouch(fingerId, TouchPhase.Moved, p, new Vector2(p.x - previous.x, p.y - previous.y)));
                Step();
                previous = p;
            }
            SetTouches(MakeTouch(fingerId, TouchPhase.Ended, to));
            Step();
            SetTouches();
        }

        // Makes the object (and its children) a prefab asset that Resources.Load(path) returns.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.assetFlag = true;
            EngineLoop.Refresh(prefab);
            UnityEngine.Resources.Prefabs[UnityEngine.Resources.Normalize(path)] = prefab;
        }

        // An empty prefab asset registered under path; its components get no life-cycle calls.
        // Children parented to it before components are added to them get none either.
        public static GameObject NewPrefab(string path, string name = null)
        {
            string key = UnityEngine.Resources.Normalize(path);
            if (name == null)
            {
                int slash = key.LastIndexOf('/');
                name = slash < 0 ? key : key.Substring(slash + 1);
            }
            GameObject prefab = new GameObject(name, true);
            UnityEngine.Resources.Prefabs[key] = prefab;
            return prefab;
        }

        // A clip that a prefab's Animation would have held (the animation art), of that length in seconds.
        public static void AddAnimationClip(Animation animation, string name, float length)
        {
            animation.AddClip(new AnimationClip(name, length), name);
        }

        // A curve that a scene's component would have held (inspector data): time, value pairs with flat tangents.
        public static AnimationCurve Curve(params float[] timesAndValues)
        {
            Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
            }
            return new AnimationCurve(keys);
        }

        public static void RegisterScene(string name, Action builder)
        {
            EngineLoop.Scenes[name] = builder;
        }

        // Like the game's LoadLevel: unloads the scene (keeping DontDestroyOnLoad objects) and builds the new one now.
        public static void LoadScene(string name)
        {
            EngineLoop.LoadScene(name, false);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.widthValue = width;
            Screen.heightValue = height;
        }
    }
}
