using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Keeps the number of clouds in the sky at the weather's target: the clouds drift with the
	/// wind, clouds that are missing appear one by one at the upwind edge of the sky, and clouds
	/// go back into the pool once they have drifted out of sight.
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
			CloudMaster master = GlobalGameObjects.CloudMaster;
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			ObjectPool pool = ObjectPool.GetInstance();
			List<GameObject> clouds = pool.GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
			if (master == null || constraints == null || clouds == null)
			{
				return;
			}
			// The clouds drift with the wind.
			for (int i = 0; i < clouds.Count; i++)
			{
				clouds[i].transform.position += new Vector3(master.windForce * Time.deltaTime, 0f, 0f);
			}
			mTimer += Time.deltaTime;
			if (mTimer < spawnInterval)
			{
				return;
			}
			mTimer = 0f;
			if (clouds.Count < cloudTargetAmount)
			{
				float z = Random.Range(constraints.worldMin.y, constraints.worldMax.y);
				// New clouds come in from the side the wind blows from.
				float x = master.windForce >= 0f ? master.GetLeftBoundForDepth(z) : master.GetRightBoundForDepth(z);
				pool.GetObject(ObjectPool.ObjectType.kCloudCloud, 0, true, true, new Vector3(x, constraints.GetCloudLayerHeight(z), z));
			}
			else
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
