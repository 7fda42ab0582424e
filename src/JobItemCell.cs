using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a building menu: a job with its sheep, time left and hurry price, an empty slot or
/// a locked slot. The cell names its object after what it shows ("JobDolly", "EmptySlot").
/// </summary>
public class JobItemCell : MonoBehaviour
{
	public delegate void FinishJobDelegate(Dictionary<string, object> job);
	public static event FinishJobDelegate OnFinishJob;

	public delegate void HurryJobDelegate(Dictionary<string, object> job, int requiredGems, JobItemCell cell);
	public static event HurryJobDelegate OnHurryJob;

	public Image background;
	public Image podImg;
	public Text description;
	public Text timeLabel;
	public Text hurryLabel;

	private Dictionary<string, object> _job;
	private bool _done;

	public void InitWithBathJob(Dictionary<string, object> job)
	{
		_job = job;
		_done = false;
		Sheep sheep = Game.Instance.FindSheepByUID(syUtils.GetAsLong(job["client"]));
		string sheepName = null != sheep ? sheep._name : "Sheep";
		description.text = sheepName;
		name = "Job" + sheepName.Replace(" ", "");
		ShowTimeLabels(true);
		UpdateTimeLeft();
	}

	public void InitWithBathEmptySlot()
	{
		name = "EmptySlot";
		description.text = "Drag a sheep here";
		ShowTimeLabels(false);
	}

	public void InitWithBathLockedSlot()
	{
		name = "LockedSlot";
		description.text = "Locked: upgrade the building for more room";
		ShowTimeLabels(false);
	}

	void ShowTimeLabels(bool show)
	{
		timeLabel.gameObject.SetActive(show);
		hurryLabel.gameObject.SetActive(show);
	}

	int UpdateTimeLeft()
	{
		ulong endTime = syUtils.GetAsLong(_job["startTime"]) + syUtils.GetAsLong(_job["duration"]);
		int secondsLeft = (int)Math.Max(0L, (long)endTime - (long)Game.Instance.GetAbsoluteMachineTime());
		timeLabel.text = syUtils.FormatSecondsToTimeString(secondsLeft) + " left";
		hurryLabel.text = "Hurry: " + PlayerInfo.Instance.GemsForTime(secondsLeft) + " crystals";
		return secondsLeft;
	}

	void Update()
	{
		if (null == _job || _done)
			return;

		// The job is reported finished once, when its time runs out.
		if (UpdateTimeLeft() <= 0)
		{
			HurryCompleted();
			if (null != OnFinishJob)
				OnFinishJob(_job);
		}
	}

	/// <summary>
	/// The hurry button. The menu spends the crystals and finishes the job.
	/// </summary>
	public void Hurry()
	{
		if (null == _job || _done)
			return;

		if (null != OnHurryJob)
			OnHurryJob(_job, PlayerInfo.Instance.GemsForTime(UpdateTimeLeft()), this);
	}

	public void HurryCompleted()
	{
		_done = true;
		timeLabel.text = "Done";
		hurryLabel.gameObject.SetActive(false);
	}
}
