/*
 * Forwards the game's account, save, crystal and mail requests to GameServer under the current
 * player's uid and hands each result to the caller. Update polls the mail every 30 seconds once
 * the game is initialized, and each poll raises OnGotMail or OnNoMail. A successful spend or
 * purchase re-reads the balance from the server into PlayerInfo's cached balance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the game server for the current player (PlayerInfo.uid): accounts, saved games, crystals, gift mail.
/// Callbacks are invoked before the call returns.
/// </summary>
public class NetworkManager : MonoBehaviour {

	public static bool SF_DEBUG_UNLIMITED_CRYSTALS = false;

	public delegate void MailDelegate();
	public static event MailDelegate OnGotMail;
	public static event MailDelegate OnNoMail;

	public static NetworkManager Instance;

	/// <summary>
	/// Seconds between mail polls, measured with Time.time. Because _nextMailCheck starts at zero,
	/// the first poll runs on the first frame after the game is initialized.
	/// </summary>
	private const float MailCheckInterval = 30.0f;
	private float _nextMailCheck = 0;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// The uid is read from PlayerInfo on every call rather than stored, so each request uses
	/// whatever uid PlayerInfo holds at that moment.
	/// </summary>
	private static string UID {
		get { return PlayerInfo.Instance.uid; }
	}

	void Update() {
		if (Game.Instance == null || !Game.Instance.isInitialized || Time.time < _nextMailCheck)
			return;
		_nextMailCheck = Time.time + MailCheckInterval;

		// At most one of the two events fires per poll, and only if it has subscribers. An empty
		// list counts as no mail.
		GetMail((List<object> mail) => {
			if (mail.Count > 0) {
				if (OnGotMail != null)
					OnGotMail();
			} else if (OnNoMail != null) {
				OnNoMail();
			}
		});
	}

	////////////////////////////////////////////////////////////
	// ACCOUNTS & GAMES

	public void RequestCheckForExistingAccount(string email, string fbID, string gameCenterID, string googlePlayID, Action<List<object>> callback) {
		callback(GameServer.FindAccounts(email, fbID, gameCenterID, googlePlayID));
	}

	public void SaveGame(Dictionary<string, object> game) {
		GameServer.SaveGame(UID, game);
	}

	public void LoadGame(string uid, Action<Dictionary<string, object>> callback) {
		callback(GameServer.LoadGame(uid));
	}

	////////////////////////////////////////////////////////////
	// CRYSTALS

	public static void UpdateCrystalBalance(Action<int> callback) {
		// Unlike the other calls, the callback is optional here, and the balance is fetched even
		// when the callback is null.
		int balance = GameServer.GetBalance(UID);
		if (callback != null)
			callback(balance);
	}

	public void SpendCrystals(int amount, Action onSuccess, Action onFail) {
		if (GameServer.Spend(UID, amount)) {
			Debug.Log("Spent " + amount + " crystals");
			// The cached balance is re-read from the server after the spend rather than reduced
			// locally, so it shows the server's figure.
			PlayerInfo.UpdateCachedCrystalBalance(GameServer.GetBalance(UID));
			if (onSuccess != null)
				onSuccess();
		} else {
			Debug.Log("Not enough crystals to spend " + amount);
			if (onFail != null)
				onFail();
			// The not-enough-crystals alert appears after onFail runs, whether or not onFail was
			// given.
			HUD.Instance.ShowNotEnoughCrystalsAlert();
		}
	}

	public void FBBuyCrystals(string productID, IDictionary<string, object> payResult, Action onSuccess, Action onFail) {
		if (GameServer.CreditPurchase(UID, productID, payResult)) {
			PlayerInfo.UpdateCachedCrystalBalance(GameServer.GetBalance(UID));
			if (onSuccess != null)
				onSuccess();
		} else if (onFail != null) {
			onFail();
		}
	}

	////////////////////////////////////////////////////////////
	// GIFTS

	public void RequestUserSendGift(Dictionary<string, object> gift, List<string> friendIDs, string network) {
		// One SendGift call is made per friend ID; an empty list sends nothing.
		foreach (string friendID in friendIDs) {
			Debug.Log("Sending gift to " + network + " friend " + friendID);
			GameServer.SendGift(UID, friendID, gift);
		}
	}

	public void GetMail(Action<List<object>> callback) {
		callback(GameServer.GetMail(UID));
	}

	public void DeleteMail(string mailID) {
		GameServer.DeleteMail(UID, mailID);
	}
}
