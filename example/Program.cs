/*
 * Drives the game from a text script: Main boots the host, then feeds each input line to Game.Do
 * until input ends or the game quits. Boot resets EngineHost, registers the prefab and scene
 * builders and loads scene 0. Each command then moves the simulation on by whole 1/60 s frames, so
 * scripts see its effects in the next frame. Input is built as touch and mouse state in screen
 * space, turned from world coordinates through the main camera. The set, add and show commands
 * work through reflection. A failing command prints its error without stopping the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// The host: starts the game as the player would (scene 0), runs frames of 1/60 s and carries out
	/// typed commands, one a line, from standard input or from the file named as its argument.
	/// </summary>
	public static class Game
	{
		/// <summary>
		/// Every frame advances time by exactly this step, so 60 frames make one second.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		public static void Boot()
		{
			// Registration must come before LoadScene, which builds scene 0 from the registered
			// builders. The final frame lets the menu's scripts start before the first command.
			EngineHost.Reset();
			EngineHost.SetScreen(3072, 1920, 320);
			Prefabs.Register();
			Scenes.Register();
			EngineHost.LoadScene(0);
			Frames(1);
		}

		public static void Frames(int count)
		{
			// The loop stops early once quit is requested, so a long wait after quit runs nothing.
			// A zero or negative count runs no frame.
			for (int i = 0; i < count && !EngineHost.QuitRequested; i++) EngineHost.Frame(FrameTime);
		}

		/// <summary>
		/// Seconds are rounded to whole frames: 0.5 s is 30 frames, while 0.005 s rounds to 0 and
		/// runs none.
		/// </summary>
		public static void Wait(float seconds) { Frames((int)Math.Round(seconds / FrameTime)); }

		static GameObject Named(string name)
		{
			// GameObject.Find is tried first, with the host's scene list as the fallback. On
			// either path the first object with the name wins.
			GameObject go = GameObject.Find(name) ?? EngineHost.SceneObjects.FirstOrDefault(o => o.name == name);
			if (go == null) throw new ArgumentException("no object named " + name);
			return go;
		}

		/// <summary>
		/// Invariant culture keeps a decimal point working under any system locale. Text that is
		/// not a number throws, and Main reports it.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static Vector3 ToScreen(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

		/// <summary>A tap on a world point: a touch begins there this frame and ends the next.</summary>
		public static void Tap(float x, float y)
		{
			// Both touch phases use the same screen point with zero movement, one frame apart.
			Vector3 p = ToScreen(x, y);
			EngineHost.SetTouch(p, Vector2.zero, TouchPhase.Began);
			Frames(1);
			EngineHost.SetTouch(p, Vector2.zero, TouchPhase.Ended);
			Frames(1);
		}

		/// <summary>A drag between world points: a touch and the mouse button held along the way.</summary>
		public static void Drag(float x1, float y1, float x2, float y2)
		{
			// Eleven samples, i from 0 to 10, split the path into tenths. The first is Began with
			// zero delta; the rest are Moved with a delta of one tenth of the path, such as 20
			// pixels each for a 200-pixel drag. The release adds a twelfth frame.
			Vector3 a = ToScreen(x1, y1), b = ToScreen(x2, y2);
			const int steps = 10;
			Vector3 last = a;
			for (int i = 0; i <= steps; i++)
			{
				Vector3 p = a + (b - a) * ((float)i / steps);
				EngineHost.SetTouch(p, p - last, i == 0 ? TouchPhase.Began : TouchPhase.Moved);
				EngineHost.SetMouse(p, true);
				last = p;
				Frames(1);
			}
			EngineHost.SetTouch(b, Vector2.zero, TouchPhase.Ended);
			EngineHost.SetMouse(b, false);
			Frames(1);
		}

		/// <summary>Carries out one command; false once the game has quit.</summary>
		public static bool Do(string line)
		{
			// Splitting with empty entries removed tolerates repeated spaces between words. Blank
			// lines and lines starting with # are skipped and keep the run going.
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return true;
			switch (w[0])
			{
				case "click":
					// A click reaches the UI during a frame, after the scripts of a scene just loaded have started.
					Frames(1);
					// A refused click is reported rather than thrown. The second frame lets the
					// click's effects run before the next command.
					if (!UICamera.Click(Named(w[1]))) EngineHost.Output("Click refused: " + w[1]);
					Frames(1);
					break;
				case "type":
					// The text is everything after "type", one space, the name and one more space,
					// hence the offset of 6 plus the name's length. For "type Player_name Ann Lee"
					// that is 17, which leaves "Ann Lee" with its inner spaces intact. The offset
					// counts exactly one space at each gap, and a line with nothing after the name
					// sets an empty value.
					Named(w[1]).GetComponent<UIInput>().value = line.Trim().Length > 6 + w[1].Length ? line.Trim().Substring(6 + w[1].Length) : string.Empty;
					Frames(1);
					break;
				case "tap":
					float x, y;
					// Exactly two numbers tap that world point. Anything else is taken as an
					// object name, spaces allowed, and tapped at the point Seen gives, so both
					// "tap 1.5 -2" and "tap Exit" work.
					if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) Tap(x, y);
					else { Vector3 p = Seen(Named(Rest(w))); Tap(p.x, p.y); }
					break;
				case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
				case "key":
					// The key name must match a KeyCode member exactly, or Enum.Parse throws.
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
					Frames(1);
					break;
				case "wait": Wait(F(w[1])); break;
				case "load":
					Application.LoadLevel(int.Parse(w[1]));
					Frames(1);
					break;
				case "set":
					// "set NAME active true" switches the object on or off. Any other second word
					// is a Component.member path, and the value is the rest of the line joined
					// with single spaces; the object name itself cannot contain spaces here.
					if (w[2] == "active") Named(w[1]).SetActive(bool.Parse(w[3]));
					else SetMember(Named(w[1]), w[2], string.Join(" ", w.Skip(3)));
					Frames(1);
					break;
				case "add":
					// Unlike Named, only GameObject.Find is used here, and a missing object is
					// created under that name instead of being reported.
					GameObject target = GameObject.Find(w[1]) ?? new GameObject(w[1]);
					// The generic AddComponent is built by reflection for the runtime type,
					// because the type is only known from text.
					typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(FindType(w[2])).Invoke(target, null);
					Frames(1);
					break;
				case "pause":
					EngineHost.ApplicationPause(bool.Parse(w[1]));
					Frames(1);
					break;
				case "show":
					// With a name, this describes that object; without one, it describes the whole
					// scene.
					EngineHost.Output(w.Length > 1 ? Describe(Named(Rest(w))) : Describe());
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					EngineHost.Output("Unknown command: " + w[0]);
					break;
			}
			// Do returns false once EngineHost reports a quit request, which ends Main's loop.
			return !EngineHost.QuitRequested;
		}

		/// <summary>Where an object shows: the centre of its collider, else its position.</summary>
		static Vector3 Seen(GameObject go)
		{
			Collider2D c = go.GetComponent<Collider2D>();
			Vector3 p = go.transform.position, s = go.transform.localScale;
			// The collider's centre offset is scaled by the object's own scale and added to its
			// world position: at (2, 1) with centre (0, 0.15) and scale 1, this gives (2, 1.15).
			// Rotation and parent scale are not applied, and z is set to 0.
			return c == null ? p : new Vector3(p.x + c.center.x * s.x, p.y + c.center.y * s.y, 0);
		}

		static string Rest(string[] w) { return string.Join(" ", w.Skip(1)); }

		/// <summary>
		/// The game assembly is searched before the engine's, and Assembly.GetType needs the full
		/// name, including any namespace. An unknown name throws.
		/// </summary>
		static Type FindType(string name)
		{
			foreach (Assembly a in new[] { typeof(GameDataManager).Assembly, typeof(GameObject).Assembly })
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			throw new ArgumentException("no component type " + name);
		}

		/// <summary>The inspector: sets a field or property of one of the object's components from text.</summary>
		static void SetMember(GameObject go, string path, string value)
		{
			// The path is Component.member with the component's short type name, as in
			// Trap.trapType. The first matching component wins, First throws when none matches,
			// and any part after the second is ignored. A missing member leaves both lookups null,
			// and reading the property type then throws.
			string[] p = path.Split('.');
			Component c = go.GetComponents<Component>().First(x => x.GetType().Name == p[0]);
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo f = c.GetType().GetField(p[1], all);
			PropertyInfo prop = f == null ? c.GetType().GetProperty(p[1], all) : null;
			Type type = f != null ? f.FieldType : prop.PropertyType;
			// Enums parse by member name, as in "set Trap Trap.trapType TRAP_SAW". Other types go
			// through Convert.ChangeType with invariant culture, so only convertible types such as
			// numbers, bools and strings can be set.
			object v = type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(c, v); else prop.SetValue(c, v);
		}

		static string Describe()
		{
			List<string> lines = new List<string> { "Scene " + Application.loadedLevel + ", time " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + ", time scale " + Time.timeScale };
			// Because && binds tighter than ||, an object is listed when it is active and either
			// carries a script whose type name starts with GUI_window_ or is named Win_Form or
			// Pause_panel.
			string[] windows = EngineHost.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponents<MonoBehaviour>().Any(m => m.GetType().Name.StartsWith("GUI_window_")) || o.name == "Win_Form" && o.activeInHierarchy || o.name == "Pause_panel" && o.activeInHierarchy).Select(o => o.name).ToArray();
			lines.Add("Windows: " + string.Join(", ", windows));
			foreach (GameObject o in EngineHost.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<UILabel>() != null))
				lines.Add(Label(o, o.GetComponent<UILabel>().text));
			foreach (GameObject o in EngineHost.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<TextMesh>() != null))
				lines.Add(Label(o, o.GetComponent<TextMesh>().text));
			// Walkers are listed whether active or not, with position to two decimals and "dead"
			// added when _isDead is set.
			foreach (GameObject o in EngineHost.SceneObjects.Where(o => o.GetComponent<LimpichController>() != null))
			{
				LimpichController l = o.GetComponent<LimpichController>();
				Vector3 p = o.transform.position;
				lines.Add(string.Format(CultureInfo.InvariantCulture, "Walker {0} at ({1:F2}, {2:F2}) tag {3} ability {4}{5}", o.name, p.x, p.y, o.tag, l._whotToDo, l._isDead ? " dead" : ""));
			}
			return string.Join(Environment.NewLine, lines);
		}

		static string Label(GameObject o, string text)
		{
			// The parent's name comes before the label's own when there is a parent, giving lines
			// like "Label CheckWin/Rescued: 0".
			return "Label " + (o.transform.parent != null ? o.transform.parent.name + "/" : "") + o.name + ": " + text;
		}

		static string Describe(GameObject go)
		{
			// Only public instance fields and readable, non-indexed properties are printed, and
			// only direct children are named, not deeper descendants.
			List<string> lines = new List<string> { go.name + (go.activeInHierarchy ? "" : " (inactive)") + " at " + go.transform.position + " tag " + go.tag };
			foreach (Component c in go.GetComponents<Component>())
			{
				lines.Add("  " + c.GetType().Name);
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					lines.Add("    " + f.Name + " = " + f.GetValue(c));
				// Own properties of the component and its stand-in bases, not the engine's Object and Component members.
				foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (p.CanRead && p.GetIndexParameters().Length == 0 && !p.DeclaringType.IsAssignableFrom(typeof(MonoBehaviour)))
						lines.Add("    " + p.Name + " = " + p.GetValue(c));
			}
			foreach (Transform child in go.transform) lines.Add("  child " + child.name);
			return string.Join(Environment.NewLine, lines);
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			// A path argument reads commands from that file; with no argument they come from
			// standard input.
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Game.Boot();
			string line;
			while ((line = input.ReadLine()) != null)
			{
				// An exception from one command is printed and the next line still runs. Only a
				// false return from Do, meaning quit, or the end of input stops the loop.
				try { if (!Game.Do(line)) break; }
				catch (Exception e) { EngineHost.Output("Error: " + e.Message); }
			}
		}
	}
}
