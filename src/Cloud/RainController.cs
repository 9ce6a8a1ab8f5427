using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Put on a raining cloud: in fixed steps it finds the rain targets below the cloud and rains
	/// on them.
	/// </summary>
	[AddComponentMenu("CloudsAndSheep/Clouds/RainController")]
	public class RainController : MonoBehaviour
	{
		// Seconds between two rain hits on the targets; targets spread the water over this time.
		public const float TIME_BETWEEN_RAIN_ON_TARGETS = 0.5f;

		// Rain falls on targets within this distance (x and z) of the cloud.
		public float rainWidth = 1f;
		public float rainAmountPerHit = 10f;

		private float mTimer = 0f;

		void Update()
		{
			mTimer += Time.deltaTime;
			if (mTimer < TIME_BETWEEN_RAIN_ON_TARGETS)
			{
				return;
			}
			mTimer -= TIME_BETWEEN_RAIN_ON_TARGETS;
			RainOnTargets();
		}

		private void RainOnTargets()
		{
			RainTarget[] targets = Object.FindObjectsOfType<RainTarget>();
			for (int i = 0; i < targets.Length; i++)
			{
				Vector3 position = targets[i].transform.position;
				if (Mathf.Abs(position.x - transform.position.x) <= rainWidth && Mathf.Abs(position.z - transform.position.z) <= rainWidth)
				{
					targets[i].HitByRain(rainAmountPerHit);
				}
			}
		}
	}
}
