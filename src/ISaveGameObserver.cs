/// <summary>
/// Receives a PreSaveGame call that carries a SaveGameManager.SaveEventType.
/// </summary>
public interface ISaveGameObserver
{
    void PreSaveGame(SaveGameManager.SaveEventType saveType);
}
