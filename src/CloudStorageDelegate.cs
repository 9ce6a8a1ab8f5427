/*
 * Passes the platform's cloud storage callbacks on to the game's global CloudStorageManager. Each
 * callback drops the module identifier and forwards the remaining arguments unchanged. The manager
 * is looked up again on every call, so a callback that arrives while there is no manager is
 * dropped without any effect.
 */
using System.Collections.Generic;
using galrerel;

/// <summary>
/// Hands the platform's cloud storage answers to the game's CloudStorageManager.
/// </summary>
public class CloudStorageDelegate : galrerel.CloudStorageManager.Delegate
{
	/// <summary>
	/// The snapshot list is handed over as received, not copied.
	/// </summary>
	public void OnReceivedSnapshots(string moduleIdentifier, List<CloudStorageSnapshot> snapshots)
	{
		if (Manager != null)
		{
			Manager.OnReceivedSnapshots(snapshots);
		}
	}

	public void OnFailedToReceiveSnapshots(string moduleIdentifier)
	{
		if (Manager != null)
		{
			Manager.OnFailedToReceiveSnapshots();
		}
	}

	public void OnSnapshotOpened(string moduleIdentifier, CloudStorageSnapshot snapshot, bool isNewSnapshot)
	{
		if (Manager != null)
		{
			Manager.OnSnapshotOpened(snapshot, isNewSnapshot);
		}
	}

	public void OnFailedToOpenSnapshot(string moduleIdentifier, string snapshotIdentifier)
	{
		if (Manager != null)
		{
			Manager.OnFailedToOpenSnapshot(snapshotIdentifier);
		}
	}

	public void OnSnapshotOpenConflict(string moduleIdentifier, CloudStorageSnapshot snapshot)
	{
		if (Manager != null)
		{
			Manager.OnSnapshotOpenConflict(snapshot);
		}
	}

	public void OnSnapshotSaved(string moduleIdentifier, CloudStorageSnapshot snapshot)
	{
		if (Manager != null)
		{
			Manager.OnSnapshotSaved(snapshot);
		}
	}

	public void OnFailedToSaveSnapshot(string moduleIdentifier, string snapshotIdentifier)
	{
		if (Manager != null)
		{
			Manager.OnFailedToSaveSnapshot(snapshotIdentifier);
		}
	}

	public void OnSnapshotDeleted(string moduleIdentifier, CloudStorageSnapshot snapshot)
	{
		if (Manager != null)
		{
			Manager.OnSnapshotDeleted(snapshot);
		}
	}

	public void OnFailedToDeleteSnapshot(string moduleIdentifier, string snapshotIdentifier)
	{
		if (Manager != null)
		{
			Manager.OnFailedToDeleteSnapshot(snapshotIdentifier);
		}
	}

	// The game's manager of the same name (the global one, not the platform's).
	private static global::CloudStorageManager Manager
	{
		// Read fresh on each callback instead of being cached, so a manager that is replaced or
		// removed is never called through a stale reference.
		get { return GlobalGameObjects.CloudStorageManager; }
	}
}
