/// <summary>
/// Callbacks for the success or failure of a cloud storage operation.
/// </summary>
public interface ICloudStorageObserver
{
    void OnCloudStorageSuccess();
    void OnCloudStorageFailure();
}
