using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EngineHost;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of every test: a fresh engine, a fresh PlayerPrefs folder and the game's statics as they
	/// were before any test ran. The test is the host: it builds the objects the code looks up.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = SnapshotStatics();

		protected readonly string dataPath;

		protected GameTest()
		{
			dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Host.Reset(dataPath);
			RestoreStatics();
		}

		/// <summary>Fails the test in which a script threw.</summary>
		public virtual void Dispose()
		{
			List<Exception> errors = Host.Errors.ToList();
			Host.Reset(dataPath);
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
			Assert.Empty(errors);
		}

		/// <summary>
		/// A fresh engine on the same data folder, with the game's statics as at the start: the next
		/// run of the game.
		/// </summary>
		protected void Restart()
		{
			Host.Reset(dataPath);
			RestoreStatics();
		}

		static List<KeyValuePair<FieldInfo, object>> SnapshotStatics()
		{
			var result = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(GameController).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
					continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral || field.IsInitOnly)
						continue;
					result.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
				}
			}
			return result;
		}

		static void RestoreStatics()
		{
			foreach (var entry in initialStatics)
				entry.Key.SetValue(null, Copy(entry.Value));
		}

		// Collections are copied so that a test's changes to them don't reach the next test.
		static object Copy(object value)
		{
			if (value is Array array)
				return array.Clone();
			if (value is ICollection && value.GetType().IsGenericType)
				return Activator.CreateInstance(value.GetType(), value);
			return value;
		}

		/// <summary>The screen position of a world point, for a tap.</summary>
		protected static Vector2 ScreenOf(GameObject target)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
			return new Vector2(p.x, p.y);
		}

		/// <summary>Whether the SoundManager plays a clip of that name ("Motorer/..." or just the file name).</summary>
		protected static bool Playing(string clip)
		{
			string name = clip.Substring(clip.LastIndexOf('/') + 1);
			return SoundManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip != null && s.clip.name == name && s.isPlaying);
		}

		protected static void Tap(GameObject target)
		{
			Host.Tap(ScreenOf(target));
		}
	}
}
