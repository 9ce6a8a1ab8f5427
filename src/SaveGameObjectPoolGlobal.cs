/// <summary>
/// This class is used to mark game objects in pool that should globally saved. This is necessary
/// since some of the gameobjects are used in other environments.
/// </summary>
public class SaveGameObjectPoolGlobal : SaveGameObjectPool
{
}
