// Stand-in for the Unity engine's 2D physics: colliders, bodies, queries and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>
		/// Layer numbers come from this fixed list, not from the project settings as in Unity, so
		/// only these four names map to a layer and any other name gives -1.
		/// </summary>
		static readonly string[] names = { "Default", "Ground", "Object", "GUI" };

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
	}

	public struct RaycastHit2D
	{
		internal Collider2D hit;
		internal float fraction;
		internal Vector2 pointValue;
		public Vector2 point { get { return pointValue; } }
		public Collider2D collider { get { return hit; } }
		public Transform transform { get { return hit == null ? null : hit.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.hit != null; }
	}

	/// <summary>A collider keeps its shape in world space, rebuilt when its position, scale, offset or shape data change.</summary>
	public class Collider2D : Behaviour
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal int version;
		internal bool round, open;
		internal Vector2 centre;
		internal float rad;
		internal Vector2[][] world = new Vector2[0][];
		internal float minX, minY, maxX, maxY;
		internal Rigidbody2D body;
		int builtVersion = -1;
		float bx, by, bsx, bsy;
		Vector2 centerValue;

		public bool isTrigger { get; set; }
		/// <summary>The shape's offset from the object's position, in its local (scaled) space.</summary>
		public Vector2 center { get { return centerValue; } set { centerValue = value; version++; } }
		internal override void OnAttach() { Physics2D.colliders.Add(this); }
		internal override void OnDetach() { Physics2D.colliders.Remove(this); }

		internal bool Live { get { return !destroyed && enabled && go.activeInHierarchy; } }

		internal void Refresh()
		{
			Transform t = go.transform;
			Vector3 p = t.position, s = t.lossyScale;
			if (builtVersion == version && p.x == bx && p.y == by && s.x == bsx && s.y == bsy) return;
			builtVersion = version; bx = p.x; by = p.y; bsx = s.x; bsy = s.y;
			// The transform's rotation is not used, so shapes stay axis-aligned when the object
			// turns; in Unity a collider turns with its transform.
			Build(new Vector2(p.x + centerValue.x * s.x, p.y + centerValue.y * s.y), s.x, s.y);
		}

		internal virtual void Build(Vector2 p, float sx, float sy) { }

		internal void MapPaths(IList<Vector2[]> local, Vector2 p, float sx, float sy)
		{
			if (world.Length != local.Count) world = new Vector2[local.Count][];
			minX = minY = float.MaxValue;
			maxX = maxY = float.MinValue;
			for (int i = 0; i < local.Count; i++)
			{
				Vector2[] src = local[i];
				if (world[i] == null || world[i].Length != src.Length) world[i] = new Vector2[src.Length];
				for (int j = 0; j < src.Length; j++)
				{
					Vector2 w = new Vector2(p.x + src[j].x * sx, p.y + src[j].y * sy);
					world[i][j] = w;
					if (w.x < minX) minX = w.x;
					if (w.x > maxX) maxX = w.x;
					if (w.y < minY) minY = w.y;
					if (w.y > maxY) maxY = w.y;
				}
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 sizeValue = new Vector2(1, 1);
		public Vector2 size { get { return sizeValue; } set { sizeValue = value; version++; } }

		internal override void Build(Vector2 p, float sx, float sy)
		{
			float hx = System.Math.Abs(sizeValue.x * sx) / 2f, hy = System.Math.Abs(sizeValue.y * sy) / 2f;
			MapPaths(new[] { new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) } }, p, 1f, 1f);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		float radiusValue = 0.5f;
		public float radius { get { return radiusValue; } set { radiusValue = value; version++; } }

		internal override void Build(Vector2 p, float sx, float sy)
		{
			round = true;
			centre = p;
			rad = radiusValue * System.Math.Max(System.Math.Abs(sx), System.Math.Abs(sy));
			minX = p.x - rad; maxX = p.x + rad; minY = p.y - rad; maxY = p.y + rad;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		internal List<Vector2[]> paths = new List<Vector2[]>();

		public int pathCount
		{
			get { return paths.Count; }
			set
			{
				while (paths.Count < value) paths.Add(new Vector2[0]);
				if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
				version++;
			}
		}

		public void SetPath(int index, Vector2[] points) { paths[index] = (Vector2[])points.Clone(); version++; }

		internal override void Build(Vector2 p, float sx, float sy) { MapPaths(paths, p, sx, sy); }
	}

	public class EdgeCollider2D : Collider2D
	{
		internal Vector2[] pointsValue = new Vector2[0];
		public Vector2[] points { get { return (Vector2[])pointsValue.Clone(); } set { pointsValue = (Vector2[])value.Clone(); version++; } }

		internal override void Build(Vector2 p, float sx, float sy)
		{
			open = true;
			MapPaths(new[] { pointsValue }, p, sx, sy);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		internal override void OnAttach() { Physics2D.bodies.Add(this); }
		internal override void OnDetach() { Physics2D.bodies.Remove(this); }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float drag { get; set; }

		internal override void OnAttach() { Physics2D.bodies3D.Add(this); }
		internal override void OnDetach() { Physics2D.bodies3D.Remove(this); }
	}

	/// <summary>Queries see every live collider (triggers too) whose layer is in the mask; no mask means all layers.</summary>
	public static partial class Physics2D
	{
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static readonly List<Rigidbody> bodies3D = new List<Rigidbody>();
		/// <summary>
		/// The overloads without a mask use every layer here, while Unity's default is
		/// Physics2D.DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
		/// </summary>
		const int AllLayers = -1;

		internal static void Reset()
		{
			colliders.Clear();
			bodies.Clear();
			bodies3D.Clear();
			contacts.Clear();
		}

		static bool Usable(Collider2D c, int layerMask, float x0, float y0, float x1, float y1)
		{
			if (c.destroyed || !c.enabled || (layerMask & (1 << c.go.layer)) == 0) return false;
			c.Refresh();
			if (c.minX > x1 || c.maxX < x0 || c.minY > y1 || c.maxY < y0) return false;
			return c.go.activeInHierarchy;
		}

		/// <summary>Kind 0: point, 1: circle, 2: area; all matches, or only the first one.</summary>
		static List<Collider2D> Overlaps(int kind, Vector2 a, Vector2 b, float r, int layerMask, bool first)
		{
			List<Collider2D> found = new List<Collider2D>();
			float x0 = System.Math.Min(a.x, b.x) - r, x1 = System.Math.Max(a.x, b.x) + r;
			float y0 = System.Math.Min(a.y, b.y) - r, y1 = System.Math.Max(a.y, b.y) + r;
			foreach (Collider2D c in colliders)
			{
				if (!Usable(c, layerMask, x0, y0, x1, y1)) continue;
				bool hit = kind == 0 ? ContainsPoint(c, a) : kind == 1 ? TouchesCircle(c, a, r) : TouchesBox(c, x0, y0, x1, y1);
				if (!hit) continue;
				found.Add(c);
				if (first) break;
			}
			return found;
		}

		static Collider2D First(List<Collider2D> list) { return list.Count > 0 ? list[0] : null; }

		static List<RaycastHit2D> LineHits(Vector2 start, Vector2 end, int layerMask, bool first)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			float x0 = System.Math.Min(start.x, end.x), x1 = System.Math.Max(start.x, end.x);
			float y0 = System.Math.Min(start.y, end.y), y1 = System.Math.Max(start.y, end.y);
			foreach (Collider2D c in colliders)
			{
				if (!Usable(c, layerMask, x0, y0, x1, y1)) continue;
				float t = LineFraction(c, start, end);
				if (t < 0f) continue;
				RaycastHit2D h = new RaycastHit2D { hit = c, fraction = t, pointValue = Lerp(start, end, t) };
				int i = hits.Count;
				while (i > 0 && hits[i - 1].fraction > t) i--;
				if (first) { if (i == 0) { hits.Clear(); hits.Add(h); } }
				else hits.Insert(i, h);
			}
			return hits;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			List<RaycastHit2D> hits = LineHits(start, end, layerMask, true);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return LineHits(start, end, AllLayers, false).ToArray(); }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask) { return First(Overlaps(2, pointA, pointB, 0f, layerMask, true)); }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return OverlapAreaAll(pointA, pointB, AllLayers); }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask) { return Overlaps(2, pointA, pointB, 0f, layerMask, false).ToArray(); }
		public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, AllLayers); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) { return First(Overlaps(1, point, point, radius, layerMask, true)); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, AllLayers); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) { return Overlaps(1, point, point, radius, layerMask, false).ToArray(); }
		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, AllLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return First(Overlaps(0, point, point, 0f, layerMask, true)); }
		public static Collider2D[] OverlapPointAll(Vector2 point) { return Overlaps(0, point, point, 0f, AllLayers, false).ToArray(); }
	}
}
