using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm: its entities (made from the prefabs below), machine time, placement of new and
/// moved objects, item use, and the visits of the wolf and the birds.
/// </summary>
public class Game : MonoBehaviour {

	public static Game Instance;

	public GameObject buildingPrefab;
	public GameObject decorationPrefab;
	public GameObject itemPrefab;
	public GameObject sheepPrefab;
	public GameObject dogPrefab;
	public GameObject birdPrefab;
	public GameObject gunshotPrefab;
	public GameObject waterPrefab;

	public List<GameObject> _flock = new List<GameObject>();
	public List<GameObject> _dogs = new List<GameObject>();
	public List<GameObject> _items = new List<GameObject>();	// items placed on the farm
	List<GameObject> _buildings = new List<GameObject>();
	List<GameObject> _decorations = new List<GameObject>();

	public Item activeItem;
	public int borderType = 1;
	public bool isInitialized;

	ulong _startTime;

	// The object being placed or moved; a warehouse item being placed remembers its warehouse.
	GameObject _ghost;
	Vector3 _ghostOldPosition;
	WarehouseBuilding _ghostHome;

	float _nextBirdTime;
	List<GameObject> _birds = new List<GameObject>();

	void Awake() {
		Instance = this;
		_startTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	void Start() {
		_nextBirdTime = Time.time + UnityEngine.Random.Range(60f, 120f);
	}

	/// <summary>
	/// Unix seconds at start plus the game time since, so time passing in the game counts.
	/// </summary>
	public ulong GetAbsoluteMachineTime() {
		return _startTime + (ulong)Time.time;
	}

	void Update() {
		UpdateBirds();
		if (!isInitialized) {
			return;
		}

		// The wolf comes once its wait has passed, when sheep are out on the farm.
		PlayerInfo player = PlayerInfo.Instance;
		if (!player.hasWolf && GetAbsoluteMachineTime() > player.wolfLastAppearTime + player.wolfWaitTime && _flock.Exists(s => s.activeSelf)) {
			Debug.Log("A wolf comes to the farm");
			player.hasWolf = true;
			HUD.Instance.ShowWolfAlert();
			GameObject wolf = Wolf.CreateWolf(Vector3.zero);
			wolf.name = "Wolf";
			wolf.GetComponent<Wolf>().flags = GameEntity.EntityFlags.Wolf;
		}
	}

	/// <summary>
	/// Every 60-120 s a bird crosses the farm from one side; it is removed once past the other.
	/// </summary>
	void UpdateBirds() {
		if (Time.time > _nextBirdTime) {
			_nextBirdTime = Time.time + UnityEngine.Random.Range(60f, 120f);
			bool fromLeft = UnityEngine.Random.Range(0, 2) == 0;
			GameObject go = Instantiate(birdPrefab);
			Bird bird = go.GetComponent<Bird>();
			bird.SetPosition(new Vector3(fromLeft ? -100f : 2148f, UnityEngine.Random.Range(0f, 2048f), 0f));
			bird.StartFlying(new Vector3(fromLeft ? 150f : -150f, UnityEngine.Random.Range(-50f, 50f), 0f));
			_birds.Add(go);
		}
		for (int i = _birds.Count - 1; i >= 0; --i) {
			float x = _birds[i].transform.position.x;
			if (x < -200f || x > 2248f) {
				Destroy(_birds[i]);
				_birds.RemoveAt(i);
			}
		}
	}

	// ---- Entities

	Building CreateBuilding(int typeID, int level) {
		GameObject go = Instantiate(buildingPrefab);
		Building building;
		switch ((Building.BuildingType)typeID) {
		case Building.BuildingType.BuildingType_Barn:
			building = go.AddComponent<BarnBuilding>();
			break;
		case Building.BuildingType.BuildingType_Bath:
			building = go.AddComponent<BathBuilding>();
			break;
		case Building.BuildingType.BuildingType_Shearing:
			building = go.AddComponent<ShearBuilding>();
			break;
		case Building.BuildingType.BuildingType_Nursery:
			building = go.AddComponent<NurseryBuilding>();
			break;
		case Building.BuildingType.BuildingType_Storage:
			building = go.AddComponent<WarehouseBuilding>();
			break;
		default:
			building = go.AddComponent<Building>();
			break;
		}
		building.Init(typeID, level);
		return building;
	}

	Decoration CreateDecoration(int typeID) {
		Decoration decoration = Instantiate(decorationPrefab).GetComponent<Decoration>();
		decoration.Init(typeID);
		return decoration;
	}

	/// <summary>
	/// A new item of that type, not yet on the farm or in a warehouse.
	/// </summary>
	public Item CreateItem(int typeID) {
		Item item = Instantiate(itemPrefab).GetComponent<Item>();
		item.Init(typeID);
		return item;
	}

	/// <summary>
	/// A new sheep joins the flock at pos.
	/// </summary>
	public Sheep CreateSheep(string sheepName, Vector3 pos, bool isBaby) {
		Sheep sheep = Instantiate(sheepPrefab).GetComponent<Sheep>();
		sheep.uid = GameManager.GenerateUID();
		sheep.typeID = 1;
		sheep._name = sheepName;
		sheep.transform.position = new Vector3(pos.x, pos.y, 0f);
		sheep.isBaby = isBaby;
		sheep.hasWool = !isBaby;
		sheep.gender = (SheepGender)UnityEngine.Random.Range(0, 2);
		_flock.Add(sheep.gameObject);
		return sheep;
	}

	public List<GameObject> GetBuildings() {
		return _buildings;
	}

	public List<GameObject> GetDecorations() {
		return _decorations;
	}

	public int GetNumSheep() {
		return _flock.Count;
	}

	public Sheep FindSheepByUID(ulong uid) {
		foreach (GameObject go in _flock) {
			Sheep sheep = go.GetComponent<Sheep>();
			if (sheep.uid == uid) {
				return sheep;
			}
		}
		return null;
	}

	/// <summary>
	/// The nearest building of that type to from, or null. (flag: unused, every caller passes false.)
	/// </summary>
	public Building FindClosestBuildingOfType(int typeID, Vector3 from, bool flag) {
		Building closest = null;
		foreach (GameObject go in _buildings) {
			Building building = go.GetComponent<Building>();
			if (building.typeID == typeID && (null == closest || Vector3.Distance(from, go.transform.position) < Vector3.Distance(from, closest.transform.position))) {
				closest = building;
			}
		}
		return closest;
	}

	/// <summary>
	/// An active entity whose collider contains the point (x,y) and that has one of the flags.
	/// </summary>
	public GameEntity FindObjectAt(Vector3 worldPos, uint flagMask) {
		foreach (GameEntity entity in FindObjectsOfType<GameEntity>()) {
			if (((uint)entity.flags & flagMask) != 0 && entity.gameObject.activeInHierarchy && entity.GetComponent<Collider2D>().OverlapPoint(worldPos)) {
				return entity;
			}
		}
		return null;
	}

	public Building FindBuildingAt(Vector3 worldPos) {
		foreach (GameObject go in _buildings) {
			if (go.GetComponent<Collider2D>().OverlapPoint(worldPos)) {
				return go.GetComponent<Building>();
			}
		}
		return null;
	}

	public void RemoveDecoration(GameObject go) {
		_decorations.Remove(go);
		Destroy(go);
	}

	/// <summary>
	/// Sheep still inside come back out.
	/// </summary>
	public void RemoveBuilding(GameObject go) {
		foreach (Dictionary<string, object> job in go.GetComponent<Building>().GetJobsInProgress()) {
			Sheep sheep = FindSheepByUID(syUtils.GetAsLong(job["client"]));
			if (null != sheep) {
				sheep.gameObject.SetActive(true);
			}
		}
		_buildings.Remove(go);
		Destroy(go);
	}

	public void RemoveItem(GameObject go) {
		_items.Remove(go);
		Destroy(go);
	}

	/// <summary>
	/// Takes the dog off the list; the caller destroys it.
	/// </summary>
	public void RemoveDog(Dog dog) {
		_dogs.Remove(dog.gameObject);
	}

	// ---- Warehouse items

	List<WarehouseBuilding> GetWarehouses() {
		List<WarehouseBuilding> warehouses = new List<WarehouseBuilding>();
		foreach (GameObject go in _buildings) {
			WarehouseBuilding warehouse = go.GetComponent<WarehouseBuilding>();
			if (null != warehouse) {
				warehouses.Add(warehouse);
			}
		}
		return warehouses;
	}

	List<Item> GetOwnedItems() {
		List<Item> items = new List<Item>();
		foreach (WarehouseBuilding warehouse in GetWarehouses()) {
			items.AddRange(warehouse.GetInventory());
		}
		return items;
	}

	WarehouseBuilding WarehouseOf(Item item) {
		return GetWarehouses().Find(w => w.GetInventory().Contains(item));
	}

	WarehouseBuilding WarehouseWithRoom() {
		return GetWarehouses().Find(w => w.GetInventory().Count < w.GetCapacity());
	}

	/// <summary>
	/// A new item into the first warehouse with room; null when none has room.
	/// </summary>
	public Item AddItemToWarehouse(int typeID) {
		WarehouseBuilding warehouse = WarehouseWithRoom();
		if (null == warehouse) {
			return null;
		}
		Item item = CreateItem(typeID);
		warehouse.AddItem(item);
		return item;
	}

	public List<Item> GetOwnedTools() {
		return GetOwnedItems().FindAll(i => i.category == GameEntity.ItemCategory.Category_Supplies);
	}

	/// <summary>
	/// An owned item of that type, else null.
	/// </summary>
	public Item FindToolOfType(int typeID) {
		return GetOwnedItems().Find(i => i.typeID == typeID);
	}

	public int CountItemsOfType(int typeID) {
		return GetOwnedItems().FindAll(i => i.typeID == typeID).Count;
	}

	public void RemoveItemsOfType(int typeID, int count) {
		foreach (Item item in GetOwnedItems().FindAll(i => i.typeID == typeID).GetRange(0, count)) {
			WarehouseOf(item).RemoveItem(item);
			Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// A resource lying on the farm goes into a warehouse with room.
	/// </summary>
	public void CollectItem(Item item) {
		WarehouseBuilding warehouse = WarehouseWithRoom();
		if (null == warehouse) {
			HUD.Instance.DisplayMessage("Your warehouse is full");
			return;
		}
		_items.Remove(item.gameObject);
		warehouse.AddItem(item);
		AudioManager.GetInstance().PlaySound("17_droppedSpecial");
	}

	/// <summary>
	/// Takes the item out of its warehouse or off the farm (the caller destroys it); pays its
	/// definition's cash when pay is set.
	/// </summary>
	public void SellItem(Item item, bool pay) {
		WarehouseBuilding warehouse = WarehouseOf(item);
		if (null != warehouse) {
			warehouse.RemoveItem(item);
		}
		_items.Remove(item.gameObject);
		if (pay) {
			PlayerInfo.Instance.AddCash(syUtils.GetAsInt(GameManager.Instance.GetItemDefinition(item.typeID)["cash"]));
		}
	}

	// ---- Placement

	/// <summary>
	/// A ghost of the building (when there is a building definition) or decoration, at the
	/// view's centre.
	/// </summary>
	public GameObject StartUnitPlacement(int typeID, int level) {
		GameEntity entity = null != GameManager.Instance.GetBuildingDefinition(typeID) ? (GameEntity)CreateBuilding(typeID, level) : CreateDecoration(typeID);
		return StartGhost(entity.gameObject);
	}

	/// <summary>
	/// The warehouse item as a ghost on the farm; it leaves the warehouse only when confirmed.
	/// </summary>
	public GameObject StartItemPlacement(Item item) {
		WarehouseBuilding home = WarehouseOf(item);
		item.transform.SetParent(null);
		item.gameObject.SetActive(true);
		StartGhost(item.gameObject);
		_ghostHome = home;
		return item.gameObject;
	}

	GameObject StartGhost(GameObject go) {
		Vector3 centre = Camera.main.transform.position;
		go.transform.position = new Vector3(centre.x, centre.y, 0f);
		StartMovingBuilding(go);
		return go;
	}

	public void StartMovingBuilding(GameObject obj) {
		_ghost = obj;
		_ghostOldPosition = obj.transform.position;
		_ghostHome = null;
		obj.AddComponent<DraggingObject>();
	}

	/// <summary>
	/// Inside the farm and not overlapping another building or decoration.
	/// </summary>
	public bool IsPlacementValid(GameEntity entity) {
		Bounds b = entity.GetComponent<Collider2D>().bounds;
		if (b.min.x < 0f || b.min.y < 0f || b.max.x > 2048f || b.max.y > 2048f) {
			return false;
		}
		List<GameObject> others = new List<GameObject>(_buildings);
		others.AddRange(_decorations);
		foreach (GameObject go in others) {
			Bounds o = go.GetComponent<Collider2D>().bounds;
			if (go != entity.gameObject && b.min.x < o.max.x && b.max.x > o.min.x && b.min.y < o.max.y && b.max.y > o.min.y) {
				return false;
			}
		}
		return true;
	}

	public bool ConfirmUnitPlacement(HUD.InteractionMode mode) {
		if (null == _ghost || !IsPlacementValid(_ghost.GetComponent<GameEntity>())) {
			return false;
		}
		Destroy(_ghost.GetComponent<DraggingObject>());
		if (mode == HUD.InteractionMode.Mode_Placing) {
			if (null != _ghost.GetComponent<Building>()) {
				_buildings.Add(_ghost);
			} else if (null != _ghost.GetComponent<Decoration>()) {
				_decorations.Add(_ghost);
			} else {
				_ghostHome.RemoveItem(_ghost.GetComponent<Item>());
				_items.Add(_ghost);
				QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_UseItem, _ghost.GetComponent<Item>().typeID, 1);
			}
		}
		Debug.Log("Placed " + _ghost.name + " at " + _ghost.transform.position);
		_ghost = null;
		return true;
	}

	/// <summary>
	/// A moved object goes back, a warehouse item back into its warehouse, a new one is destroyed.
	/// </summary>
	public void CancelUnitPlacement(HUD.InteractionMode mode) {
		if (null == _ghost) {
			return;
		}
		Destroy(_ghost.GetComponent<DraggingObject>());
		if (mode == HUD.InteractionMode.Mode_MoveBuilding) {
			_ghost.transform.position = _ghostOldPosition;
		} else if (null != _ghostHome) {
			_ghost.transform.SetParent(_ghostHome.transform);
			_ghost.SetActive(false);
		} else {
			Destroy(_ghost);
		}
		_ghost = null;
	}

	// ---- Item use

	/// <summary>
	/// Applies activeItem to the target; each use takes one from the item's value.
	/// </summary>
	public void HandleUseItem(GameEntity target) {
		Item item = activeItem;
		Sheep sheep = target.GetComponent<Sheep>();
		Decoration decoration = target.GetComponent<Decoration>();

		if (item.IsWateringPot || item.IsFertilizer || item.IsBell) {
			if (null == decoration || decoration.isFullyGrown()) {
				HUD.Instance.DisplayMessage("This plant is fully grown");
				return;
			}
			decoration.Grow();
		} else if (item.IsMedicine) {
			if (null != sheep) {
				sheep.isSick = false;
			} else {
				target.GetComponent<Dog>().Cure();
			}
		} else if (item.IsElixir || item.IsSteroids) {
			sheep.health = item.IsElixir ? 100f : Mathf.Min(100f, sheep.health + 20f);
		} else if (item.IsPerfume) {
			sheep.mood = 100f;
		} else if (item.IsInstagrow) {
			sheep.isBaby = false;
		} else if (item.IsYouthPotion) {
			sheep.health = Mathf.Max(sheep.health, 50f);
		} else if (item.IsGardenScissors) {
			if (!target.IsRoseBush || !decoration.isFullyGrown()) {
				HUD.Instance.DisplayMessage("Only a fully grown rose bush can be trimmed");
				return;
			}
			decoration.Trim();
			Item.CreateAndDropItemAt(82, target.transform.position + new Vector3(60f, -30f, 0f));
		} else if (item.IsShotgun) {
			target.GetComponent<Wolf>().Shot();
		} else if (item.IsDogFood) {
			Dog dog = target.GetComponent<Dog>();
			dog.hunger = Mathf.Max(0f, dog.hunger - 50f);
		} else {
			// Bulldozer, shovel, gloves, ice melter: the obstruction goes (gloves: only a
			// poisonous mushroom).
			if (item.IsGloves && !target.IsPoisonousMushroom) {
				HUD.Instance.DisplayMessage("Gloves remove poisonous mushrooms");
				return;
			}
			if (null != decoration) {
				RemoveDecoration(target.gameObject);
			} else {
				RemoveItem(target.gameObject);
			}
		}

		item.value -= 1;
		HUD.Instance.itemCountLabel.text = item.value.ToString();
		HUD.Instance.UseItemCompleted();
	}

	/// <summary>
	/// Uses one dog food (33) from the warehouse.
	/// </summary>
	public void FeedDog(Dog dog) {
		Item food = FindToolOfType(33);
		if (null == food) {
			HUD.Instance.DisplayMessage("You need dog food to feed your dog. You can find it in the Supplies Tab");
			return;
		}
		dog.hunger = Mathf.Max(0f, dog.hunger - 50f);
		food.value -= 1;
		if (food.value <= 0) {
			SellItem(food, false);
			Destroy(food.gameObject);
		}
		Debug.Log(dog._name + " has eaten");
	}

	public void AwardSpecialSheep() {
		Vector3 centre = Camera.main.transform.position;
		CreateSheep("Special Sheep", centre, false);
		HUD.Instance.DisplayMessage("A special sheep has joined your flock!");
	}

	// ---- Wolf, weather and effects

	public void BanishWolf() {
		HUD.Instance.HideWolfAlert();
		PlayerInfo.Instance.hasWolf = false;
		PlayerInfo.Instance.wolfLastAppearTime = GetAbsoluteMachineTime();
		// A wolf that runs away is no longer a target for the shotgun.
		foreach (Wolf wolf in FindObjectsOfType<Wolf>())
			wolf.flags = GameEntity.EntityFlags.None;
	}

	public void ZoomToWolf() {
		Wolf[] wolves = FindObjectsOfType<Wolf>();
		if (wolves.Length > 0) {
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(wolves[0].transform.position.x, wolves[0].transform.position.y, cam.position.z);
		}
	}

	public void AddGunShotAnim(Vector3 pos) {
		Instantiate(gunshotPrefab).transform.position = pos;
	}

	public void AddWaterAnim(GrassPatch patch) {
		Instantiate(waterPrefab).transform.position = patch.transform.position;
	}

	public void AddMushroom(Vector3 pos) {
		Item.CreateAndDropItemAt(80, pos);
	}

	public void AddHealthyMushroom(Vector3 pos) {
		Item.CreateAndDropItemAt(81, pos);
	}

	// ---- Save and load (records as in each entity's Encode)

	public void Clear() {
		foreach (List<GameObject> list in new List<GameObject>[] { _buildings, _decorations, _items, _flock, _dogs }) {
			foreach (GameObject go in list) {
				Destroy(go);
			}
			list.Clear();
		}
		activeItem = null;
	}

	public void LoadBuildings(List<object> list) {
		foreach (Dictionary<string, object> record in list) {
			Building building = CreateBuilding(syUtils.GetAsInt(record["typeID"]), syUtils.GetAsInt(record["level"]));
			building.Load(record);
			_buildings.Add(building.gameObject);
		}
	}

	public void LoadDecorations(List<object> list) {
		foreach (Dictionary<string, object> record in list) {
			Decoration decoration = CreateDecoration(syUtils.GetAsInt(record["typeID"]));
			decoration.Load(record);
			_decorations.Add(decoration.gameObject);
		}
	}

	public void LoadItems(List<object> list) {
		foreach (Dictionary<string, object> record in list) {
			Item item = CreateItem(syUtils.GetAsInt(record["typeID"]));
			item.Load(record);
			_items.Add(item.gameObject);
		}
	}

	/// <summary>
	/// Sheep that are clients of a building's job wait inside it.
	/// </summary>
	public void LoadFlock(List<object> list) {
		foreach (Dictionary<string, object> record in list) {
			Sheep sheep = Instantiate(sheepPrefab).GetComponent<Sheep>();
			sheep.Load(record);
			_flock.Add(sheep.gameObject);
		}
		foreach (GameObject go in _buildings) {
			foreach (Dictionary<string, object> job in go.GetComponent<Building>().GetJobsInProgress()) {
				Sheep sheep = FindSheepByUID(syUtils.GetAsLong(job["client"]));
				if (null != sheep) {
					sheep.gameObject.SetActive(false);
				}
			}
		}
	}

	public void LoadDogs(List<object> list) {
		foreach (Dictionary<string, object> record in list) {
			Dog dog = Instantiate(dogPrefab).GetComponent<Dog>();
			dog.Load(record);
			_dogs.Add(dog.gameObject);
		}
	}
}
