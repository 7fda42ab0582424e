/*
 * Runs a fresh game through scripted text commands and checks the wolf visit, the day–night tint,
 * rain and passing birds against scene objects and the text each Play.Run call returns. Each test
 * calls Play.NewGame first and then moves time on with "wait" commands. A test makes an event due
 * by resetting a timestamp on Play.Player or by shortening Weather's durations. The helpers read
 * shared singletons such as Game.Instance and HUD.Instance, so they work on whatever scene NewGame
 * has built.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WolfWeatherTests
{
	/// <summary>
	/// Returns the first Wolf found, or null; tests treat null as the wolf having left.
	/// </summary>
	static Wolf TheWolf { get { Wolf[] w = Object.FindObjectsOfType<Wolf>(); return w.Length > 0 ? w[0] : null; } }

	/// <summary>
	/// The alert counts as shown while the wolfAlert's "isHidden" flag is false.
	/// </summary>
	static bool WolfAlertShown { get { return !HUD.Instance.wolfAlert.GetBool("isHidden"); } }

	/// <summary>
	/// Linear scan of the flock that keeps the closer sheep; on a tie the earlier one stays, and an
	/// empty flock gives null.
	/// </summary>
	static Sheep NearestSheep(Vector3 p)
	{
		Sheep best = null;
		foreach (GameObject go in Game.Instance._flock)
			if (best == null || Vector3.Distance(go.transform.position, p) < Vector3.Distance(best.transform.position, p))
				best = go.GetComponent<Sheep>();
		return best;
	}

	[Fact]
	public void WolfComesScaresSheepAndRunsAwayAfterFiveShots()
	{
		Play.NewGame();
		// Zeroing the last-appearance time makes a wolf due, so a 0.1 wait is enough for it to
		// arrive.
		Play.Player.wolfLastAppearTime = 0;
		Assert.Contains("A wolf comes to the farm", Play.Run("wait 0.1"));
		Assert.True(WolfAlertShown);

		Play.Run("press HUD WolfButtonTapped");
		Vector3 cam = Camera.main.transform.position, wolf = TheWolf.transform.position;
		// The wolf button must bring the camera within 10 units of the wolf on both x and y; z is
		// not checked.
		Assert.True(Mathf.Abs(cam.x - wolf.x) < 10 && Mathf.Abs(cam.y - wolf.y) < 10);

		Play.Run("wait 25");
		Assert.Contains(Game.Instance._flock, s => s.GetComponent<Sheep>().mood < 100);

		// Uses tool-shed entry 32, then taps the wolf five times, the five shots of the test name.
		string output = Play.Run("tapon ToolShed", "press toolShedMenu Use 32", "tapon Wolf", "tapon Wolf", "tapon Wolf", "tapon Wolf", "tapon Wolf");
		Assert.Contains("Yay! The wolf is running away!", output);
		Assert.True(TheWolf.emoticon.activeSelf);
		Assert.False(WolfAlertShown);
		Assert.False(Play.Player.hasWolf);
		// A fleeing wolf is no target: no second fur.
		Assert.Contains("Save your bullets for the wolf!", Play.Run("tapon Wolf"));
		// Exactly one item of typeID 75 exists, so the sixth tap added none.
		Assert.Single(Game.Instance._items, i => i.GetComponent<Item>().typeID == 75);

		Assert.Contains("The wolf has left the farm", Play.Run("wait 30"));
		Assert.Null(TheWolf);
	}

	[Fact]
	public void WolfComesOnlyWhenDueWithSheepOut()
	{
		Play.NewGame();
		// Without a zeroed timestamp, a second of play brings no wolf.
		Play.Run("wait 1");
		Assert.Null(TheWolf);

		Play.Player.wolfLastAppearTime = 0;
		// Even when a wolf is due, it stays away while every sheep is inactive.
		foreach (GameObject s in Game.Instance._flock) s.SetActive(false);
		Play.Run("wait 1");
		Assert.Null(TheWolf);

		foreach (GameObject s in Game.Instance._flock) s.SetActive(true);
		Play.Run("wait 0.1");
		Assert.NotNull(TheWolf);
		Play.Run("wait 1");
		// A further second after arrival must not add a second wolf.
		Assert.Single(Object.FindObjectsOfType<Wolf>());
	}

	[Fact]
	public void WolfHuntsTheNearestSheepScaresItAndPicksTheNext()
	{
		Play.NewGame();
		// A prefab drawn in front: the wolf keeps that depth and still reaches its goals.
		((GameObject)Resources.Load("Prefabs/Wolf")).transform.position = new Vector3(0, 0, -5);
		Play.Player.wolfLastAppearTime = 0;
		Play.Run("wait 0.1");
		Wolf wolf = TheWolf;
		Sheep first = NearestSheep(wolf.startPosition);
		Assert.IsType<SheepState.Wolf_Running>(wolf.GetFSM().CurrentState);
		// Only x and y are compared, because the wolf keeps its own z.
		Assert.Equal(first.transform.position.x, wolf.walkingGoal.x);
		Assert.Equal(first.transform.position.y, wolf.walkingGoal.y);

		// One step short of the sheep: the next frame reaches it.
		wolf.transform.position = first.transform.position - new Vector3(1, 0, 0);
		Play.Run("wait 0.1");
		// Exact values: reaching the sheep sets its mood to 80 and its health to 90.
		Assert.Equal(80f, first.mood);
		Assert.Equal(90f, first.health);
		Assert.IsType<SheepState.Wolf_Running>(wolf.GetFSM().CurrentState);
		// The wolf stays in the running state but its new goal is the position of another flock
		// member.
		Assert.NotEqual(first.transform.position.x, wolf.walkingGoal.x);
		Assert.Contains(Game.Instance._flock, s => s.transform.position.x == wolf.walkingGoal.x && s.transform.position.y == wolf.walkingGoal.y);

	}

	[Fact]
	public void WolfWithNoSheepLeftRunsAway()
	{
		Play.NewGame();
		Play.Player.wolfLastAppearTime = 0;
		Play.Run("wait 0.1");
		Wolf wolf = TheWolf;
		foreach (GameObject s in Game.Instance._flock) s.SetActive(false);
		// With every sheep hidden, arriving at the goal leaves nothing to hunt, so the wolf
		// switches to runaway and the alert hides.
		wolf.transform.position = wolf.walkingGoal - new Vector3(1, 0, 0);
		Play.Run("wait 0.1");
		Assert.IsType<SheepState.Wolf_Runaway>(wolf.GetFSM().CurrentState);
		Assert.False(WolfAlertShown);
	}

	[Fact]
	public void NightTintFadesInAndOutAndTheRoosterCrowsAtDawn()
	{
		Play.NewGame();
		Weather w = Weather.Instance;
		// Durations of 2 let the seventy 0.1 waits span a dusk, a night and a dawn.
		w.duration_day = 2;
		w.duration_night = 2;
		string output = "";
		var seen = new List<(int phase, bool transition, float alpha)>();
		for (int i = 0; i < 70; i++) {
			output += Play.Run("wait 0.1");
			seen.Add((w.phase, w.isTransitioning, w.nightTintPanel.color.a));
		}
		Assert.Contains("[sound] rooster_01", output);
		// Phase 1 without a transition is steady night, and a transition inside phase 1 is dawn.
		int firstNight = seen.FindIndex(s => s.phase == 1 && !s.transition);
		int dawn = seen.FindIndex(firstNight, s => s.phase == 1 && s.transition);
		Assert.True(firstNight > 0 && dawn > firstNight);
		for (int i = firstNight; i < seen.Count; i++) {
			var s = seen[i];
			if (s.phase == 1 && !s.transition) Assert.True(s.alpha > 0.45f);
			if (s.phase == 0 && !s.transition) Assert.True(s.alpha < 0.05f);
		}
		// Between, the tint takes middle values: dusk darkens it, dawn lightens it.
		Assert.Contains(seen.GetRange(dawn, seen.Count - dawn), s => s.phase == 1 && s.transition && s.alpha > 0.05f && s.alpha < 0.45f);
		Assert.Contains(seen.GetRange(dawn, seen.Count - dawn), s => s.phase == 0 && s.transition && s.alpha > 0.05f && s.alpha < 0.45f);
	}

	[Fact]
	public void TintAndTimeFiguresOfWeathersComments()
	{
		Play.NewGame();
		Weather w = Weather.Instance;
		FieldInfo current = typeof(Weather).GetField("current", BindingFlags.NonPublic | BindingFlags.Instance);
		// The three results fit 0.5 × blendAmt in phase 0 (0.4 → 0.2) and 0.5 × (1 − blendAmt) in
		// phase 1 (0.4 → 0.3, 0 → 0.5).
		w.phase = 0; w.blendAmt = 0.4f; w.SetNightTintColor();
		Assert.Equal(0.2f, w.nightTintPanel.color.a, 3);
		w.phase = 1; w.SetNightTintColor();
		Assert.Equal(0.3f, w.nightTintPanel.color.a, 3);
		w.blendAmt = 0f; w.SetNightTintColor();
		Assert.Equal(0.5f, w.nightTintPanel.color.a, 3);

		// The private field current is set through reflection.
		w.phase = 0; current.SetValue(w, 500f);
		Assert.Equal(0.25f, w.GetNormalizedTime(), 3);
		w.phase = 1; current.SetValue(w, 220f);
		Assert.Equal(0.75f, w.GetNormalizedTime(), 3);
		// While transitioning, current is ignored: phase 1 gives 0 and phase 0 gives 0.5.
		w.isTransitioning = true;
		Assert.Equal(0f, w.GetNormalizedTime());
		w.phase = 0;
		Assert.Equal(0.5f, w.GetNormalizedTime());
	}

	[Fact]
	public void DueRainWatersGrassSoundsLightningSwitchesMusicAndStops()
	{
		Play.NewGame();
		Weather w = Weather.Instance;
		ulong now = Game.Instance.GetAbsoluteMachineTime();
		// Rain is due only after more than rainWaitTime has passed: exactly rainWaitTime is false,
		// one unit more is true.
		Play.Player.rainLastUsedTime = now - w.rainWaitTime;
		Assert.False(w.ShouldRain());
		Play.Player.rainLastUsedTime = now - w.rainWaitTime - 1;
		Assert.True(w.ShouldRain());

		// Drying every patch first lets the later check show that the rain watered them.
		foreach (GrassPatch p in Grass.Instance.GetGrassPatches()) p.water = 0;
		string output = Play.Run("wait 1");
		Assert.True(w.IsRaining());
		Assert.Contains("Music: rain", output);
		Assert.Contains("[sound] 31_lightning_0", output);
		Assert.True(Play.Player.rainLastUsedTime >= now);
		Assert.True(w.cloudGroup.transform.childCount > 5);

		// After the rain stops, the renewed timestamp means rain is no longer due.
		output = Play.Run("wait 10");
		Assert.False(w.IsRaining());
		Assert.All(Grass.Instance.GetGrassPatches(), p => Assert.True(p.water > 0));
		Assert.Contains("Music: farm", output);
		Assert.Equal(5, w.maxClouds);
		Assert.False(w.ShouldRain());
	}

	[Fact]
	public void BirdCrossesFacingItsWayAndIsGone()
	{
		Play.NewGame();
		Bird bird = null;
		// Polls up to 30 waits of 4 until a bird appears.
		for (int i = 0; i < 30 && bird == null; i++) {
			Play.Run("wait 4");
			Bird[] birds = Object.FindObjectsOfType<Bird>();
			if (birds.Length > 0) bird = birds[0];
		}
		Assert.NotNull(bird);
		Assert.NotEqual(0f, bird.velocity.x);
		// A bird moving right has a negative x scale, so the sprite faces its direction of travel.
		Assert.Equal(bird.velocity.x > 0, bird.transform.localScale.x < 0);
		float x = bird.transform.position.x;
		Play.Run("wait 1");
		Assert.Equal(bird.velocity.x > 0, bird.transform.position.x > x);
		Play.Run("wait 17");
		// Unity's overloaded == treats a destroyed object as null, which Assert.Null would not
		// see.
		Assert.True(bird == null);
	}
}
