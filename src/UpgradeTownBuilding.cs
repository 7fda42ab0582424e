using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade panel of a town building: the next level's price, and Upgrade (its button) pays it
/// and raises the plot's level.
/// </summary>
public class UpgradeTownBuilding : MonoBehaviour
{
	public delegate void UpgradedDelegate();
	public static event UpgradedDelegate OnUpgraded;

	public Text priceLabel;

	private int _plotID;

	public void Init(int plotID)
	{
		_plotID = plotID;
		int price = TownInfo.Instance.GetUpgradePrice(plotID);
		priceLabel.text = price < 0 ? "Max level" : "Upgrade for $" + price;
	}

	public void Upgrade()
	{
		int price = TownInfo.Instance.GetUpgradePrice(_plotID);
		if (price < 0)
			return;

		if (PlayerInfo.Instance.cash < price)
		{
			HUD.Instance.ShowNotEnoughCoinsAlert();
			return;
		}

		PlayerInfo.Instance.AddCash(-price);
		TownInfo.Instance.UpgradePlot(_plotID);
		AudioManager.GetInstance().PlaySound("05_placeBuilding_01");
		if (null != OnUpgraded)
			OnUpgraded();
		GameManager.Instance.SaveGame();
	}
}
