using UnityEngine;

/// <summary>
/// Base of the menus a farm building opens. Show keeps the building and clears the rows of an
/// earlier showing, so a reopened menu lists each row once.
/// </summary>
public class BuildingMenu : MonoBehaviour
{
	public GameObject scrollView;
	public GameObject upgradePanel;

	protected GameEntity _building;

	public virtual void Show(GameEntity building)
	{
		_building = building;
		gameObject.SetActive(true);

		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}

	public virtual void BulldozeBuilding()
	{
		Game.Instance.RemoveBuilding(_building.gameObject);
		Dismiss();
	}
}
