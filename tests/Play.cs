using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does (Host.Start builds the scene), on state files of its own.
/// </summary>
static class Play
{
	public static void NewGame(string fbUser = null, string friends = null, string googlePlayID = null)
	{
		string dir = Path.Combine(Path.GetTempPath(), "sheep-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		PlayerPrefs.FilePath = Path.Combine(dir, "prefs.json");
		GameServer.FilePath = Path.Combine(dir, "server.json");
		Restart(fbUser, friends, googlePlayID);
	}

	/// <summary>A new launch on the same device and server: the process-wide SDK state starts anew.</summary>
	public static void Restart(string fbUser = null, string friends = null, string googlePlayID = null)
	{
		// Signed out: a sign-in with no user is cancelled and drops the session.
		FB.UserId = null;
		FB.LogInWithReadPermissions(new List<string>(), result => { });
		FB.UserId = fbUser;
		FB.FriendIds = friends == null ? new List<string>() : new List<string>(friends.Split(','));
		FB.Canvas.PayCompleted = false;
		Social.PlayerId = googlePlayID;
		FacebookHelper.loggedIn = false;
		FacebookHelper.fbID = "";
		FacebookHelper.friendsList = null;
		AppLovinHelper.isInitialized = false;
		Host.Start();
	}

	/// <summary>Runs player commands; returns what they printed.</summary>
	public static string Run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines)
			output += Host.Run(line);
		return output;
	}

	public static T Get<T>(string name) where T : Component
	{
		return Host.Find(name).GetComponent<T>();
	}

	public static PlayerInfo Player { get { return PlayerInfo.Instance; } }
}
