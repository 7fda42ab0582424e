using UnityEngine;

public class DebugSettings : MonoBehaviour {

	public static DebugSettings Instance;

	// Ignore the stored player id and start a new game.
	public bool forceNewGame = false;

	void Awake() {
		Instance = this;
	}
}
