/*
 * Only toggles its own game object on and off.
 */
using UnityEngine;

public class CraftsMenu : MonoBehaviour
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
