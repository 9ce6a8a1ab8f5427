// Stand-in for the studio's platform kit (in-app billing): no store, every purchase answers unpaid unless a test pays for it.
using System.Collections.Generic;

namespace miberen
{
	public class BillingManager : AbstractManager<BillingManager, BillingConnector, BillingManager.Delegate>
	{
		public enum Error
		{
			NOT_PAID
		}

		public interface Delegate
		{
			void OnFailedToReceiveItemInformation(string moduleIdentifier);
			void OnPurchaseSucceeded(string moduleIdentifier, string itemIdentifier);
			void OnPurchaseFailed(string moduleIdentifier, string itemIdentifier, Error errorCode);
			void OnPurchaseRestored(string moduleIdentifier, string itemIdentifier);
			void OnRestoreTransactionsFinished(string moduleIdentifier, bool success);
		}

		private const string kModule = "DefaultModule";

		// Items a test has paid for, and items bought and owned.
		private readonly HashSet<string> mPaid = new HashSet<string>();
		private readonly List<string> mOwned = new List<string>();

		/// <summary>
		/// There is no store to tell names and prices.
		/// </summary>
		public void RequestItemInformation(List<string> itemIdentifiers, string moduleIdentifier = null)
		{
			Answer(d => d.OnFailedToReceiveItemInformation(kModule));
		}

		public void Purchase(string itemIdentifier, string moduleIdentifier = null)
		{
			if (mPaid.Remove(itemIdentifier))
			{
				if (!mOwned.Contains(itemIdentifier))
				{
					mOwned.Add(itemIdentifier);
				}
				Answer(d => d.OnPurchaseSucceeded(kModule, itemIdentifier));
			}
			else
			{
				Answer(d => d.OnPurchaseFailed(kModule, itemIdentifier, Error.NOT_PAID));
			}
		}

		/// <summary>
		/// Hands back every item bought, then says that the restore is done.
		/// </summary>
		public void RestoreTransactions(string moduleIdentifier = null)
		{
			string[] owned = mOwned.ToArray();
			for (int i = 0; i < owned.Length; i++)
			{
				string item = owned[i];
				Answer(d => d.OnPurchaseRestored(kModule, item));
			}
			Answer(d => d.OnRestoreTransactionsFinished(kModule, true));
		}
	}
}
