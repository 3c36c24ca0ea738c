// Stands in for Unity's Plane: the points p with Dot(normal, p) + distance == 0.
namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			m_Normal = inNormal.normalized;
			m_Distance = d;
		}

		// The plane through three points, facing the side from which they run clockwise.
		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			m_Distance = -Vector3.Dot(m_Normal, a);
		}

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance; }

		public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

		public Vector3 ClosestPointOnPlane(Vector3 point) { return point - m_Normal * GetDistanceToPoint(point); }

		// Where the ray meets the plane. A ray parallel to it gives false and 0; a plane behind the
		// ray gives false with the negative distance.
		public bool Raycast(Ray ray, out float enter)
		{
			float facing = Vector3.Dot(ray.direction, m_Normal);
			float along = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(facing, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = along / facing;
			return enter > 0f;
		}

		public override string ToString()
		{
			return "(normal:" + m_Normal.ToString() + ", distance:" + m_Distance.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")";
		}
	}
}
