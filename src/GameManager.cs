/*
 * Sets up a session and owns the game definitions. Awake parses the bundled JSON into one
 * dictionary that every definition lookup reads. Start picks the player source (saved on the
 * device, then Google Play when an id is known, else Facebook) and ends in LoadGame or NewGame.
 * LoadGame fills PlayerInfo from the server record and falls back to NewGame when there is none,
 * and SaveGame gathers farm, quests, orders, town and player fields and sends them. A single
 * yes/no dialog is shared through static callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start of the game: loads the definitions (Resources/Data/GameData.json), finds or creates the player's
/// account, loads or creates the farm, and saves the game to the server.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager Instance;

	public bool isVisiting = false;

	// Message dialog (OK = MessageYes)
	public GameObject messageView;
	public Text messageLabel;

	private static Action s_OnOk;
	private static Action s_OnCancel;
	/// <summary>
	/// Last id handed out by GenerateUID; it is static so ids keep increasing across all instances.
	/// </summary>
	private static ulong s_LastUID = 0;

	private Dictionary<string, object> _data;

	void Awake() {
		Instance = this;
		TextAsset text = Resources.Load("Data/GameData") as TextAsset;
		_data = Facebook.MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>;
	}

	void Start() {
		AppLovinHelper.Init();

		PlayerInfo player = PlayerInfo.Instance;
		if (player.LoadPlayerInfoFromDevice()) {
			LoadGame();
		} else if (GooglePlayHelper.playerID != null && GooglePlayHelper.playerID.Length > 0) {
			// Found means the account exists, so its farm is loaded from the server; otherwise a
			// new farm starts.
			player.LoadPlayerInfoFromGooglePlay((bool found) => { if (found) LoadGame(); else NewGame(); });
		} else {
			player.LoadPlayerFromFacebook((bool found) => { if (found) LoadGame(); else NewGame(); });
		}
	}

	////////////////////////////////////////////////////////////
	// LOAD / SAVE

	private void LoadGame() {
		NetworkManager.Instance.LoadGame(PlayerInfo.Instance.uid, (Dictionary<string, object> game) => {
			// With no server record for this uid, the player falls back to a fresh farm.
			if (game == null) {
				Debug.Log("No saved game for " + PlayerInfo.Instance.uid);
				NewGame();
				return;
			}
			Debug.Log("Loading game " + PlayerInfo.Instance.uid);
			PlayerInfo p = PlayerInfo.Instance;
			p.cash = syUtils.GetAsInt(game["cash"]);
			p.exp = syUtils.GetAsInt(game["exp"]);
			p.level = syUtils.GetAsInt(game["level"]);
			p.fairScore = syUtils.GetAsInt(game["fairScore"]);
			// as string yields null for a null or non-string value, and ?? turns that into an
			// empty id.
			p.fbID = game["fbID"] as string ?? "";
			p.googlePlayID = game["googlePlayID"] as string ?? "";
			// Records without a town key skip TownInfo.Load and leave the town as it is.
			if (game.ContainsKey("town"))
				TownInfo.Instance.Load((Dictionary<string, object>)game["town"]);
			p.parseFarmInfo(game);
			PlayerInfo.UpdateCrystalBalance();
		});
	}

	private void NewGame() {
		Debug.Log("Starting a new game");
		PlayerInfo.Instance.NewPlayer();
		PlayerInfo.Instance.parseFarmInfo(GetNewFarm());
		// The wolf and the rain wait their full time from now.
		PlayerInfo.Instance.wolfLastAppearTime = Game.Instance.GetAbsoluteMachineTime();
		PlayerInfo.Instance.rainLastUsedTime = PlayerInfo.Instance.wolfLastAppearTime;
		// SaveGame sends nothing unless PlayerInfo and Game both report isInitialized.
		SaveGame();
		PlayerInfo.UpdateCrystalBalance();
	}

	public void SaveGame() {
		PlayerInfo p = PlayerInfo.Instance;
		if (p == null || !p.isInitialized || !Game.Instance.isInitialized)
			return;

		Dictionary<string, object> game = p.encodeFarmInfo();
		game["quest_dict"] = QuestManager.Instance.Encode();
		// A null order list is saved as an empty list; otherwise each order is upcast to object
		// for the JSON record.
		game["orders"] = p._orders == null ? new List<object>() : p._orders.ConvertAll(o => (object)o);
		game["town"] = TownInfo.Instance.Encode();
		game["cash"] = p.cash;
		game["exp"] = p.exp;
		game["level"] = p.level;
		game["fairScore"] = p.fairScore;
		game["fbID"] = p.fbID;
		game["googlePlayID"] = p.googlePlayID;
		NetworkManager.Instance.SaveGame(game);
		Debug.Log("Game saved");
	}

	// Leaving the game sends it to the background: save what was done.
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus)
			SaveGame();
	}

	////////////////////////////////////////////////////////////
	// DEFINITIONS

	private Dictionary<string, object> FindInList(string key, string idKey, int id) {
		// A linear scan returns the first entry whose idKey matches, or null when none does.
		foreach (Dictionary<string, object> d in (List<object>)_data[key]) {
			if (syUtils.GetAsInt(d[idKey]) == id)
				return d;
		}
		return null;
	}

	public Dictionary<string, object> GetBuildingDefinition(int typeID) {
		return FindInList("buildings", "typeID", typeID);
	}

	public Dictionary<string, object> GetDecorationDefinition(int typeID) {
		return FindInList("decorations", "typeID", typeID);
	}

	public Dictionary<string, object> GetItemDefinition(int typeID) {
		return FindInList("items", "typeID", typeID);
	}

	public DogTypeDefinition GetDogDefinition(int typeID) {
		Dictionary<string, object> d = FindInList("dogs", "typeID", typeID);
		if (d == null)
			return null;
		DogTypeDefinition def = new DogTypeDefinition();
		def.name = d["name"].ToString();
		def.iconName = d["iconName"].ToString();
		def.cash = syUtils.GetAsInt(d["cash"]);
		return def;
	}

	public Dictionary<string, object> GetGiftDefinition(int giftID) {
		return FindInList("gifts", "id", giftID);
	}

	public List<Dictionary<string, object>> GetGiftsForLevel(int maxLevel) {
		List<Dictionary<string, object>> gifts = new List<Dictionary<string, object>>();
		foreach (Dictionary<string, object> d in (List<object>)_data["gifts"]) {
			if (syUtils.GetAsInt(d["level"]) <= maxLevel)
				gifts.Add(d);
		}
		return gifts;
	}

	public Dictionary<string, object> GetQuestDefinition(int questID) {
		return FindInList("quests", "id", questID);
	}

	public int GetDogTrainCostForLevel(int level) {
		object cost;
		// Costs are keyed by the level as text, so level 3 reads key "3". Negative costs become 0,
		// and a missing level costs 0.
		if (((Dictionary<string, object>)_data["dog_train_costs"]).TryGetValue(level.ToString(), out cost))
			return Mathf.Max(0, syUtils.GetAsInt(cost));
		return 0;
	}

	public int GetExpRequiredForLevel(int level) {
		List<object> levels = (List<object>)_data["exp_levels"];
		// exp_levels is indexed from level 1, so level 1 reads entry 0; levels outside 1..Count
		// give -1.
		if (level < 1 || level > levels.Count)
			return -1;
		return syUtils.GetAsInt(levels[level - 1]);
	}

	public int GetMaxLevel() {
		return ((List<object>)_data["exp_levels"]).Count;
	}

	private Dictionary<string, object> GetOrderType(TradingPostMenu.OrderType type) {
		object d;
		((Dictionary<string, object>)_data["order_types"]).TryGetValue(type.ToString(), out d);
		return d as Dictionary<string, object>;
	}

	public List<object> GetItemsForOrderType(TradingPostMenu.OrderType type) {
		Dictionary<string, object> d = GetOrderType(type);
		return d == null ? null : (List<object>)d["items"];
	}

	public Dictionary<string, object> GetRewardInfoForOrderType(TradingPostMenu.OrderType type) {
		return (Dictionary<string, object>)GetOrderType(type)["reward"];
	}

	public List<Dictionary<string, object>> GetUnitsForTab(string tab) {
		List<Dictionary<string, object>> units = new List<Dictionary<string, object>>();
		// Results come in this order: matching buildings, then decorations, then items. Entries
		// without a tab are skipped.
		foreach (string key in new string[] { "buildings", "decorations", "items" }) {
			foreach (Dictionary<string, object> d in (List<object>)_data[key]) {
				if (d.ContainsKey("tab") && d["tab"].ToString() == tab)
					units.Add(d);
			}
		}
		return units;
	}

	public List<Dictionary<string, object>> GetStoreProducts(string tab) {
		List<Dictionary<string, object>> products = new List<Dictionary<string, object>>();
		foreach (Dictionary<string, object> d in (List<object>)((Dictionary<string, object>)_data["store"])[tab])
			products.Add(d);
		return products;
	}

	public List<object> GetTownPlots() {
		return (List<object>)_data["town_plots"];
	}

	public Dictionary<string, object> GetNewFarm() {
		return (Dictionary<string, object>)_data["new_farm"];
	}

	////////////////////////////////////////////////////////////
	// UTILITIES

	public static ulong GenerateUID() {
		ulong uid = (ulong)DateTime.UtcNow.Ticks;
		// Ticks alone can repeat for calls within one tick. Bumping past the last id keeps ids
		// strictly increasing, so two calls reading 1000 give 1000 and 1001.
		if (uid <= s_LastUID)
			uid = s_LastUID + 1;
		s_LastUID = uid;
		return uid;
	}

	/// <summary>
	/// Both callbacks null = a plain message; otherwise a yes/no dialog.
	/// </summary>
	public static void ShowCustomMessage(string msg, Action onOk, Action onCancel) {
		Debug.Log("Message: " + msg);
		// A new dialog replaces any pending callbacks, so an earlier unanswered dialog's actions
		// are dropped.
		s_OnOk = onOk;
		s_OnCancel = onCancel;
		Instance.messageLabel.text = msg;
		Instance.messageView.SetActive(true);
	}

	public void MessageYes() {
		// The callback is copied before CloseMessage clears the statics. It still runs, and it may
		// open a new dialog without that dialog's callbacks being cleared.
		Action cb = s_OnOk;
		CloseMessage();
		if (cb != null)
			cb();
	}

	public void MessageNo() {
		// Same order as MessageYes, for the cancel callback.
		Action cb = s_OnCancel;
		CloseMessage();
		if (cb != null)
			cb();
	}

	private void CloseMessage() {
		s_OnOk = null;
		s_OnCancel = null;
		messageView.SetActive(false);
	}
}
