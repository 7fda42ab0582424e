using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player's items as inactive item objects parented to the building, up to the
/// capacity of its level.
/// </summary>
public class WarehouseBuilding : Building {

	List<Item> _inventory = new List<Item>();

	public List<Item> GetInventory() {
		return _inventory;
	}

	public Item GetItem(ulong itemUID) {
		foreach (Item item in _inventory) {
			if (item.uid == itemUID) {
				return item;
			}
		}
		return null;
	}

	public void RemoveItem(Item item) {
		_inventory.Remove(item);
	}

	/// <summary>
	/// False (and nothing changes) when the warehouse is full.
	/// </summary>
	public bool AddItem(Item item) {
		if (_inventory.Count >= GetCapacity()) {
			return false;
		}
		Store(item);
		return true;
	}

	void Store(Item item) {
		_inventory.Add(item);
		item.transform.SetParent(transform);
		item.gameObject.SetActive(false);
	}

	public override void Load(Dictionary<string, object> record) {
		base.Load(record);
		if (record.ContainsKey("inventory")) {
			foreach (Dictionary<string, object> itemRecord in (List<object>)record["inventory"]) {
				Item item = Game.Instance.CreateItem(syUtils.GetAsInt(itemRecord["typeID"]));
				item.Load(itemRecord);
				Store(item);
			}
		}
	}

	public override Dictionary<string, object> Encode() {
		Dictionary<string, object> record = base.Encode();
		List<object> inventory = new List<object>();
		foreach (Item item in _inventory) {
			inventory.Add(item.Encode());
		}
		record["inventory"] = inventory;
		return record;
	}
}
