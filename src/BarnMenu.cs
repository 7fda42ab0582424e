/*
 * Barn menu that fills its scroll view with one cell per job in progress, then one empty cell per
 * free slot at the current level, then one locked cell per slot that only higher levels add. Cells
 * raise JobItemCell's static OnFinishJob and OnHurryJob events, which this menu handles only while
 * enabled. FinishJob finds the building's in-progress job with the same client and sets its
 * duration to 1. HurryJob does the same from inside the SpendCrystals callback, then plays a
 * sound, updates the cell and saves the game.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BarnMenu : BuildingMenu
{
	public GameObject jobItemPrefab;
	public Sprite backgroundImg;
	public Sprite podImg;

	/// <summary>
	/// Adding in OnEnable and removing in OnDisable keeps a disabled menu from reacting to cells
	/// and stops handlers from stacking each time the menu is shown again.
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

		BarnBuilding collectorBuilding = building.GetComponent<BarnBuilding>();
		List<object> jobsInProgress = collectorBuilding.GetJobsInProgress();
			
		Dictionary<string, object> definition = GameManager.Instance.GetBuildingDefinition(collectorBuilding.typeID);
		List<object> levels = (List<object>)definition["levels"];
		// Levels are 1-based, so level 1 reads levels[0]; the last entry gives the capacity at the
		// top level.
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
			itemCell.background.sprite = backgroundImg;
			itemCell.podImg.sprite = podImg; 
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
			// A zero sizeDelta makes the cell's size match its anchor area inside the scroll view.
			entry.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}

		// With capacity 2 now, 5 at the top level and 1 job, this gives 1 job cell, 1 empty and 3
		// locked, 5 cells in all; if jobs exceed capacity the count is negative and no empty cells
		// are added.
		int availableEmptySlots = availableSlots - jobsInProgress.Count;
		for (int i = 0; i < availableEmptySlots; i++)
		{
			GameObject entry = Instantiate(jobItemPrefab);
			JobItemCell itemCell = entry.GetComponent<JobItemCell>();
			itemCell.InitWithBathEmptySlot();
			itemCell.background.sprite = backgroundImg;
			itemCell.description.text = "Drag a sheep here to sleep";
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
			itemCell.background.sprite = backgroundImg;
			entry.transform.SetParent(scrollView.transform);
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		}
	}

	public void FinishJob(Dictionary<string, object> job)
	{
		if (null != job)
		{
			BarnBuilding collectorBuilding = _building.GetComponent<BarnBuilding>();
			List<object> jobsInProgress = collectorBuilding.GetJobsInProgress();
			// Jobs are matched by client value, not by reference, so the dictionary passed in by a
			// cell can differ from the building's own; only the first match is changed.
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
		// The lambda is the first callback given to SpendCrystals and null the second; the job is
		// finished only from inside that lambda.
		NetworkManager.Instance.SpendCrystals(requiredGems,
			() =>
		{
			FinishJob(job);
			AudioManager.GetInstance().PlaySound("17_droppedSpecial");
			if (null != itemCell)
			{
				itemCell.HurryCompleted();
			}
			// Saving comes after the duration change, so the save includes it.
			GameManager.Instance.SaveGame();
		},
			null);
	}
}
