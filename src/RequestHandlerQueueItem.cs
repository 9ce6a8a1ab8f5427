using galrerel;

/// <summary>
/// An open social request as the gift display keeps it in its queue.
/// </summary>
public class RequestHandlerQueueItem
{
	public SocialGamingManager.Request socialRequest;

	public RequestHandlerQueueItem(SocialGamingManager.Request request)
	{
		socialRequest = request;
	}
}
