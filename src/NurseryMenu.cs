using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Nursery (breeding): jobs in progress, then empty slots, then locked slots, like the bath menu.
/// </summary>
public class NurseryMenu : BuildingMenu
{
	public GameObject jobItemPrefab;

	private void OnEnable()
	{
		JobItemCell.OnFinishJob += FinishJob;
		JobItemCell.OnHurryJob += HurryJob;
	}

	private void OnDisable()
	{
		JobItemCell.OnFinishJob -= FinishJob;
		JobItemCell.OnHurryJob -= HurryJob;
	}

	public override void Show(GameEntity building)
	{
		base.Show(building);

		NurseryBuilding hut = building.GetComponent<NurseryBuilding>();
		List<object> jobs = hut.GetJobsInProgress();
		List<object> levels = (List<object>)GameManager.Instance.GetBuildingDefinition(hut.typeID)["levels"];
		int availableSlots = syUtils.GetAsInt(((Dictionary<string, object>)levels[hut.level - 1])["capacity"]);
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
				itemCell.description.text = "Drag a sheep here to breed it";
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
	public void FinishJob(Dictionary<string, object> job)
	{
		ulong client = syUtils.GetAsLong(job["client"]);
		foreach (Dictionary<string, object> jobInProgress in _building.GetComponent<NurseryBuilding>().GetJobsInProgress())
		{
			if (client == syUtils.GetAsLong(jobInProgress["client"]))
			{
				jobInProgress["duration"] = 1;
				break;
			}
		}
	}

	public void HurryJob(Dictionary<string, object> job, int requiredGems, JobItemCell itemCell)
	{
		NetworkManager.Instance.SpendCrystals(requiredGems,
			() =>
			{
				FinishJob(job);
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
