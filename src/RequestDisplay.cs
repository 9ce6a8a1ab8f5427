using System;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// The gift icon of the HUD: keeps the open social requests in a queue, shows itself while
/// requests from friends wait, and opens the gift overview when tapped.
/// </summary>
public class RequestDisplay : MonoBehaviour
{
	public static RequestDisplay instance;

	/// <summary>
	/// count: all open requests; outgoing: the player's own wishes; ingoing: those of friends.
	/// </summary>
	public event Action<int, int, int> RequestCountChanged;

	// The icon that is shown while requests from friends wait.
	public GameObject displayRoot;

	private Queue<RequestHandlerQueueItem> mQueue = new Queue<RequestHandlerQueueItem>();

	public Queue<RequestHandlerQueueItem> Queue
	{
		get { return mQueue; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		ButtonInputHandler button = GetComponent<ButtonInputHandler>();
		if (button != null)
		{
			button.OnInputEnd += OpenOverview;
		}
		UpdateVisibility(0);
		RequestManager.LoadRequests();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void SetRequests(List<SocialGamingManager.Request> requests)
	{
		mQueue.Clear();
		for (int i = 0; i < requests.Count; i++)
		{
			mQueue.Enqueue(new RequestHandlerQueueItem(requests[i]));
		}
		OnQueueChanged();
	}

	public void RemoveRequest(SocialGamingManager.Request request)
	{
		Queue<RequestHandlerQueueItem> kept = new Queue<RequestHandlerQueueItem>();
		foreach (RequestHandlerQueueItem item in mQueue)
		{
			if (item.socialRequest.RequestIdentifier != request.RequestIdentifier)
			{
				kept.Enqueue(item);
			}
		}
		mQueue = kept;
		OnQueueChanged();
	}

	private void OnQueueChanged()
	{
		int outgoing = 0;
		foreach (RequestHandlerQueueItem item in mQueue)
		{
			if (item.socialRequest.Sender == RequestManager.Player)
			{
				outgoing++;
			}
		}
		int ingoing = mQueue.Count - outgoing;

		UpdateVisibility(ingoing);

		if (RequestCountChanged != null)
		{
			RequestCountChanged(mQueue.Count, outgoing, ingoing);
		}
	}

	private void UpdateVisibility(int ingoing)
	{
		if (displayRoot != null)
		{
			displayRoot.SetActive(ingoing > 0);
		}
	}

	private void OpenOverview()
	{
		if (mQueue.Count == 0 || PopupQueue.PopupCurrentlyActive<PopupGoogleGiftOverview>())
		{
			return;
		}

		PopupQueue.PopupGoogleGiftOverviewParameters parameters = new PopupQueue.PopupGoogleGiftOverviewParameters();
		parameters.Queue = new Queue<RequestHandlerQueueItem>(mQueue);
		parameters.AddBackgroundPlane = true;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		PopupQueue.CreatePopup<PopupGoogleGiftOverview>(parameters);
	}
}
