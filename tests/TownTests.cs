/*
 * Tests of the town menus reached through HUD.ShowTown, mainly the post office, trading post and
 * fair, plus order generation and dog training prices. Menus are checked by the names of the cells
 * placed under their scroll views, and orders are put in through PlayerInfo.LoadOrders with the
 * Order helper. A new game has 250 coins and 10 crystals, and the expected totals below follow
 * from those. Leaving the town with HideTown saves the game, which the first test confirms across
 * a restart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownTests
{
	/// <summary>
	/// Names of the direct children only, in sibling order, since iterating a Transform does not
	/// descend further.
	/// </summary>
	static List<string> Children(GameObject parent)
	{
		List<string> names = new List<string>();
		foreach (Transform child in parent.transform)
			names.Add(child.name);
		return names;
	}

	/// <summary>
	/// Builds an order record with one wanted item and no crystal reward. startTime and duration
	/// are in the unit of GetAbsoluteMachineTime, as the expiry test relies on.
	/// </summary>
	static Dictionary<string, object> Order(ulong uid, ulong startTime, int duration, int cash, int exp, int itemID, int count)
	{
		return new Dictionary<string, object> { {"uid", uid}, {"duration", duration}, {"buyer", "Bo"}, {"cash", cash},
			{"crystals", 0}, {"exp", exp}, {"startTime", startTime},
			{"items", new List<object> { new Dictionary<string, object> { {"id", itemID}, {"count", count} } } } };
	}

	[Fact]
	public void EachTownMenuOpensAndLeavingTheTownSaves()
	{
		Play.NewGame();
		HUD hud = HUD.Instance;
		Play.Run("press HUD ShowTown");
		Assert.True(hud.townMenu.gameObject.activeSelf);
		Assert.Equal(6, Children(hud.townMenu.scrollView).Count);

		Play.Run("press HUD ShowTownMenu postoffice", "press HUD ShowTownMenu church", "press HUD ShowTownMenu cityhall",
			"press HUD ShowTownMenu trading", "press HUD ShowTownMenu crafts", "press HUD ShowTownMenu fair");
		foreach (MonoBehaviour menu in new MonoBehaviour[] { hud.postOfficeMenu, hud.churchMenu, hud.cityHallMenu, hud.tradingPostMenu, hud.craftsMenu, hud.fairMenu })
			Assert.True(menu.gameObject.activeSelf, menu.name);

		// The plot is raised only in memory, and the restart below shows that leaving town stored
		// it.
		TownInfo.Instance.UpgradePlot(2);
		Assert.Contains("Game saved", Play.Run("press HUD HideTown"));
		Assert.False(hud.townMenu.gameObject.activeSelf);

		Play.Restart();
		Assert.Equal(2, syUtils.GetAsInt(TownInfo.Instance.GetBuildingInfoForPlotID(2)["level"]));
	}

	[Fact]
	public void PostOfficeSendsAGiftToTheFacebookFriendsThenCoolsDown()
	{
		Play.NewGame("me", "f1,f2");
		PostOfficeMenu post = HUD.Instance.postOfficeMenu;
		Play.Run("press HUD ShowTownMenu postoffice");
		// At level 1 only three gifts are listed, and the watering pot is marked with the level it
		// needs.
		Assert.Equal(new List<string> { "Hay", "RedPacket", "WateringPot" }, Children(post.scrollView));
		Assert.Equal("Watering Pot (level 2)", Play.Get<StoreItemCell>("WateringPot").nameLabel.text);

		// Level 3 shows gifts up to level 5: the inactive medicine is skipped, the level 4 rose is locked.
		Play.Player.level = 3;
		Play.Run("press HUD ShowTownMenu postoffice");
		Assert.Equal(new List<string> { "Hay", "RedPacket", "WateringPot", "Rose" }, Children(post.scrollView));
		Assert.Equal("Rose (level 4)", Play.Get<StoreItemCell>("Rose").nameLabel.text);
		Assert.Equal("Watering Pot", Play.Get<StoreItemCell>("WateringPot").nameLabel.text);

		Play.Run("press Hay Tap");
		Assert.Equal("A bale of hay for your friend's sheep.", post.descriptionLabel.text);
		// Sending mails the hay to each Facebook friend, one mail each.
		Play.Run("press Hay Send");
		foreach (string friend in new[] { "f1", "f2" }) {
			List<object> mail = GameServer.GetMail(friend);
			Assert.Single(mail);
			Assert.Equal(60, syUtils.GetAsInt(((Dictionary<string, object>)((Dictionary<string, object>)mail[0])["gift"])["itemID"]));
		}

		Play.Run("press HUD ShowTownMenu postoffice");
		Assert.Empty(Children(post.scrollView));
		// Either text is accepted because a second may pass after sending: 14400 s formats as 4h0m
		// and 14399 s as 3h59m.
		Assert.Contains(post.descriptionLabel.text, new[] { "You can send gifts again in 4h0m", "You can send gifts again in 3h59m" });
		Assert.Contains("FB: app invite", Play.Run("press postOfficeMenu InviteFriends"));
	}

	[Fact]
	public void TradingPostListsOrdersAndDeliversOnlyWithTheItems()
	{
		Play.NewGame();
		ulong now = Game.Instance.GetAbsoluteMachineTime();
		Play.Player.LoadOrders(new List<object> { Order(7, now, 3600, 120, 3, 76, 1), Order(8, now, 3600, 90, 2, 107, 2) });
		TradingPostMenu trading = HUD.Instance.tradingPostMenu;
		Play.Run("press HUD ShowTownMenu trading");
		// Two orders are loaded but three rows are listed, and the count is still three after a
		// delivery.
		Assert.Equal(new List<string> { "Order1", "Order2", "Order3" }, Children(trading.scrollView));
		OrderItem row = Play.Get<OrderItem>("Order1");
		Assert.Equal("Bo", row.nameLabel.text);
		Assert.Equal("120", row.cashAmount.text);
		Assert.StartsWith("Expires in ", row.expiresLabel.text);

		// One red packet of the two wanted: refused, nothing taken.
		Play.Run("press Order2 Highlight");
		Assert.Equal("Wanted:\nRed Packet x2 (you have 1)", trading.description.text);
		Assert.Contains("You don't have the items", Play.Run("press tradingPostMenu Deliver"));
		Assert.NotNull(Play.Player.GetOrderInfoForUID(8));
		Assert.Equal(1, Game.Instance.CountItemsOfType(107));
		Assert.Equal(250, Play.Player.cash);

		// Order 1 wants one wool, which a new game holds. Delivering it takes the wool and pays
		// 250 + 120 = 370 coins and 3 exp.
		Play.Run("press GameManager MessageYes", "press Order1 Highlight", "press tradingPostMenu Deliver");
		Assert.Null(Play.Player.GetOrderInfoForUID(7));
		Assert.Equal(0, Game.Instance.CountItemsOfType(76));
		Assert.Equal(370, Play.Player.cash);
		Assert.Equal(3, Play.Player.exp);
		Assert.Equal(3, Children(trading.scrollView).Count);
	}

	[Fact]
	public void FairRaisesItsLevelTrainsADogAndRunsBestInShow()
	{
		Play.NewGame();
		FairMenu fair = HUD.Instance.fairMenu;
		Play.Run("press HUD ShowTownMenu fair");
		Assert.Equal("Level 1", fair.levelLabel.text);
		// With 250 coins the 500 upgrade is refused and plot 3 stays at level 1.
		Assert.Equal("Upgrade for $500", fair.upgradePanel.priceLabel.text);
		Assert.Contains("enough coins", Play.Run("press upgradePanel Upgrade"));
		Assert.Equal(1, syUtils.GetAsInt(TownInfo.Instance.GetBuildingInfoForPlotID(3)["level"]));

		// The upgrade leaves 2250 - 500 = 1750 coins, and the next level is priced at 1000.
		Play.Player.cash = 2250;
		Play.Run("press GameManager MessageNo", "press upgradePanel Upgrade", "press HUD ShowTownMenu fair");
		Assert.Equal("Level 2", fair.levelLabel.text);
		Assert.Equal("Upgrade for $1000", fair.upgradePanel.priceLabel.text);
		Assert.Equal(1750, Play.Player.cash);

		// Trick 1 for 5 crystals, trick 2 for 1500 coins.
		Dog rex = Game.Instance._dogs[0].GetComponent<Dog>();
		Play.Run("press fairMenu ShowDogPicker", "press DogCell(Clone) Highlight");
		Assert.Equal("5", fair.dogTrainingCostLabel.text);
		Assert.Contains("Rex has learned the command Sit!", Play.Run("press fairMenu DogTrainButtonTapped"));
		// 10 - 5 = 5 crystals are left. The second trick then leaves 1750 - 1500 = 250 coins.
		Assert.Equal(5, GameServer.GetBalance(Play.Player.uid));
		Assert.Equal("1500", fair.dogTrainingCostLabel.text);
		Assert.Contains("Rex has learned the command Find Lost Sheep!", Play.Run("press GameManager MessageYes", "press fairMenu DogTrainButtonTapped"));
		Assert.Equal(250, Play.Player.cash);
		Assert.Equal(2, rex.trainingLevel);

		// Best in show: refused without a sheep, then the judges and the co-op button.
		Play.Run("press GameManager MessageYes", "press HUD ShowTownMenu fair", "press fairMenu ShowSheepPicker");
		Assert.Contains("Pick a sheep to bring to the show first", Play.Run("press fairMenu EnterBestInShow"));
		BestInShow show = fair.bestInShowView.GetComponent<BestInShow>();
		Assert.False(show.gameObject.activeSelf);
		// Sheep 1's health is set before the contest so the first judge's remark about weight can
		// be checked.
		Game.Instance._flock[1].GetComponent<Sheep>().health = 60;
		Play.Run("press GameManager MessageYes", "press sheepPicker Pick 1", "press fairMenu EnterBestInShow", "press bestInShowView UpdateContest");
		Assert.Equal("Woolly", show.selectedSheep._name);
		Assert.Equal("Judge 1: 'This sheep could use some fattening up!", show.judgeSpeechText.text);
		Play.Run("press bestInShowView UpdateContest");
		Assert.Equal("Judge 2: 'This sheep has top quality wool!'", show.judgeSpeechText.text);
		Play.Run("press bestInShowView CoopButtonTapped");
		Assert.True(HUD.Instance.socialMenu.gameObject.activeSelf);
	}

	[Fact]
	public void OrdersExpireAtTheirEndAndRewardFromTheData()
	{
		Play.NewGame();
		ulong now = Game.Instance.GetAbsoluteMachineTime();
		// Order 1 started 3600 s ago and lasts 3600 s, so it ends exactly now and is dropped.
		// Order 2 still has 10 s left.
		Play.Player.LoadOrders(new List<object> { Order(1, now - 3600, 3600, 10, 1, 76, 1), Order(2, now - 3590, 3600, 10, 1, 76, 1) });
		List<Dictionary<string, object>> orders = Play.Player.GetCurrentOrders();
		Assert.Single(orders);
		Assert.Equal(2UL, syUtils.GetAsLong(orders[0]["uid"]));

		// Flowers: roses valued by their uses (10), reward x2, exp and hours per 30.
		Dictionary<string, object> order = Play.Player.GenerateNewOrder(TradingPostMenu.OrderType.Order_Flowers);
		Dictionary<string, object> item = (Dictionary<string, object>)Assert.Single((List<object>)order["items"]);
		Assert.Equal(82, syUtils.GetAsInt(item["id"]));
		int count = syUtils.GetAsInt(item["count"]);
		// Integer division with a floor of 1: 5 roses give 50 / 30 = 1, and 9 roses give 90 / 30 =
		// 3, so 3 h and 180 coins.
		int exp = Math.Max(1, 10 * count / 30);
		Assert.Equal("Florist Fay", order["buyer"]);
		Assert.Equal(20 * count, syUtils.GetAsInt(order["cash"]));
		Assert.Equal(0, syUtils.GetAsInt(order["crystals"]));
		Assert.Equal(exp, syUtils.GetAsInt(order["exp"]));
		Assert.Equal(exp * 3600, syUtils.GetAsInt(order["duration"]));
		// The generated order joins the one that has not expired.
		Assert.Equal(2, Play.Player.GetCurrentOrders().Count);
	}

	[Fact]
	public void TrainingPricesColoursAndRefusals()
	{
		Play.NewGame();
		FairMenu fair = HUD.Instance.fairMenu;
		Dog rex = Game.Instance._dogs[0].GetComponent<Dog>();
		Play.Run("press HUD ShowTownMenu fair", "press fairMenu ShowDogPicker", "press DogCell(Clone) Highlight");
		Assert.Equal(fair.crystalSprite, fair.dogTrainingCostIcon.sprite);
		// A new game's 10 crystals cover the 5-crystal first trick, so the price is black with the
		// crystal icon.
		Assert.Equal(Color.black, fair.dogTrainingCostLabel.color);

		// Short of crystals: red, and the train button asks for more instead of training.
		PlayerInfo.UpdateCachedCrystalBalance(3);
		Play.Run("press DogCell(Clone) Highlight");
		Assert.Equal(Color.red, fair.dogTrainingCostLabel.color);
		Assert.Contains("enough crystals", Play.Run("press fairMenu DogTrainButtonTapped"));
		Assert.Equal(0, rex.trainingLevel);

		// From 1000 the price is in coins: red with 250, refused.
		rex.LevelUp();
		Play.Run("press GameManager MessageNo", "press DogCell(Clone) Highlight");
		Assert.Equal(fair.coinSprite, fair.dogTrainingCostIcon.sprite);
		Assert.Equal(Color.red, fair.dogTrainingCostLabel.color);
		Assert.Contains("enough coins", Play.Run("press fairMenu DogTrainButtonTapped"));
		// At level 1 the 1000-coin price is above the 250 held, so nothing is trained or spent.
		Assert.Equal(1, rex.trainingLevel);
		Assert.Equal(250, Play.Player.cash);

		rex.isSick = true;
		Play.Run("press GameManager MessageNo", "press DogCell(Clone) Highlight");
		Assert.Equal("Can't train a sick dog", fair.dogTrainingDescription.text);
		// A sick dog disables the train button, and the description says why.
		Assert.False(fair.dogTrainButton.interactable);

		rex.isSick = false;
		// Level 3 is past the last trick the trainer offers.
		rex.trainingLevel = 3;
		Play.Run("press DogCell(Clone) Highlight");
		Assert.Equal("This dog has learned everything the trainer has to teach", fair.dogTrainingDescription.text);
		Assert.False(fair.dogTrainButton.interactable);
	}
}
