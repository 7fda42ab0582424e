using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every thing on the farm. typeID is the definition id of the data file; uid tells
/// entities of one type apart in saves and jobs.
/// </summary>
public class GameEntity : MonoBehaviour {

	public enum ObjectType {
		Object_None,
		Object_Widget,
		Object_Sheep,
		Object_Dog,
		Object_Building,
		Object_Decoration,
		Object_Food,
		Object_Wolf
	}

	public enum ItemCategory {
		Category_Resource = 0,
		Category_Materials = 1,
		Category_Food = 2,
		Category_Crafts = 3,
		Category_Boosters = 4,
		Category_Supplies = 5,
		Category_Delivery = 6
	}

	public enum BuildStatus {
		BuildStatus_None = 0,
		BuildStatus_Working,
		BuildStatus_ShearingDone,
		BuildStatus_BathDone,
		BuildStatus_BreedingDone,
		BuildStatus_BreedingFailed
	}

	[Flags]
	public enum EntityFlags {
		None = 0,
		Plant = 1,
		Sheep = 2,
		Obstruct = 4,
		Wolf = 8,
		AnimalDog = 16
	}

	public ObjectType type;
	public int typeID;
	public EntityFlags flags;
	public ulong uid;

	public bool IsPoisonousMushroom {
		get { return typeID == 80; }
	}

	public bool IsHealthyMushroom {
		get { return typeID == 81; }
	}

	public bool IsRoseBush {
		get { return typeID == 90; }
	}

	/// <summary>
	/// Names the object after its definition (spaces removed) and takes the definition's "flags"
	/// (EntityFlags names), when it has any.
	/// </summary>
	protected void ApplyDefinition(Dictionary<string, object> def) {
		gameObject.name = def["name"].ToString().Replace(" ", "");
		flags = EntityFlags.None;
		if (def.ContainsKey("flags")) {
			foreach (object flag in (List<object>)def["flags"]) {
				flags |= (EntityFlags)Enum.Parse(typeof(EntityFlags), flag.ToString());
			}
		}
	}

	protected void SetPosition(Dictionary<string, object> record) {
		transform.position = new Vector3(syUtils.GetAsFloat(record["x"]), syUtils.GetAsFloat(record["y"]), 0f);
	}

	protected void AddPosition(Dictionary<string, object> record) {
		record["x"] = transform.position.x;
		record["y"] = transform.position.y;
	}

	// Dragging (sheep and dogs): a press that moves more than 4 pixels becomes a drag, which
	// pauses the camera and moves the animal with the pointer.
	Vector3 _pressPosition;
	protected bool _dragged;

	protected void PressStarted() {
		_pressPosition = Input.mousePosition;
		_dragged = false;
	}

	/// <summary>
	/// True on the frame the drag starts.
	/// </summary>
	protected bool DragToPointer() {
		bool started = false;
		if (!_dragged) {
			if ((Input.mousePosition - _pressPosition).magnitude <= 4f) {
				return false;
			}
			_dragged = started = true;
			Camera.main.GetComponent<CameraMovement>().pause = true;
		}
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		return started;
	}

	/// <summary>
	/// True when the press that ends was a drag; _dragged stays set until the next press.
	/// </summary>
	protected bool DragEnded() {
		if (_dragged) {
			Camera.main.GetComponent<CameraMovement>().pause = false;
		}
		return _dragged;
	}
}
