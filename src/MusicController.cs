using UnityEngine;

/// <summary>
/// Switches between the farm music and the rain music.
/// </summary>
public class MusicController : MonoBehaviour {

	public static MusicController Instance;

	void Awake() {
		Instance = this;
	}

	void Start() {
		Debug.Log("Music: farm");
	}

	public void StartRaining() {
		Debug.Log("Music: rain");
	}

	public void StopRaining() {
		Debug.Log("Music: farm");
	}
}
