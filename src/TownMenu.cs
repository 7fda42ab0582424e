using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The town: one row per plot, named after its building type; Open(type) is a building's button.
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
			GameObject row = new GameObject(plot["type"].ToString());
			row.AddComponent<Text>().text = plot["name"] + " (level " + syUtils.GetAsInt(plot["level"]) + ") - Open " + plot["type"];
			row.transform.SetParent(scrollView.transform);
		}
	}

	public void Open(string type)
	{
		HUD.Instance.ShowTownMenu(type);
	}
}
