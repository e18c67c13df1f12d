// Stand-in for the Unity engine's built-in components: renderers, text mesh, camera, audio, animator,
// legacy animation and particles. Drawing and sound are state only; each sound that plays is reported.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
	}

	/// <summary>Orthographic camera; screen points map onto the view of orthographicSize around its position.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// Camera rotation and viewport rect are ignored here; Unity applies both.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x / Screen.width - 0.5f) * 2f * HalfWidth,
				p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(((position.x - p.x) / (2f * HalfWidth) + 0.5f) * Screen.width,
				((position.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height, position.z - p.z);
		}

		/// <summary>Each frame every camera hands its image to OnRenderImage of its scripts.</summary>
		internal static void RenderAll()
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				Camera cam = go.GetComponent<Camera>();
				if (cam == null || !cam.enabledNotified) continue;
				RenderTexture source = new RenderTexture { frame = Engine.frame, w = Screen.width, h = Screen.height };
				RenderTexture destination = new RenderTexture { w = Screen.width, h = Screen.height };
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && c.enabledNotified) Engine.CallArgs(c, "OnRenderImage", new object[] { source, destination });
				cam.lastImage = destination;
			}
		}

		internal RenderTexture lastImage;
	}

	public class AudioSource : Behaviour
	{
		internal bool playing;

		public AudioClip clip { get; set; }

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			Report(clip);
		}

		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Report(clip); }
		/// <summary>
		/// volumeScale is ignored; Unity scales the clip's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }

		static void Report(AudioClip clip)
		{
			EngineHost.SoundsPlayed.Add(clip.name);
			EngineHost.Output("Sound: " + clip.name);
		}
	}

	internal class AnimationEventInfo
	{
		internal string parameter;
		internal bool value;
		internal float delay;
		internal string message;
	}

	public class Animator : Behaviour
	{
		class Pending { internal Animator animator; internal AnimationEventInfo info; internal float at; }

		static readonly List<Pending> pending = new List<Pending>();
		Dictionary<string, bool> parameters = new Dictionary<string, bool>();
		internal List<AnimationEventInfo> events = new List<AnimationEventInfo>();
		internal string state;

		public float speed { get; set; } = 1f;

		public bool GetBool(string name) { bool v; return parameters.TryGetValue(name, out v) && v; }

		public void SetBool(string name, bool value)
		{
			if (GetBool(name) == value) return;
			parameters[name] = value;
			pending.RemoveAll(p => p.animator == this && p.info.parameter == name);
			foreach (AnimationEventInfo e in events)
				if (e.parameter == name && e.value == value)
					pending.Add(new Pending { animator = this, info = e, at = Time.time + e.delay });
		}

		/// <summary>
		/// Only records the name; Unity switches the controller to that state and plays its
		/// animation.
		/// </summary>
		public void Play(string stateName) { state = stateName; }

		internal static void Tick()
		{
			foreach (Pending p in pending.ToArray())
			{
				if (p.animator.destroyed) { pending.Remove(p); continue; }
				if (Time.time < p.at || !p.animator.enabledNotified) continue;
				pending.Remove(p);
				Engine.Send(p.animator.gameObject, p.info.message, null, false);
			}
		}

		internal static void Reset() { pending.Clear(); }
	}

	public class Animation : Behaviour
	{
		internal int timesPlayed;
		/// <summary>
		/// Only counts calls and always returns true; Unity plays the default clip and returns
		/// false when there is none.
		/// </summary>
		public bool Play() { timesPlayed++; return true; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
}
