/*
 * Bath menu built the same way as BarnMenu but without custom sprites or empty-slot text. Show
 * lists job cells, then empty cells for free capacity at the current level, then locked cells for
 * capacity only higher levels add. Cell events reach FinishJob and HurryJob only while the menu is
 * enabled. Both write a duration of 1 into the building's matching job, and HurryJob does so only
 * inside the crystal-spending callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BathMenu : BuildingMenu
{
	public GameObject jobItemPrefab;

	/// <summary>
	/// Handlers are paired add and remove, so showing the menu again never subscribes it twice.
	/// </summary>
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

		BathBuilding collectorBuilding = building.GetComponent<BathBuilding>();
		List<object> jobsInProgress = collectorBuilding.GetJobsInProgress();
		
		Dictionary<string, object> definition = GameManager.Instance.GetBuildingDefinition(collectorBuilding.typeID);
		List<object> levels = (List<object>)definition["levels"];
		// Level is 1-based; totalSlots comes from the last level, so locked cells show what
		// upgrades would add.
		Dictionary<string, object> curLevel = (Dictionary<string, object>)levels[collectorBuilding.level - 1];
		int availableSlots = syUtils.GetAsInt(curLevel["capacity"]);
		Dictionary<string, object> maxLevel = (Dictionary<string, object>)levels[levels.Count - 1];
		int totalSlots = syUtils.GetAsInt(maxLevel["capacity"]);

		for (int i = 0; i < jobsInProgress.Count; i++)
		{
			Dictionary<string, object> job = (Dictionary<string, object>)jobsInProgress[i];
			GameObject entry = Instantiate(jobItemPrefab);
			JobItemCell itemCell = entry.GetComponent<JobItemCell>();
			itemCell.InitWithBathJob(job);
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}

		// Capacity 3 with 3 jobs gives 0 empty cells; a negative count adds none.
		int availableEmptySlots = availableSlots - jobsInProgress.Count;
		for (int i = 0; i < availableEmptySlots; i++)
		{
			GameObject entry = Instantiate(jobItemPrefab);
			JobItemCell itemCell = entry.GetComponent<JobItemCell>();
			itemCell.InitWithBathEmptySlot();
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}

		int availableLockedSlots = totalSlots - availableSlots;
		for (int i = 0; i < availableLockedSlots; i++)
		{
			GameObject entry = Instantiate(jobItemPrefab);
			JobItemCell itemCell = entry.GetComponent<JobItemCell>();
			itemCell.InitWithBathLockedSlot();
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}
	}

	public void FinishJob(Dictionary<string, object> job)
	{
		if (null != job)
		{
			BathBuilding collectorBuilding = _building.GetComponent<BathBuilding>();
			List<object> jobsInProgress = collectorBuilding.GetJobsInProgress();
			// The client value identifies the job, so only the first in-progress job with that
			// client is changed.
			ulong client = syUtils.GetAsLong(job["client"]);
			foreach (Dictionary<string, object> jobInProgress in jobsInProgress)
			{
				ulong jobclient = syUtils.GetAsLong(jobInProgress["client"]);
				if (client == jobclient)
				{
					
					jobInProgress["duration"] = 1;
					break;
				}
			}
		}
	}

	public void HurryJob(Dictionary<string, object> job, int requiredGems, JobItemCell itemCell)
	{
		// Only the lambda finishes the job, plays the sound, updates the cell and saves; null is
		// passed as the other callback.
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
