// Stand-in for the Unity engine's Transform: a 2D hierarchy of position, scale and z rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localScl = Vector3.one;
		internal float localAngle;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		internal Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		internal int childCount { get { return children.Count; } }

		internal float worldAngle { get { return localAngle + (parentValue == null ? 0f : parentValue.worldAngle); } }

		internal Vector3 lossyScale
		{
			get
			{
				if (parentValue == null) return localScl;
				Vector3 p = parentValue.lossyScale;
				return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			}
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPos : parentValue.TransformPoint(localPos); }
			set { localPos = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Rotate2D(new Vector3(p.x * s.x, p.y * s.y, p.z * s.z), worldAngle);
			return position + v;
		}

		internal Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 s = lossyScale;
			Vector3 v = Rotate2D(w - position, -worldAngle);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static Vector3 Rotate2D(Vector3 v, float degrees)
		{
			if (degrees == 0f) return v;
			double r = degrees * System.Math.PI / 180.0;
			float c = (float)System.Math.Cos(r), s = (float)System.Math.Sin(r);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		public Vector3 up { get { return Rotate2D(new Vector3(0, 1, 0), worldAngle); } }

		/// <summary>Setting the parent keeps the world position and scale, as the engine does.</summary>
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				if (value == parentValue) return;
				Vector3 worldPos = position;
				Vector3 worldScale = lossyScale;
				float angle = worldAngle;
				if (parentValue != null) parentValue.children.Remove(this);
				parentValue = value;
				if (value != null) value.children.Add(this);
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
				localAngle = angle - (value == null ? 0f : value.worldAngle);
				position = worldPos;
				Engine.Reparented(go);
			}
		}

		/// <summary>
		/// Only direct children are matched, by exact name; Unity's Transform.Find also takes a
		/// path such as "a/b" to search deeper.
		/// </summary>
		public Transform Find(string name)
		{
			foreach (Transform t in children)
				if (t.go.name == name) return t;
			return null;
		}

		public Transform FindChild(string name) { return Find(name); }
		public Transform GetChild(int index) { return children[index]; }

		public void Translate(Vector3 translation) { position = position + Rotate2D(translation, worldAngle); }

		public void Rotate(Vector3 axis, float angle)
		{
			float len = axis.magnitude;
			// Only the z part of the axis turns the object here, so an x or y axis does nothing;
			// Unity rotates about any axis.
			if (len > 0f) localAngle += angle * axis.z / len;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
