using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message on screen; it removes its own object after three seconds.
/// </summary>
public class DisplayMessage : MonoBehaviour
{
	public Text messageLabel;

	public void ShowWithMessage(string msg)
	{
		messageLabel.text = msg;
		Debug.Log(msg);
		StartCoroutine(RemoveAfterDelay());
	}

	IEnumerator RemoveAfterDelay()
	{
		yield return new WaitForSeconds(3.0f);
		Destroy(gameObject);
	}
}
