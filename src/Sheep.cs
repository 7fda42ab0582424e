/*
 * Holds one sheep's stats and flags, writes them to a save record with Encode and reads them back
 * with Load using the same keys. Mouse presses feed the dragging methods it inherits. Each
 * accepted drag step raises OnDragSheep, and a drag that ends over a building adds the sheep there
 * as a job. Health below 10 counts as dying, and loneliness is judged against the active members
 * of the flock.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sheep of the flock. Health and mood run 0-100. Dragged onto a building with jobs, it
/// starts a job there.
/// </summary>
public class Sheep : GameEntity {

	public delegate void DragSheep();
	public static event DragSheep OnDragSheep;

	public string _name = "Sheep";
	public float health = 100f;
	public float mood = 100f;
	public SheepGender gender;
	public bool isSick;
	public bool isBaby;
	public bool isDirty;
	public bool isTired;
	public bool hasWool = true;

	void Awake() {
		type = ObjectType.Object_Sheep;
		flags = EntityFlags.Sheep;
		gameObject.name = "Sheep";
	}

	public bool isDying {
		get { return health < 10f; }
	}

	/// <summary>
	/// No other sheep (out of buildings) within 300 units.
	/// </summary>
	public bool isLonely {
		get {
			foreach (GameObject other in Game.Instance._flock) {
				// The sheep itself is skipped. For example, one other active sheep 250 units away
				// makes this sheep not lonely, but one at exactly 300 units does not count.
				if (other != gameObject && other.activeSelf && Vector3.Distance(other.transform.position, transform.position) < 300f) {
					return false;
				}
			}
			return true;
		}
	}

	public void Look() {
		Debug.Log(_name + " looks up: health " + health + ", mood " + mood);
		AudioManager.GetInstance().PlaySound("sheep_baa");
	}

	public void WarnBeforeDying() {
		HUD.Instance.DisplayMessage(_name + " is dying! Heal it before it is too late.");
	}

	void OnMouseDown() {
		PressStarted();
	}

	void OnMouseDrag() {
		// OnDragSheep fires only for steps where DragToPointer returns true.
		if (DragToPointer() && null != OnDragSheep) {
			OnDragSheep();
		}
	}

	void OnMouseUp() {
		// Only a drag that DragEnded accepts looks for a building; a release over no building does
		// nothing further.
		if (DragEnded()) {
			Building building = Game.Instance.FindBuildingAt(transform.position);
			if (null != building) {
				building.AddJob(this);
			}
		}
	}

	public void Load(Dictionary<string, object> record) {
		uid = syUtils.GetAsLong(record["uid"]);
		// Unlike Item.Load, this Load also reads the typeID from the record.
		typeID = syUtils.GetAsInt(record["typeID"]);
		_name = record["name"].ToString();
		SetPosition(record);
		health = syUtils.GetAsFloat(record["health"]);
		mood = syUtils.GetAsFloat(record["mood"]);
		gender = (SheepGender)syUtils.GetAsInt(record["gender"]);
		isSick = syUtils.GetAsBool(record["isSick"]);
		isBaby = syUtils.GetAsBool(record["isBaby"]);
		isDirty = syUtils.GetAsBool(record["isDirty"]);
		isTired = syUtils.GetAsBool(record["isTired"]);
		hasWool = syUtils.GetAsBool(record["hasWool"]);
	}

	public Dictionary<string, object> Encode() {
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["uid"] = uid;
		record["typeID"] = typeID;
		record["name"] = _name;
		AddPosition(record);
		record["health"] = health;
		record["mood"] = mood;
		record["gender"] = (int)gender;
		record["isSick"] = isSick;
		record["isBaby"] = isBaby;
		record["isDirty"] = isDirty;
		record["isTired"] = isTired;
		record["hasWool"] = hasWool;
		return record;
	}
}
