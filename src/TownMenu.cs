using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The town: one row per plot ("Open fair", ...); Open(type) is a building's button.
/// </summary>
public class TownMenu : MonoBehaviour
{
	public GameObject scrollView;

	public void Show()
	{
		gameObject.SetActive(true);

		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}

		foreach (Dictionary<string, object> plot in TownInfo.Instance.GetPlots())
		{
			GameObject row = new GameObject("Open " + plot["type"]);
			row.AddComponent<Text>().text = plot["name"] + " (level " + syUtils.GetAsInt(plot["level"]) + ")";
			row.transform.SetParent(scrollView.transform);
		}
	}

	public void Open(string type)
	{
		HUD.Instance.ShowTownMenu(type);
	}
}
