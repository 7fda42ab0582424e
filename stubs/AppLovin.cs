// Stand-in for the AppLovin ads SDK: one rewarded ad at a time, events sent to the listener object by name; a shown
// rewarded ad credits RewardCrystals on the GameServer stand-in (the ad network's server-to-server reward).
using UnityEngine;

public static class AppLovin
{
	public const int RewardCrystals = 2;

	static bool initialized, rewardedLoaded, loadedUnsent;
	static string listener, username;

	static void Send(string ev)
	{
		GameObject go = GameObject.Find(listener);
		if (go != null) go.SendMessage("onAppLovinEventReceived", ev);
	}

	public static void InitializeSdk() { initialized = true; Debug.Log("AppLovin: SDK initialized"); }

	public static void LoadRewardedInterstitial()
	{
		rewardedLoaded = true;
		loadedUnsent = listener == null;
		if (listener != null) Send("LOADEDREWARDED");
	}

	public static void SetUnityAdListener(string gameObjectName)
	{
		listener = gameObjectName;
		if (loadedUnsent) { loadedUnsent = false; Send("LOADEDREWARDED"); }
	}

	public static bool HasPreloadedInterstitial() { return initialized; }

	public static void ShowInterstitial() { Debug.Log("AppLovin: interstitial shown"); }

	public static bool IsIncentInterstitialReady() { return rewardedLoaded; }

	public static void SetRewardedVideoUsername(string user) { username = user; }

	public static void ShowRewardedInterstitial()
	{
		Debug.Log("AppLovin: rewarded video shown to " + username);
		rewardedLoaded = false;
		if (!string.IsNullOrEmpty(username)) GameServer.Credit(username, RewardCrystals);
		Send("REWARDAPPROVEDINFO");
		Send("HIDDENREWARDED");
	}
}
