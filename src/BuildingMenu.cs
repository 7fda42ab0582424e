using System.Collections.Generic;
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

	/// <summary>
	/// The slots of a building that takes sheep, laid out like the bath menu's: its jobs, then
	/// empty slots up to the current level's capacity, then locked slots up to the last level's.
	/// </summary>
	protected void ShowJobSlots(GameObject jobItemPrefab, string emptySlotText)
	{
		Building building = _building.GetComponent<Building>();
		List<object> jobs = building.GetJobsInProgress();
		List<object> levels = (List<object>)GameManager.Instance.GetBuildingDefinition(building.typeID)["levels"];
		int availableSlots = building.GetCapacity();
		int totalSlots = syUtils.GetAsInt(((Dictionary<string, object>)levels[levels.Count - 1])["capacity"]);

		for (int i = 0; i < totalSlots; i++)
		{
			GameObject entry = Instantiate(jobItemPrefab);
			JobItemCell itemCell = entry.GetComponent<JobItemCell>();
			if (i < jobs.Count)
			{
				itemCell.InitWithBathJob((Dictionary<string, object>)jobs[i]);
			}
			else if (i < availableSlots)
			{
				itemCell.InitWithBathEmptySlot();
				itemCell.description.text = emptySlotText;
			}
			else
			{
				itemCell.InitWithBathLockedSlot();
			}
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Sets duration 1 on the building's job with the same "client", which ends it now.
	/// </summary>
	protected void FinishSlotJob(Dictionary<string, object> job)
	{
		ulong client = syUtils.GetAsLong(job["client"]);
		foreach (Dictionary<string, object> jobInProgress in _building.GetComponent<Building>().GetJobsInProgress())
		{
			if (client == syUtils.GetAsLong(jobInProgress["client"]))
			{
				jobInProgress["duration"] = 1;
				break;
			}
		}
	}

	protected void HurrySlotJob(Dictionary<string, object> job, int requiredGems, JobItemCell itemCell)
	{
		NetworkManager.Instance.SpendCrystals(requiredGems,
			() =>
			{
				FinishSlotJob(job);
				AudioManager.GetInstance().PlaySound("17_droppedSpecial");
				if (null != itemCell)
				{
					itemCell.HurryCompleted();
				}
				GameManager.Instance.SaveGame();
			},
			null);
	}
}
