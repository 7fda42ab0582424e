using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestTests
{
	static QuestManager Quests { get { return QuestManager.Instance; } }

	static string Prompt { get { return HUD.Instance.tutorialPrompt.textLabel.text; } }

	static string Screen(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return s.x + " " + s.y;
	}

	// The completion dialog and prompt, then (after the prompt is dismissed) the next quest's prompt.
	static void Completed(int questID, int next, int cash, int exp)
	{
		Assert.Equal(next, Quests.GetActiveQuestID());
		Assert.Equal(cash, Play.Player.cash);
		Assert.Equal(exp, Play.Player.exp);
		Assert.True(HUD.Instance.questMenu.gameObject.activeSelf);
		Assert.Equal(GameManager.Instance.GetQuestDefinition(questID)["end_text"], Prompt);
		Play.Run("press tutorialPrompt Dismiss", "press questMenu Dismiss");
		Assert.Equal(GameManager.Instance.GetQuestDefinition(next)["start_text"], Prompt);
		Assert.True(HUD.Instance.questAlertGlow.activeSelf);
	}

	[Fact]
	public void ANewGameWalksThroughTheTutorial()
	{
		Play.NewGame();
		HUD hud = HUD.Instance;
		// The HUD listens once, so each completion opens its dialog once.
		Delegate completed = (Delegate)typeof(QuestManager).GetField("OnQuestCompleted", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Assert.Single(completed.GetInvocationList(), d => d.Target is HUD);

		// 1 BuyItem hay: arrow on the build button, the supplies tab whatever was asked.
		Assert.Equal("Welcome to your farm! Buy some hay in the Supplies store.", Prompt);
		Assert.True(hud.arrowScreenSpace.activeSelf);
		Assert.Equal(hud.buildButton.transform, hud.arrowScreenSpace.transform.parent);
		Play.Run("press HUD ShowBuildMenu buildings");
		Assert.NotNull(hud.buildMenu.scrollView.transform.Find("Buy60"));
		Assert.Null(hud.buildMenu.scrollView.transform.Find("Buy40"));
		Play.Run("press buildMenu Buy 60", "press buildMenu Dismiss");
		Assert.False(hud.arrowScreenSpace.activeSelf);
		Completed(1, 2, 280, 10);

		// 2 UseItem hay: the hay and the use button flash; placing it from the storage uses it.
		Play.Run("tapon Storage");
		Assert.True(Play.Get<InventoryItem>("Item60").flashAnimator.enabled);
		Play.Run("press Item60 Tap");
		WarehouseMenu warehouse = hud.warehouseMenu.GetComponent<WarehouseMenu>();
		Assert.True(warehouse.useButtonAnimator.enabled);
		Play.Run("press warehouseMenu UseButtonTapped", "press HUD ConfirmUnitPlacement");
		Completed(2, 3, 330, 20);

		// 3 SellItem wool: the wool and the use button flash.
		Play.Run("tapon Storage");
		Assert.True(Play.Get<InventoryItem>("Item76").flashAnimator.enabled);
		Assert.False(Play.Get<InventoryItem>("Item60").flashAnimator.enabled);
		Play.Run("press Item76 Tap");
		Assert.True(warehouse.useButtonAnimator.enabled);
		Play.Run("press warehouseMenu UseButtonTapped", "press warehouseMenu Dismiss");
		Completed(3, 62, 410, 30);

		// 62 UseBuilding barn: the world arrow rides the newest sheep; drag it onto the barn.
		GameObject sheep = Game.Instance._flock.Last();
		Assert.True(hud.arrowWorldSpace.activeInHierarchy);
		Assert.NotNull(hud.arrowWorldSpace.GetComponent<ArrowSheepTutorial>());
		Assert.Equal(sheep.transform, hud.arrowWorldSpace.transform.parent);
		GameObject barn = Game.Instance.GetBuildings().Find(b => b.GetComponent<BarnBuilding>() != null);
		Play.Run("drag " + Screen(sheep.transform.position) + " " + Screen(barn.transform.position));
		Completed(62, 4, 460, 50);

		// 4 CollectGift: with no mail the inbox alert stays up; a friend's gift is collected.
		Assert.False(hud.arrowWorldSpace.activeSelf);
		Assert.Null(hud.arrowWorldSpace.GetComponent<ArrowSheepTutorial>());
		Play.Run("wait 31");
		Assert.True(hud.giftAlert.gameObject.activeSelf);
		GameServer.SendGift("friend", Play.Player.uid, new Dictionary<string, object> { {"giftName", "Rose"}, {"itemID", 82} });
		Play.Run("press HUD ShowInboxMenu", "press inboxMenu Collect 0");
		Assert.Equal(1, Game.Instance.CountItemsOfType(82));
		Assert.False(hud.giftAlert.gameObject.activeSelf);
		Completed(4, 5, 560, 80);
		Assert.False(Quests.IsTutorialMode());
	}

	[Fact]
	public void TheBarnQuestWithNoBarnPointsAtTheBuildButton()
	{
		Play.NewGame();
		Play.Run("tapon Barn", "press HUD HandleCommand bulldoze", "press GameManager MessageYes");
		Quests.Load(new Dictionary<string, object> { {"active", 62}, {"progress", 0} });
		HUD hud = HUD.Instance;
		Assert.True(hud.arrowScreenSpace.activeSelf);
		Assert.Equal(hud.buildButton.transform, hud.arrowScreenSpace.transform.parent);
		Assert.Null(hud.arrowWorldSpace);
	}

	[Fact]
	public void ExpOverTheNextLevelRaisesTheLevelWithTheAlert()
	{
		Play.NewGame();
		string output = Play.Run("press PlayerInfo AddExp 120");
		Assert.Equal(2, Play.Player.level);
		Assert.Contains("[sound] levelUpSound", output);
		Assert.True(HUD.Instance.levelUpAlert.gameObject.activeSelf);
		Assert.Equal("Level 2", HUD.Instance.levelUpAlert.levelLabel.text);
	}

	[Fact]
	public void OneLevelPerGainAndNoneAboveTheMax()
	{
		Play.NewGame();
		Play.Player.AddExp(5000);
		Assert.Equal(2, Play.Player.level);
		for (int i = 0; i < 4; i++)
			Play.Player.AddExp(0);
		Assert.Equal(GameManager.Instance.GetMaxLevel(), Play.Player.level);

		Play.Run("press levelUpAlert Dismiss");
		Assert.DoesNotContain("levelUpSound", Play.Run("press PlayerInfo AddExp 100000"));
		Assert.Equal(6, Play.Player.level);
		Assert.False(HUD.Instance.levelUpAlert.gameObject.activeSelf);
	}

	[Fact]
	public void NotifyMatchesTypeAndItemAndAddsUp()
	{
		Play.NewGame();
		// Quest 1 wants BuyItem of hay (60): another type or item counts nothing.
		Quests.Notify(QuestManager.QuestRequireType.QuestRequirement_SellItem, 60, 1);
		Quests.Notify(QuestManager.QuestRequireType.QuestRequirement_BuyItem, 30, 1);
		Assert.Equal(1, Quests.GetActiveQuestID());
		Assert.Equal(0, Quests.GetProgress());

		// Quest 5 (ShootWolf, typeID 0, five times): any item, amounts add up.
		Quests.Load(new Dictionary<string, object> { {"active", 5}, {"progress", 0} });
		Quests.Notify(QuestManager.QuestRequireType.QuestRequirement_ShootWolf, 75, 2);
		Quests.Notify(QuestManager.QuestRequireType.QuestRequirement_ShootWolf, 0, 2);
		Assert.Equal(4, Quests.GetProgress());
		Quests.Notify(QuestManager.QuestRequireType.QuestRequirement_ShootWolf, 12, 1);
		Assert.Equal(6, Quests.GetActiveQuestID());
		Assert.Equal(0, Quests.GetProgress());
		Assert.Equal(450, Play.Player.cash);
		// Not a tutorial quest: no completion prompt, the next quest's prompt straight away.
		Assert.Equal("Earn 500 coins.", Prompt);
	}
}
