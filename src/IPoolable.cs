/// <summary>
/// Pool hooks for creation, activation and deactivation, plus a pool priority.
/// </summary>
public interface IPoolable {
    void OnActivated();
    void OnDeactivated();

    void OnCreated();
    int GetPoolPriority();
}
