/// <summary>
/// Returns whether saving the game is allowed at the moment.
/// </summary>
public interface ISaveGameAuthorizer
{
    bool AllowSaveGame();
}
