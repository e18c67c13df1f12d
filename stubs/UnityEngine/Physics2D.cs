// Stand-in for the Unity engine's 2D physics: colliders, bodies, queries and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "Ground", "Object", "GUI" };

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit2D
	{
		internal Collider2D hit;
		public Collider2D collider { get { return hit; } }
		public Transform transform { get { return hit == null ? null : hit.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.hit != null; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		internal override void OnAttach() { Physics2D.colliders.Add(this); }
		internal override void OnDetach() { Physics2D.colliders.Remove(this); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1, 1);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	public class PolygonCollider2D : Collider2D
	{
		internal List<Vector2[]> paths = new List<Vector2[]>();

		public int pathCount
		{
			get { return paths.Count; }
			set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); }
		}

		public void SetPath(int index, Vector2[] points) { paths[index] = (Vector2[])points.Clone(); }
	}

	public class EdgeCollider2D : Collider2D
	{
		internal Vector2[] pointsValue = new Vector2[0];
		public Vector2[] points { get { return (Vector2[])pointsValue.Clone(); } set { pointsValue = (Vector2[])value.Clone(); } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float drag { get; set; }
	}

	public static class Physics2D
	{
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();

		internal static void Reset() { colliders.Clear(); }
		internal static void Simulate(float dt) { }

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return new RaycastHit2D(); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return new RaycastHit2D[0]; }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask) { return null; }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return new Collider2D[0]; }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask) { return new Collider2D[0]; }
		public static Collider2D OverlapCircle(Vector2 point, float radius) { return null; }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) { return null; }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return new Collider2D[0]; }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) { return new Collider2D[0]; }
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return null; }
		public static Collider2D[] OverlapPointAll(Vector2 point) { return new Collider2D[0]; }
	}
}
