/// <summary>
/// A rectangle on the ground plane (x and z), e.g. the area in which the main menu's sheep walk.
/// </summary>
[System.Serializable]
public struct ObjectBounds
{
	public float minX;
	public float maxX;
	public float minZ;
	public float maxZ;
}
