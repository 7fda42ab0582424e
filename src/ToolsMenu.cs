using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Tool shed: one row per owned tool type with how many are owned. Use(typeID) makes the first
/// owned tool of that type the active item.
/// </summary>
public class ToolsMenu : BuildingMenu
{
	public override void Show(GameEntity building)
	{
		base.Show(building);

		Dictionary<int, int> counts = new Dictionary<int, int>();
		foreach (Item tool in Game.Instance.GetOwnedTools())
		{
			counts[tool.typeID] = counts.ContainsKey(tool.typeID) ? counts[tool.typeID] + 1 : 1;
		}

		foreach (KeyValuePair<int, int> entry in counts)
		{
			string toolName = GameManager.Instance.GetItemDefinition(entry.Key)["name"].ToString();
			GameObject row = new GameObject("Use" + entry.Key);
			row.AddComponent<Text>().text = toolName + " x" + entry.Value;
			row.transform.SetParent(scrollView.transform);
		}
	}

	public void Use(int typeID)
	{
		foreach (Item tool in Game.Instance.GetOwnedTools())
		{
			if (tool.typeID == typeID)
			{
				HUD.Instance.UseItem(tool);
				Dismiss();
				return;
			}
		}
	}
}
