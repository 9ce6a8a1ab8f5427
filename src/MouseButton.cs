/// <summary>
/// Mouse buttons by the index that Input.GetMouseButton and the input master's mouse calls use.
/// </summary>
public enum MouseButton
{
	kButton0 = 0,	// left
	kButton1 = 1,	// right
	kButton2 = 2	// middle
}
