// Stand-in for the studio's platform kit (more-games page and expansion files): no page to show and all content ships in the build.
namespace galrerel
{
	public class MoreGamesManager : miberen.AbstractManager<MoreGamesManager, miberen.MoreGamesConnector, MoreGamesManager.Delegate>
	{
		public interface Delegate
		{
			void OnPlayButtonClicked(string moduleIdentifier);
		}

		/// <summary>
		/// There is no page of other games to show, so the player goes straight on, as if Play was pressed.
		/// </summary>
		public void DisplayMoreGames(string moduleIdentifier)
		{
			Answer(d => d.OnPlayButtonClicked(moduleIdentifier));
		}
	}

	public class ExpansionFileManager : miberen.AbstractManager<ExpansionFileManager, miberen.ExpansionFileConnector, ExpansionFileManager.Delegate>
	{
		public interface Delegate
		{
			void OnExpansionFileAvailable(string moduleIdentifier);
		}

		private const string kModule = "DefaultModule";

		/// <summary>
		/// Nothing is downloaded apart from the build: the content is always available.
		/// </summary>
		public void CheckForExpansionFiles()
		{
			Answer(d => d.OnExpansionFileAvailable(kModule));
		}
	}
}
