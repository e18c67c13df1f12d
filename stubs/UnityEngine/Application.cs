// Stand-in for the Unity engine's application services: Application, Time, Screen, Input,
// PlayerPrefs, Debug and Gizmos.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static int level;

		public static int loadedLevel { get { return level; } }

		/// <summary>The load happens at the end of the current frame.</summary>
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }

		/// <summary>GAME_DATA_DIR when set, else a folder under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				// Unity's path is a fixed per-platform folder and reads no environment variable.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit", null, false);
		}

		internal static void Reset() { level = 0; }
	}

	public static class Time
	{
		internal static float timeValue;
		internal static float fixedTimeValue;
		internal static float realtime;
		static float scale = 1f;

		public static float deltaTime { get; internal set; }
		public static float time { get { return timeValue; } }
		public static float fixedTime { get { return fixedTimeValue; } }
		public static float realtimeSinceStartup { get { return realtime; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		internal static void Reset() { timeValue = fixedTimeValue = realtime = 0f; deltaTime = 0f; scale = 1f; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, while Unity reports the actual screen or window size.
		/// </summary>
		internal static int w = 1280;
		internal static int h = 720;
		internal static float d;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return d; } }
	}

	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		internal Vector2 positionValue;
		internal Vector2 deltaValue;
		internal TouchPhase phaseValue;

		public Vector2 position { get { return positionValue; } }
		public Vector2 deltaPosition { get { return deltaValue; } }
		public TouchPhase phase { get { return phaseValue; } }
	}

	public static class Input
	{
		internal static readonly List<Touch> touchList = new List<Touch>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static Vector3 mousePositionValue;
		internal static bool mouseHeld;
		internal static bool mouseUp;

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Vector3 mousePosition { get { return mousePositionValue; } }
		/// <summary>
		/// Only button 0 ever reports; Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void EndFrame()
		{
			touchList.Clear();
			keysDown.Clear();
			keysHeld.Clear();
			mouseUp = false;
		}
	}

	/// <summary>Preferences kept in a file under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						if (p[0] == "i") values[key] = int.Parse(v);
						else values[key] = v;
					}
				}
				return values;
			}
		}

		internal static void Reset() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Values)
			{
				lines.Add((p.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value.ToString()));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { EngineHost.Output("Warning: " + message); }
		public static void LogError(object message) { EngineHost.Output("Error: " + message); }
		/// <summary>
		/// Does nothing here; in the Unity editor it pauses play.
		/// </summary>
		public static void Break() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing; Unity draws a solid sphere in the Scene view.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
