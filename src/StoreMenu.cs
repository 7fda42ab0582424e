using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store of the "crystals" or "gold" tab: one row per product (Buy(index) is its button) and,
/// when a video ad is ready, a "WatchVideo" row.
/// </summary>
public class StoreMenu : MonoBehaviour
{
	public GameObject scrollView;

	private string _tab;
	private List<Dictionary<string, object>> _products;

	public void Show(string tab)
	{
		gameObject.SetActive(true);
		_tab = tab;
		_products = GameManager.Instance.GetStoreProducts(tab);

		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}

		for (int i = 0; i < _products.Count; i++)
		{
			Dictionary<string, object> product = _products[i];
			string price = tab == "crystals" ? product["cost"].ToString() : product["favors"] + " crystals";
			AddRow("Buy" + i, product["desc"] + " - " + price);
		}
		if (AppLovinHelper.IsVideoAdReady())
		{
			AddRow("WatchVideo", "Watch a video for free crystals");
		}
	}

	void AddRow(string rowName, string text)
	{
		GameObject row = new GameObject(rowName);
		row.AddComponent<Text>().text = text;
		row.transform.SetParent(scrollView.transform);
	}

	/// <summary>
	/// Crystal packs go to Facebook payments; coin packs cost crystals, and the coins are paid
	/// once the server has taken them.
	/// </summary>
	public void Buy(int index)
	{
		Dictionary<string, object> product = _products[index];
		if (_tab == "crystals")
		{
			FacebookHelper.BuyIAP(product);
			return;
		}

		int cash = syUtils.GetAsInt(product["cash"]);
		NetworkManager.Instance.SpendCrystals(syUtils.GetAsInt(product["favors"]),
			() =>
			{
				PlayerInfo.Instance.AddCash(cash);
				AudioManager.GetInstance().PlayConfirmSound();
				GameManager.Instance.SaveGame();
			},
			null);
	}

	public void WatchVideo()
	{
		if (AppLovinHelper.IsVideoAdReady())
		{
			AppLovinHelper.ShowVideoAd();
		}
		Show(_tab);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
