/// <summary>
/// Implemented by objects that return an integer highlight mask on request.
/// </summary>
public interface Highlightable
{
    int GetHighlightMask();
}
