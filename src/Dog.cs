/*
 * A farm dog driven by Unity's mouse callbacks and Update. Press, drag and release go through
 * GameEntity's drag helpers, and a click that was not a drag opens the HUD info box. Update raises
 * hunger and ends a sit started by Sit. Trick methods act on Game's flock or the first Wolf found
 * and report through HUD messages, and Load reads the same keys Encode writes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A farm dog. trainingLevel is the number of tricks it knows (DogTricks 1..trainingLevel).
/// Health and hunger run 0-100; hunger rises by one a minute.
/// </summary>
public class Dog : GameEntity {

	public delegate void DragDog();
	/// <summary>
	/// Raised from OnMouseDrag only on the frame the press turns into a drag, since DragToPointer
	/// returns true just then.
	/// </summary>
	public static event DragDog OnDragDog;

	public string _name = "Dog";
	public string _birthDate = "";
	public SheepGender gender;
	public float health = 100f;
	public float hunger;
	public int trainingLevel;
	public bool isSick;
	public bool isBaby;

	/// <summary>
	/// Time.time at which the dog stands up again; zero means it is not sitting.
	/// </summary>
	float _sitUntil;

	void Awake() {
		type = ObjectType.Object_Dog;
		flags = EntityFlags.AnimalDog;
		gameObject.name = "Dog";
	}

	void Update() {
		// deltaTime / 60 adds one point per 60 seconds of play, so hunger climbs from 0 to the cap
		// of 100 in 100 minutes.
		hunger = Mathf.Min(100f, hunger + Time.deltaTime / 60f);
		if (_sitUntil > 0f && Time.time > _sitUntil) {
			_sitUntil = 0f;
			GetComponent<Animator>().SetBool("sit", false);
			Debug.Log(_name + " stands up");
		}
	}

	void OnMouseDown() {
		PressStarted();
	}

	void OnMouseDrag() {
		if (DragToPointer() && null != OnDragDog) {
			OnDragDog();
		}
	}

	void OnMouseUp() {
		DragEnded();
	}

	void OnMouseUpAsButton() {
		// _dragged is still set from the press that just ended, so a drag does not also open the
		// info box.
		if (!_dragged) {
			HUD.Instance.ShowInfoBoxForDog(this);
		}
	}

	public static string NameForDogTrick(DogTricks trick) {
		switch (trick) {
		case DogTricks.DogTrick_Sit:
			return "Sit";
		case DogTricks.DogTrick_FindLostSheep:
			return "Find Lost Sheep";
		case DogTricks.DogTrick_ChaseWolf:
			return "Chase Wolf";
		}
		// Any other value, including DogTrick_None, gets no name.
		return "";
	}

	public void Sit() {
		Debug.Log(_name + " sits");
		GetComponent<Animator>().SetBool("sit", true);
		_sitUntil = Time.time + 5f;
	}

	/// <summary>
	/// The sheep farthest from the flock's centre is brought back next to the others.
	/// </summary>
	public void FindLostSheep() {
		List<GameObject> flock = Game.Instance._flock.FindAll(s => s.activeSelf);
		if (flock.Count < 2) {
			HUD.Instance.DisplayMessage(_name + " found no lost sheep");
			return;
		}
		Vector3 sum = Vector3.zero;
		foreach (GameObject s in flock) {
			sum += s.transform.position;
		}
		Vector3 centre = sum / flock.Count;
		GameObject lost = flock[0];
		foreach (GameObject s in flock) {
			// Ties keep the earlier sheep because the comparison is strict.
			if (Vector3.Distance(s.transform.position, centre) > Vector3.Distance(lost.transform.position, centre)) {
				lost = s;
			}
		}
		// With three sheep at x 0, 0 and 300 (y 0), the centre is x 100 and the third sheep is
		// lost. The mean of the other two is x 0, so it moves to x 40, y 0, keeping its own z.
		Vector3 others = (sum - lost.transform.position) / (flock.Count - 1);
		lost.transform.position = new Vector3(others.x + 40f, others.y, lost.transform.position.z);
		HUD.Instance.DisplayMessage(_name + " brought " + lost.GetComponent<Sheep>()._name + " back to the flock");
	}

	public void ChaseWolf() {
		Wolf[] wolves = FindObjectsOfType<Wolf>();
		if (wolves.Length == 0 || wolves[0].isLeaving) {
			HUD.Instance.DisplayMessage("There is no wolf to chase");
			return;
		}
		wolves[0].ShowRunawayEmoticon();
		wolves[0].Runaway();
		HUD.Instance.DisplayMessage(_name + " chased the wolf away!");
	}

	public void Cure() {
		isSick = false;
		Debug.Log(_name + " is cured");
	}

	public void LevelUp() {
		trainingLevel++;
	}

	/// <summary>
	/// The definition's price plus 100 per trick known.
	/// </summary>
	public int GetValue() {
		return GameManager.Instance.GetDogDefinition(typeID).cash + 100 * trainingLevel;
	}

	public void Load(Dictionary<string, object> record) {
		uid = syUtils.GetAsLong(record["uid"]);
		typeID = syUtils.GetAsInt(record["typeID"]);
		_name = record["name"].ToString();
		SetPosition(record);
		health = syUtils.GetAsFloat(record["health"]);
		hunger = syUtils.GetAsFloat(record["hunger"]);
		trainingLevel = syUtils.GetAsInt(record["trainingLevel"]);
		gender = (SheepGender)syUtils.GetAsInt(record["gender"]);
		_birthDate = record["birthDate"].ToString();
		isSick = syUtils.GetAsBool(record["isSick"]);
		isBaby = syUtils.GetAsBool(record["isBaby"]);
	}

	public Dictionary<string, object> Encode() {
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["uid"] = uid;
		record["typeID"] = typeID;
		record["name"] = _name;
		AddPosition(record);
		record["health"] = health;
		record["hunger"] = hunger;
		record["trainingLevel"] = trainingLevel;
		record["gender"] = (int)gender;
		record["birthDate"] = _birthDate;
		record["isSick"] = isSick;
		record["isBaby"] = isBaby;
		return record;
	}
}
