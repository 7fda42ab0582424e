/*
 * Shows and hides its own game object, nothing more.
 */
using UnityEngine;

public class CityHallMenu : MonoBehaviour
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
