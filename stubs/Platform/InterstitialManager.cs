// Stand-in for the studio's platform kit (interstitial and rewarded videos): no ad network, so no interstitial is ever ready.
using UnityEngine;

namespace galrerel
{
	public class InterstitialManager : miberen.AbstractManager<InterstitialManager, miberen.InterstitialConnector, InterstitialManager.Delegate>
	{
		public enum Error
		{
			NO_FILL,
			NOT_READY
		}

		public interface Delegate
		{
			void OnRewardedInterstitialReceived(string moduleIdentifier, int reward);
			void OnRewardedInterstitialFinished(string moduleIdentifier, int reward);
			void OnInterstitialReceived(string moduleIdentifier);
			void OnFailedToReceiveInterstitial(string moduleIdentifier, Error errorCode);
			void OnPresentInterstitial(string moduleIdentifier);
			void OnInterstitialDismissed(string moduleIdentifier);
			void OnLeaveApplication(string moduleIdentifier);
		}

		public bool IsInterstitialReady(string moduleIdentifier)
		{
			return false;
		}

		/// <summary>
		/// Nothing is ever received, so every request fails with no fill.
		/// </summary>
		public void RequestInterstitial(string moduleIdentifier)
		{
			Answer(d => d.OnFailedToReceiveInterstitial(moduleIdentifier, Error.NO_FILL));
		}

		/// <summary>
		/// With no interstitial ready there is nothing to show; the delegates hear that it failed.
		/// </summary>
		public void ShowInterstitial(string moduleIdentifier)
		{
			Debug.Log("InterstitialManager: no interstitial ready for " + moduleIdentifier);
			Answer(d => d.OnFailedToReceiveInterstitial(moduleIdentifier, Error.NOT_READY));
		}
	}
}
