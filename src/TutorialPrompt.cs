/*
 * Shows a text prompt; dismissing it hides it and notifies QuestManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPrompt : MonoBehaviour
{
	public Text textLabel;

	public void ShowWithText(string text)
	{
		gameObject.SetActive(true);
		textLabel.text = text;
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
		QuestManager.Instance.PromptDismissed();
	}
}
