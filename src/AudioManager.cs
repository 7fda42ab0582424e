/*
 * Plays sound effects, gated by the enableSoundFX preference read at Start (1, the default,
 * enables them). PlaySound adds a new AudioSource for each call and loads its clip from Resources
 * under Audio/Sounds. Each call first removes the object's sources that are not playing, so
 * finished one-shots don't pile up. The confirm, cancel and level-up sounds play through their
 * assigned sources.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public static AudioManager instance = null;
	public AudioSource confirmSound;
	public AudioSource cancelSound;
	public AudioSource levelUpSound;
	public bool isEnabled = true;

	// Use this for initialization
	void Start () {
	
		// The first AudioManager to start keeps the static instance; later ones don't replace it.
		if (instance == null)
		{
			instance = this;
		}
		int soundFX = PlayerPrefs.GetInt ("enableSoundFX", 1);
		if (soundFX == 1) {
			isEnabled = true;
		} else
			isEnabled = false;

	}

	public static AudioManager GetInstance()
	{
		return instance;
	}

	private void ClearList()
	{
		AudioSource[] temp = gameObject.GetComponents<AudioSource>();
		for (int i = 0; i < temp.Length; i++ )
		{
			
			if (!temp[i].isPlaying)
			{
				Destroy(temp[i]);
			}
		}
	}

	public void PlaySound(string name)
	{
		// Runs before the enabled check, so idle sources are removed even while sound is off.
		ClearList ();
		if (!isEnabled) {
			return;
		}
		AudioSource audio = gameObject.AddComponent<AudioSource>();
		audio.playOnAwake = false;
		audio.clip = Resources.Load("Audio/Sounds/" + name) as AudioClip;
		audio.Play();
	}

	public void PlayConfirmSound()
	{
		if (!isEnabled) {
			return;
		}
		confirmSound.Play ();
	}

	public void PlayCancelSound()
	{
		if (!isEnabled) {
			return;
		}
		cancelSound.Play ();
	}

	public void PlayLevelUpSound()
	{
		if (!isEnabled) {
			return;
		}
		levelUpSound.Play ();
	}
}
