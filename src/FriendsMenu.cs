/*
 * Shows or hides the menu by activating or deactivating its own object.
 */
using UnityEngine;

public class FriendsMenu : MonoBehaviour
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
