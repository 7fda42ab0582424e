/*
 * Static wrapper around the ad SDK calls. Init runs its setup once, preloads a rewarded ad and
 * registers the listener name "AppLovinHelper". onAppLovinEventReceived then updates the crystal
 * balance on an approved reward and preloads another rewarded ad after one is hidden.
 */
using UnityEngine;

public class AppLovinHelper : MonoBehaviour {
	/// <summary>
	/// Static, so one flag covers every caller; once set, later Init calls only log.
	/// </summary>
	public static bool isInitialized = false;

	public static void Init()
	{
		Debug.Log ("Initialize AppLovin");
		if (!isInitialized)
		{
			AppLovin.InitializeSdk();
			AppLovin.LoadRewardedInterstitial();
			AppLovin.SetUnityAdListener("AppLovinHelper");
			isInitialized = true;
		}
	}

	public static bool IsAdReady()
	{
		return AppLovin.HasPreloadedInterstitial();
	}

	public static void ShowInterstitial()
	{
		AppLovin.ShowInterstitial();
	}

	public static bool IsVideoAdReady()
	{
		return AppLovin.IsIncentInterstitialReady();
	}

	public static void ShowVideoAd()
	{
		Debug.Log ("AppLovin ShowVideoAd");
		// The user id is set before the readiness check, so it is passed even when no video is
		// shown.
		AppLovin.SetRewardedVideoUsername(PlayerInfo.Instance.uid);
		if (AppLovin.IsIncentInterstitialReady())
		{
			AppLovin.ShowRewardedInterstitial();
		}
		else
		{
			Debug.Log ("AppLovin video not available");
		}

	}

	/// <summary>
	/// Events are matched by substring; only the first matching branch runs, and other events are
	/// only logged.
	/// </summary>
	private void onAppLovinEventReceived(string ev)
	{
		Debug.Log ("onAppLovinEventReceived");
		Debug.Log (ev);

		if(ev.Contains("REWARDAPPROVEDINFO"))
		{
			PlayerInfo.UpdateCrystalBalance();
		}
		else if(ev.Contains("LOADEDREWARDED") || ev.Contains("LOADREWARDEDFAILED"))
		{
			// Load results need no handling here.
		}
		else if(ev.Contains("HIDDENREWARDED"))
		{
			AppLovin.LoadRewardedInterstitial();
		}
	}


}
