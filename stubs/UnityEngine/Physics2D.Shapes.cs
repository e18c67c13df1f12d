// Stand-in for the Unity engine's 2D physics: the geometry of collider shapes (points, circles, boxes, segments).
namespace UnityEngine
{
	public static partial class Physics2D
	{
		const float Slop = 1e-4f;

		static Vector2 Add(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		static Vector2 Mul(Vector2 a, float s) { return new Vector2(a.x * s, a.y * s); }
		static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		static float Orient(Vector2 a, Vector2 b, Vector2 p) { return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x); }
		static int Segments(Collider2D c, Vector2[] path) { return c.open ? path.Length - 1 : (path.Length > 1 ? path.Length : 0); }

		static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			float dx = b.x - a.x, dy = b.y - a.y, l = dx * dx + dy * dy;
			float t = l > 0f ? ((p.x - a.x) * dx + (p.y - a.y) * dy) / l : 0f;
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return new Vector2(a.x + t * dx, a.y + t * dy);
		}

		/// <summary>Distance from p to the nearest point q of the collider's outline; seg is the direction of that segment.</summary>
		static float Nearest(Collider2D c, Vector2 p, out Vector2 q, out Vector2 seg)
		{
			float best = float.MaxValue;
			q = p;
			seg = new Vector2(1, 0);
			foreach (Vector2[] path in c.world)
			{
				int n = Segments(c, path);
				if (path.Length == 1) n = 1;
				for (int i = 0; i < n; i++)
				{
					Vector2 a = path[i], b = path[(i + 1) % path.Length];
					Vector2 x = ClosestOnSegment(a, b, p);
					float d = (x.x - p.x) * (x.x - p.x) + (x.y - p.y) * (x.y - p.y);
					if (d < best) { best = d; q = x; seg = b - a; }
				}
			}
			return (float)System.Math.Sqrt(best);
		}

		static bool InsidePath(Vector2[] path, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
			{
				Vector2 a = path[i], b = path[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}

		/// <summary>Inside any closed path (even-odd per path); an edge collider has no inside.</summary>
		static bool Inside(Collider2D c, Vector2 p)
		{
			if (c.open) return false;
			if (p.x < c.minX || p.x > c.maxX || p.y < c.minY || p.y > c.maxY) return false;
			foreach (Vector2[] path in c.world)
				if (path.Length > 2 && InsidePath(path, p)) return true;
			return false;
		}

		static bool InsideDeep(Collider2D c, Vector2 p)
		{
			Vector2 q, seg;
			return Inside(c, p) && Nearest(c, p, out q, out seg) > Slop;
		}

		internal static bool ContainsPoint(Collider2D c, Vector2 p)
		{
			if (c.round) return (p.x - c.centre.x) * (p.x - c.centre.x) + (p.y - c.centre.y) * (p.y - c.centre.y) <= c.rad * c.rad;
			if (c.open) return false;
			Vector2 q, seg;
			return Inside(c, p) || Nearest(c, p, out q, out seg) < 1e-5f;
		}

		internal static bool TouchesCircle(Collider2D c, Vector2 p, float r)
		{
			if (c.round) return (p - c.centre).magnitude <= c.rad + r;
			Vector2 q, seg;
			return Inside(c, p) || Nearest(c, p, out q, out seg) <= r;
		}

		internal static bool TouchesBox(Collider2D c, float x0, float y0, float x1, float y1)
		{
			if (c.round)
			{
				float cx = System.Math.Max(x0, System.Math.Min(x1, c.centre.x)), cy = System.Math.Max(y0, System.Math.Min(y1, c.centre.y));
				return (cx - c.centre.x) * (cx - c.centre.x) + (cy - c.centre.y) * (cy - c.centre.y) <= c.rad * c.rad;
			}
			foreach (Vector2[] path in c.world)
			{
				if (path.Length == 1 && SegmentHitsBox(path[0], path[0], x0, y0, x1, y1)) return true;
				int n = Segments(c, path);
				for (int i = 0; i < n; i++)
					if (SegmentHitsBox(path[i], path[(i + 1) % path.Length], x0, y0, x1, y1)) return true;
			}
			return Inside(c, new Vector2(x0, y0));
		}

		static bool SegmentHitsBox(Vector2 a, Vector2 b, float x0, float y0, float x1, float y1)
		{
			float t0 = 0f, t1 = 1f, dx = b.x - a.x, dy = b.y - a.y;
			return Clip(-dx, a.x - x0, ref t0, ref t1) && Clip(dx, x1 - a.x, ref t0, ref t1)
				&& Clip(-dy, a.y - y0, ref t0, ref t1) && Clip(dy, y1 - a.y, ref t0, ref t1);
		}

		static bool Clip(float p, float q, ref float t0, ref float t1)
		{
			if (p == 0f) return q >= 0f;
			float r = q / p;
			if (p < 0f) { if (r > t1) return false; if (r > t0) t0 = r; }
			else { if (r < t0) return false; if (r < t1) t1 = r; }
			return true;
		}

		/// <summary>Fraction along a-b where the segment first meets the collider (0 when a is inside), or -1.</summary>
		internal static float LineFraction(Collider2D c, Vector2 a, Vector2 b)
		{
			if (c.round)
			{
				Vector2 d = b - a, f = a - c.centre;
				float qa = Dot(d, d), qb = 2f * Dot(f, d), qc = Dot(f, f) - c.rad * c.rad;
				if (qc <= 0f) return 0f;
				float disc = qb * qb - 4f * qa * qc;
				if (qa == 0f || disc < 0f) return -1f;
				float t = (-qb - (float)System.Math.Sqrt(disc)) / (2f * qa);
				return t >= 0f && t <= 1f ? t : -1f;
			}
			if (Inside(c, a)) return 0f;
			float best = -1f;
			foreach (Vector2[] path in c.world)
			{
				int n = Segments(c, path);
				for (int i = 0; i < n; i++)
				{
					float t = SegmentFraction(a, b, path[i], path[(i + 1) % path.Length]);
					if (t >= 0f && (best < 0f || t < best)) best = t;
				}
			}
			return best;
		}

		static float SegmentFraction(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			Vector2 r = b - a, s = d - c, ca = c - a;
			float den = r.x * s.y - r.y * s.x;
			if (den == 0f)
			{
				float rr = Dot(r, r);
				if (Orient(a, b, c) != 0f || rr == 0f) return -1f;
				float tc = Dot(ca, r) / rr, td = Dot(d - a, r) / rr;
				float lo = System.Math.Max(0f, System.Math.Min(tc, td)), hi = System.Math.Min(1f, System.Math.Max(tc, td));
				return lo <= hi ? lo : -1f;
			}
			float t = (ca.x * s.y - ca.y * s.x) / den, u = (ca.x * r.y - ca.y * r.x) / den;
			return t >= 0f && t <= 1f && u >= 0f && u <= 1f ? t : -1f;
		}

		/// <summary>Segments meet, touching included; collinear ones when their spans overlap.</summary>
		static bool SegmentsMeet(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Orient(c, d, a), d2 = Orient(c, d, b), d3 = Orient(a, b, c), d4 = Orient(a, b, d);
			if (d1 == 0f && d2 == 0f)
			{
				bool useX = System.Math.Abs(b.x - a.x) + System.Math.Abs(d.x - c.x) >= System.Math.Abs(b.y - a.y) + System.Math.Abs(d.y - c.y);
				float a0 = useX ? a.x : a.y, a1 = useX ? b.x : b.y, c0 = useX ? c.x : c.y, c1 = useX ? d.x : d.y;
				return System.Math.Max(System.Math.Min(a0, a1), System.Math.Min(c0, c1)) <= System.Math.Min(System.Math.Max(a0, a1), System.Math.Max(c0, c1));
			}
			return (d1 <= 0f ? d2 >= 0f : d2 <= 0f) && (d3 <= 0f ? d4 >= 0f : d4 <= 0f);
		}

		/// <summary>Segments cross each other by more than Slop on both sides.</summary>
		static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float la = (b - a).magnitude, lc = (d - c).magnitude;
			if (la == 0f || lc == 0f) return false;
			float d1 = Orient(c, d, a) / lc, d2 = Orient(c, d, b) / lc, d3 = Orient(a, b, c) / la, d4 = Orient(a, b, d) / la;
			return ((d1 > Slop && d2 < -Slop) || (d1 < -Slop && d2 > Slop)) && ((d3 > Slop && d4 < -Slop) || (d3 < -Slop && d4 > Slop));
		}

		/// <summary>Any shared point of two collider shapes (for triggers).</summary>
		internal static bool Touch(Collider2D a, Collider2D b)
		{
			if (a.round) return TouchesCircle(b, a.centre, a.rad);
			if (b.round) return TouchesCircle(a, b.centre, b.rad);
			foreach (Vector2[] pa in a.world)
			{
				int na = Segments(a, pa);
				foreach (Vector2[] pb in b.world)
				{
					int nb = Segments(b, pb);
					for (int i = 0; i < na; i++)
						for (int j = 0; j < nb; j++)
							if (SegmentsMeet(pa[i], pa[(i + 1) % pa.Length], pb[j], pb[(j + 1) % pb.Length])) return true;
				}
			}
			foreach (Vector2[] pa in a.world)
				if (pa.Length > 0 && Inside(b, pa[0])) return true;
			foreach (Vector2[] pb in b.world)
				if (pb.Length > 0 && Inside(a, pb[0])) return true;
			return false;
		}

		/// <summary>Shape a moved by offset and shape b share area deeper than Slop (a is a box, polygon or edge).</summary>
		static bool Penetrates(Collider2D a, Vector2 offset, Collider2D b)
		{
			if (a.minX + offset.x >= b.maxX || a.maxX + offset.x <= b.minX || a.minY + offset.y >= b.maxY || a.maxY + offset.y <= b.minY) return false;
			foreach (Vector2[] pa in a.world)
			{
				int na = Segments(a, pa);
				foreach (Vector2[] pb in b.world)
				{
					int nb = Segments(b, pb);
					for (int i = 0; i < na; i++)
					{
						Vector2 p1 = Add(pa[i], offset), p2 = Add(pa[(i + 1) % pa.Length], offset);
						for (int j = 0; j < nb; j++)
							if (SegmentsCross(p1, p2, pb[j], pb[(j + 1) % pb.Length])) return true;
					}
				}
			}
			Vector2 back = Mul(offset, -1f);
			foreach (Vector2[] pa in a.world)
				foreach (Vector2 v in pa)
					if (InsideDeep(b, Add(v, offset))) return true;
			foreach (Vector2[] pb in b.world)
				foreach (Vector2 v in pb)
					if (InsideDeep(a, Add(v, back))) return true;
			return false;
		}
	}
}
