/// <summary>
/// Marker attribute for properties that are saved and loaded with their component.
/// </summary>
public class SaveGameValue : SaveGameValueBase
{
}
