using System;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// The game's side of the platform's social gift requests: asking friends for resources (a wish),
/// answering a friend's wish with a gift, accepting gifts and dismissing requests. The platform's
/// answers come back through the SocialGamingDelegate and are handed on as events; the open
/// requests go to the RequestDisplay.
/// </summary>
public static class RequestManager
{
	// Gifts between players run over the platform kit's social requests.
	public const bool GOOGLE_GIFTS = true;

	public static event Action<SocialGamingManager.Request> SentRequest;
	public static event Action<SocialGamingManager.Request> FailedToSendRequest;

	// Gifts sent to answer a wish, by the gift's identifier: the wish they answer.
	private static Dictionary<string, SocialGamingManager.Request> mAnsweredWishes = new Dictionary<string, SocialGamingManager.Request>();

	/// <summary>
	/// The signed-in player, or null.
	/// </summary>
	public static SocialGamingManager.PlayerProfile Player
	{
		get { return SocialGamingManager.Instance.GetActivePlayer(); }
	}

	/// <summary>
	/// Asks the platform for the open requests; they arrive in OnRequestsReceived.
	/// </summary>
	public static void LoadRequests()
	{
		SocialGamingManager.Instance.LoadRequests(null);
	}

	/// <summary>
	/// Sends a wish for the resources of the request to the player's friends. The icon is what the
	/// platform shows with the request; the stand-in platform keeps no pictures.
	/// </summary>
	public static void Send(Request request, Texture2D icon)
	{
		SocialGamingManager.Instance.SendRequest(SocialGamingManager.RequestType.WISH, request.Bytes, new List<string>());
	}

	/// <summary>
	/// A gift adds its resources. A friend's wish is paid with the given costs and answered with a
	/// gift of the wished resources to that friend; it counts as sent when the gift has gone.
	/// </summary>
	public static void AcceptRequest(SocialGamingManager.Request request, Dictionary<Resource, int> costs)
	{
		if (!SocialGamingManager.Instance.AcceptRequest(request))
		{
			RaiseFailed(request);
			return;
		}

		RemoveFromDisplay(request);

		if (request.Type == SocialGamingManager.RequestType.GIFT)
		{
			Request gift = new Request { Bytes = request.Data };
			ResourceManager resources = GlobalGameObjects.ResourceManager;
			resources.AddResource(Resource.HappyStars, gift.HappyStarAmount, false);
			resources.AddResource(Resource.Wool, gift.WoolAmount, false);
			resources.AddResource(Resource.Wood, gift.WoodAmount, false);
			resources.AddResource(Resource.Petal, gift.PetalAmount, false);
			RaiseSent(request);
			return;
		}

		if (costs != null)
		{
			foreach (KeyValuePair<Resource, int> cost in costs)
			{
				if (cost.Value > 0)
				{
					GlobalGameObjects.ResourceManager.UseResource(cost.Key, cost.Value);
				}
			}
		}

		List<string> recipients = new List<string>();
		if (request.Sender != null)
		{
			recipients.Add(request.Sender.PlayerName);
		}
		SocialGamingManager.Request answer = SocialGamingManager.Instance.SendRequest(SocialGamingManager.RequestType.GIFT, request.Data, recipients);
		mAnsweredWishes[answer.RequestIdentifier] = request;
	}

	public static void DismissRequest(SocialGamingManager.Request request)
	{
		if (SocialGamingManager.Instance.DismissRequest(request))
		{
			RemoveFromDisplay(request);
			RaiseSent(request);
		}
		else
		{
			RaiseFailed(request);
		}
	}

	/// <summary>
	/// The platform kit has no pictures of players: the callback gets null at once.
	/// </summary>
	public static void RequestPlayerIcon(SocialGamingManager.PlayerProfile player, Action<Texture2D> callback)
	{
		callback(null);
	}

	public static void OnRequestSent(SocialGamingManager.Request request)
	{
		RaiseSent(AnsweredRequest(request));
	}

	public static void OnFailedToSendRequest(SocialGamingManager.Request request)
	{
		RaiseFailed(AnsweredRequest(request));
	}

	public static void OnRequestsReceived(List<SocialGamingManager.Request> requests)
	{
		if (RequestDisplay.instance != null)
		{
			RequestDisplay.instance.SetRequests(requests);
		}
	}

	/// <summary>
	/// For a gift that answered a wish, the wish; otherwise the request itself.
	/// </summary>
	private static SocialGamingManager.Request AnsweredRequest(SocialGamingManager.Request request)
	{
		SocialGamingManager.Request wish;
		if (mAnsweredWishes.TryGetValue(request.RequestIdentifier, out wish))
		{
			mAnsweredWishes.Remove(request.RequestIdentifier);
			return wish;
		}
		return request;
	}

	private static void RemoveFromDisplay(SocialGamingManager.Request request)
	{
		if (RequestDisplay.instance != null)
		{
			RequestDisplay.instance.RemoveRequest(request);
		}
	}

	private static void RaiseSent(SocialGamingManager.Request request)
	{
		if (SentRequest != null)
		{
			SentRequest(request);
		}
	}

	private static void RaiseFailed(SocialGamingManager.Request request)
	{
		if (FailedToSendRequest != null)
		{
			FailedToSendRequest(request);
		}
	}
}
