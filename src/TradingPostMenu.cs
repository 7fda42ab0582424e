using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Trading post: up to three orders as OrderItem rows ("Order1".."Order3"). Highlight shows the
/// picked order's items; Deliver hands them over for the order's reward.
/// </summary>
public class TradingPostMenu : MonoBehaviour
{
	public enum OrderType
	{
		Order_Clothing,
		Order_Flowers,
		Order_Toy,
		Order_Wool
	}

	public GameObject orderItemPrefab;
	public GameObject scrollView;
	public Text description;

	private OrderItem _selected;

	public void Show()
	{
		gameObject.SetActive(true);
		UpdateTable();
	}

	void UpdateTable()
	{
		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}
		_selected = null;
		description.text = "Pick an order";

		// Expired orders are dropped here; new ones fill the list up to three. An order type
		// without items gives no order, so the attempts are capped.
		List<Dictionary<string, object>> orders = PlayerInfo.Instance.GetCurrentOrders();
		int oldCount = orders.Count;
		for (int tries = 0; orders.Count < 3 && tries < 10; tries++)
		{
			PlayerInfo.Instance.GenerateNewOrder((OrderType)UnityEngine.Random.Range(0, 4));
		}
		if (orders.Count != oldCount)
		{
			GameManager.Instance.SaveGame();
		}

		for (int i = 0; i < orders.Count; i++)
		{
			GameObject row = Instantiate(orderItemPrefab);
			row.name = "Order" + (i + 1);
			row.transform.SetParent(scrollView.transform);
			row.transform.localScale = Vector3.one;
			OrderItem orderItem = row.GetComponent<OrderItem>();
			orderItem._delegate = this;
			orderItem.Init(orders[i]);
			orderItem.Deselect();
		}
	}

	public void Highlight(OrderItem item)
	{
		if (null != _selected && _selected != item)
		{
			_selected.Deselect();
		}
		_selected = item;

		string text = "Wanted:";
		foreach (Dictionary<string, object> req in OrderItems())
		{
			int typeID = syUtils.GetAsInt(req["id"]);
			text += "\n" + GameManager.Instance.GetItemDefinition(typeID)["name"] + " x" + syUtils.GetAsInt(req["count"])
				+ " (you have " + Game.Instance.CountItemsOfType(typeID) + ")";
		}
		description.text = text;
	}

	List<object> OrderItems()
	{
		return (List<object>)PlayerInfo.Instance.GetOrderInfoForUID(_selected.orderID)["items"];
	}

	/// <summary>
	/// The deliver button, for the highlighted order. Generated orders pay no crystals, so only
	/// cash and exp are paid.
	/// </summary>
	public void Deliver()
	{
		if (null == _selected)
			return;

		List<object> items = OrderItems();
		foreach (Dictionary<string, object> req in items)
		{
			if (Game.Instance.CountItemsOfType(syUtils.GetAsInt(req["id"])) < syUtils.GetAsInt(req["count"]))
			{
				AudioManager.GetInstance().PlayCancelSound();
				GameManager.ShowCustomMessage("You don't have the items for this order", null, null);
				return;
			}
		}

		foreach (Dictionary<string, object> req in items)
		{
			Game.Instance.RemoveItemsOfType(syUtils.GetAsInt(req["id"]), syUtils.GetAsInt(req["count"]));
		}

		Dictionary<string, object> order = PlayerInfo.Instance.GetOrderInfoForUID(_selected.orderID);
		int cash = syUtils.GetAsInt(order["cash"]);
		PlayerInfo.Instance.AddCash(cash);
		PlayerInfo.Instance.AddExp(syUtils.GetAsInt(order["exp"]));
		QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_EarnMoney, 0, cash);
		PlayerInfo.Instance.RemoveOrder(_selected.orderID);
		AudioManager.GetInstance().PlaySound("12_sellingConfirm");

		UpdateTable();
		GameManager.Instance.SaveGame();
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
