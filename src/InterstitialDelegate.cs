/*
 * Receives ad-plugin callbacks and routes each one to the game's InterstitialManager by its module
 * identifier string. The three rewarded module names each map to their own handler, and other
 * modules are treated as the plain video interstitial. It also pauses the game while an ad is
 * presented or the app is left. It unpauses when an ad is dismissed or a rewarded one finishes.
 */
using UnityEngine;
using System;

public class InterstitialDelegate : galrerel.InterstitialManager.Delegate {
	
	/// <summary>
	/// Unknown module names are ignored here, so a reward callback from any other module does
	/// nothing.
	/// </summary>
	public void OnRewardedInterstitialReceived(string moduleIdentifier, int reward) {
		if(moduleIdentifier == "AdColonyRewarded") {
			GlobalGameObjects.InterstitialManager.OnRewardedInterstitialReceived(reward);
		}
		else if(moduleIdentifier == "AdColonyDoubleDaily") {
			GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialReceived(reward);
		}
		else if(moduleIdentifier == "AdColonyXpBoost") {
			GlobalGameObjects.InterstitialManager.OnXpBoostInterstitialReceived(reward);
		}
	}
	
	public void OnRewardedInterstitialFinished(string moduleIdentifier, int reward) {
		// Unpauses before routing, for every module, including unrecognised ones.
		Config.PauseGame(false);
		if(moduleIdentifier == "AdColonyRewarded") {
			GlobalGameObjects.InterstitialManager.OnRewardedInterstitialFinished(reward);
		}
		else if(moduleIdentifier == "AdColonyDoubleDaily") {
			GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialFinished(reward);
		}
		else if(moduleIdentifier == "AdColonyXpBoost") {
			GlobalGameObjects.InterstitialManager.OnXpBoostInterstitialFinished(reward);
		}
	}
	
	public void OnInterstitialReceived(string moduleIdentifier) {
		// Every module is reported as the plain interstitial; the manager drops the call while its
		// own coroutine is running.
		GlobalGameObjects.InterstitialManager.OnInterstitialReceived();
	}
	
	public void OnFailedToReceiveInterstitial(string moduleIdentifier, galrerel.InterstitialManager.Error errorCode) {
		if(moduleIdentifier == "AdColonyRewarded") {
			GlobalGameObjects.InterstitialManager.OnRewardedInterstitialRequestFailed();
		}
		else if(moduleIdentifier == "AdColonyDoubleDaily") {
			GlobalGameObjects.InterstitialManager.OnDoubleDailyInterstitialFailed();
		}
		else if(moduleIdentifier == "AdColonyXpBoost") {
			GlobalGameObjects.InterstitialManager.OnXpBoostInterstitialFailed();
		}
		else {
			GlobalGameObjects.InterstitialManager.OnInterstitialRequestFailed();
		}
	}
	
	public void OnPresentInterstitial(string moduleIdentifier) {
		Config.PauseGame(true);
	}
	
	public void OnInterstitialDismissed(string moduleIdentifier) {
		Config.PauseGame(false);
		GlobalGameObjects.InterstitialManager.OnInterstitialFinished();
	}
	
	public void OnLeaveApplication(string moduleIdentifier) {
		Config.PauseGame(true);
	}
}
