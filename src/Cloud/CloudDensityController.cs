using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Keeps the number of clouds in the sky at the weather's target: clouds that are missing
	/// appear one by one at the upwind edge of the sky, surplus clouds go back into the pool once
	/// they have drifted out of sight.
	/// </summary>
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudDensityController")]
	public class CloudDensityController : MonoBehaviour
	{
		public const int DEFAULT_CLOUD_AMOUNT = 6;

		public int cloudTargetAmount = DEFAULT_CLOUD_AMOUNT;
		// Seconds between two new clouds.
		public float spawnInterval = 4f;

		private float mTimer = 0f;

		void Update()
		{
			mTimer += Time.deltaTime;
			if (mTimer < spawnInterval)
			{
				return;
			}
			mTimer = 0f;

			CloudMaster master = GlobalGameObjects.CloudMaster;
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (master == null || constraints == null)
			{
				return;
			}
			ObjectPool pool = ObjectPool.GetInstance();
			List<GameObject> clouds = pool.GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
			if (clouds.Count < cloudTargetAmount)
			{
				float z = Random.Range(constraints.worldMin.y, constraints.worldMax.y);
				// New clouds come in from the side the wind blows from.
				float x = master.windForce >= 0f ? master.GetLeftBoundForDepth(z) : master.GetRightBoundForDepth(z);
				pool.GetObject(ObjectPool.ObjectType.kCloudCloud, 0, true, true, new Vector3(x, constraints.GetCloudLayerHeight(z), z));
			}
			else if (clouds.Count > cloudTargetAmount)
			{
				for (int i = 0; i < clouds.Count; i++)
				{
					Vector3 position = clouds[i].transform.position;
					if (position.x < master.GetLeftBoundForDepth(position.z) || position.x > master.GetRightBoundForDepth(position.z))
					{
						pool.PoolObject(clouds[i], ObjectPool.ObjectType.kCloudCloud, 0, true);
						break;
					}
				}
			}
		}
	}
}
