// Stand-in for the studio's platform kit (virtual currency offer walls): no offer wall, so currency comes only from a test's credit.
namespace miberen
{
	public class VirtualCurrencyManager : AbstractManager<VirtualCurrencyManager, VirtualCurrencyConnector, VirtualCurrencyManager.Delegate>
	{
		public interface Delegate
		{
			void OnVirtualCurrencyReceived(string moduleIdentifier, int amount);
		}

		private const string kModule = "DefaultModule";

	}
}
