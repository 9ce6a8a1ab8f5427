// Stand-in for the studio's platform kit (cloud storage): snapshots kept as files in a folder under Application.persistentDataPath; needs a signed-in player.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace galrerel
{
	/// <summary>
	/// A saved game in the cloud. Data is what this device holds; on a conflict ConflictData holds
	/// both versions.
	/// </summary>
	public class CloudStorageSnapshot
	{
		public class Conflict
		{
			public byte[] LocalData { get; set; }
			public byte[] RemoteData { get; set; }
		}

		public CloudStorageSnapshot(string snapshotIdentifier, byte[] data)
		{
			SnapshotIdentifier = snapshotIdentifier;
			Data = data;
			OpenedData = data;
		}

		public string SnapshotIdentifier { get; private set; }
		public byte[] Data { get; set; }
		public Conflict ConflictData { get; internal set; }
		// What the cloud held when this device opened it; a save over a later version is a conflict.
		internal byte[] OpenedData { get; set; }
	}

	public class CloudStorageManager : miberen.AbstractManager<CloudStorageManager, miberen.CloudStorageConnector, CloudStorageManager.Delegate>
	{
		public interface Delegate
		{
			void OnReceivedSnapshots(string moduleIdentifier, List<CloudStorageSnapshot> snapshots);
			void OnFailedToReceiveSnapshots(string moduleIdentifier);
			void OnSnapshotOpened(string moduleIdentifier, CloudStorageSnapshot snapshot, bool isNewSnapshot);
			void OnFailedToOpenSnapshot(string moduleIdentifier, string snapshotIdentifier);
			void OnSnapshotOpenConflict(string moduleIdentifier, CloudStorageSnapshot snapshot);
			void OnSnapshotSaved(string moduleIdentifier, CloudStorageSnapshot snapshot);
			void OnFailedToSaveSnapshot(string moduleIdentifier, string snapshotIdentifier);
			void OnSnapshotDeleted(string moduleIdentifier, CloudStorageSnapshot snapshot);
			void OnFailedToDeleteSnapshot(string moduleIdentifier, string snapshotIdentifier);
		}

		private const string kModule = "DefaultModule";
		private const string kDataExtension = ".snapshot";
		// A save made over a version this device had not seen; it waits here until the conflict is resolved.
		private const string kConflictExtension = ".conflict";

		public static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "cloud"); }
		}

		public void LoadSnapshots(bool showsDialogWhileLoading, string moduleType)
		{
			if (!IsSignedIn())
			{
				Answer(d => d.OnFailedToReceiveSnapshots(kModule));
				return;
			}
			List<CloudStorageSnapshot> snapshots = new List<CloudStorageSnapshot>();
			if (Directory.Exists(Folder))
			{
				string[] files = Directory.GetFiles(Folder, "*" + kDataExtension);
				System.Array.Sort(files, System.StringComparer.Ordinal);
				for (int i = 0; i < files.Length; i++)
				{
					snapshots.Add(new CloudStorageSnapshot(Path.GetFileNameWithoutExtension(files[i]), File.ReadAllBytes(files[i])));
				}
			}
			Answer(d => d.OnReceivedSnapshots(kModule, snapshots));
		}

		/// <summary>
		/// Opens the snapshot of that name, creating it empty when the cloud has none.
		/// </summary>
		public void CreateSnapshot(string snapshotIdentifier, string moduleIdentifier)
		{
			if (!IsSignedIn())
			{
				Answer(d => d.OnFailedToOpenSnapshot(kModule, snapshotIdentifier));
				return;
			}
			bool isNew = !File.Exists(DataPath(snapshotIdentifier));
			if (isNew)
			{
				Directory.CreateDirectory(Folder);
				File.WriteAllBytes(DataPath(snapshotIdentifier), new byte[0]);
			}
			Open(new CloudStorageSnapshot(snapshotIdentifier, null), isNew);
		}

		public void OpenSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier)
		{
			if (!IsSignedIn() || !File.Exists(DataPath(snapshot.SnapshotIdentifier)))
			{
				Answer(d => d.OnFailedToOpenSnapshot(kModule, snapshot.SnapshotIdentifier));
				return;
			}
			Open(snapshot, false);
		}

		/// <summary>
		/// Writes the snapshot's data. If another device saved since this one opened it, the data is
		/// kept aside and the next open reports the conflict.
		/// </summary>
		public void SaveSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier)
		{
			string path = DataPath(snapshot.SnapshotIdentifier);
			if (!IsSignedIn() || snapshot.Data == null)
			{
				Answer(d => d.OnFailedToSaveSnapshot(kModule, snapshot.SnapshotIdentifier));
				return;
			}
			Directory.CreateDirectory(Folder);
			if (File.Exists(path) && !SameBytes(File.ReadAllBytes(path), snapshot.OpenedData))
			{
				File.WriteAllBytes(ConflictPath(snapshot.SnapshotIdentifier), snapshot.Data);
			}
			else
			{
				File.WriteAllBytes(path, snapshot.Data);
				snapshot.OpenedData = snapshot.Data;
			}
			Answer(d => d.OnSnapshotSaved(kModule, snapshot));
		}

		/// <summary>
		/// The snapshot's Data is the chosen version: it becomes the cloud's, and the snapshot is open.
		/// </summary>
		public void ResolveSnapshotConflict(CloudStorageSnapshot snapshot, string moduleIdentifier)
		{
			if (!IsSignedIn() || snapshot.Data == null)
			{
				Answer(d => d.OnFailedToOpenSnapshot(kModule, snapshot.SnapshotIdentifier));
				return;
			}
			Directory.CreateDirectory(Folder);
			File.WriteAllBytes(DataPath(snapshot.SnapshotIdentifier), snapshot.Data);
			File.Delete(ConflictPath(snapshot.SnapshotIdentifier));
			snapshot.OpenedData = snapshot.Data;
			snapshot.ConflictData = null;
			Answer(d => d.OnSnapshotOpened(kModule, snapshot, false));
		}

		public void DeleteSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier)
		{
			string path = DataPath(snapshot.SnapshotIdentifier);
			if (!IsSignedIn() || !File.Exists(path))
			{
				Answer(d => d.OnFailedToDeleteSnapshot(kModule, snapshot.SnapshotIdentifier));
				return;
			}
			File.Delete(path);
			File.Delete(ConflictPath(snapshot.SnapshotIdentifier));
			Answer(d => d.OnSnapshotDeleted(kModule, snapshot));
		}

		private void Open(CloudStorageSnapshot snapshot, bool isNew)
		{
			byte[] stored = File.ReadAllBytes(DataPath(snapshot.SnapshotIdentifier));
			string conflictPath = ConflictPath(snapshot.SnapshotIdentifier);
			snapshot.Data = stored;
			snapshot.OpenedData = stored;
			if (File.Exists(conflictPath))
			{
				snapshot.ConflictData = new CloudStorageSnapshot.Conflict { LocalData = File.ReadAllBytes(conflictPath), RemoteData = stored };
				Answer(d => d.OnSnapshotOpenConflict(kModule, snapshot));
				return;
			}
			snapshot.ConflictData = null;
			Answer(d => d.OnSnapshotOpened(kModule, snapshot, isNew));
		}

		private static bool IsSignedIn()
		{
			return SocialGamingManager.Instance.GetActivePlayer() != null;
		}

		private static string DataPath(string snapshotIdentifier)
		{
			return Path.Combine(Folder, snapshotIdentifier + kDataExtension);
		}

		private static string ConflictPath(string snapshotIdentifier)
		{
			return Path.Combine(Folder, snapshotIdentifier + kConflictExtension);
		}

		private static bool SameBytes(byte[] a, byte[] b)
		{
			return a != null && b != null && System.Linq.Enumerable.SequenceEqual(a, b);
		}
	}
}
