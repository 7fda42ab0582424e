/*
 * Tracks a decoration's growth stage, counted from 1 up to its definition's "stages" count, and
 * stores it with the uid and position in a record that Load reads back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A decoration (plant or rock). Plants grow through the definition's "stages"; stage 1 is the
/// first.
/// </summary>
public class Decoration : GameEntity {

	public int stage = 1;

	public void Init(int decorationTypeID) {
		type = ObjectType.Object_Decoration;
		typeID = decorationTypeID;
		uid = GameManager.GenerateUID();
		ApplyDefinition(GameManager.Instance.GetDecorationDefinition(typeID));
	}

	int GetStages() {
		Dictionary<string, object> def = GameManager.Instance.GetDecorationDefinition(typeID);
		// Without a "stages" entry the count is 1, so the decoration starts fully grown.
		return def.ContainsKey("stages") ? syUtils.GetAsInt(def["stages"]) : 1;
	}

	public bool isFullyGrown() {
		return stage >= GetStages();
	}

	public void Grow() {
		// Growth stops at the last stage: with 3 stages, stage 3 stays 3, yet the log line still
		// prints.
		if (!isFullyGrown()) {
			stage++;
		}
		Debug.Log(gameObject.name + " grows to stage " + stage);
	}

	public void Trim() {
		stage = 1;
		Debug.Log(gameObject.name + " trimmed");
	}

	public void Load(Dictionary<string, object> record) {
		uid = syUtils.GetAsLong(record["uid"]);
		SetPosition(record);
		stage = syUtils.GetAsInt(record["stage"]);
	}

	public Dictionary<string, object> Encode() {
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["uid"] = uid;
		record["typeID"] = typeID;
		AddPosition(record);
		record["stage"] = stage;
		return record;
	}
}
