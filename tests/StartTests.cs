/*
 * Tests that a game survives a restart: a new game is saved to the server at once, later changes
 * come back after Play.Restart, and quitting saves what happened since the last save. A last test
 * reads the HUD through the screen command. Play.Restart keeps the same prefs and server files, so
 * the account is found again from what the first launch stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameIsSavedAndResumed()
	{
		Play.NewGame();
		string uid = Play.Player.uid;
		Assert.Equal(250, Play.Player.cash);
		Assert.Equal(1, Play.Player.level);
		Assert.Equal(3, Game.Instance.GetNumSheep());
		Assert.Equal(6, Game.Instance.GetBuildings().Count);
		Assert.Equal(2, Game.Instance.GetDecorations().Count);
		Assert.NotNull(GameServer.LoadGame(uid));

		Play.Restart();
		Assert.Equal(uid, Play.Player.uid);
		Assert.Equal(250, Play.Player.cash);
		Assert.Equal(3, Game.Instance.GetNumSheep());
		Assert.Equal(2, Game.Instance._items.Count);
		Assert.Single(Game.Instance._dogs);
	}

	[Fact]
	public void ChangesComeBackAfterARestart()
	{
		Play.NewGame();
		Play.Run("press HUD ShowBuildMenu supplies", "press buildMenu Buy 60",	// quest 1 done: cash 250 - 20 + 50
			"press HUD ShowBuildMenu buildings", "press buildMenu Buy 5", "drag 512 384 512 510", "press HUD ConfirmUnitPlacement",
			"tapon Storage", "press Item76 Tap", "press warehouseMenu UseButtonTapped", "press warehouseMenu Dismiss",
			"tapon Rock", "press HUD HandleCommand move", "drag 638 80 700 150", "press HUD ConfirmUnitPlacement",
			"press HUD ShowTown", "press HUD ShowTownMenu trading", "press HUD ShowTownMenu fair", "press fairMenu ShowDogPicker",
			"press DogCell(Clone) Highlight", "press fairMenu DogTrainButtonTapped");
		Grass.Instance.GetGrassPatches()[0].Water(30);
		Game.Instance.borderType = 2;
		// Wolf and rain times are moved back so the restored values can be told apart from values
		// set fresh at load.
		ulong wolfTime = Play.Player.wolfLastAppearTime - 100, rainTime = Play.Player.rainLastUsedTime - 200;
		Play.Player.wolfLastAppearTime = wolfTime;
		Play.Player.rainLastUsedTime = rainTime;
		Play.Player.AddExp(5);
		Play.Run("press HUD HideTown");
		int orders = Play.Player._orders.Count;
		Assert.True(orders > 0);

		Play.Restart();
		// Exp 15 is 10 from quest 1 plus the 5 added. Crystals 5 are 10 less the 5 for the dog's
		// first trick. Quest 2 stays active because the hay was never used.
		Assert.Equal(110, Play.Player.cash);
		Assert.Equal(15, Play.Player.exp);
		Assert.Equal(5, PlayerInfo.GetCrystalCount());
		Assert.Equal(7, Game.Instance.GetBuildings().Count);
		Assert.Equal(new Vector3(1212, 790, 0), Game.Instance.GetDecorations().Find(d => d.name == "Rock").transform.position);
		Assert.Equal(0, Game.Instance.CountItemsOfType(76));
		Assert.Equal(2, Game.Instance.CountItemsOfType(60));
		Assert.Equal(1, Game.Instance._dogs[0].GetComponent<Dog>().trainingLevel);
		Assert.Equal(2, QuestManager.Instance.GetActiveQuestID());
		Assert.Equal(orders, Play.Player._orders.Count);
		Assert.Equal(80, Grass.Instance.GetGrassPatches()[0].water);
		Assert.Equal(2, Game.Instance.borderType);
		Assert.Equal(wolfTime, Play.Player.wolfLastAppearTime);
		Assert.Equal(rainTime, Play.Player.rainLastUsedTime);
	}

	[Fact]
	public void QuittingSavesWhatWasDoneSinceTheLastSave()
	{
		Play.NewGame();
		Play.Run("press HUD ShowBuildMenu supplies", "press buildMenu Buy 60", "press tutorialPrompt Dismiss",
			"press HUD ShowBuildMenu decorations", "press buildMenu Buy 90", "drag 512 384 512 510", "press HUD ConfirmUnitPlacement", "quit");

		Play.Restart();
		// Index 2 is the decoration bought here, after the two a new game starts with.
		Assert.Equal(new Vector3(1024, 1150, 0), Game.Instance.GetDecorations()[2].transform.position);
	}

	[Fact]
	public void HudShowsTheStatus()
	{
		Play.NewGame();
		GameServer.Credit(Play.Player.uid, 5);
		Play.Player.AddExp(50);
		// Credit raises the server balance to 10 + 5 = 15, and UpdateCrystalBalance brings it into
		// the game before the screen is read.
		PlayerInfo.UpdateCrystalBalance();
		string screen = Play.Run("wait 0.1", "screen");
		Assert.Contains("coinCountLabel: 250", screen);
		Assert.Contains("crystalCountLabel: 15", screen);
		Assert.Contains("levelLabel: 1", screen);
		Assert.Contains("expLabel: 50", screen);
		Assert.Contains("sheepCountLabel: 3", screen);
		// At level 1, 50 exp fills half the bar.
		Assert.Equal(0.5f, Play.Get<Image>("expBarImage").fillAmount, 3);

		Play.Run("wait 30");
		float t = Weather.Instance.GetNormalizedTime();
		Assert.True(t > 0);
		// The plate turns by -360° times the normalized time about z. Quaternion.Euler(0, 0, a)
		// has z = sin(a/2) and w = cos(a/2), so t = 0.25 gives a = -90°, z ≈ -0.707 and w ≈ 0.707.
		Quaternion plate = Play.Get<RectTransform>("sunmoonPlate").localRotation, want = Quaternion.Euler(0, 0, -360f * t);
		Assert.Equal(want.z, plate.z, 2);
		Assert.Equal(want.w, plate.w, 2);
	}
}
