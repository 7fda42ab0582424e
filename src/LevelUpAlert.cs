/*
 * Shows the reached level with the level-up sound; Dismiss hides the alert again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpAlert : MonoBehaviour
{
	public Text levelLabel;

	public void Init(int level)
	{
		levelLabel.text = "Level " + level;
		AudioManager.GetInstance().PlayLevelUpSound();
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
