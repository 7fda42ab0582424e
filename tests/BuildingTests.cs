/*
 * Drives the farm's buildings through the Play command runner. Each test starts with Play.NewGame,
 * then taps, drags and presses by name. It checks the menus' rows, labels, cash, crystals and
 * warehouse counts. DragOnto turns two world positions into screen points through Camera.main and
 * sends a single drag, so a sheep dropped on a building starts that building's job. Slots counts
 * the rows of a building menu by name prefix: Item<type>, EmptySlot, LockedSlot and Job<sheep
 * name>.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests
{
	// The starting farm's sheep: Daisy 31, Woolly 32, Molly 33.
	static Sheep SheepOf(ulong uid)
	{
		return Game.Instance.FindSheepByUID(uid);
	}

	static string DragOnto(Component from, string building)
	{
		// Both ends go through the same camera, so the drag starts on the component's position and
		// ends on the building's position wherever the camera is; the runner's output is returned
		// so tests can search it for game messages.
		Vector3 a = Camera.main.WorldToScreenPoint(from.transform.position);
		Vector3 b = Camera.main.WorldToScreenPoint(Host.Find(building).transform.position);
		return Play.Run("drag " + a.x + " " + a.y + " " + b.x + " " + b.y);
	}

	static int Slots(string menu, string name)
	{
		// Counts by prefix, so "Item" matches every item row and "JobDaisy" only Daisy's job row;
		// only direct children of the scroll view are counted.
		int n = 0;
		foreach (Transform child in Play.Get<BuildingMenu>(menu).scrollView.transform)
			if (child.name.StartsWith(name))
				n++;
		return n;
	}

	[Fact]
	public void WarehouseListsSlotsDescribesAndSells()
	{
		Play.NewGame();
		Play.Run("tapon Storage");
		WarehouseMenu menu = Play.Get<WarehouseMenu>("warehouseMenu");
		// At level 1 the eight stacked item types take 8 of the storage's 12 places, leaving 4
		// empty, and 3 further rows show as locked.
		Assert.Equal(8, Slots("warehouseMenu", "Item"));
		Assert.Equal(4, Slots("warehouseMenu", "EmptySlot"));
		Assert.Equal(3, Slots("warehouseMenu", "LockedSlot"));

		// Tapping a row selects it, and the use button's label follows the item: 60 is used, 107
		// is opened and 76 (wool) is sold.
		Play.Run("press EmptySlot Tap");
		Assert.Equal("Empty", menu.description.text);
		Play.Run("press Item60 Tap");
		Assert.Equal("Use", menu.useButtonLabel.text);
		Play.Run("press Item107 Tap");
		Assert.Equal("Open", menu.useButtonLabel.text);
		Play.Run("press Item76 Tap");
		Assert.StartsWith("Wool - ", menu.description.text);
		Assert.Equal("Sell", menu.useButtonLabel.text);

		// Selling removes the whole wool stack and its row and raises cash to 280.
		Play.Run("press warehouseMenu UseButtonTapped");
		Assert.Equal(0, Game.Instance.CountItemsOfType(76));
		Assert.Null(Host.Find("Item76"));
		Assert.Equal(280, Play.Player.cash);
		// The sale clears the selection: Use again does nothing.
		Assert.DoesNotContain("error", Play.Run("press warehouseMenu UseButtonTapped"));
		Assert.Equal(280, Play.Player.cash);
	}

	[Fact]
	public void RedPacketPaysTenToNinety()
	{
		Play.NewGame();
		Play.Run("tapon Storage");
		// Eight rounds sample the random payout: each opens a packet and confirms the message,
		// checking a multiple of 10 from 10 to 90, then adds a new packet and refreshes the table
		// so Item107 exists again.
		for (int i = 0; i < 8; i++) {
			int cash = Play.Player.cash;
			string said = Play.Run("press Item107 Tap", "press warehouseMenu UseButtonTapped", "press GameManager MessageYes");
			int paid = Play.Player.cash - cash;
			Assert.Contains("There is $" + paid + " inside the red packet!", said);
			Assert.InRange(paid, 10, 90);
			Assert.Equal(0, paid % 10);
			Game.Instance.AddItemToWarehouse(107);
			Play.Run("press warehouseMenu UpdateTable");
		}
	}

	[Fact]
	public void WarehouseIsBulldozedOnlyWhenEmpty()
	{
		Play.NewGame();
		// A warehouse holding items refuses to be bulldozed and stays; the message is dismissed
		// before the next press.
		Play.Run("tapon Storage", "press warehouseMenu BulldozeBuilding");
		Assert.Equal("Can't bulldoze building while there are items inside.", GameManager.Instance.messageLabel.text);
		Assert.NotNull(Host.Find("Storage"));

		Play.Run("press GameManager MessageYes");
		// Removing one of each of the eight types empties it, so the next bulldoze removes Storage
		// and leaves 5 buildings.
		Game.Instance.RemoveItemsOfType(60, 1);
		foreach (int typeID in new[] { 76, 107, 37, 30, 32, 31, 33 })
			Game.Instance.RemoveItemsOfType(typeID, 1);
		Play.Run("press warehouseMenu BulldozeBuilding");
		Assert.Null(Host.Find("Storage"));
		Assert.Equal(5, Game.Instance.GetBuildings().Count);
	}

	[Fact]
	public void ShearedSheepIsHurriedAndCollectedWithItsWool()
	{
		Play.NewGame();
		Sheep daisy = SheepOf(31);
		// Dropping Daisy on the shed starts her job and hides her while she is inside.
		Assert.Contains("Daisy goes into ShearingShed", DragOnto(daisy, "ShearingShed"));
		Assert.False(daisy.gameObject.activeSelf);

		Play.Run("tapon ShearingShed");
		JobItemCell cell = Play.Get<JobItemCell>("JobDaisy");
		// Either 59 or 60 is accepted because time may already have ticked; at level 1 the shed
		// shows Daisy's job, one empty slot and two locked ones.
		Assert.Matches("^(59|60)s left$", cell.timeLabel.text);
		Assert.Equal("Hurry: 1 crystals", cell.hurryLabel.text);
		Assert.Equal(1, Slots("shearMenu", "EmptySlot"));
		Assert.Equal(2, Slots("shearMenu", "LockedSlot"));

		// Hurry finishes the job at once for 1 crystal, 10 becoming 9; the next tap on the shed
		// collects it, so Daisy comes out shorn and the warehouse holds 2 wool.
		Play.Run("press JobDaisy Hurry", "press shearMenu Dismiss");
		Assert.Equal(9, PlayerInfo.GetCrystalCount());
		Play.Run("tapon ShearingShed");
		Assert.True(daisy.gameObject.activeSelf);
		Assert.False(daisy.hasWool);
		Assert.Equal(2, Game.Instance.CountItemsOfType(76));
		Assert.Empty(Play.Get<Building>("ShearingShed").GetJobsInProgress());
	}

	[Fact]
	public void BarnBathAndNurseryGiveTheirEffects()
	{
		Play.NewGame();
		Sheep daisy = SheepOf(31), woolly = SheepOf(32), molly = SheepOf(33);
		// The flags are set before the drops so each building has a condition to treat.
		daisy.isTired = true;
		woolly.isDirty = true;
		DragOnto(daisy, "Barn");
		DragOnto(woolly, "Bath");
		DragOnto(molly, "Nursery");

		// The barn's job ends by itself when its time is up.
		Play.Run("wait 121");
		Assert.True(daisy.gameObject.activeSelf);
		Assert.False(daisy.isTired);

		// A finished bath waits for a tap.
		Assert.Equal(GameEntity.BuildStatus.BuildStatus_BathDone, Play.Get<Building>("Bath").buildStatus);
		Assert.False(woolly.gameObject.activeSelf);
		Play.Run("tapon Bath");
		Assert.True(woolly.gameObject.activeSelf);
		Assert.False(woolly.isDirty);

		// Breeding is random: a lamb raises the flock from 3 to 4, a failure leaves 3, and either
		// message passes.
		string said = Play.Run("tapon Nursery");
		Assert.True(molly.gameObject.activeSelf);
		Assert.Equal(said.Contains("A lamb was born!") ? 4 : 3, Game.Instance.GetNumSheep());
		Assert.True(said.Contains("A lamb was born!") || said.Contains("The breeding failed"));
	}

	[Fact]
	public void SlotsFollowTheBuildingLevel()
	{
		Play.NewGame();
		// Daisy in the barn and Woolly in the nursery each fill one slot at every level.
		DragOnto(SheepOf(31), "Barn");
		DragOnto(SheepOf(32), "Nursery");
		// capacity 2, 3, 4 for the barn and nursery; 12, 16, 20 for the storage with its 8 items.
		int[][] expected = { new[] { 1, 2, 4, 3 }, new[] { 2, 1, 8, 3 }, new[] { 3, 0, 12, 0 } };
		// Each pass sets the level directly on all three buildings, then opens and dismisses each
		// menu; at level 2, for example, the barn's capacity of 3 with Daisy leaves 2 empty and 1
		// locked, and the storage's 16 with 8 items leaves 8 empty and 3 locked.
		for (int level = 1; level <= 3; level++) {
			foreach (string building in new[] { "Barn", "Nursery", "Storage" })
				Play.Get<Building>(building).level = level;
			int[] e = expected[level - 1];
			Play.Run("tapon Barn");
			Assert.Equal(new[] { 1, e[0], e[1] }, new[] { Slots("barnMenu", "JobDaisy"), Slots("barnMenu", "EmptySlot"), Slots("barnMenu", "LockedSlot") });
			Play.Run("press barnMenu Dismiss", "tapon Nursery");
			Assert.Equal(new[] { 1, e[0], e[1] }, new[] { Slots("loveHutMenu", "JobWoolly"), Slots("loveHutMenu", "EmptySlot"), Slots("loveHutMenu", "LockedSlot") });
			Play.Run("press loveHutMenu Dismiss", "tapon Storage");
			Assert.Equal(new[] { e[2], e[3] }, new[] { Slots("warehouseMenu", "EmptySlot"), Slots("warehouseMenu", "LockedSlot") });
			Play.Run("press warehouseMenu Dismiss");
		}
	}

	[Fact]
	public void FullBuildingAndTooFewCrystalsAreRefused()
	{
		Play.NewGame();
		// The bath takes two sheep at level 1, so both drops start jobs.
		DragOnto(SheepOf(31), "Bath");
		DragOnto(SheepOf(32), "Bath");

		// The 1200-coin pack takes all 10 crystals.
		Play.Run("press HUD coinButtonTapped", "press storeMenu Buy 1", "press storeMenu Dismiss");
		// With no crystals the hurry is refused: the server balance stays 0, Daisy's job is
		// unfinished and she stays inside.
		Assert.Equal(0, PlayerInfo.GetCrystalCount());
		Play.Run("tapon Bath");
		Assert.Contains("Not enough crystals", Play.Run("press JobDaisy Hurry"));
		Assert.Equal("You don't have enough crystals to buy this, would you like to get more?", GameManager.Instance.messageLabel.text);
		Assert.Equal(0, GameServer.GetBalance(Play.Player.uid));
		Assert.NotEqual("Done", Play.Get<JobItemCell>("JobDaisy").timeLabel.text);
		Assert.False(SheepOf(31).gameObject.activeSelf);

		Play.Run("press GameManager MessageNo", "press bathMenu Dismiss");
		// A third sheep is turned away, stays outside, and the bath keeps its two jobs.
		Assert.Contains("This building is full", DragOnto(SheepOf(33), "Bath"));
		Assert.True(SheepOf(33).gameObject.activeSelf);
		Assert.Equal(2, Play.Get<Building>("Bath").GetJobsInProgress().Count);
	}
}
