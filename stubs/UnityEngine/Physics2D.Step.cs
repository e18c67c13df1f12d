// Stand-in for the Unity engine's 2D physics: the fixed step (bodies, contacts) and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		internal class Contact
		{
			internal Collider2D a, b;
			internal Rigidbody2D bodyA, bodyB;
		}

		internal static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		const float Gravity = 9.81f;
		const float MarchStep = 0.05f;
		/// <summary>The friction of the engine's default material.</summary>
		const float Friction = 0.4f;
		static readonly Vector2[] axes =
		{
			new Vector2(0, 1), new Vector2(0, -1), new Vector2(1, 0), new Vector2(-1, 0),
			new Vector2(0.7071068f, 0.7071068f), new Vector2(-0.7071068f, 0.7071068f),
			new Vector2(0.7071068f, -0.7071068f), new Vector2(-0.7071068f, -0.7071068f)
		};

		/// <summary>The Rigidbody2D a collider moves with: on its object or the nearest parent.</summary>
		internal static Rigidbody2D BodyOf(Collider2D c)
		{
			for (Transform t = c.go.transform; t != null; t = t.parentValue)
			{
				Rigidbody2D rb = t.go.GetComponent<Rigidbody2D>();
				if (rb != null) return rb;
			}
			return null;
		}

		/// <summary>
		/// A kinematic body is left out here, so its velocity never moves it; in Unity a kinematic
		/// Rigidbody2D still moves by its velocity and only ignores gravity and contact pushes.
		/// </summary>
		static bool Moving(Rigidbody2D rb) { return rb != null && !rb.destroyed && !rb.isKinematic && rb.go.activeInHierarchy; }

		static void Move(Component c, Vector2 d)
		{
			Transform t = c.go.transform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
		}

		internal static void Simulate(float dt)
		{
			// 3D bodies here only drift by their velocity, damped by drag; in Unity a Rigidbody
			// also falls under gravity by default and collides with other colliders.
			foreach (Rigidbody rb in bodies3D.ToArray())
			{
				if (rb.destroyed || !rb.go.activeInHierarchy) continue;
				rb.velocity = rb.velocity * System.Math.Max(0f, 1f - rb.drag * dt);
				rb.transform.position = rb.transform.position + rb.velocity * dt;
			}
			List<Collider2D> live = new List<Collider2D>();
			foreach (Collider2D c in colliders)
			{
				c.body = null;
				if (!c.Live) continue;
				c.body = BodyOf(c);
				live.Add(c);
			}
			Rigidbody2D[] moving = bodies.FindAll(Moving).ToArray();
			foreach (Rigidbody2D rb in moving)
			{
				Vector2 v = rb.velocity;
				v.y -= Gravity * rb.gravityScale * dt;
				rb.velocity = v;
				Move(rb, Mul(v, dt));
			}
			foreach (Collider2D c in live) c.Refresh();
			foreach (Rigidbody2D rb in moving)
				if (Moving(rb)) Resolve(rb, live);
			Triggers(live);
		}

		/// <summary>Pushes each solid collider of the body out of other solid colliders, the deepest contact first.</summary>
		static void Resolve(Rigidbody2D rb, List<Collider2D> live)
		{
			foreach (Collider2D c in live)
			{
				if (c.body != rb || c.isTrigger) continue;
				for (int iteration = 0; iteration < 8; iteration++)
				{
					Collider2D worst = null;
					Vector2 push = Vector2.zero;
					float depth = Slop;
					foreach (Collider2D o in live)
					{
						// Two colliders on the same layer never push each other here, while
						// Unity's default layer collision matrix lets every layer collide with
						// itself.
						if (o.isTrigger || o.body == rb || o.go.layer == c.go.layer) continue;
						if (c.minX > o.maxX || c.maxX < o.minX || c.minY > o.maxY || c.maxY < o.minY) continue;
						Vector2 p = Push(c, o, rb.velocity);
						float l = p.magnitude;
						if (l > depth) { depth = l; push = p; worst = o; }
					}
					if (worst == null) break;
					// Solid contacts here only move bodies and change their velocity. No
					// OnCollisionEnter2D, Stay or Exit messages are sent and no body turns, unlike
					// Unity.
					Apply(rb, worst.body, push, depth);
					foreach (Collider2D m in live)
						if (m.body == rb || (m.body == worst.body && m.body != null)) m.Refresh();
				}
			}
		}

		static void Apply(Rigidbody2D rb, Rigidbody2D other, Vector2 push, float depth)
		{
			Vector2 n = Mul(push, 1f / depth);
			float share = 1f;
			if (Moving(other))
			{
				float ia = 1f / System.Math.Max(rb.mass, 1e-6f), ib = 1f / System.Math.Max(other.mass, 1e-6f);
				share = ia / (ia + ib);
				Move(other, Mul(push, share - 1f));
				Vector2 vo = other.velocity;
				float into = Dot(vo, n);
				if (into > 0f) other.velocity = Add(vo, Mul(n, -into));
			}
			Move(rb, Mul(push, share));
			Vector2 v = rb.velocity;
			float along = Dot(v, n);
			if (along >= 0f) return;
			// The contact stops the speed into the surface; where it carries the body (a floor-like contact),
			// friction takes up to 0.4 of that from the speed along it. Steep contacts let the body slide.
			v = Add(v, Mul(n, -along));
			Vector2 tangent = new Vector2(-n.y, n.x);
			float slide = Dot(v, tangent), loss = n.y < 0.7f ? 0f : System.Math.Min(System.Math.Abs(slide), -along * Friction);
			rb.velocity = Add(v, Mul(tangent, slide > 0f ? -loss : loss));
		}

		/// <summary>The shortest move that takes shape a out of shape b, or zero.</summary>
		static Vector2 Push(Collider2D a, Collider2D b, Vector2 velocity)
		{
			if (a.round) return PushCircle(a.centre, a.rad, b, velocity);
			if (b.round) return Mul(PushCircle(b.centre, b.rad, a, Mul(velocity, -1f)), -1f);
			return PushPolygon(a, b);
		}

		static Vector2 PushCircle(Vector2 c, float r, Collider2D b, Vector2 velocity)
		{
			if (b.round)
			{
				Vector2 d = c - b.centre;
				float len = d.magnitude, pen = r + b.rad - len;
				if (pen <= Slop) return Vector2.zero;
				return len < 1e-6f ? new Vector2(0, pen) : Mul(d, pen / len);
			}
			Vector2 q, seg;
			float dist = Nearest(b, c, out q, out seg);
			bool inside = Inside(b, c);
			if (!inside && dist >= r - Slop) return Vector2.zero;
			Vector2 n;
			if (dist > 1e-6f) n = Mul(c - q, inside ? -1f / dist : 1f / dist);
			else
			{
				float sl = seg.magnitude;
				n = sl > 0f ? new Vector2(-seg.y / sl, seg.x / sl) : new Vector2(0, 1);
				if (b.open ? Dot(n, velocity) > 0f : Inside(b, Add(c, Mul(n, 1e-3f)))) n = Mul(n, -1f);
			}
			return Mul(n, inside ? dist + r : r - dist);
		}

		/// <summary>Searches the axis directions and a's edge normals for the shortest move that ends the overlap.</summary>
		static Vector2 PushPolygon(Collider2D a, Collider2D b)
		{
			if (!Penetrates(a, Vector2.zero, b)) return Vector2.zero;
			List<Vector2> dirs = new List<Vector2>(axes);
			foreach (Vector2[] path in a.world)
				for (int i = 0; i < Segments(a, path); i++)
				{
					Vector2 e = path[(i + 1) % path.Length] - path[i];
					float l = e.magnitude;
					if (l == 0f) continue;
					Vector2 n = new Vector2(-e.y / l, e.x / l);
					AddDirection(dirs, n);
					AddDirection(dirs, Mul(n, -1f));
				}
			float best = (a.maxX - a.minX) + (a.maxY - a.minY) + (b.maxX - b.minX) + (b.maxY - b.minY) + MarchStep;
			Vector2 bestDir = Vector2.zero;
			foreach (Vector2 n in dirs)
			{
				float lo = 0f;
				for (float d = MarchStep; d < best + MarchStep; d += MarchStep)
				{
					if (Penetrates(a, Mul(n, d), b)) { lo = d; continue; }
					float hi = d;
					for (int k = 0; k < 10; k++)
					{
						float mid = (lo + hi) / 2f;
						if (Penetrates(a, Mul(n, mid), b)) lo = mid; else hi = mid;
					}
					if (hi < best) { best = hi; bestDir = n; }
					break;
				}
			}
			return Mul(bestDir, best);
		}

		static void AddDirection(List<Vector2> dirs, Vector2 n)
		{
			foreach (Vector2 d in dirs)
				if (Dot(d, n) > 0.999f) return;
			dirs.Add(n);
		}

		/// <summary>Finds trigger overlaps (one side with a body, not within one hierarchy) and sends enter, stay and exit.</summary>
		static void Triggers(List<Collider2D> live)
		{
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			List<Contact> order = new List<Contact>();
			foreach (Collider2D t in live)
			{
				if (!t.isTrigger) continue;
				foreach (Collider2D o in live)
				{
					if (o == t || (o.isTrigger && o.id < t.id) || (t.body == null && o.body == null)) continue;
					if (t.minX > o.maxX || t.maxX < o.minX || t.minY > o.maxY || t.maxY < o.minY) continue;
					if (t.go.transform.root == o.go.transform.root || !Touch(t, o)) continue;
					Collider2D a = t.id < o.id ? t : o, b = a == t ? o : t;
					Contact k = new Contact { a = a, b = b, bodyA = a.body, bodyB = b.body };
					now[((long)a.id << 32) | (uint)b.id] = k;
					order.Add(k);
				}
			}
			Dictionary<long, Contact> before = contacts;
			contacts = now;
			foreach (Contact k in order)
				Notify(before.ContainsKey(((long)k.a.id << 32) | (uint)k.b.id) ? "OnTriggerStay2D" : "OnTriggerEnter2D", k);
			foreach (KeyValuePair<long, Contact> e in before)
				if (!now.ContainsKey(e.Key)) Notify("OnTriggerExit2D", e.Value);
		}

		static void Notify(string message, Contact k)
		{
			Deliver(message, k.a, k.bodyA, k.b);
			Deliver(message, k.b, k.bodyB, k.a);
		}

		static void Deliver(string message, Collider2D self, Rigidbody2D body, Collider2D other)
		{
			GameObject go = self.go;
			if (go.activeInHierarchy) Engine.Send(go, message, other, true);
			if (body != null && body.go != go && body.go.activeInHierarchy) Engine.Send(body.go, message, other, true);
		}
	}
}
