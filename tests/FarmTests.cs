/*
 * Plays the farm screen through the command runner with taps by screen point or object name,
 * drags, waits and button presses. It then checks selection, the HUD's panels and mode, object
 * positions, cash, crystals and the warehouse. Screen points in the drags follow the mapping noted
 * on the class, so each drag reads as a move between world points; the one pan test shifts that
 * mapping for its later drags. FinishFirstQuest runs first wherever a test needs the build menu
 * past supplies.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The new farm, with the camera at (1024,1024): a world point shows at screen (x - 512, y - 640).
public class FarmTests
{
	static HUD Hud { get { return HUD.Instance; } }

	// The first tutorial quest (buy hay) keeps the build menu on supplies until it is done.
	static void FinishFirstQuest()
	{
		Play.Run("press HUD ShowBuildMenu supplies", "press buildMenu Buy 60");
		Assert.Equal(280, Play.Player.cash);
	}

	[Fact]
	public void TapsSelectCollectAndOpen()
	{
		Play.NewGame();
		// Tapping a sheep selects it and fills the sheep detail view.
		Assert.Contains("Daisy looks up", Play.Run("tapon Sheep"));
		Assert.Contains("sheepDetailView/nameLabel: Daisy", Play.Run("screen"));

		// Wool on the ground goes into the warehouse, and its object is removed.
		Play.Run("tapon Wool");
		Assert.Equal(2, Game.Instance.CountItemsOfType(76));
		Assert.Null(Host.Find("Wool"));

		Play.Run("tapon Barn");
		Assert.NotNull(Host.Find("barnMenu"));
		Play.Run("press barnMenu Dismiss", "tapon Hay");
		Assert.NotNull(Host.Find("commandPanel"));
		Assert.Equal(1f, Play.Get<Slider>("foodBar").value);

		// Screen (512,5) is world (1024,645), empty ground: the tap clears the selection and
		// closes the command panel.
		Play.Run("tap 512 5");
		Assert.Null(Hud._selected);
		Assert.Null(Host.Find("commandPanel"));

		// A finished shearing is collected by the tap: the wool goes to the warehouse, the sheep comes out.
		Play.Run("drag 388 410 138 110", "wait 61", "tapon ShearingShed");
		Assert.Equal(3, Game.Instance.CountItemsOfType(76));
		Assert.True(Game.Instance.FindSheepByUID(31).gameObject.activeSelf);
		Assert.Null(Host.Find("shearMenu"));
	}

	[Fact]
	public void TapsOnPlantsAndMushrooms()
	{
		Play.NewGame();
		Game.Instance.AddMushroom(new Vector3(1500, 900, 0));
		Game.Instance.AddHealthyMushroom(new Vector3(1600, 900, 0));
		// With gloves (type 37) in the warehouse, tapping a poisonous mushroom picks them as the
		// active item; without them the tap only explains.
		Play.Run("tapon PoisonousMushroom");
		Assert.Equal(37, Game.Instance.activeItem.typeID);
		Game.Instance.RemoveItemsOfType(37, 1);
		Assert.Contains("must be removed with gloves", Play.Run("press HUD HideActiveItem", "tapon PoisonousMushroom"));

		// An energy mushroom only shows a message and opens no command panel.
		Assert.Contains("Energy Mushrooms will replenish", Play.Run("tapon EnergyMushroom"));
		Assert.Null(Host.Find("commandPanel"));

		// Decorations[0] is the rose bush, and stage 3 makes it ready to cut, which needs garden
		// scissors (type 70).
		Game.Instance.GetDecorations()[0].GetComponent<Decoration>().stage = 3;
		Assert.Contains("Buy Garden Scissors", Play.Run("tapon RoseBush"));
		Assert.NotNull(Host.Find("commandPanel"));
		Assert.Null(Host.Find("foodBar"));
		Game.Instance.AddItemToWarehouse(70);
		Assert.Contains("Select Garden Scissors", Play.Run("tapon RoseBush"));
	}

	[Fact]
	public void SheepInfoWarnsWhenSickLonelyOrDying()
	{
		Play.NewGame();
		// Daisy is moved away from the flock, Woolly is sick and Molly has health 5.
		Game.Instance._flock[0].transform.position = new Vector3(520, 900, 0);
		Game.Instance._flock[1].GetComponent<Sheep>().isSick = true;
		Game.Instance._flock[2].GetComponent<Sheep>().health = 5;
		Assert.Contains("This sheep is lonely", Play.Run("tapon Sheep#1"));
		string output = Play.Run("tapon Sheep#2");
		Assert.Contains("This sheep is sick", output);
		Assert.DoesNotContain("lonely", output);
		Play.Run("press HUD HideSheepDetailView");
		// A dying sheep gets a warning instead of the detail view.
		output = Play.Run("tapon Sheep#3");
		Assert.Contains("Molly is dying!", output);
		Assert.Null(Host.Find("sheepDetailView"));
	}

	[Fact]
	public void MoveAndBulldozeADecoration()
	{
		Play.NewGame();
		// The rock at world (1150,720) is dragged by (62,70) on screen and lands at (1212,790).
		Play.Run("tapon Rock", "press HUD HandleCommand move", "drag 638 80 700 150", "press HUD ConfirmUnitPlacement");
		GameObject rock = Host.Find("Rock");
		Assert.Equal(new Vector3(1212, 790, 0), rock.transform.position);

		// Bulldoze asks first, and No keeps the rock.
		Play.Run("tapon Rock", "press HUD HandleCommand bulldoze");
		Assert.NotNull(Host.Find("messageView"));
		Play.Run("press GameManager MessageNo");
		Assert.Contains(rock, Game.Instance.GetDecorations());

		Assert.Contains("05_placeBuilding_01", Play.Run("tapon Rock", "press HUD HandleCommand bulldoze", "press GameManager MessageYes"));
		Assert.DoesNotContain(rock, Game.Instance.GetDecorations());
		Assert.Null(Host.Find("Rock"));
	}

	[Fact]
	public void BuildByDragThenConfirmOrCancel()
	{
		Play.NewGame();
		FinishFirstQuest();
		// Buy 5 puts a new tool shed at world (1024,1024) under the finger, and dragging to screen
		// y 510 moves it to world y 1150.
		Play.Run("press HUD ShowBuildMenu buildings", "press buildMenu Buy 5", "drag 512 384 512 510");
		GameObject shed = Host.Find("ToolShed#2");
		Assert.Equal(1150, shed.transform.position.y);
		Assert.NotNull(Host.Find("buildPanel"));
		// Confirming charges 200, taking 280 to 80, and adds the shed to the buildings.
		Assert.Contains("05_placeBuilding_01", Play.Run("press HUD ConfirmUnitPlacement"));
		Assert.Equal(80, Play.Player.cash);
		Assert.Contains(shed, Game.Instance.GetBuildings());
		Assert.Null(Host.Find("buildPanel"));

		// Cancelling a new rock removes it and charges nothing, so 2 decorations remain.
		Play.Run("press HUD ShowBuildMenu decorations", "press buildMenu Buy 91", "press HUD CancelUnitPlacement");
		Assert.Null(Host.Find("Rock#2"));
		Assert.Equal(80, Play.Player.cash);
		Assert.Equal(2, Game.Instance.GetDecorations().Count);
	}

	[Fact]
	public void PlacementIsValidatedAndPaid()
	{
		Play.NewGame();
		FinishFirstQuest();
		// Too poor for the barn (500) at a free spot: refused, nothing charged.
		Play.Run("press HUD ShowBuildMenu buildings", "press buildMenu Buy 40", "drag 512 384 512 510");
		// The refusal leaves cash and the 6 buildings unchanged.
		Assert.Contains("UI_placementError", Play.Run("press HUD ConfirmUnitPlacement"));
		Assert.Equal(280, Play.Player.cash);
		Assert.Equal(6, Game.Instance.GetBuildings().Count);

		// Over the barn: red and refused; past the edge: invalid; then dropped on free ground.
		Play.Run("press HUD CancelUnitPlacement", "press HUD ShowBuildMenu buildings", "press buildMenu Buy 5", "drag 512 384 600 660");
		GameObject shed = Host.Find("ToolShed#2");
		Assert.Equal(Color.red, shed.GetComponent<SpriteRenderer>().color);
		Assert.Contains("UI_placementError", Play.Run("press HUD ConfirmUnitPlacement"));
		Assert.Equal(280, Play.Player.cash);
		// Screen (1530,510) is world (2042,1150), past the edge, where placement is invalid; back
		// at (1024,1150) the shed turns white and is paid for.
		Play.Run("drag 600 660 1530 510");
		Assert.False(Game.Instance.IsPlacementValid(shed.GetComponent<GameEntity>()));
		Play.Run("drag 1530 510 512 510");
		Assert.Equal(Color.white, shed.GetComponent<SpriteRenderer>().color);
		Play.Run("press HUD ConfirmUnitPlacement");
		Assert.Equal(80, Play.Player.cash);

		// Crystals go through the server: the rose bush costs 2.
		Play.Run("press HUD ShowBuildMenu decorations", "press buildMenu Buy 90", "drag 512 384 300 450", "press HUD ConfirmUnitPlacement");
		Assert.Equal(8, GameServer.GetBalance(Play.Player.uid));
		Assert.Equal(3, Game.Instance.GetDecorations().Count);

		// A move and a food placement after a paid build charge nothing.
		Play.Run("tapon Rock", "press HUD HandleCommand move", "drag 638 80 700 150", "press HUD ConfirmUnitPlacement");
		Assert.Equal(new Vector3(1212, 790, 0), Host.Find("Rock").transform.position);
		Assert.Equal(80, Play.Player.cash);
		// Hay taken from the warehouse is dropped at world (912,940) and becomes the third placed
		// item.
		Play.Run("tapon Storage", "press Item60 Tap", "press warehouseMenu UseButtonTapped", "drag 512 384 400 300", "press HUD ConfirmUnitPlacement");
		Assert.Equal(3, Game.Instance._items.Count);
		Assert.Equal(80 + 50, Play.Player.cash);	// the reward of the quest "use the hay"
		Assert.Equal(8, GameServer.GetBalance(Play.Player.uid));
	}

	[Fact]
	public void OverlappingTapsPickByPriority()
	{
		Play.NewGame();
		// Daisy is stacked on the dog and later on the barn, and in both cases the sheep is
		// picked.
		Transform daisy = Game.Instance._flock[0].transform;
		daisy.position = Host.Find("Dog").transform.position;
		// A collider with no entity on top is passed over.
		GameObject fence = new GameObject("Fence");
		fence.AddComponent<BoxCollider2D>().size = new Vector2(48, 48);
		fence.transform.position = daisy.position;
		Assert.Contains("Daisy looks up", Play.Run("tapon Dog"));
		daisy.position = Host.Find("Barn").transform.position;
		Assert.Contains("Daisy looks up", Play.Run("tap 512 5", "tapon Barn"));
		Assert.Null(Host.Find("barnMenu"));
		// Wool on top of Daisy wins instead: the tap collects it, and no sheep is selected.
		Host.Find("Wool").transform.position = daisy.position;
		Assert.DoesNotContain("looks up", Play.Run("tap 512 5", "tapon Barn"));
		Assert.Equal(2, Game.Instance.CountItemsOfType(76));
	}

	[Fact]
	public void UseToolsAndFood()
	{
		Play.NewGame();
		// Choosing tool 31, medicine, enters use-item mode; the first tap on a sheep uses one and
		// leaves 2.
		Play.Run("tapon ToolShed", "press toolShedMenu Use 31");
		Assert.Equal(HUD.InteractionMode.Mode_UseItem, Hud.interactionMode);
		Play.Run("tapon Sheep");
		Assert.Equal("2", Play.Get<Text>("itemCountLabel").text);
		Assert.Contains("Medicine used!", Play.Run("tapon Sheep", "tapon Sheep"));
		Assert.Equal(0, Game.Instance.CountItemsOfType(31));
		// Running out hides the item alert and leaves use-item mode.
		Assert.True(Play.Get<Animator>("activeItemAlert").GetBool("isHidden"));
		Assert.Equal(HUD.InteractionMode.Mode_None, Hud.interactionMode);

		// Tool 32 on a sheep is refused and keeps its 10 uses.
		Play.Run("tapon ToolShed", "press toolShedMenu Use 32");
		Assert.Contains("Save your bullets", Play.Run("tapon Sheep"));
		Assert.Equal(10, Game.Instance.FindToolOfType(32).value);

		// Screen (400,300) is world (912,940), where the hay lands as the third item.
		Play.Run("press HUD HideActiveItem", "tapon Storage", "press Item60 Tap", "press warehouseMenu UseButtonTapped",
			"drag 512 384 400 300", "press HUD ConfirmUnitPlacement");
		Assert.Equal(0, Game.Instance.CountItemsOfType(60));
		Assert.Equal(new Vector3(912, 940, 0), Game.Instance._items[2].transform.position);
	}

	[Fact]
	public void EachToolHasItsEffect()
	{
		Play.NewGame();
		Game.Instance.AddItemToWarehouse(70);
		Game.Instance.AddMushroom(new Vector3(1500, 900, 0));
		Decoration rose = Game.Instance.GetDecorations()[0].GetComponent<Decoration>();
		// Tool 30 grows the rose bush to stage 3, leaving 4 uses, and a second use is refused.
		Play.Run("tapon ToolShed", "press toolShedMenu Use 30", "tapon RoseBush");
		Assert.Equal(3, rose.stage);
		Assert.Contains("fully grown", Play.Run("tapon RoseBush"));
		Assert.Equal(4, Game.Instance.FindToolOfType(30).value);

		// Scissors (70) only cut a fully grown bush: the rock is refused, while the bush goes back
		// to stage 1 and drops a Rose.
		Play.Run("press HUD HideActiveItem", "tapon ToolShed", "press toolShedMenu Use 70");
		Assert.Contains("Only a fully grown rose bush", Play.Run("tapon Rock"));
		Play.Run("tapon RoseBush");
		Assert.Equal(1, rose.stage);
		Assert.NotNull(Host.Find("Rose"));

		// Gloves (37) act only on poisonous mushrooms.
		Play.Run("press HUD HideActiveItem", "tapon ToolShed", "press toolShedMenu Use 37");
		Assert.Contains("Gloves remove poisonous mushrooms", Play.Run("tapon Rock"));
		Play.Run("tapon PoisonousMushroom");
		Assert.Null(Host.Find("PoisonousMushroom"));
		Assert.NotNull(Host.Find("Rock"));

		Dog dog = Host.Find("Dog").GetComponent<Dog>();
		dog.isSick = true;
		dog.hunger = 80;
		Game.Instance._flock[1].GetComponent<Sheep>().isSick = true;
		// One choice of medicine treats both the sick sheep and the sick dog; dog food then brings
		// the dog's hunger from 80 below 40.
		Play.Run("press HUD HideActiveItem", "tapon ToolShed", "press toolShedMenu Use 31", "tapon Sheep#2", "tapon Dog");
		Assert.False(Game.Instance._flock[1].GetComponent<Sheep>().isSick);
		Assert.False(dog.isSick);
		Play.Run("press HUD HideActiveItem", "tapon ToolShed", "press toolShedMenu Use 33", "tapon Dog");
		Assert.True(dog.hunger < 40);

		Play.Player.wolfLastAppearTime = 0;
		// A wolf arrives once its last appearance time is cleared, and one shot takes its health
		// to 80.
		Play.Run("wait 0.1", "press HUD HideActiveItem", "tapon ToolShed", "press toolShedMenu Use 32", "tapon Wolf");
		Assert.Equal(80, Host.Find("Wolf").GetComponent<Wolf>().health);
	}

	[Fact]
	public void PanTheViewAndDragAnimals()
	{
		Play.NewGame();
		Transform cam = Camera.main.transform;
		Play.Run("tapon Sheep", "tapon Hay");
		Assert.NotNull(Host.Find("sheepDetailView"));
		Assert.NotNull(Host.Find("commandPanel"));
		// Dragging empty ground pans: the finger moves by (-100,-100), the camera moves by
		// (+100,+100), and the detail view and command panel close.
		Play.Run("drag 900 600 800 500");
		Assert.Equal(new Vector3(1124, 1124, -10), cam.position);
		Assert.Null(Host.Find("sheepDetailView"));
		Assert.Null(Host.Find("commandPanel"));

		// After the pan a world point shows at (x - 612, y - 740), so Daisy moves from world
		// (900,1050) to (1000,1150) and the dog from (750,1000) to (850,900), with no panning or
		// selection.
		string output = Play.Run("drag 288 310 388 410", "drag 138 260 238 160");
		Assert.Equal(new Vector3(1000, 1150, 0), Game.Instance._flock[0].transform.position);
		Assert.Equal(new Vector3(850, 900, 0), Host.Find("Dog").transform.position);
		Assert.Equal(new Vector3(1124, 1124, -10), cam.position);
		Assert.DoesNotContain("Selected", output);
		Assert.Equal(HUD.InteractionMode.Mode_None, Hud.interactionMode);
	}
}
