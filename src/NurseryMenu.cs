using UnityEngine;

/// <summary>
/// Nursery (breeding): jobs in progress, then empty slots, then locked slots, like the bath menu.
/// </summary>
public class NurseryMenu : BuildingMenu
{
	public GameObject jobItemPrefab;

	private void OnEnable()
	{
		JobItemCell.OnFinishJob += FinishSlotJob;
		JobItemCell.OnHurryJob += HurrySlotJob;
	}

	private void OnDisable()
	{
		JobItemCell.OnFinishJob -= FinishSlotJob;
		JobItemCell.OnHurryJob -= HurrySlotJob;
	}

	public override void Show(GameEntity building)
	{
		base.Show(building);
		ShowJobSlots(jobItemPrefab, "Drag a sheep here to breed it");
	}
}
