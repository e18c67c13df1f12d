// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 61 }

	public class Object
	{
		string _name = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T && !c.destroyed) return (T)(Object)c;
			}
			return null;
		}

		public static Object Instantiate(Object original)
		{
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : (GameObject)original;
			GameObject clone = Engine.Clone(src, src.transform.position, out Dictionary<Object, Object> map);
			return comp != null ? map[comp] : clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : (GameObject)original;
			// The rotation argument is ignored here, unlike Unity, which gives the clone that
			// rotation.
			GameObject clone = Engine.Clone(src, position, out Dictionary<Object, Object> map);
			return comp != null ? map[comp] : clone;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool inScene;
		internal bool keepOnLoad;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			components.Add(t);
			inScene = !Engine.makingPrefab;
			if (inScene) Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag that
		/// is not defined.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		/// <summary>
		/// This stub stores any layer number, unlike Unity, which accepts only 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!inScene || destroyed) return false;
				for (Transform t = transform; t != null; t = t.parentValue)
					if (!t.go.activeSelfValue) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Engine.Sync(this);
		}

		public bool CompareTag(string tag) { return _tag == tag; }

		public T AddComponent<T>() where T : Component
		{
			T c = (T)System.Activator.CreateInstance(typeof(T), true);
			c.go = this;
			components.Add(c);
			if (inScene) Engine.Attach(c);
			Engine.Sync(this, false);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed) list.Add((T)c);
			return list.ToArray();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true); }
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, false); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, true); }

		internal void SendMessageUpwards(string methodName, object value, bool hasValue)
		{
			for (Transform t = transform; t != null; t = t.parentValue)
				Engine.Send(t.go, methodName, value, hasValue);
		}

		public static GameObject Find(string name)
		{
			// This stub compares the whole name, so a '/' is no hierarchy path, unlike Unity's
			// Find.
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, unlike Unity, which throws a
			// UnityException.
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (go.CompareTag(tag) && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool enabledNotified;
		internal bool started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public bool CompareTag(string tag) { return go.CompareTag(tag); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		public void SendMessage(string methodName) { Engine.Send(go, methodName, null, false); }
		public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName, null, false); }

		/// <summary>Called when the component joins or leaves the running scene.</summary>
		internal virtual void OnAttach() { }
		internal virtual void OnDetach() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go != null) Engine.Sync(go, false);
			}
		}

		internal void SetEnabledQuietly(bool value) { _enabled = value; }
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waiting;
		internal float resumeAt;
		internal int yieldFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal System.Action updateCall;
		internal System.Action fixedUpdateCall;
		internal bool callsResolved;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		/// <summary>Starts the named coroutine method with one argument; StopCoroutine(methodName) stops it.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			int n = Engine.coroutines.Count;
			Engine.Call(this, methodName, value, true);
			return n < Engine.coroutines.Count ? Engine.coroutines[n] : null;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

		public void CancelInvoke(string methodName)
		{
			Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		}
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}

	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute { }

	public abstract class PropertyAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
