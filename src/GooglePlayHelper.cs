using UnityEngine;

/// <summary>
/// Google Play sign-in. playerID stays null when the player is not signed in.
/// </summary>
public class GooglePlayHelper : MonoBehaviour {

	public static string playerID = null;

	void Awake() {
		Social.localUser.Authenticate((bool success) => {
			playerID = success ? Social.localUser.id : null;
			Debug.Log("GooglePlay sign-in: " + (success ? playerID : "none"));
		});
	}
}
