/*
 * Shows or hides the menu by toggling its own GameObject.
 */
using UnityEngine;

public class SocialMenu : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
