// Stand-in for the game's server (a plain in-process stand-in): accounts, saved games, crystal balances, gift mail and
// purchase credit, kept in the JSON file GameServer.FilePath (read at each call, written after each change).
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

public static class GameServer
{
	public const int StartingCrystals = 10;
	public static string FilePath { get; set; } = Environment.GetEnvironmentVariable("SHEEP_SERVER") ?? "server.json";

	static readonly string[] LinkKeys = { "email", "fbID", "googlePlayID", "gameCenterID" };
	static readonly Dictionary<string, int> Products = new Dictionary<string, int> {
		{ "hk.garmeno.item.crystal1", 10 }, { "hk.garmeno.item.crystal2", 25 }, { "hk.garmeno.item.crystal3", 60 },
		{ "hk.garmeno.item.crystal4", 130 }, { "hk.garmeno.item.crystal5", 300 }, { "hk.garmeno.item.crystal6", 700 } };

	// {"accounts": {uid: {"email","fbID","googlePlayID","gameCenterID","crystals","game"}}, "mail": [{"id","to","from","gift"}]}
	static Dictionary<string, object> Read()
	{
		Dictionary<string, object> s = File.Exists(FilePath) ? Json.Deserialize(File.ReadAllText(FilePath)) as Dictionary<string, object> : null;
		return s ?? new Dictionary<string, object> { { "accounts", new Dictionary<string, object>() }, { "mail", new List<object>() } };
	}

	static void Write(Dictionary<string, object> s) { File.WriteAllText(FilePath, Json.Serialize(s)); }

	static Dictionary<string, object> Accounts(Dictionary<string, object> s) { return (Dictionary<string, object>)s["accounts"]; }

	// The uid's account, created (in memory) with the starting balance when new.
	static Dictionary<string, object> Account(Dictionary<string, object> s, string uid)
	{
		object a;
		if (!Accounts(s).TryGetValue(uid, out a)) {
			Dictionary<string, object> n = new Dictionary<string, object> { { "crystals", StartingCrystals }, { "game", null } };
			foreach (string k in LinkKeys) n[k] = "";
			Accounts(s)[uid] = a = n;
		}
		return (Dictionary<string, object>)a;
	}

	public static List<object> FindAccounts(string email, string fbID, string gameCenterID, string googlePlayID)
	{
		string[] given = { email, fbID, googlePlayID, gameCenterID };
		List<object> found = new List<object>();
		foreach (KeyValuePair<string, object> a in Accounts(Read())) {
			Dictionary<string, object> acct = (Dictionary<string, object>)a.Value;
			for (int i = 0; i < LinkKeys.Length; i++) {
				if (!string.IsNullOrEmpty(given[i]) && given[i] == acct[LinkKeys[i]] as string) {
					found.Add(new Dictionary<string, object> { { "id", a.Key } });
					break;
				}
			}
		}
		return found;
	}

	public static void SaveGame(string uid, Dictionary<string, object> game)
	{
		Dictionary<string, object> s = Read();
		Dictionary<string, object> acct = Account(s, uid);
		object id;
		foreach (string k in LinkKeys)
			if (game.TryGetValue(k, out id) && id != null && id.ToString().Length > 0) acct[k] = id.ToString();
		acct["game"] = game;
		Write(s);
	}

	public static Dictionary<string, object> LoadGame(string uid)
	{
		object a;
		return Accounts(Read()).TryGetValue(uid, out a) ? ((Dictionary<string, object>)a)["game"] as Dictionary<string, object> : null;
	}

	public static int GetBalance(string uid) { return Convert.ToInt32(Account(Read(), uid)["crystals"]); }

	public static bool Spend(string uid, int amount)
	{
		Dictionary<string, object> s = Read();
		Dictionary<string, object> acct = Account(s, uid);
		int balance = Convert.ToInt32(acct["crystals"]);
		if (balance < amount) return false;
		acct["crystals"] = balance - amount;
		Write(s);
		return true;
	}

	public static int Credit(string uid, int amount)
	{
		Dictionary<string, object> s = Read();
		Dictionary<string, object> acct = Account(s, uid);
		int balance = Convert.ToInt32(acct["crystals"]) + amount;
		acct["crystals"] = balance;
		Write(s);
		return balance;
	}

	public static bool CreditPurchase(string uid, string productID, IDictionary<string, object> payResult)
	{
		object status;
		int crystals;
		if (payResult == null || !payResult.TryGetValue("status", out status) || "completed" != status as string
			|| !Products.TryGetValue(productID, out crystals)) return false;
		Credit(uid, crystals);
		return true;
	}

	public static void SendGift(string fromUid, string toID, Dictionary<string, object> gift)
	{
		Dictionary<string, object> s = Read();
		((List<object>)s["mail"]).Add(new Dictionary<string, object> {
			{ "id", Guid.NewGuid().ToString("N") }, { "to", toID }, { "from", fromUid }, { "gift", gift } });
		Write(s);
	}

	// The uid and the ids linked to its account.
	static List<string> Addresses(Dictionary<string, object> s, string uid)
	{
		List<string> ids = new List<string> { uid };
		object a;
		if (Accounts(s).TryGetValue(uid, out a))
			foreach (string k in LinkKeys) {
				string id = ((Dictionary<string, object>)a)[k] as string;
				if (!string.IsNullOrEmpty(id)) ids.Add(id);
			}
		return ids;
	}

	public static List<object> GetMail(string uid)
	{
		Dictionary<string, object> s = Read();
		List<string> ids = Addresses(s, uid);
		List<object> mail = new List<object>();
		foreach (Dictionary<string, object> m in (List<object>)s["mail"]) {
			if (!ids.Contains(m["to"] as string)) continue;
			m.Remove("to");
			mail.Add(m);
		}
		return mail;
	}

	public static void DeleteMail(string uid, string mailID)
	{
		Dictionary<string, object> s = Read();
		List<string> ids = Addresses(s, uid);
		((List<object>)s["mail"]).RemoveAll(o => {
			Dictionary<string, object> m = (Dictionary<string, object>)o;
			return m["id"] as string == mailID && ids.Contains(m["to"] as string);
		});
		Write(s);
	}
}
