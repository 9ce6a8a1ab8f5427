/// <summary>
/// Callbacks for purchase success, purchase failure and updated item information.
/// </summary>
public interface IPurchaseObserver
{
    void OnPurchaseSuccess();
    void OnPurchaseFailure();
    void OnItemInformationUpdated();
}
