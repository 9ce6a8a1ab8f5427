// Stand-in for the studio's platform kit (system dialogs such as rate-me): keeps their backend data; there is no store page to rate, so no dialog opens.
namespace miberen
{
	/// <summary>
	/// Its whole job here is the inherited one: keep the dialogs' backend data (the rate-me
	/// timeouts) and be initialised. Nothing ever calls back, hence no delegate type.
	/// </summary>
	public class DialogManager : AbstractManager<DialogManager, DialogConnector, object>
	{
	}
}
