// Stand-in for the studio's platform kit (in-app billing): no store, every purchase answers unpaid, so nothing is ever owned.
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

		/// <summary>
		/// There is no store to tell names and prices.
		/// </summary>
		public void RequestItemInformation(List<string> itemIdentifiers, string moduleIdentifier = null)
		{
			Answer(d => d.OnFailedToReceiveItemInformation(kModule));
		}

		public void Purchase(string itemIdentifier, string moduleIdentifier = null)
		{
			Answer(d => d.OnPurchaseFailed(kModule, itemIdentifier, Error.NOT_PAID));
		}

		/// <summary>
		/// Nothing was ever bought, so the restore is done at once.
		/// </summary>
		public void RestoreTransactions(string moduleIdentifier = null)
		{
			Answer(d => d.OnRestoreTransactionsFinished(kModule, true));
		}
	}
}
