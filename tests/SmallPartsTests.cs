/*
 * Tests of single components outside the main game flow: sounds and the sound setting, language
 * switching, localisation parameters, timed effects, shared materials, an animator behaviour that
 * moves a parent, and the syUtils value conversions. The syUtils tests need no game, and the
 * others start one through Play.NewGame. Tests that change process-wide state, such as the current
 * language, restore it in a finally block so later tests see the default.
 */
using System;
using I2.Loc;
using UnityEngine;
using Xunit;

public class SmallPartsTests
{
	// A named sound (collecting a resource), the confirm sound (a purchase), the cancel sound (too few crystals).
	static readonly string[] Actions = { "tapon Wool", "press HUD ShowBuildMenu supplies", "press buildMenu Buy 60",
		"press HUD coinButtonTapped", "press storeMenu Buy 2" };

	/// <summary>
	/// Supplies only the PLAYER_NAME parameter and returns null for any other name.
	/// </summary>
	class PlayerName : RegisterGlobalParameters
	{
		public override string GetParameterValue(string ParamName) { return ParamName == "PLAYER_NAME" ? "Ann" : null; }
	}

	[Fact]
	public void ActionsPlayTheirSoundsAndNoneWhenSoundIsOff()
	{
		Play.NewGame();
		string output = Play.Run(Actions);
		Assert.Contains("[sound] 17_droppedSpecial", output);
		Assert.Contains("[sound] confirmSound", output);
		Assert.Contains("[sound] cancelSound", output);

		// A second fresh game, with sound effects switched off in prefs that are saved before the
		// restart so the new launch reads them. The crystal refusal text shows that the actions
		// still ran, only without sound.
		Play.NewGame();
		PlayerPrefs.SetInt("enableSoundFX", 0);
		PlayerPrefs.Save();
		Play.Restart();
		output = Play.Run(Actions);
		Assert.Contains("Not enough crystals", output);
		Assert.DoesNotContain("[sound]", output);
	}

	[Fact]
	public void SetLanguageSwitchesToAKnownLanguageAndKeepsItForAnUnknownOne()
	{
		Play.NewGame();
		try {
			Play.Run("press Spanish OnClick");
			Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
			Assert.Equal("Jugar", ScriptLocalization.Get("Menu/Play"));
			// A button for a language with no translations, so pressing it leaves the current
			// language as it was.
			new GameObject("French").AddComponent<SetLanguage>()._Language = "French";
			Play.Run("press French OnClick");
			Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
			Play.Run("press English OnClick");
			Assert.Equal("Play", ScriptLocalization.Get("Menu/Play"));
		} finally {
			LocalizationManager.CurrentLanguage = "English";
		}
	}

	[Fact]
	public void TermsGetTheirGlobalParameterWhileItsSourceIsEnabled()
	{
		Play.NewGame();
		GameObject go = new GameObject("Params");
		go.AddComponent<PlayerName>();
		try {
			Assert.Equal("Welcome to your farm, Ann!", ScriptLocalization.Get("Quest/Welcome"));
		} finally {
			// Deactivating the source removes the parameter, so the term falls back to its raw
			// placeholder.
			go.SetActive(false);
		}
		Assert.Equal("Welcome to your farm, {[PLAYER_NAME]}!", ScriptLocalization.Get("Quest/Welcome"));
	}

	[Fact]
	public void EffectsAreGoneTwoSecondsAfterTheyAppear()
	{
		Play.NewGame();
		Game.Instance.AddGunShotAnim(new Vector3(1000, 1000, 0));
		Game.Instance.AddWaterAnim(Grass.Instance.GetGrassPatches()[0]);
		// At 1.7 s both effects remain, and by 2.0 s both are gone.
		Play.Run("wait 1.7");
		Assert.NotNull(Host.Find("Gunshot(Clone)"));
		Assert.NotNull(Host.Find("Water(Clone)"));
		Play.Run("wait 0.3");
		Assert.Null(Host.Find("Gunshot(Clone)"));
		Assert.Null(Host.Find("Water(Clone)"));
	}

	[Fact]
	public void WoolPartsShareTheMaterial()
	{
		Play.NewGame();
		Wool wool = new GameObject("Wool").AddComponent<Wool>();
		wool.body = new GameObject("body");
		wool.tail = new GameObject("tail");
		wool.body.AddComponent<SkinnedMeshRenderer>();
		wool.tail.AddComponent<SkinnedMeshRenderer>();
		Material mat = Resources.Load("Materials/wool", typeof(Material)) as Material;
		wool.SetMaterial(mat);
		Assert.Same(mat, wool.body.GetComponent<SkinnedMeshRenderer>().material);
		Assert.Same(mat, wool.tail.GetComponent<SkinnedMeshRenderer>().material);
	}

	[Fact]
	public void AnimationExitPositionMovesTheParentOntoTheChild()
	{
		Play.NewGame();
		GameObject parent = new GameObject("Parent"), child = new GameObject("Child");
		child.transform.SetParent(parent.transform);
		parent.transform.position = new Vector3(10, 20, 0);
		child.transform.localPosition = new Vector3(5, -3, 0);
		Animator animator = child.AddComponent<Animator>();
		AnimationExitPosition behaviour = new AnimationExitPosition();

		// On entering, the parent jumps to the child's world position, (10, 20) + (5, -3) = (15,
		// 17), and the child's local offset is reset to zero.
		behaviour.OnStateEnter(animator, new AnimatorStateInfo(), 0);
		Assert.Equal(new Vector3(15, 17, 0), parent.transform.position);
		Assert.Equal(Vector3.zero, child.transform.localPosition);
		child.transform.localPosition = new Vector3(-5, 0, 0);
		// On exit the same happens with the new offset: (15, 17) + (-5, 0) = (10, 17), so the
		// parent and the child end at the same point.
		behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);
		Assert.Equal(new Vector3(10, 17, 0), parent.transform.position);
		Assert.Equal(new Vector3(10, 17, 0), child.transform.position);
	}
}

public class SyUtilsTests
{
	[Fact]
	public void TimeStringsAsTheCommentSays()
	{
		// 3725 s is 1 h 2 min 5 s, and when hours are present the seconds are dropped. 60 s still
		// shows its zero seconds.
		Assert.Equal("1h2m", syUtils.FormatSecondsToTimeString(3725));
		Assert.Equal("2m5s", syUtils.FormatSecondsToTimeString(125));
		Assert.Equal("45s", syUtils.FormatSecondsToTimeString(45));
		Assert.Equal("1m0s", syUtils.FormatSecondsToTimeString(60));
	}

	[Fact]
	public void ConversionsOfJsonValues()
	{
		Assert.Equal(7, syUtils.GetAsInt(7L));
		Assert.Equal(2.5f, syUtils.GetAsFloat(2.5));
		Assert.Equal(1.5, syUtils.GetAsDouble(1.5f));
		Assert.Equal(5UL, syUtils.GetAsLong(5L));
		// A string must spell a boolean, so "TRUE" passes while "1" throws below. A number is true
		// when it isn't zero, as 2 shows.
		Assert.True(syUtils.GetAsBool("TRUE"));
		Assert.False(syUtils.GetAsBool(0L));
		Assert.True(syUtils.GetAsBool(2));
	}

	[Fact]
	public void BadValuesThrow()
	{
		Assert.Throws<FormatException>(() => syUtils.GetAsFloat("abc"));
		Assert.Throws<FormatException>(() => syUtils.GetAsInt(1.5));
		Assert.Throws<FormatException>(() => syUtils.GetAsBool("1"));
		// GetAsLong returns an unsigned value, so a negative input overflows.
		Assert.Throws<OverflowException>(() => syUtils.GetAsLong(-1L));
		Assert.Throws<NullReferenceException>(() => syUtils.GetAsFloat(null));
	}
}
