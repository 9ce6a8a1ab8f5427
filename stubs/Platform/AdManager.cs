// Stand-in for the studio's platform kit (banner ads): no ad network, so no banner is ever received or shown.
using UnityEngine;

namespace galrerel
{
	public class AdManager : miberen.AbstractManager<AdManager, miberen.AdConnector, AdManager.Delegate>
	{
		public enum Error
		{
			NO_FILL
		}

		public interface Delegate
		{
			void OnAdReceived(string moduleIdentifier);
			void OnAdFailed(string moduleIdentifier, Error errorCode);
			void OnPresentAd(string moduleIdentifier);
			void OnAdDismissed(string moduleIdentifier);
			void OnLeaveApplication(string moduleIdentifier);
			void OnRemoveAdButtonPressed(string moduleIdentifier);
		}

		private const string kModule = "DefaultModule";

		private bool mVisible;
		private bool mRemoveAdButtonAnimated = true;

		public bool IsRemoveAdButtonAnimated
		{
			get { return mRemoveAdButtonAnimated; }
		}

		/// <summary>
		/// There is no ad network to ask: every request ends without an ad.
		/// </summary>
		public void RequestAd()
		{
			Answer(d => d.OnAdFailed(kModule, Error.NO_FILL));
		}

		public void SetAdVisibility(bool visible)
		{
			mVisible = visible;
		}

		public bool GetAdVisibility()
		{
			return mVisible;
		}

		/// <summary>
		/// Size of the banner on screen in pixels; no banner is ever loaded, so it takes no room.
		/// </summary>
		public Vector2 GetAdDimension()
		{
			return Vector2.zero;
		}

		public void StopRemoveAdButtonAnimation(bool stop)
		{
			mRemoveAdButtonAnimated = !stop;
		}
	}
}
