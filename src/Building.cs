using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building on the farm. The kinds that take sheep (barn, bath, shearing, nursery) keep their
/// jobs here: {"client": sheep uid, "duration": seconds, "startTime": machine seconds}. The sheep
/// waits inside (its object inactive) until its job is finished and collected.
/// </summary>
public class Building : GameEntity {

	public enum BuildingType {
		BuildingType_Shearing = 1,
		BuildingType_Bath = 2,
		BuildingType_Nursery = 3,
		BuildingType_Tools = 5,
		BuildingType_Storage = 6,
		BuildingType_Barn = 40
	}

	public int level = 1;
	public BuildStatus buildStatus;

	protected List<object> _jobs = new List<object>();

	public void Init(int buildingTypeID, int buildingLevel) {
		type = ObjectType.Object_Building;
		typeID = buildingTypeID;
		level = buildingLevel;
		uid = GameManager.GenerateUID();
		ApplyDefinition(GameManager.Instance.GetBuildingDefinition(typeID));
	}

	public virtual void Load(Dictionary<string, object> record) {
		uid = syUtils.GetAsLong(record["uid"]);
		level = syUtils.GetAsInt(record["level"]);
		SetPosition(record);
		buildStatus = (BuildStatus)syUtils.GetAsInt(record["buildStatus"]);
		if (record.ContainsKey("jobs")) {
			_jobs = new List<object>((List<object>)record["jobs"]);
		}
	}

	public virtual Dictionary<string, object> Encode() {
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["uid"] = uid;
		record["typeID"] = typeID;
		record["level"] = level;
		AddPosition(record);
		record["buildStatus"] = (int)buildStatus;
		record["jobs"] = _jobs;
		return record;
	}

	/// <summary>
	/// The "capacity" of the current level in the definition's "levels".
	/// </summary>
	public int GetCapacity() {
		List<object> levels = (List<object>)GameManager.Instance.GetBuildingDefinition(typeID)["levels"];
		return syUtils.GetAsInt(((Dictionary<string, object>)levels[level - 1])["capacity"]);
	}

	/// <summary>
	/// The live list: menus change a job's "duration" in place to hurry it.
	/// </summary>
	public List<object> GetJobsInProgress() {
		return _jobs;
	}

	protected virtual bool TakesSheep {
		get { return false; }
	}

	/// <summary>
	/// Starts a job for the sheep when this kind takes sheep and a slot is free.
	/// </summary>
	public bool AddJob(Sheep sheep) {
		if (!TakesSheep) {
			return false;
		}
		if (_jobs.Count >= GetCapacity()) {
			HUD.Instance.DisplayMessage("This building is full");
			return false;
		}

		Dictionary<string, object> job = new Dictionary<string, object>();
		job["client"] = sheep.uid;
		job["duration"] = syUtils.GetAsInt(GameManager.Instance.GetBuildingDefinition(typeID)["duration"]);
		job["startTime"] = Game.Instance.GetAbsoluteMachineTime();
		_jobs.Add(job);
		sheep.gameObject.SetActive(false);
		if (buildStatus == BuildStatus.BuildStatus_None) {
			buildStatus = BuildStatus.BuildStatus_Working;
		}

		Debug.Log(sheep._name + " goes into " + gameObject.name);
		AudioManager.GetInstance().PlaySound("05_placeBuilding_01");
		QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_UseBuilding, typeID, 1);
		return true;
	}

	bool IsFinished(Dictionary<string, object> job) {
		return Game.Instance.GetAbsoluteMachineTime() >= syUtils.GetAsLong(job["startTime"]) + syUtils.GetAsLong(job["duration"]);
	}

	void Update() {
		for (int i = _jobs.Count - 1; i >= 0; --i) {
			Dictionary<string, object> job = (Dictionary<string, object>)_jobs[i];
			if (IsFinished(job)) {
				JobFinished(job);
			}
		}
	}

	/// <summary>
	/// Called every frame for each job whose time is up, until it is collected.
	/// </summary>
	protected virtual void JobFinished(Dictionary<string, object> job) {
	}

	/// <summary>
	/// Every finished job gives its sheep back beside the building with this kind's effect.
	/// </summary>
	public void Collect() {
		for (int i = _jobs.Count - 1; i >= 0; --i) {
			Dictionary<string, object> job = (Dictionary<string, object>)_jobs[i];
			if (IsFinished(job)) {
				Release(job);
			}
		}
		buildStatus = _jobs.Count > 0 ? BuildStatus.BuildStatus_Working : BuildStatus.BuildStatus_None;
		AudioManager.GetInstance().PlaySound("17_droppedSpecial");
		GameManager.Instance.SaveGame();
	}

	protected void Release(Dictionary<string, object> job) {
		_jobs.Remove(job);
		Sheep sheep = Game.Instance.FindSheepByUID(syUtils.GetAsLong(job["client"]));
		if (null == sheep) {
			return;
		}
		Bounds bounds = GetComponent<Collider2D>().bounds;
		sheep.transform.position = new Vector3(bounds.max.x + 40f, bounds.center.y + UnityEngine.Random.Range(-40f, 40f), sheep.transform.position.z);
		sheep.gameObject.SetActive(true);
		Finish(sheep);
	}

	/// <summary>
	/// The effect of this kind's job on the sheep that comes out.
	/// </summary>
	protected virtual void Finish(Sheep sheep) {
	}
}
