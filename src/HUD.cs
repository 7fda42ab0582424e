/*
 * Drives the game's on-screen layer. It turns single-finger taps on the world into selections or
 * item uses, refreshes the coin, crystal, level, experience and sheep counters every frame, and
 * opens the menus, alerts, arrows and prompts that other code asks for. The public interactionMode
 * field is the shared state that ties this together: the placement, moving, command, drag and
 * item-use flows each set it, Update reads it to decide what a tap means, and
 * ResetInteractionModes or CancelUnitPlacement return it to Mode_None. Static fields carry a
 * pending build's type, level, costs and repeat flag from StartUnitPlacement to
 * ConfirmUnitPlacement. Event handlers are attached in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-wide singleton reached through HUD.Instance. Many public methods are entry points for UI
/// buttons and for other game systems, so they assume the serialized references below are assigned
/// in the scene.
/// </summary>
public class HUD : MonoBehaviour {

	/// <summary>
	/// What the next tap on the world means. Update branches on this value, and every flow that
	/// starts a mode is expected to set it back to Mode_None when it ends.
	/// </summary>
	public enum InteractionMode{
		Mode_None,
		Mode_Placing,
		Mode_DraggingSheep,
		Mode_Command,
		Mode_MoveBuilding,
		Mode_Selection,
		Mode_UseItem
	}

	/// <summary>
	/// Set in Awake, so Instance is null until the HUD has awoken. If a second HUD awakes, it
	/// replaces the first.
	/// </summary>
	private static HUD s_Instance = null;

	/// <summary>
	/// These flags let the Hide methods skip work when no detail view is open. Those methods run on
	/// every camera move and every drag, so they are called often.
	/// </summary>
	private bool 		_showingSheepDetail;
	private bool 		_showingDogDetail;

	void Awake() {
		s_Instance = this;
	}

	public static HUD Instance {
		get { return s_Instance; }
	}

	/// <summary>
	/// Set to Mode_None in Start. The drag handlers, the placement methods and the command and item
	/// methods change it from there.
	/// </summary>
	public InteractionMode 			interactionMode;

	// Plates
	public GameObject sunmoonPlate;

	// Labels
	public UnityEngine.UI.Text levelLabel;
	public UnityEngine.UI.Text expLabel;
	public UnityEngine.UI.Text sheepCountLabel;
	public UnityEngine.UI.Text crystalCountLabel;
	public UnityEngine.UI.Text coinCountLabel;

	// Bars
	public UnityEngine.UI.Image expBarImage;
	public UnityEngine.UI.Slider foodBar;

	// Buttons & Panels
	public UnityEngine.UI.Button buildButton;
	public UnityEngine.UI.Button returnToFarmButton;
	public UnityEngine.UI.Button toggleMenuButton;
	public UnityEngine.UI.Button showBuySheepMenuButton;
	public UnityEngine.UI.Button showBuyCoinsButton;
	public RectTransform buildPanel;
	public RectTransform commandPanel;

	// Sub-Menus
	public GameObject topPanel;
	public GameObject loadingPanel;
	public Animator  menuScroll;

	public Animator  startButton;

	// Alerts NOTE- these must be children or grandchildren of the HUD object
	public Animator activeItemAlert;
	public Animator wolfAlert;
	public GameObject questAlert;
	public GameObject questAlertGlow;

	public UnityEngine.UI.Image itemAlertIcon;
	public UnityEngine.UI.Text itemCountLabel;
	public UnityEngine.UI.Button giftAlert;
	public UnityEngine.UI.Button wolfAlertButton;

	// Tutorial FX
	public GameObject 	tutorialViewPrefab;

	// Menus
	public BuildMenu		buildMenu;
	public BuySheepMenu		buySheepMenu;
	public StoreMenu		storeMenu;
	public TownMenu			townMenu;
	public QuestMenu		questMenu;
	public FriendsMenu		friendsMenu;
	public InboxMenu		inboxMenu;
	public ChurchMenu		churchMenu;
	public PostOfficeMenu	postOfficeMenu;
	public CraftsMenu		craftsMenu;
	public TradingPostMenu	tradingPostMenu;
	public CityHallMenu		cityHallMenu;
	public FairMenu			fairMenu;
	public LevelUpAlert		levelUpAlert;
	/// <summary>
	/// Touch movement magnitude from the previous Update. A tap requires both this frame and the
	/// last to move less than one pixel. The field is static, so it survives across frames and HUD
	/// instances.
	/// </summary>
	private static float 	s_PrevTouchDelta;
	public SocialMenu		socialMenu;
	public SheepDetail 		sheepDetailView;
	public DogDetail 		dogDetailView;
	private static GameObject 	s_Selected;	// should only be used by bulldoze confirm block

	public GameObject		shearMenu;
	public GameObject		bathMenu;
	public GameObject		barnMenu;
	public GameObject		toolShedMenu;
	public GameObject		warehouseMenu;
	public GameObject		loveHutMenu;

	// Arrows
	public GameObject		arrowPrefab;
	public GameObject		arrowWorldSpace;
	public GameObject		arrowScreenSpace;
	
	public Button 		buySheepButton;
	
	/// <summary>
	/// The entity that the current command, placement or move acts on. HandleCommand,
	/// UpdateBuildPanel and MoveItem do nothing while it is null.
	/// </summary>
	public GameObject 	_selected;
	public GameObject 	messagePrefab;

	public TutorialPrompt tutorialPrompt;

	/// <summary>
	/// The handlers are static events, so each += here has a matching -= in OnDisable. Without
	/// that, a disabled or destroyed HUD would keep receiving callbacks. A camera move closes both
	/// detail views and any command panel. A drag closes the matching detail view and enters drag
	/// mode.
	/// </summary>
	void OnEnable() {
		NetworkManager.OnGotMail += this.ShowInboxAlert;
		NetworkManager.OnNoMail += this.HideInboxAlert;
		QuestManager.OnQuestCompleted += this.ShowQuestCompletedDialogue;
		QuestManager.OnNewQuestShown += this.DisableNewQuestAlert;
		QuestManager.OnHasNewQuest += this.ShowQuestButton;
		
		CameraMovement.OnCameraMove += this.HideSheepDetailView;
		CameraMovement.OnCameraMove += this.HideDogDetailView;
		CameraMovement.OnCameraMove += this.ExitCommandMode;

		// Both drag events set Mode_DraggingSheep. The tap that ends the drag is then swallowed by
		// Update instead of being read as a selection.
		Sheep.OnDragSheep			+= this.HideSheepDetailView;
		Sheep.OnDragSheep			+= this.Sheep_OnDragSheep;
		Dog.OnDragDog				+= this.HideDogDetailView;
		Dog.OnDragDog				+= this.Dog_OnDragDog;

		QuestManager.OnShowNewQuest += this.ShowNewQuestDialog;
	}

	private void Dog_OnDragDog()
	{
		this.interactionMode = InteractionMode.Mode_DraggingSheep;
	}

	private void Sheep_OnDragSheep()
	{
		this.interactionMode = InteractionMode.Mode_DraggingSheep;
	}

	void OnDisable() {
		NetworkManager.OnGotMail -= this.ShowInboxAlert;
		NetworkManager.OnNoMail -= this.HideInboxAlert;
		QuestManager.OnQuestCompleted -= this.ShowQuestCompletedDialogue;
		QuestManager.OnNewQuestShown -= this.DisableNewQuestAlert;
		QuestManager.OnHasNewQuest -= this.ShowQuestButton;
		
		CameraMovement.OnCameraMove -= this.HideSheepDetailView;
		CameraMovement.OnCameraMove -= this.HideDogDetailView;
		CameraMovement.OnCameraMove -= this.ExitCommandMode;
		Sheep.OnDragSheep			-= this.HideSheepDetailView;
		Sheep.OnDragSheep			-= this.Sheep_OnDragSheep;
		Dog.OnDragDog				-= this.HideDogDetailView;
		Dog.OnDragDog				-= this.Dog_OnDragDog;
		QuestManager.OnShowNewQuest -= this.ShowNewQuestDialog;
	}

	// Use this for initialization
	void Start () {
		// interactionMode is a public serialized field, so this overrides any value set in the
		// inspector.
		this.interactionMode = InteractionMode.Mode_None;
	}

	/// <summary>
	/// Higher wins when several colliders sit under one tap: widgets 5, sheep 3, dogs 2, everything
	/// else 0. For example, tapping a sheep standing in front of a building selects the sheep,
	/// because 3 beats 0.
	/// </summary>
	static private int GetSelectionPriority(GameEntity.ObjectType type) {
		if (type == GameEntity.ObjectType.Object_Widget)
			return 5;
		if (type == GameEntity.ObjectType.Object_Sheep)
			return 3;
		if (type == GameEntity.ObjectType.Object_Dog)
			return 2;

		return 0;
	}


	/// <summary>
	/// Raycasts the current mouse or touch position through the UI EventSystem. Any hit means the
	/// tap landed on a UI element, so Update leaves it to the UI instead of treating it as a world
	/// tap.
	/// </summary>
	bool IsPointerOverUIObject() {
		UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		eventDataCurrentPosition.position = new UnityEngine.Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	// Update is called once per frame
	void Update () {
		// Only the first touch is read. Multi-touch gestures fail the touchCount == 1 check below,
		// but they still update s_PrevTouchDelta.
		if (Input.touchCount == 0) {
			return;
		}

		Touch finger = Input.GetTouch(0);
		if (IsPointerOverUIObject()) {
			return;
		}

		// A tap counts only if the finger moved less than one pixel both in this frame and in the
		// previous one. For example, deltas of 0.4 then 0.6 pass. A final delta of 3 fails, which
		// lets the end of a camera pan pass without selecting anything.
		bool tap = finger.deltaPosition.magnitude < 1 && s_PrevTouchDelta < 1;
		s_PrevTouchDelta = finger.deltaPosition.magnitude;
		if (Input.touchCount == 1 && finger.phase == TouchPhase.Ended && finger.phase != TouchPhase.Began && tap) {
			
			// While visiting another farm, taps on the world never select, collect or use
			// anything.
			bool isVisiting = GameManager.Instance.isVisiting;

			if (isVisiting)
				return;
				
			// A tap in command mode closes the command panel first. The mode is then Mode_None, so
			// the same tap carries on and can select something new.
			if (this.interactionMode == InteractionMode.Mode_Command) {
				this.ExitCommandMode();
			}

			if (this.interactionMode == InteractionMode.Mode_DraggingSheep) {
				this.interactionMode = InteractionMode.Mode_None;
				return;
			}

			if (this.interactionMode == InteractionMode.Mode_Placing ||
			    this.interactionMode == InteractionMode.Mode_MoveBuilding)
			{
				// just ignore selection requests while we are trying to place
				return;
			}

			// Item use picks the layer to search from the active item's kind. Each item stays
			// armed until HideActiveItem or UseItemCompleted clears it. A tap that finds no valid
			// target simply returns and keeps the item active.
			if (this.interactionMode == InteractionMode.Mode_UseItem) {
				GameEntity entity = null;
				Item item = Game.Instance.activeItem;

				if (null == item) {
					this.interactionMode = InteractionMode.Mode_None;
					return;	// should never happen
				}

				// Uses Input.mousePosition, which Unity also fills from the first touch, converted
				// to a world point for FindObjectAt.
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				if (item.IsWateringPot || item.IsFertilizer || item.IsBell) {
					entity = Game.Instance.FindObjectAt(pos, (uint)GameEntity.EntityFlags.Plant);
				} else if (item.IsElixir || item.IsInstagrow || item.IsYouthPotion || item.IsMedicine || item.IsPerfume || item.IsSteroids) {
					entity = Game.Instance.FindObjectAt(pos, (uint)GameEntity.EntityFlags.Sheep);
				} else if (item.IsBulldozer || item.IsShovel || item.IsGloves || item.IsGardenScissors || item.IsIceMelter) {
					entity = Game.Instance.FindObjectAt(pos, (uint)GameEntity.EntityFlags.Obstruct);
				} else if (item.IsShotgun) {
					entity = Game.Instance.FindObjectAt(pos, (uint)GameEntity.EntityFlags.Wolf);
					if (null == entity) {
						DisplayMessage("Save your bullets for the wolf!");
					}
				}

				// dog food and medicine can both be used on a dog
				if (item.IsDogFood || (item.IsMedicine && null == entity)) {
					entity = Game.Instance.FindObjectAt(pos, (uint)GameEntity.EntityFlags.AnimalDog);
				}

				if (null != entity) {
					Game.Instance.HandleUseItem(entity);
				}

				return;
			}

			// Not in any special mode: cast a ray through the tap and pick the highest-priority
			// entity under it.
			UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay( Input.mousePosition );
			// Find all the entities we might be intersecting so we can select the highest priority.
			RaycastHit2D bestHit = Physics2D.GetRayIntersection(ray);
			// At most five hits are collected, so any sixth or further collider under the tap is
			// not considered.
			RaycastHit2D[] hits = new RaycastHit2D[5];
			int hitCount = Physics2D.GetRayIntersectionNonAlloc(ray, hits);
			if (hitCount > 0) {
				// Starts from the first hit and switches only on a strictly higher priority (or away
				// from a hit with no entity), so among equal priorities the order Physics2D returns
				// decides.
				GameObject gameObject = hits[0].collider.gameObject;
				GameEntity info = gameObject.GetComponent<GameEntity>();
				for (int i = 0; i < hitCount; ++i) {
					GameObject curGameObject = hits[i].collider.gameObject;
					if (curGameObject == gameObject)
						continue;
					
					GameEntity curInfo = curGameObject.GetComponent<GameEntity>();
					if (null != curInfo && (null == info || GetSelectionPriority(info.type) < GetSelectionPriority(curInfo.type))) {
						gameObject = curGameObject;
						info = curInfo;
					}
				}

				// If no hit carried a GameEntity, nothing is selected. In that case _selected
				// keeps its previous value; only a tap that hits nothing at all clears it.
				if (info != null) {
					this._selected = gameObject;
					
					Debug.Log("Selected " + info);
					
					switch (info.type) {
						case GameEntity.ObjectType.Object_Sheep: {
							Sheep sheep = info.GetComponent<Sheep>();
							sheep.Look();
							Instance.ShowInfoBoxForSheep(sheep);
						}
							break;
							
						case GameEntity.ObjectType.Object_Dog:
							break;
						
						// Tapping a widget only collects it when it is a resource item. Other
						// widgets are selected but no action is taken.
						case GameEntity.ObjectType.Object_Widget: {
							// probably a resource
							Item item = info.GetComponent<Item>();
							if (null != item && item.category == GameEntity.ItemCategory.Category_Resource) {
								Game.Instance.CollectItem(item);
							}
						}
							break;
							
							
						case GameEntity.ObjectType.Object_Building: {
							Building selectedBuilding = (Building)info;

							// Each collectable building is collected directly when its build
							// status says its work is finished; for the nursery, a failed breeding
							// also counts. Otherwise the tap opens the building's detail menu.
							if (info.typeID == (uint)Building.BuildingType.BuildingType_Shearing && selectedBuilding.buildStatus == GameEntity.BuildStatus.BuildStatus_ShearingDone) {
								info.GetComponent<ShearBuilding>().Collect();
							} else if (info.typeID == (uint)Building.BuildingType.BuildingType_Bath && selectedBuilding.buildStatus == GameEntity.BuildStatus.BuildStatus_BathDone) {
								info.GetComponent<BathBuilding>().Collect();
							} else if (info.typeID == (uint)Building.BuildingType.BuildingType_Nursery && (selectedBuilding.buildStatus == GameEntity.BuildStatus.BuildStatus_BreedingDone ||
							                                                    selectedBuilding.buildStatus == GameEntity.BuildStatus.BuildStatus_BreedingFailed)) {
								info.GetComponent<NurseryBuilding>().Collect();
							} else {
								ShowBuildingDetail(selectedBuilding);
							}
						}
							break;

							
						case GameEntity.ObjectType.Object_Decoration:
						case GameEntity.ObjectType.Object_Food:
							// A poisonous mushroom keeps itself as _selected and, when the player
							// owns the tool looked up as gloves, arms that tool through
							// SetActiveItem. Without the tool, the player is told where to get it.
							if (info.IsPoisonousMushroom) {
								Item gloves = Game.Instance.FindToolOfType(37);
								if (null != gloves) {
									this._selected = info.gameObject;
									this.SetActiveItem(gloves);
								} else {
									DisplayMessage ("Poisonous mushrooms must be removed with gloves. You can find them in the Supplies Tab");
								}
							} else
							if (info.IsHealthyMushroom) {
								DisplayMessage("Energy Mushrooms will replenish your sheep's energy if they eat it");
							} else
							{
								// A fully grown rose bush only produces a hint about scissors. It
								// still falls through to the command panel below, like any other
								// decoration.
								if (info.IsRoseBush)
								{
									Decoration decoration = info.GetComponent<Decoration>();
									
									if (decoration.isFullyGrown()) {
										Item gardenScissors = Game.Instance.FindToolOfType(70);
										if (gardenScissors != null) // null means no scissors
											DisplayMessage("Select Garden Scissors from the ToolsShed to trim rose bushes");
										else
											DisplayMessage("Buy Garden Scissors at the Supplies Store to trim rose bushes");
									}
								}
								if (info.type == GameEntity.ObjectType.Object_Food) {
									ShowFoodBar(gameObject);
								}
								
								// Decorations and food open the move/bulldoze command panel, which
								// puts the HUD into Mode_Command.
								ShowCommandsForSelected(gameObject);
							}
							break;
					}
				}
			} else {
				this._selected = null;
			}
		}
	}

	// Note - LateUpdate ensures the UI is drawn after external forces like Sheep + Dog
	void LateUpdate () {
		// Weather
		UpdateWeatherPlate();
		
		// Update HUD
		PlayerInfo info = PlayerInfo.Instance;
		// Counters are rewritten every frame from PlayerInfo and Game, so they need no event
		// wiring to stay current.
		this.coinCountLabel.text = info.cash.ToString();
		this.crystalCountLabel.text = PlayerInfo.GetCrystalCount().ToString();
		this.levelLabel.text = info.level.ToString();
		this.expLabel.text = info.exp.ToString();
		this.sheepCountLabel.text = Game.Instance.GetNumSheep().ToString();

		// The bar fills across the span between this level's threshold and the next. For example,
		// with min 100, max 250 and exp 160: (160-100)/(250-100) = 0.4. When the next threshold is
		// not positive, the bar keeps its last fill.
		int expMin = GameManager.Instance.GetExpRequiredForLevel(info.level);
		int expMax = GameManager.Instance.GetExpRequiredForLevel(info.level+1);
		if (expMax > 0) {
			float norm = (float)(info.exp-expMin)/(float)(expMax-expMin);
			this.expBarImage.fillAmount = norm;
		}
	}

	private void UpdateWeatherPlate() {
		if (null == Weather.Instance)
			return;

		// The plate turns once per normalized cycle. For example, t = 0.25 gives a z rotation of
		// -90 degrees and t = 1 gives -360, a full turn.
		float t = Weather.Instance.GetNormalizedTime();
		
		float rot = t * -360.0f;
		RectTransform rectTransform = sunmoonPlate.GetComponent<RectTransform>();
	    rectTransform.localRotation = Quaternion.Euler(0, 0, rot);
	}

	/*
	 * UI Events
	 */

	public void ShowBuildMenu(string type = null) {
		Debug.Log("Showing Build Menu");

		// Any placement, command or item use in progress is torn down before the menu opens.
		this.ResetInteractionModes();

		// During a tutorial step that asks the player to buy an item, the supplies tab is forced,
		// whatever type was requested.
		if (QuestManager.Instance.IsTutorialMode()) {
			QuestManager.QuestRequireType reqType = QuestManager.Instance.GetTutorialRequireType();
			if (reqType == QuestManager.QuestRequireType.QuestRequirement_BuyItem) {
				this.buildMenu.Show("supplies"); // spend gold at the supplies shop
				return;
			}
		}

		// A null or empty type falls back to the buildings tab.
		if (type != null && type.Length > 0) {
			this.buildMenu.Show(type);
		}
		else {
			this.buildMenu.Show("buildings"); // spend coins by buying new buildings
		}
	}
	
	public void HideBuildMenu() {
		this.buildMenu.Dismiss();
	}

	public void ShowSocialMenu() {
		Debug.Log("Show SocialMenu");		
		this.socialMenu.Show();
	}
	
	public void HideSocialMenu() {
		this.socialMenu.Dismiss();
	}

	/*
	 * Show/Hide the Store Menu
	 */
	public void crystalButtonTapped() {
		this.storeMenu.Show("crystals");
	}
	
	public void coinButtonTapped() {
		this.storeMenu.Show("gold");
	}

	public void UseItem(Item item) {
		if (null == item) {
			return;
		}
		// The mode is set before SetActiveItem, so the next tap in Update goes down the item-use
		// branch.
		this.interactionMode = InteractionMode.Mode_UseItem;
		this.SetActiveItem(item);
	}

	/// <summary>
	/// Arms an item and shows its alert. Callers must pass a non-null item with a definition that
	/// has "iconName" and "name" entries, because those are indexed directly.
	/// </summary>
	public void SetActiveItem(Item item) {
		Game.Instance.activeItem = item;

		// Getting ready to sell
		Dictionary<string, System.Object> itemDef = GameManager.Instance.GetItemDefinition(item.typeID);
		
		// The icon is loaded from Resources under Textures/ using only the file name without
		// extension. For example, an iconName of "icons/bell.png" loads "Textures/bell".
		string resourcePath = "Textures/" + System.IO.Path.GetFileNameWithoutExtension(itemDef["iconName"].ToString());
		Sprite sprite = Resources.Load(resourcePath, typeof(Sprite)) as Sprite;
		
		this.itemAlertIcon.sprite = sprite;
		string msg = itemDef["name"].ToString() + " active ";
		// The "active" message is shown only when the definition has instructions. Without them,
		// no message appears.
		if (itemDef.ContainsKey("instructions")) {
			msg += "- " + itemDef["instructions"].ToString();
			DisplayMessage(msg);
		}
		
		// item.value is displayed as the item's remaining count. UseItemCompleted treats a value
		// of 0 or less as used up.
		this.itemCountLabel.text = item.value.ToString();
		this.activeItemAlert.enabled = true;
		this.activeItemAlert.SetBool ("isHidden", false);
	}
	
	public void HideActiveItem() {
		// The animator is re-enabled before setting the bool, so the hide transition can play even
		// if the animator had been disabled.
		this.activeItemAlert.enabled = true;
		this.activeItemAlert.SetBool ("isHidden", true);
		this.interactionMode = InteractionMode.Mode_None;
		Game.Instance.activeItem = null;
	}
	
	/// <summary>
	/// Called after an item has been applied. It counts the use toward quests, and once the item's
	/// value has dropped to 0 or below it sells the item back, destroys its object, and hides the
	/// alert. The game is saved whether or not the item ran out.
	/// </summary>
	public void UseItemCompleted() {
		Item activeItem = Game.Instance.activeItem;
		if (null == activeItem) {
			return;
		}
		
		QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_UseItem, activeItem.typeID, 1);
		
		if (0 >= activeItem.value) {
			Dictionary<string, System.Object> itemDef = GameManager.Instance.GetItemDefinition(activeItem.typeID);
			string msg = itemDef["name"].ToString() + " used!";
			DisplayMessage(msg);
			
			Game.Instance.SellItem(activeItem, false);
			UnityEngine.Object.Destroy(activeItem.gameObject);
			Game.Instance.activeItem = null;
			
			HideActiveItem();
		}
		
		GameManager.Instance.SaveGame();
	}

	public void ShowWolfAlert() {
		this.wolfAlert.enabled = true;
		this.wolfAlert.SetBool ("isHidden", false);
	}

	public void HideWolfAlert() {
		this.wolfAlert.enabled = true;
		this.wolfAlert.SetBool ("isHidden", true);
	}

	/* 
	 * Show hide the inbox alert
	 */
	public void ShowInboxAlert() {
		// The sound plays and the button appears only on the change from hidden to shown, so
		// repeated mail notifications do not replay the sound.
		if (!this.giftAlert.gameObject.activeSelf)
		{
			this.giftAlert.gameObject.SetActive(true);
			this.giftAlert.enabled = true;
			AudioManager.GetInstance().PlaySound("19_giftRecieved");
		}
	}

	public void HideInboxAlert() {
		// During a tutorial step that requires collecting a gift, the gift button is kept visible
		// even when the server reports no mail.
		if (QuestManager.Instance.IsTutorialMode() && QuestManager.Instance.GetTutorialRequireType() == QuestManager.QuestRequireType.QuestRequirement_CollectGift) {
			this.ShowInboxAlert();
		} else {
			this.giftAlert.gameObject.SetActive(false);
			this.giftAlert.enabled = false;
		}
	}

	public void ShowButtonPanel() {
		// The menu scroll and the start button are always set to opposite states, so only one of
		// them is visible at a time.
		this.menuScroll.SetBool("isHidden", false);
		this.startButton.SetBool("isHidden", true);
	}

	public void HideButtonPanel() {
		this.menuScroll.SetBool("isHidden", true);
		this.startButton.SetBool("isHidden", false);
	}

	public void ShowBuySheepMenu() {
		this.buySheepMenu.Show();
	}

	public void HideBuySheepMenu() {
		this.buySheepMenu.Dismiss();
	}

	public void ShowTown() {
		Debug.Log("Show Town");
		
		// Leaving the farm first cancels any mode in progress, saves, and asks for a fresh crystal
		// balance, with no callback, before the town menu opens.
		this.ResetInteractionModes();
		GameManager.Instance.SaveGame ();
		PlayerInfo.UpdateCrystalBalance(null);
		
		this.townMenu.gameObject.SetActive(true);
		this.townMenu.Show();
	}

	public void HideTown() {
		Debug.Log("Hide Town");
		this.townMenu.gameObject.SetActive(false);
		GameManager.Instance.SaveGame ();
	}

	/// <summary>
	/// Shows the fill bar for an item, using item.value / 100. For example, a value of 45 gives
	/// 0.45. The bar is placed at the screen point of the top edge of the item's collider. Objects
	/// without an Item component are ignored.
	/// </summary>
	public void ShowFoodBar(GameObject selected) {
		Item item = selected.GetComponent<Item>();
		
		if (item == null) {
			return;
		}

		this.foodBar.gameObject.SetActive(true);
		
		float amt = (float)(item.value)/100.0f;
		this.foodBar.value = amt;
		
		// Position Food Bar
		Vector3 pos = selected.transform.position;
		pos.y = selected.GetComponent<Collider2D>().bounds.max.y;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		
		RectTransform rectTransform = this.foodBar.GetComponent<RectTransform>();
		rectTransform.position = screenPos;
	}

	/// <summary>
	/// Enters Mode_Command and places the panel below the object. The bottom of its collider is
	/// converted to screen space, then lowered by half the panel height, so the panel's center sits
	/// that far below. The selected object must have a Collider2D.
	/// </summary>
	public void ShowCommandsForSelected(GameObject selected) {
		this.interactionMode = InteractionMode.Mode_Command;
		this.commandPanel.gameObject.SetActive(true);
		
		// Position Command Panel
		Vector3 pos2 = selected.transform.position;
		pos2.y = selected.GetComponent<Collider2D>().bounds.min.y;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos2);
		screenPos.y -= (this.commandPanel.rect.height / 2.0f);
		screenPos.z = -1.0f;
		this.commandPanel.position = screenPos;
	}

	/// <summary>
	/// Does nothing unless the HUD is in command mode. That lets it be subscribed to camera moves
	/// and called from Update without disturbing other modes.
	/// </summary>
	public void ExitCommandMode() {
		if (this.interactionMode == InteractionMode.Mode_Command) {
			this.interactionMode = InteractionMode.Mode_None;
			this.commandPanel.gameObject.SetActive(false);
			
			if (null != this.foodBar)
				this.foodBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs a button from the command panel on _selected. The panel is closed first, so the mode is
	/// Mode_None before a move starts or the confirm dialog appears.
	/// </summary>
	public void HandleCommand(string commandType) {
		if (null == this._selected)
			return;

		this.ExitCommandMode();
		
		if (commandType == "move") {

			// Only decorations and food can be moved from here; buildings are not moved through
			// this command.
			if (this._selected.GetComponent<GameEntity>().type == GameEntity.ObjectType.Object_Decoration ||
			    this._selected.GetComponent<GameEntity>().type == GameEntity.ObjectType.Object_Food)
				this.MoveItem();

		} else if (commandType == "bulldoze") {
			Debug.Log("Bulldoze " + this._selected.name);

			// The target is copied to the static field because the confirm delegate runs later,
			// when the dialog is answered. Both references are cleared only on confirm; cancelling
			// leaves _selected as it was.
			s_Selected = this._selected;

			GameManager.ShowCustomMessage(
				"Are you sure you want to bulldoze this object?",
				delegate {
					if (null != s_Selected) {
                        Debug.Log("Bulldoze confirm " + s_Selected.name);

                        GameEntity.ObjectType type = s_Selected.GetComponent<GameEntity>().type;

                        Debug.Log(type.ToString());
                        if (type == GameEntity.ObjectType.Object_Decoration) {
                            Debug.Log("Bulldoze Decoration");
                            Game.Instance.RemoveDecoration(s_Selected.gameObject);
                        }
                        else if (type == GameEntity.ObjectType.Object_Building)
                        {
							Debug.Log("Bulldoze Building");
							Game.Instance.RemoveBuilding(s_Selected.gameObject);
						}
						else
						if (type == GameEntity.ObjectType.Object_Food) {
							Debug.Log("Bulldoze Food");
							Game.Instance.RemoveItem(s_Selected.gameObject);
						}
						else {
							Debug.Log("Bulldoze error");
						}

						AudioManager.GetInstance().PlaySound("05_placeBuilding_01");
					}
					
					s_Selected = null;
					this._selected = null;
				},
				delegate {
				}
			);
		}
	}
	

	public void ShowBuildPanel() {
		this.buildPanel.gameObject.SetActive(true);
	}
	
	public void HideBuildPanel() {
		this.buildPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Uses the same placement as the command panel: the bottom of the collider, half the panel
	/// height lower, z = -1. Call it after _selected points at the object being placed or moved.
	/// </summary>
	public void UpdateBuildPanel() {
		if (null == this._selected)
			return;

		Vector3 pos = this._selected.transform.position;
		pos.y = this._selected.GetComponent<Collider2D> ().bounds.min.y;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint (pos);
		screenPos.y -= (this.buildPanel.rect.height / 2.0f);
		screenPos.z = -1.0f;
		this.buildPanel.position = screenPos;
	}
	
	/// <summary>
	/// The current mode is handed to Game before it is reset, so Game can tell a new placement from
	/// a move. After that, the cached build data is cleared so a later confirm cannot reuse it.
	/// </summary>
	public void CancelUnitPlacement() {
		this.HideBuildPanel ();

		Game.Instance.CancelUnitPlacement(this.interactionMode);

		this.interactionMode = InteractionMode.Mode_None;

		s_BuildCosts = null;
		s_LastBuiltUnitType = 0;
		s_LastBuiltUnitLevel = 0;
	}

	/// <summary>
	/// State for the build in progress, set in StartUnitPlacement. The two item paths clear
	/// s_BuildCosts, so confirming those charges nothing. Everything is cleared on cancel.
	/// </summary>
	static private int 		s_LastBuiltUnitType;
	static private int 		s_LastBuiltUnitLevel;
	static private bool 	s_BuildAnother;
	static Dictionary<string, System.Object> s_BuildCosts;

	/// <summary>
	/// Charges the cached costs only after the client-side balance check and Game's own placement
	/// check both pass. For example, a cash cost of 200 with 150 coins fails: the error sound plays
	/// and the HUD stays in placing mode so the player can cancel.
	/// </summary>
	public void ConfirmUnitPlacement() {
		int favor = 0;
		int cash = 0;

		if (null != s_BuildCosts) {
			if (s_BuildCosts.ContainsKey("favors")) {
				favor = syUtils.GetAsInt (s_BuildCosts ["favors"]);
			}
			if (s_BuildCosts.ContainsKey("cash")) {
				cash = syUtils.GetAsInt (s_BuildCosts ["cash"]);
			}
		}

		// client side checks before submitting the build to the server
		bool success = (PlayerInfo.Instance.cash >= cash && PlayerInfo.GetCrystalCount () >= favor);

		// Captured before the mode is reset on success, because it decides below whether another
		// build may be started.
		bool isMoving = (this.interactionMode == InteractionMode.Mode_MoveBuilding);

		if (success)
			success = Game.Instance.ConfirmUnitPlacement (this.interactionMode);

		if (success) {

			HideBuildPanel ();
			if (cash > 0) {
				PlayerInfo.Instance.AddCash (-cash);
			}
			if (favor > 0) {
				// Crystals are spent through the server with no success callback. A failure is
				// only logged, after the placement has already been accepted.
				NetworkManager.Instance.SpendCrystals (favor, null, delegate {
					Debug.Log("Build item - crystal update failed"); 
				});
			}

			AudioManager.GetInstance().PlaySound("05_placeBuilding_01");

			this.interactionMode = InteractionMode.Mode_None;
		} else {

			AudioManager.GetInstance().PlaySound("UI_placementError");
		}

		// In build-another mode, a successful new build (not a move) immediately starts placing
		// the same type, level and costs again.
		if (s_BuildAnother && !isMoving && success) {
			StartUnitPlacement (s_LastBuiltUnitType, s_LastBuiltUnitLevel, s_BuildCosts, true);
		}
	}

	/// <summary>
	/// Enters placing mode, hides the build menu and shows the placement panel. Game returns the
	/// object being placed; it is stored in _selected before UpdateBuildPanel, which positions the
	/// panel against it.
	/// </summary>
	public void StartUnitPlacement(int unitTypeID, int level, Dictionary<string, System.Object> costs = null, bool buildAnother = false) {

		this.interactionMode = InteractionMode.Mode_Placing;
		this.HideBuildMenu (); // Make sure we hide the buildMenu if this came from TownMenu
		
		this.ShowBuildPanel ();
		
		s_LastBuiltUnitType = unitTypeID;
		s_LastBuiltUnitLevel = level;
		s_BuildCosts = costs;
		s_BuildAnother = buildAnother;
		this._selected = Game.Instance.StartUnitPlacement (unitTypeID, level);

		this.UpdateBuildPanel();
	}

	/// <summary>
	/// Item placement clears the cached costs, so ConfirmUnitPlacement charges no coins or crystals
	/// for it.
	/// </summary>
	public void StartItemPlacement(Item item) {
		s_BuildCosts = null;
		this.interactionMode = InteractionMode.Mode_Placing;
		this._selected = Game.Instance.StartItemPlacement(item);

		this.ShowBuildPanel();
		this.UpdateBuildPanel();
	}

	/// <summary>
	/// Moving is free, so the costs are cleared. With no selection this method does nothing,
	/// leaving the mode and the panel untouched.
	/// </summary>
	public void MoveItem() {
		s_BuildCosts = null;
		if (null != this._selected) {
			this.interactionMode = InteractionMode.Mode_MoveBuilding;
			
			this.ShowBuildPanel ();
			
			Game.Instance.StartMovingBuilding (this._selected);
			
			this.UpdateBuildPanel ();
		}
	}

	/* 
	 * Alerts for not having coins/crystals to release more animals or exchange for new shiny stuff
	 */
	public void ShowNotEnoughCoinsAlert(System.Action successCallback = null) {
		Debug.Log ("Not enough coins");
		
		AudioManager.GetInstance().PlayCancelSound();
		
		GameManager.ShowCustomMessage(
			"You don't have enough coins to buy this, would you like to get more?",
			delegate {
				this.storeMenu.Show("gold");
				
				if (null != successCallback) {
					successCallback(); 
				}
			},
			delegate {
			}
		);
	}
	
	/// <summary>
	/// Same flow as the coins alert, but it opens the crystals tab of the store.
	/// </summary>
	public void ShowNotEnoughCrystalsAlert(System.Action successCallback = null) {
		Debug.Log ("Not enough crystals");
		
		AudioManager.GetInstance().PlayCancelSound();
		
		GameManager.ShowCustomMessage(
			"You don't have enough crystals to buy this, would you like to get more?",
			delegate {
				this.storeMenu.Show("crystals");
				
				if (null != successCallback) {
					successCallback(); 
				}
			},
			delegate {
			}
		);
	}

	/// <summary>
	/// Each call creates a new message object under topPanel. The scale is reset because SetParent
	/// keeps the world transform, which would otherwise carry the parent's scale into localScale.
	/// </summary>
	public void DisplayMessage(string msg) {
		GameObject obj = Instantiate(this.messagePrefab);
		obj.transform.SetParent(this.topPanel.transform);
		
		obj.transform.localScale = Vector3.one;
		
		DisplayMessage displayMessage = obj.GetComponent<DisplayMessage>();
		displayMessage.ShowWithMessage(msg);
	}

	/// <summary>
	/// Leaves whatever mode is active through its own teardown: command panel, active item, or
	/// placement and move cancel. The sheep detail view is always hidden; the dog view is not
	/// touched.
	/// </summary>
	public void ResetInteractionModes() {
		if (this.interactionMode == InteractionMode.Mode_Command || this.interactionMode == InteractionMode.Mode_UseItem) {
			this.ExitCommandMode();
		}
		if (this.interactionMode == InteractionMode.Mode_UseItem) {
			this.HideActiveItem();
		}
		
		if (this.interactionMode == InteractionMode.Mode_Placing ||
		    this.interactionMode == InteractionMode.Mode_MoveBuilding) {
			this.CancelUnitPlacement();
		}
		
		this.HideSheepDetailView ();
	}

	/// <summary>
	/// Opens the menu matching the building's type. It does nothing while visiting or for building
	/// types without a case here.
	/// </summary>
	public void ShowBuildingDetail(Building buildingInfo) {
		if (GameManager.Instance.isVisiting) {
			return;
		}

		switch ((Building.BuildingType)buildingInfo.typeID) {
		case Building.BuildingType.BuildingType_Shearing:
			this.shearMenu.GetComponent<ShearMenu>().Show (buildingInfo);
			break;
			
		case Building.BuildingType.BuildingType_Barn:
			this.barnMenu.GetComponent<BarnMenu>().Show (buildingInfo);
			break;
			
		case Building.BuildingType.BuildingType_Bath:
			this.bathMenu.GetComponent<BathMenu>().Show (buildingInfo);
			break;
			
		case Building.BuildingType.BuildingType_Nursery:
			this.loveHutMenu.GetComponent<NurseryMenu>().Show (buildingInfo);
			break;
			
		case Building.BuildingType.BuildingType_Tools:
			this.toolShedMenu.GetComponent<ToolsMenu>().Show (buildingInfo);
			break;
			
		case Building.BuildingType.BuildingType_Storage:
			this.warehouseMenu.GetComponent<WarehouseMenu>().Show (buildingInfo);
			break;			
		}
	}

	public void ShowQuestMenu() {
		this.questMenu.ShowCurrentQuests();
	}

	public void ShowQuestCompletedDialogue(int questID) {
		this.questMenu.ShowCompletedQuest(questID);
	}

	/// <summary>
	/// Shows the quest button together with its glow. DisableNewQuestAlert turns off only the glow
	/// and leaves the button visible.
	/// </summary>
	public void ShowQuestButton() {
		this.questAlert.SetActive(true);
		
		this.EnableNewQuestAlert();
	}
	
	public void HideQuestButton() {
		this.questAlert.SetActive(false);
	}

	public void EnableNewQuestAlert() {
		this.questAlertGlow.SetActive(true);
	}

	public void DisableNewQuestAlert(int questID) {
		this.questAlertGlow.SetActive(false);
	}

	/// <summary>
	/// Reparents the shared screen-space arrow to the build button and places it half the button's
	/// height above the button's center.
	/// </summary>
	public void ShowBuildButtonArrow() {
		this.arrowScreenSpace.SetActive(true);
		this.arrowScreenSpace.transform.localScale = new Vector3(1,1,1);
		this.arrowScreenSpace.transform.parent = this.buildButton.transform;
		this.arrowScreenSpace.transform.position = this.buildButton.transform.position + new Vector3(0,(this.buildButton.GetComponent<RectTransform>().rect.height/2.0f));
	}

	/// <summary>
	/// The same arrow is flipped vertically with a y scale of -1 and placed half the arrow's height
	/// below the buy-sheep button's center, so it points at the button from the other side.
	/// </summary>
	public void ShowBuySheepArrow() {
		this.arrowScreenSpace.SetActive(true);
		this.arrowScreenSpace.transform.parent = this.buySheepButton.transform;
		this.arrowScreenSpace.transform.localScale = new Vector3(1,-1,1);
		this.arrowScreenSpace.transform.position = this.buySheepButton.transform.position - new Vector3(0,(this.arrowScreenSpace.GetComponent<RectTransform>().rect.height/2.0f));
	}

	/// <summary>
	/// The world arrow is created from the prefab on first use and reused afterwards. It is
	/// parented to the target and placed half the target's sprite height above the target's center.
	/// The target must have a SpriteRenderer.
	/// </summary>
	public void ShowTutorialArrow(GameObject target) {
		if (null == this.arrowWorldSpace) {
			this.arrowWorldSpace = Instantiate(this.arrowPrefab);
		}
		
		this.arrowWorldSpace.SetActive(true);
		this.arrowWorldSpace.transform.parent = target.transform;
		this.arrowWorldSpace.transform.localScale = new Vector3(1,1,1);
		this.arrowWorldSpace.GetComponent<SpriteRenderer>().color = Color.white;
		this.arrowWorldSpace.transform.position = target.transform.position + new Vector3(0,target.GetComponent<SpriteRenderer>().bounds.size.y/2.0f,0);
		this.arrowWorldSpace.GetComponent<Animator>().enabled = true;
	}

	public void ShowTutorialArrowForQuest(QuestManager.QuestRequireType questType, int requiredItemType, int questID) {
		if (null == this.arrowWorldSpace) {
			this.arrowWorldSpace = Instantiate(this.arrowPrefab);
		}
		
		this.arrowWorldSpace.SetActive(true);
		// Each call adds another ArrowSheepTutorial to the same arrow. HideTutorialArrow removes
		// all of them.
		ArrowSheepTutorial sheepArrow = this.arrowWorldSpace.AddComponent<ArrowSheepTutorial>();
		sheepArrow.InitWithQuestType(questType, requiredItemType, questID);
	}

	public void HideTutorialArrow() {
		if (null != this.arrowWorldSpace) {
			this.arrowWorldSpace.SetActive(false);
		}
		
		ArrowSheepTutorial sheepArrow = null != this.arrowWorldSpace ? this.arrowWorldSpace.GetComponent<ArrowSheepTutorial>() : null;
		// DestroyImmediate removes the component at once, so the next GetComponent finds the next
		// one. With Destroy, removal would wait until later in the frame, GetComponent would keep
		// returning the same component, and the loop would never end.
		while (null != sheepArrow) {
			GameObject.DestroyImmediate(sheepArrow);
			sheepArrow = this.arrowWorldSpace.GetComponent<ArrowSheepTutorial>();
		}
		this.arrowScreenSpace.SetActive(false);
	}

	/// <summary>
	/// A dying sheep only triggers its warning and gets no info box. Otherwise the box is placed
	/// one collider height above the sheep's pivot, filled in, and followed by sick and lonely
	/// hints. Both hints can appear together.
	/// </summary>
	public void ShowInfoBoxForSheep(Sheep sheep) {
		if (sheep.isDying) {
			sheep.WarnBeforeDying ();

		} else {
			_showingSheepDetail = true;
			
			this.sheepDetailView.gameObject.SetActive(true);
			
			// Position Info Box
			Vector3 pos2 = sheep.transform.position;
			pos2.y += sheep.GetComponent<BoxCollider2D>().bounds.size.y;
			
			Vector3 screenPos = Camera.main.WorldToScreenPoint(pos2);
			screenPos.z = -1.0f;
			this.sheepDetailView.GetComponent<RectTransform>().position = screenPos;
			
			// Update Info Box
			this.sheepDetailView.InitWithSheep(sheep);

			if (sheep.isSick) {
				DisplayMessage(
					"This sheep is sick, treat it with medicine from the Supplies Store"
				);
			} 

			if (sheep.isLonely) {
				DisplayMessage(
					"This sheep is lonely, it wants to be near other sheep."
				);
			} 
		}
	}

	/// <summary>
	/// Dog version of the info box. The box is placed one collider height above the dog's pivot.
	/// Unlike the sheep box, the screen z is left as WorldToScreenPoint returns it.
	/// </summary>
	public void ShowInfoBoxForDog(Dog dog) {
		_showingDogDetail = true;
		this.dogDetailView.gameObject.SetActive(true);
		
		// Position Info Box
		Vector3 pos2 = dog.transform.position;
		pos2.y += dog.GetComponent<BoxCollider2D>().bounds.size.y;
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos2);
		this.dogDetailView.GetComponent<RectTransform>().position = screenPos;
		
		// Update Info Box
		this.dogDetailView.InitWithDog(dog);

		if (dog.isSick) {
			string msg = dog._name +
						 "This sheep is sick, treat it with medicine from the Supplies Store";
			DisplayMessage(msg);
		} 
	}

	public void HideSheepDetailView() {
		if (_showingSheepDetail) {
			this.sheepDetailView.gameObject.SetActive(false);
			_showingSheepDetail = false;
		}
	}

	public void HideDogDetailView() {
		if (_showingDogDetail) {
			this.dogDetailView.gameObject.SetActive(false);
			_showingDogDetail = false;
		}
	}

	public void WolfButtonTapped() {
		Game.Instance.ZoomToWolf();
		this.DisplayMessage("You should shoot the wolf with a shotgun to scare it away.");
	}
	
	public void ShowInboxMenu() {
		this.inboxMenu.Show();
	}

	/// <summary>
	/// The confirm sound plays for every call. A building key not listed here opens no menu.
	/// </summary>
	public void ShowTownMenu(string buildingType) {
		AudioManager.GetInstance().PlayConfirmSound();
		if (buildingType == "postoffice") {
			this.postOfficeMenu.Show();
		} else if (buildingType == "church") {
			this.churchMenu.Show();
		} else if (buildingType == "cityhall") {
			this.cityHallMenu.Show();
		} else if (buildingType == "trading") {
			this.tradingPostMenu.Show();
		} else if (buildingType == "crafts") {
			this.craftsMenu.Show();
		} else if (buildingType == "fair") {
			this.fairMenu.Show();
		}
	}

	/// <summary>
	/// A level of 0 or less falls back to the player's current level. For example,
	/// ShowLevelUpAlert() shows PlayerInfo.Instance.level.
	/// </summary>
	public void ShowLevelUpAlert(int level = 0) {
		this.levelUpAlert.gameObject.SetActive(true);
		if (level > 0) {
			this.levelUpAlert.Init(level);
		} else {
			this.levelUpAlert.Init(PlayerInfo.Instance.level);
		}
	}

	/// <summary>
	/// Runs on QuestManager.OnShowNewQuest. If the quest definition has no "start_text", no prompt
	/// is shown.
	/// </summary>
	public void ShowNewQuestDialog(int questID) {
		Dictionary<string,System.Object> questDefinition = GameManager.Instance.GetQuestDefinition(questID);
		if (questDefinition.ContainsKey("start_text")) {
			string startText = questDefinition["start_text"].ToString();
			this.tutorialPrompt.ShowWithText(startText);
		}
	}

	/// <summary>
	/// Same lookup as ShowNewQuestDialog, but it shows the quest's "end_text". Nothing is shown
	/// when that key is missing.
	/// </summary>
	public void ShowTutorialPromptDialog(int questID) {
		Dictionary<string,System.Object> questDefinition = GameManager.Instance.GetQuestDefinition(questID);
		if (questDefinition.ContainsKey("end_text")) {
			string endText = questDefinition["end_text"].ToString();
			this.tutorialPrompt.ShowWithText(endText);
		}
	}
}
