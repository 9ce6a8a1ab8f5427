// Stand-in for UnityEngine (engine stub): colliders and Physics queries against the colliders' world bounds (no simulation; trigger messages where boxes overlap).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public partial class Collider : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public bool isTrigger;

		/// <summary>The world-space box around the collider.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 min = b.min;
			Vector3 max = b.max;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			// Like every query in this class, this tests the collider's world box rather than its
			// shape.
			return Physics.RaycastCollider(this, ray, maxDistance, out hitInfo);
		}

		// World box around a local box given by centre and size.
		protected Bounds TransformBox(Vector3 center, Vector3 size)
		{
			Vector3 half = size * 0.5f;
			Vector3 first = transform.TransformPoint(center - half);
			Bounds result = new Bounds(first, Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
				result.Encapsulate(transform.TransformPoint(center + corner));
			}
			return result;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return TransformBox(center, size); } }

		// As in the engine, a box added to an object that draws something fits the local box of what it draws.
		internal void FitToRenderer()
		{
			Renderer renderer = GetComponent<Renderer>();
			Bounds? local = renderer != null ? renderer.LocalBounds() : null;
			if (local.HasValue)
			{
				center = local.Value.center;
				size = local.Value.size;
			}
		}
	}

	public partial class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}
	}

	public partial class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = sharedMesh.bounds;
				return TransformBox(local.center, local.size);
			}
		}
	}

	public partial class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
				float length = Mathf.Max(height, radius * 2f);
				if (direction == 0) size.x = length;
				else if (direction == 1) size.y = length;
				else size.z = length;
				return TransformBox(center, size);
			}
		}
	}

	/// <summary>Holds its settings only: nothing is simulated.</summary>
	public partial class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	public static partial class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static bool queriesHitTriggers = true;

		// Enabled colliders on active objects whose layer is in the mask.
		static List<Collider> Candidates(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				if (c.isTrigger && !queriesHitTriggers)
					continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				result.Add(c);
			}
			return result;
		}

		// Pairs of a trigger and a collider whose world boxes overlapped at the last physics step.
		static List<KeyValuePair<Collider, Collider>> sTouching = new List<KeyValuePair<Collider, Collider>>();

		// The physics step's trigger messages: OnTriggerEnter when a collider's box comes to overlap a trigger's box,
		// OnTriggerExit when it leaves, sent to both objects; as in the engine, one of the two needs a Rigidbody.
		internal static void SendTriggerMessages()
		{
			List<Collider> all = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c != null && c.enabled && c.gameObject.activeInHierarchy)
					all.Add(c);
			}
			List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in all)
			{
				if (!trigger.isTrigger)
					continue;
				foreach (Collider other in all)
				{
					// When both colliders are triggers, the pair is found from each side, so each
					// object gets the message twice. Unity sends one message per pair to each
					// object.
					if (other.gameObject != trigger.gameObject && (trigger.attachedRigidbody != null || other.attachedRigidbody != null)
						&& trigger.bounds.Intersects(other.bounds))
						touching.Add(new KeyValuePair<Collider, Collider>(trigger, other));
				}
			}
			List<KeyValuePair<Collider, Collider>> before = sTouching;
			sTouching = touching;
			foreach (KeyValuePair<Collider, Collider> pair in touching)
			{
				if (!before.Contains(pair))
					SendPair(pair, "OnTriggerEnter");
			}
			foreach (KeyValuePair<Collider, Collider> pair in before)
			{
				if (pair.Key != null && pair.Value != null && !touching.Contains(pair))
					SendPair(pair, "OnTriggerExit");
			}
		}

		static void SendPair(KeyValuePair<Collider, Collider> pair, string message)
		{
			pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			if (pair.Value != null && pair.Key != null)
				pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
		}

		// Ray against the collider's world box (slab test); a ray that starts inside the box does not hit it.
		internal static bool RaycastCollider(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			// Every collider is tested as its axis-aligned world box. A sphere, capsule or mesh is
			// hit at its box's face, and the normal is always an axis direction. Unity tests the
			// collider's true shape and returns the surface normal at the hit.
			Bounds b = c.bounds;
			Vector3 min = b.min;
			Vector3 max = b.max;
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			float tmin = float.NegativeInfinity;
			float tmax = float.PositiveInfinity;
			int axisIn = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = o[axis];
				float da = d[axis];
				if (Mathf.Abs(da) < 1e-8f)
				{
					// Running along the axis, the ray misses a box that has no size on it (scaled to nothing).
					if (oa < min[axis] || oa > max[axis] || min[axis] == max[axis])
						return false;
					continue;
				}
				float t1 = (min[axis] - oa) / da;
				float t2 = (max[axis] - oa) / da;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axisIn = axis;
				}
				if (t2 < tmax)
					tmax = t2;
				if (tmin > tmax)
					return false;
			}
			if (tmin < 0f || tmin > maxDistance || axisIn < 0)
				return false;
			Vector3 normal = Vector3.zero;
			normal[axisIn] = d[axisIn] > 0f ? -1f : 1f;
			hit.point = o + d * tmin;
			hit.normal = normal;
			hit.distance = tmin;
			hit.collider = c;
			return true;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Ray r = new Ray(ray.origin, ray.direction.normalized);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit hit;
				if (RaycastCollider(c, r, maxDistance, out hit))
					hits.Add(hit);
			}
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 delta = end - start;
			return Raycast(new Ray(start, delta), out hitInfo, delta.magnitude, layerMask);
		}

		/// <summary>Colliders whose world bounds come within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
			{
				// Distance is measured to the world box, so a point near the corner of a sphere
				// collider's box counts as touching. Unity measures to the shape itself.
				Vector3 closest = c.ClosestPointOnBounds(position);
				if ((closest - position).sqrMagnitude <= radius * radius)
					result.Add(c);
			}
			return result.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}
	}
}
