/*
 * Fills a sheep's info box with its name and with health and mood truncated to whole numbers (99.7
 * shows as 99); any gender other than male shows as Female.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info box of a tapped sheep.
/// </summary>
public class SheepDetail : MonoBehaviour
{
	public Text nameLabel;
	public Text healthLabel;
	public Text moodLabel;
	public Text genderLabel;

	public void InitWithSheep(Sheep sheep)
	{
		nameLabel.text = sheep._name;
		healthLabel.text = "Health: " + (int)sheep.health;
		moodLabel.text = "Mood: " + (int)sheep.mood;
		genderLabel.text = sheep.gender == SheepGender.Gender_Male ? "Male" : "Female";
	}
}
