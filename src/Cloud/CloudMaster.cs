using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Rules the sky: the wind that drives clouds (and tumbleweeds) and turns now and then within
	/// the limits the weather sets, the sideways bounds of the sky at each depth, and the sorting
	/// layer that clouds are drawn in.
	/// </summary>
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudMaster")]
	public class CloudMaster : MonoBehaviour
	{
		public const string SORTING_LAYER_CLOUD_NAME = "Clouds";
		public const int SORTING_LAYER_CLOUD_ORDER = 10;

		// Strength of the wind (world units per second); its sign is the direction.
		public float windForce = 0.5f;
		public float minWindForce = 0.2f;
		public float maxWindForce = 1f;
		// Seconds between changes of the wind, and how fast it turns to the new value.
		public float windChangeInterval = 30f;
		public float windChangeSpeed = 0.1f;
		// Clouds may drift this far beyond the visible part of the sky.
		public float boundsMargin = 3f;

		private float mTargetWindForce;
		private float mTimeUntilWindChange;

		void Start()
		{
			mTargetWindForce = windForce;
			mTimeUntilWindChange = windChangeInterval;
		}

		void Update()
		{
			mTimeUntilWindChange -= Time.deltaTime;
			if (mTimeUntilWindChange <= 0f)
			{
				mTimeUntilWindChange = windChangeInterval;
				// Mostly the wind keeps its direction; now and then it turns.
				float direction = Mathf.Sign(windForce);
				if (Random.value < 0.25f)
				{
					direction = -direction;
				}
				mTargetWindForce = direction * Random.Range(minWindForce, maxWindForce);
			}
			windForce = Mathf.MoveTowards(windForce, mTargetWindForce, windChangeSpeed * Time.deltaTime);
		}

		/// <summary>
		/// The fastest a cloud moves: the strongest wind that the weather allows.
		/// </summary>
		public float GetCloudMaxSpeed()
		{
			return Mathf.Max(Mathf.Abs(minWindForce), Mathf.Abs(maxWindForce));
		}

		public float GetLeftBoundForDepth(float z)
		{
			return GetVisibleX(0f, z) - boundsMargin;
		}

		public float GetRightBoundForDepth(float z)
		{
			return GetVisibleX(1f, z) + boundsMargin;
		}

		/// <summary>
		/// World x of the screen's edge (viewport x 0 or 1) at the depth z, at the cloud layer's
		/// height there.
		/// </summary>
		private float GetVisibleX(float viewportX, float z)
		{
			Camera camera = Camera.main;
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (camera == null)
			{
				if (constraints == null)
				{
					return viewportX < 0.5f ? -10f : 10f;
				}
				return viewportX < 0.5f ? constraints.worldMin.x : constraints.worldMax.x;
			}
			float height = constraints != null ? constraints.GetCloudLayerHeight(z) : camera.transform.position.y;
			float viewportY = camera.WorldToViewportPoint(new Vector3(camera.transform.position.x, height, z)).y;
			Ray ray = camera.ViewportPointToRay(new Vector3(viewportX, viewportY, 0f));
			// Where the ray reaches the depth z.
			if (Mathf.Approximately(ray.direction.z, 0f))
			{
				return ray.origin.x;
			}
			float distance = (z - ray.origin.z) / ray.direction.z;
			return ray.origin.x + ray.direction.x * distance;
		}
	}
}
