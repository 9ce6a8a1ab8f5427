using UnityEngine;

/// <summary>
/// Stores the boundaries of the world, clamps objects back inside.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/WorldConstraints")]
public class WorldConstraints : MonoBehaviour {
    public Vector2 worldMin = new Vector2(-10f, 0f);
    public Vector2 worldMax = new Vector2(10f, 10f);
    public Vector2 groundMin = new Vector2(-15f, -5f);
    public Vector2 groundMax = new Vector2(15f, 10f);
    public float cloudFrontHeight = 2f;
    public float cloudBackHeight = 6f;
    public float worldHeight = 5f;

    /// <summary>
    /// Clamps the vector in the world bounding box (x and z component only, y untouched).
    /// </summary>
    /// <returns>The resulting vector.</returns>
    /// <param name="inputVector">Input vector.</param>
    public Vector3 ClampToBounds(Vector3 inputVector)
    {
        // worldMin.y and worldMax.y hold the z bounds, since the world lies on the x-z plane.
        return new Vector3(Mathf.Clamp(inputVector.x, worldMin.x, worldMax.x), 
                    inputVector.y, 
                    Mathf.Clamp(inputVector.z, worldMin.y, worldMax.y));
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Constant.Color.yellow;
        
		Vector2 worldSize = new Vector2(worldMax.x - worldMin.x, worldMax.y - worldMin.y);
		Vector3 middle = new Vector3(worldMin.x + 0.5f * worldSize.x, 0.5f * worldHeight, worldMin.y + 0.5f * worldSize.y);
		Vector3 size = new Vector3(worldSize.x, worldHeight, worldSize.y);
		Gizmos.DrawWireCube(middle, size);
        
        Vector3 middleGround = new Vector3((groundMin.x + groundMax.x) * 0.5f, 0f, (groundMin.y + groundMax.y) * 0.5f);
		Vector3 sizeGround = new Vector3(groundMax.x - groundMin.x, 0, groundMax.y - groundMin.y);
		Gizmos.DrawWireCube(middleGround, sizeGround);

		Vector3 cloudFront = new Vector3(0f, cloudFrontHeight, worldMin.y);
		Vector3 cloudDirection = new Vector3(0f, cloudBackHeight - cloudFrontHeight, worldMax.y);
		Gizmos.DrawRay(cloudFront, cloudDirection);
    }

	/// <summary>
	/// Returns the cloud layer height for z = 0.
	/// </summary>
	public float GetCloudLayerBase()
	{
		// Depth from the front edge to z 0; with defaults 0 to 10 it is 0, so the base equals
		// cloudFrontHeight.
		float bottomAdjustment = (0 - worldMin.y);
		return cloudFrontHeight + bottomAdjustment * GetCloudLayerGradient();
	}

	/// <summary>
	/// Returns the gradient of the cloud slope.
	/// </summary>
	public float GetCloudLayerGradient()
	{
		// Height gained per unit of z; defaults give (6 - 2) / 10 = 0.4.
		return (cloudBackHeight - cloudFrontHeight)/(worldMax.y - worldMin.y);
	}

	/// <summary>
	/// Returns the cloud layer height for given z.
	/// </summary>
	public float GetCloudLayerHeight(float z)
	{
		// With defaults, z 5 gives 2 + 5 * 0.4 = 4.
		return GetCloudLayerBase() + z*GetCloudLayerGradient();
	}

    public bool IsInWorldBounds(Vector3 position)
    {
        // Bounds are exclusive, so a position exactly on the edge is outside.
        return position.x > worldMin.x && position.x < worldMax.x
            && position.z > worldMin.y && position.z < worldMax.y;
    }
}
