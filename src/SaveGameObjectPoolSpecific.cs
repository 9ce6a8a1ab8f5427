/// <summary>
/// This class is used to mark game objects in pool that should environment specific saved.
/// </summary>
public class SaveGameObjectPoolSpecific : SaveGameObjectPool
{
}
