using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item: in a warehouse (inactive, parented to it) or placed on the farm (food, or a resource
/// widget to collect). value is the uses left of a tool, the fill (0-100) of food, else the price.
/// </summary>
public class Item : GameEntity {

	public ItemCategory category;
	public int value;

	public bool IsWateringPot { get { return typeID == 30; } }
	public bool IsMedicine { get { return typeID == 31; } }
	public bool IsShotgun { get { return typeID == 32; } }
	public bool IsDogFood { get { return typeID == 33; } }
	public bool IsGloves { get { return typeID == 37; } }
	public bool IsGardenScissors { get { return typeID == 70; } }
	public bool IsRedPocket { get { return typeID == 107; } }
	public bool IsFertilizer { get { return typeID == 38; } }
	public bool IsBell { get { return typeID == 39; } }
	public bool IsElixir { get { return typeID == 41; } }
	public bool IsInstagrow { get { return typeID == 42; } }
	public bool IsYouthPotion { get { return typeID == 43; } }
	public bool IsPerfume { get { return typeID == 44; } }
	public bool IsSteroids { get { return typeID == 45; } }
	public bool IsBulldozer { get { return typeID == 46; } }
	public bool IsShovel { get { return typeID == 47; } }
	public bool IsIceMelter { get { return typeID == 48; } }

	public void Init(int itemTypeID) {
		typeID = itemTypeID;
		uid = GameManager.GenerateUID();
		Dictionary<string, object> def = GameManager.Instance.GetItemDefinition(typeID);
		ApplyDefinition(def);
		category = (ItemCategory)syUtils.GetAsInt(def["category"]);
		type = category == ItemCategory.Category_Food ? ObjectType.Object_Food : ObjectType.Object_Widget;
		if (category == ItemCategory.Category_Food) {
			value = 100;
		} else if (category == ItemCategory.Category_Supplies) {
			value = syUtils.GetAsInt(def["uses"]);
		} else {
			value = syUtils.GetAsInt(def["cash"]);
		}
	}

	/// <summary>
	/// Reads a saved record into an item made for its typeID.
	/// </summary>
	public void Load(Dictionary<string, object> record) {
		uid = syUtils.GetAsLong(record["uid"]);
		value = syUtils.GetAsInt(record["value"]);
		SetPosition(record);
	}

	public Dictionary<string, object> Encode() {
		Dictionary<string, object> record = new Dictionary<string, object>();
		record["uid"] = uid;
		record["typeID"] = typeID;
		AddPosition(record);
		record["value"] = value;
		return record;
	}

	/// <summary>
	/// A new item of that type lying on the farm at pos.
	/// </summary>
	public static Item CreateAndDropItemAt(int itemTypeID, Vector3 pos) {
		Item item = Game.Instance.CreateItem(itemTypeID);
		item.transform.position = new Vector3(pos.x, pos.y, 0f);
		Game.Instance._items.Add(item.gameObject);
		return item;
	}
}
