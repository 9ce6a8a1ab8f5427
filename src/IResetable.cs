/// <summary>
/// Anything that can be reset through a single Reset call.
/// </summary>
public interface IResetable {
    void Reset();
}
