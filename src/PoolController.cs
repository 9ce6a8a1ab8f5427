/// <summary>
/// Priorities that pooled objects give in IPoolable.GetPoolPriority: parts with a higher value
/// are activated first and deactivated last by the ObjectPool.
/// </summary>
public static class PoolController
{
	public enum ePoolPersistence
	{
		kSceneObjectsLowPriority = 1,
		kSceneObjectsHighPriority = 10,
	}
}
