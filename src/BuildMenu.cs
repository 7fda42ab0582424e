/*
 * Lists one shop tab's units and buys them by type ID. Show stores the tab and rebuilds the rows;
 * Buy searches the stored tab's units again, so it only finds a unit after Show has run for the
 * tab holding it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop of one tab of units ("buildings", "decorations", "supplies"), one row each. Buy(typeID) is
/// a row's button: supplies go straight into the warehouse, other units are placed on the farm
/// and paid when the placement is confirmed.
/// </summary>
public class BuildMenu : MonoBehaviour
{
	public GameObject scrollView;

	private string _tab;

	public void Show(string tab)
	{
		gameObject.SetActive(true);
		_tab = tab;

		foreach (Transform child in scrollView.transform)
		{
			// Destroy takes effect at the end of the frame, so the old rows stay in the view until
			// then.
			Destroy(child.gameObject);
		}

		foreach (Dictionary<string, object> unit in GameManager.Instance.GetUnitsForTab(tab))
		{
			int favors = Price(unit, "favors");
			// Crystals come first: favors 5 shows "5 crystals" even when cash is set, while favors
			// 0 and cash 200 shows "$200".
			string price = favors > 0 ? favors + " crystals" : "$" + Price(unit, "cash");
			GameObject row = new GameObject("Buy" + unit["typeID"]);
			row.AddComponent<Text>().text = unit["name"] + " - " + price;
			row.transform.SetParent(scrollView.transform);
		}
	}

	static int Price(Dictionary<string, object> unit, string key)
	{
		// A missing price key counts as 0.
		return unit.ContainsKey(key) ? syUtils.GetAsInt(unit[key]) : 0;
	}

	public void Buy(int typeID)
	{
		foreach (Dictionary<string, object> unit in GameManager.Instance.GetUnitsForTab(_tab))
		{
			// A typeID that matches no unit in the tab does nothing.
			if (syUtils.GetAsInt(unit["typeID"]) != typeID)
				continue;

			Dictionary<string, object> costs = new Dictionary<string, object> {
				{"cash", Price(unit, "cash")}, {"favors", Price(unit, "favors")} };

			// Buildings and decorations get no funds check or charge here; placement receives both
			// costs.
			if (_tab != "supplies")
			{
				HUD.Instance.StartUnitPlacement(typeID, 1, costs);
				return;
			}

			int cash = Price(unit, "cash");
			if (PlayerInfo.Instance.cash < cash)
			{
				HUD.Instance.ShowNotEnoughCoinsAlert();
				return;
			}
			// The item is added before cash is taken, so a full warehouse (a null result) costs
			// nothing.
			if (null == Game.Instance.AddItemToWarehouse(typeID))
			{
				AudioManager.GetInstance().PlayCancelSound();
				GameManager.ShowCustomMessage("Your warehouse is full", null, null);
				return;
			}
			PlayerInfo.Instance.AddCash(-cash);
			QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_BuyItem, typeID, 1);
			AudioManager.GetInstance().PlayConfirmSound();
			GameManager.Instance.SaveGame();
			return;
		}
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
