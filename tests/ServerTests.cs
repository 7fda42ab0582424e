/*
 * Tests of crystal and coin purchases, account recovery across devices, Facebook linking, rewarded
 * videos and gift mail, each on fresh state files from Play.NewGame. Results are checked both in
 * the game and in the server's records read through GameServer, so a change counts only once the
 * server holds it. A new game has 10 crystals and 250 coins, and the totals below start from
 * those.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServerTests
{
	/// <summary>
	/// The crystal balance as the server holds it for the current account.
	/// </summary>
	static int Balance { get { return GameServer.GetBalance(Play.Player.uid); } }

	static string Screen { get { return Play.Run("screen"); } }

	[Fact]
	public void TooFewCrystalsForACoinPackLeadToTheStore()
	{
		Play.NewGame();
		// The 3000-coin pack costs 20: refused, nothing taken or paid, and the dialog leads to the crystal store.
		Play.Run("press HUD coinButtonTapped", "press storeMenu Buy 2");
		Assert.Equal("You don't have enough crystals to buy this, would you like to get more?", GameManager.Instance.messageLabel.text);
		Assert.Equal(10, Balance);
		Assert.Equal(250, Play.Player.cash);
		Play.Run("press GameManager MessageYes");
		Assert.False(GameManager.Instance.messageView.activeSelf);
		Assert.Equal("10 Crystals - 0.99", Play.Get<Text>("Buy0").text);
	}

	[Fact]
	public void ASecondDeviceWithTheSameIdResumesTheAccount()
	{
		Play.NewGame("fb1");
		string uid = Play.Player.uid;
		Play.Run("press HUD ShowBuildMenu supplies", "press buildMenu Buy 60");
		// Appending a suffix gives the next launch empty local prefs while the server file stays
		// shared, so the account can only come back through the Facebook id. Cash 280 is 250 - 20
		// for the hay + 50 from quest 1.
		PlayerPrefs.FilePath += ".device2";
		Play.Restart("fb1");
		Assert.Equal(uid, Play.Player.uid);
		Assert.Equal(280, Play.Player.cash);
		Assert.Equal(2, Game.Instance.CountItemsOfType(60));

		// A Google Play id with no Facebook user gets an account of its own. The town round trip
		// saves the collected wool, so the fourth device finds it.
		PlayerPrefs.FilePath += ".device3";
		Play.Restart(googlePlayID: "gp1");
		string gpUid = Play.Player.uid;
		Assert.NotEqual(uid, gpUid);
		Play.Run("tapon Wool", "press HUD ShowTown", "press HUD HideTown");
		PlayerPrefs.FilePath += ".device4";
		Play.Restart(googlePlayID: "gp1");
		Assert.Equal(gpUid, Play.Player.uid);
		Assert.Equal(2, Game.Instance.CountItemsOfType(76));
	}

	[Fact]
	public void ConnectFacebookLinksTheIdAndFillsTheFriends()
	{
		Play.NewGame();
		Play.Restart("fbC", "fbX,fbY");
		Assert.Null(FacebookHelper.friendsList);
		Play.Run("press PlayerInfo LoadPlayerInfoFromFacebook");
		Assert.Equal(2, FacebookHelper.friendsList.Count);
		Assert.Equal("fbC", Play.Player.fbID);
		Play.Run("press HUD ShowTown", "press HUD HideTown");
		// After the save on leaving town, exactly one server account carries the Facebook id, and
		// it is this player's.
		List<object> found = GameServer.FindAccounts("", "fbC", "", "");
		Assert.Single(found);
		Assert.Equal(Play.Player.uid, ((Dictionary<string, object>)found[0])["id"]);
	}

	[Fact]
	public void CrystalPackReachesPaymentsAndOnlyAPaidAnswerCredits()
	{
		Play.NewGame();
		Play.Run("press HUD crystalButtonTapped");
		Assert.Contains("FB: pay https://example.com/pay/crystal6.html", Play.Run("press storeMenu Buy 5"));
		Assert.Equal(10, Balance);
		Assert.Equal(3, Game.Instance.GetNumSheep());

		// Once the payment reports completed, the same pack credits 700, 10 + 700 = 710, and adds
		// one sheep.
		FB.Canvas.PayCompleted = true;
		string output = Play.Run("press storeMenu Buy 5");
		Assert.Equal(710, Balance);
		Assert.Equal(710, PlayerInfo.GetCrystalCount());
		Assert.Equal(4, Game.Instance.GetNumSheep());
		Assert.Contains("Amplitude: revenue hk.garmeno.item.crystal6 x1 at 49.99", output);
		Assert.Equal("Thank you, 700 Crystals and a special sheep purchased.", GameManager.Instance.messageLabel.text);

		// Other packs bring no sheep.
		Play.Run("press GameManager MessageYes", "press storeMenu Buy 0");
		// Pack 0 adds 10 crystals, 710 + 10 = 720, and brings no sheep.
		Assert.Equal(720, Balance);
		Assert.Equal(4, Game.Instance.GetNumSheep());
	}

	[Fact]
	public void CoinPackSpendsCrystalsForCash()
	{
		Play.NewGame();
		string output = Play.Run("press HUD coinButtonTapped", "press storeMenu Buy 0");
		Assert.Contains("[sound] confirmSound", output);
		// Pack 0 trades 5 crystals for 500 coins: 10 - 5 = 5 and 250 + 500 = 750. The saved game
		// on the server already holds the new cash.
		Assert.Equal(5, Balance);
		Assert.Equal(750, Play.Player.cash);
		Assert.Equal(750, syUtils.GetAsInt(GameServer.LoadGame(Play.Player.uid)["cash"]));
	}

	[Fact]
	public void RewardedVideoIsCreditedByTheServerAndTheNextOneLoads()
	{
		Play.NewGame();
		Play.Run("press HUD crystalButtonTapped");
		string output = Play.Run("press storeMenu WatchVideo");
		Assert.Equal(10 + AppLovin.RewardCrystals, Balance);
		Assert.Contains("crystalCountLabel: " + (10 + AppLovin.RewardCrystals), Screen);
		// Only the output after the reward approval is searched, so the next rewarded ad must load
		// after the credit.
		Assert.Contains("LOADEDREWARDED", output.Substring(output.IndexOf("REWARDAPPROVEDINFO")));
		Assert.True(AppLovinHelper.IsVideoAdReady());
		Assert.NotNull(Host.Find("WatchVideo"));
	}

	[Fact]
	public void FriendsGiftMailShowsTheAlertAndIsCollected()
	{
		Play.NewGame("fbB");
		HUD hud = HUD.Instance;
		// The gift is addressed to the Facebook id but read back by uid below. The alert shows
		// only once the 30-second wait has passed.
		GameServer.SendGift("friend", "fbB", new Dictionary<string, object> { { "giftName", "Red Packet" }, { "itemID", 107 } });
		Assert.False(hud.giftAlert.gameObject.activeSelf);
		Assert.Contains("[sound] 19_giftRecieved", Play.Run("wait 30"));
		Assert.True(hud.giftAlert.gameObject.activeSelf);

		Play.Run("press HUD ShowInboxMenu");
		Assert.Equal("From friend: Red Packet", Play.Get<Text>("Mail0").text);
		Play.Run("press inboxMenu Collect 0");
		Assert.Equal(2, Game.Instance.CountItemsOfType(107));
		Assert.Empty(GameServer.GetMail(Play.Player.uid));
		Assert.Null(Host.Find("Mail0"));
		Assert.False(hud.giftAlert.gameObject.activeSelf);
	}
}
