/*
 * Checks the dog Rex through its detail view and the fair's dog picker. Tests set fields on the
 * Dog component directly and reopen the view with "tapon Dog" after each change. They then press
 * its buttons by name and check labels, button states, hunger, tools, cash and quests. Rex and
 * Detail look the dog and the HUD's detail view up on every use, so they follow the current game
 * after Play.NewGame or Play.Restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DogTests
{
	static Dog Rex { get { return Play.Get<Dog>("Dog"); } }

	static DogDetail Detail { get { return HUD.Instance.dogDetailView; } }

	[Fact]
	public void TappingADogShowsItsDetail()
	{
		Play.NewGame();
		Play.Run("tapon Dog");
		Assert.Equal("Rex", Detail.nameLabel.text);
		Assert.Equal("Adult Collie", Detail.typeLabel.text);
		Assert.Equal("Born: 2024-03-01", Detail.birthLabel.text);
		Assert.Equal("maleSprite", Detail.genderIcon.sprite.name);
		// At full health the slider reads 1, and with no training the sit button is off.
		Assert.Equal(1f, Detail.healthSlider.value);
		Assert.False(Detail.sitButton.interactable);

		// Training level 2 unlocks sit and fetching sheep but not chasing the wolf; hunger 80 and
		// health 20 both draw their slider fills red.
		Rex.trainingLevel = 2;
		Rex.health = 20f;
		Rex.hunger = 80f;
		string screen = Play.Run("tapon Dog", "screen");
		Assert.Contains("dogDetailView/hungerSlider: 80%", screen);
		Assert.Contains("dogDetailView/hungerSlider/Fill: [redFillSprite]", screen);
		Assert.Contains("dogDetailView/healthSlider/Fill: [redFillSprite]", screen);
		Assert.True(Detail.sitButton.interactable);
		Assert.True(Detail.sheepButton.interactable);
		Assert.False(Detail.wolfButton.interactable);
	}

	[Fact]
	public void TricksSitFetchTheLostSheepAndChaseTheWolf()
	{
		Play.NewGame();
		// Level 3 unlocks all three tricks, and performing one closes the detail view.
		Rex.trainingLevel = 3;
		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap sit");
		Assert.True(Rex.GetComponent<Animator>().GetBool("sit"));
		Assert.False(Detail.gameObject.activeSelf);

		Sheep daisy = Game.Instance.FindSheepByUID(31);
		// Daisy is moved far from the flock; fetching puts her back inside a box around it.
		daisy.transform.position = new Vector3(200f, 200f, 0f);
		Assert.Contains("Rex brought Daisy back to the flock", Play.Run("tapon Dog", "press dogDetailView HandleButtonTap sheep"));
		Assert.InRange(daisy.transform.position.x, 1100f, 1200f);
		Assert.InRange(daisy.transform.position.y, 1000f, 1060f);

		Assert.Contains("There is no wolf to chase", Play.Run("tapon Dog", "press dogDetailView HandleButtonTap wolf"));
		// Clearing the wolf's last appearance time brings a wolf within 0.1 seconds of waiting, so
		// the chase now has a target.
		Play.Player.wolfLastAppearTime = 0;
		Play.Run("wait 0.1");
		Wolf wolf = Play.Get<Wolf>("Wolf");
		Assert.Contains("Rex chased the wolf away!", Play.Run("tapon Dog", "press dogDetailView HandleButtonTap wolf"));
		Assert.True(wolf.isLeaving);
	}

	[Fact]
	public void FeedingCuringAndRenaming()
	{
		Play.NewGame();
		Rex.hunger = 80f;
		Rex.isSick = true;
		Play.Run("tapon Dog");
		Assert.True(Detail.medicineButton.interactable);
		// Feeding takes hunger from 80 to 30 and leaves 4 dog food.
		Play.Run("press dogDetailView HandleButtonTap feed");
		Assert.Equal(30f, Rex.hunger, 1);
		Assert.Equal(4, Game.Instance.FindToolOfType(33).value);

		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap cure");
		Assert.False(Rex.isSick);

		// The last dog food is used up; then there is none to give.
		Game.Instance.FindToolOfType(33).value = 1;
		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap feed");
		Assert.Equal(0, Game.Instance.CountItemsOfType(33));
		Assert.Contains("You need dog food", Play.Run("tapon Dog", "press dogDetailView HandleButtonTap feed"));
		Assert.Equal(0f, Rex.hunger, 1);

		// The name is typed into nameField and saved, and it survives Play.Restart.
		Play.Run("tapon Dog", "press dogDetailView EditName", "press nameField set_text Buddy", "press dogDetailView UpdateName");
		Assert.Equal("Buddy", Detail.nameLabel.text);
		Play.Restart();
		Assert.Equal("Buddy", Rex._name);
	}

	[Fact]
	public void SaleRules()
	{
		Play.NewGame();
		// Quest 6 is made active with no progress so that this sale can complete it.
		QuestManager.Instance.Load(new Dictionary<string, object> { { "active", 6 }, { "progress", 0 } });
		Rex.isSick = true;
		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap sell");
		Assert.Equal("You can't sell a sick dog", GameManager.Instance.messageLabel.text);
		Play.Run("press GameManager MessageYes");
		Assert.NotNull(Host.Find("Dog"));

		Rex.isSick = false;
		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap sell");
		Assert.Equal("Are you sure you want to sell this dog for $500?", GameManager.Instance.messageLabel.text);
		Play.Run("press GameManager MessageNo");
		Assert.Single(Game.Instance._dogs);
		Assert.Equal(250, Play.Player.cash);

		// One known trick raises the price, and confirming removes the dog from the list and the
		// scene.
		Rex.trainingLevel = 1;
		Play.Run("tapon Dog", "press dogDetailView HandleButtonTap sell", "press GameManager MessageYes");
		Assert.Empty(Game.Instance._dogs);
		Assert.Null(Host.Find("Dog"));
		// $600 for a dog that knows one trick, and the earn-500 quest's $100 reward.
		Assert.Equal(950, Play.Player.cash);
		Assert.Equal(7, QuestManager.Instance.GetActiveQuestID());
	}

	[Fact]
	public void DogCellListsTheTricksOfItsLevel()
	{
		Play.NewGame();
		string[] expected = { "Knows: ", "Knows: Sit", "Knows: Sit, Find Lost Sheep",
			"Knows: Sit, Find Lost Sheep, Chase Wolf", "Knows: Sit, Find Lost Sheep, Chase Wolf" };
		Play.Run("press HUD ShowTown", "press HUD ShowTownMenu fair");
		// Level 4 lists the same tricks as level 3; the picker is reopened on each pass so the
		// cell shows the new level.
		for (int level = 0; level <= 4; level++) {
			Rex.trainingLevel = level;
			Play.Run("press fairMenu ShowDogPicker");
			Assert.Equal(expected[level], Play.Get<DogItemCell>("DogCell(Clone)").tricksLabel.text);
		}
	}
}
