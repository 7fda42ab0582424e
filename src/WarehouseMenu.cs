/*
 * Shows a warehouse building's stored items as a grid of slots and lets the player sell, open or
 * place the selected one. Show hides the description and calls UpdateTable, which rebuilds the
 * grid from the building's inventory and then adds empty and locked slots sized from the level
 * definitions. A slot's static OnHighlight event reaches Highlight only while this menu is
 * enabled. Highlight stores that slot in _highLighted and fills in the description and the button
 * label. UseButtonTapped then acts on the stored slot and rebuilds the grid after a sale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using BestHTTP;
using Stores;
using Security;

public class WarehouseMenu : BuildingMenu {

	/// <summary>
	/// Instantiated once for each slot, whether it holds an item, is an empty slot or is a locked
	/// preview.
	/// </summary>
	public GameObject inventoryItemPrefab;

    /// <summary>
    /// Slot last passed to Highlight. UseButtonTapped reads its uid to find the item, and the field
    /// is cleared after a sale.
    /// </summary>
    private InventoryItem _highLighted;

    public GameObject descriptionPanel;
    public Button useButton;
    public Text useButtonLabel;
    public Text description;

    /// <summary>
    /// Drives the tutorial flash on the use button and is switched by UseButtonFlashEnable.
    /// </summary>
    public Animator useButtonAnimator;

    private void OnEnable()
    {
        // OnHighlight is static, so the handler is added here and removed in OnDisable. This keeps
        // a hidden menu from reacting to highlights.
        InventoryItem.OnHighlight += this.Highlight;
    }

    private void OnDisable()
    {
        InventoryItem.OnHighlight -= this.Highlight;
    }

    public override void Show(GameEntity building)
    {
        base.Show(building);
        
        // Stays hidden until a slot is highlighted, so a reopened menu does not show the previous
        // selection's text.
        this.descriptionPanel.gameObject.SetActive(false);

        this.UpdateTable();
    }

    public void UpdateTable()
    {
        // Old slots are destroyed before new ones are added. Unity's Destroy takes effect at the
        // end of the frame, so the old children remain under scrollView until then.
        if ( this.scrollView != null )
        {
            foreach( Transform child in this.scrollView.transform )
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        WarehouseBuilding building = this._building.GetComponent<WarehouseBuilding>();

        List<Item> inventory = building.GetInventory();

        Dictionary<string, object> buildingData = GameManager.Instance.GetBuildingDefinition( building.typeID );
        // The building's level is 1-based, so level 1 reads entry 0. The last entry holds the
        // capacity of the highest level.
        List<object> levels = (List<object>)buildingData["levels"];

        Dictionary<string, object> levelInfo = (Dictionary<string, object>)levels[ building.level - 1 ];
        int levelCapacity = syUtils.GetAsInt( levelInfo["capacity"] );

        Dictionary<string, object> maxInfo = (Dictionary<string, object>)levels[ levels.Count - 1 ];
        int maxCapacity = syUtils.GetAsInt( maxInfo["capacity"] );

        for ( int i = 0; i < inventory.Count; ++i )
        {
            Item item = inventory[i];

            // invalid item
            if ( item.typeID <= 0 || item.typeID > 10000 || item.category >= Item.ItemCategory.Category_Delivery )
            {
                // A skipped item gets no slot but still counts in inventory.Count below, so it
                // still uses up capacity that would otherwise become an empty slot.
                continue;
            }

            GameObject go = GameObject.Instantiate( this.inventoryItemPrefab );
            go.transform.SetParent( this.scrollView.transform );
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            Dictionary<string, object> itemDefinition = GameManager.Instance.GetItemDefinition( item.typeID );

            InventoryItem inventoryItem = go.GetComponent<InventoryItem>();
            // The uid lets UseButtonTapped fetch this exact item from the building. A non-zero
            // itemTypeID marks the slot as filled for Highlight.
            inventoryItem.itemTypeID = item.typeID;
            inventoryItem.itemUID = item.uid;

            inventoryItem.valueLabel.gameObject.SetActive(true);
            inventoryItem.icon.gameObject.SetActive(true);
            inventoryItem.lockView.gameObject.SetActive( false );

            // set icon
            string resourcePath = "Textures/" + Path.GetFileNameWithoutExtension( itemDefinition["iconName"].ToString() );
            // Only the file name of iconName is kept, so a definition value such as
            // "icons/wool.png" loads "Textures/wool". If no sprite is found, the icon gets null.
            Sprite sprite = Resources.Load(resourcePath, typeof(Sprite)) as Sprite;
            inventoryItem.icon.sprite = sprite;
            // Red packets hide their value until sold, food shows its value as a percentage, and
            // any other item shows a cash price.
            if (item.IsRedPocket)
            {
                inventoryItem.valueLabel.text = "?";
            }
            else if (syUtils.GetAsInt(itemDefinition["category"]) == (int)GameEntity.ItemCategory.Category_Food)
            {
                inventoryItem.valueLabel.text = (item.value).ToString() + "%";
            }
            else
            {
                inventoryItem.valueLabel.text = "$"+item.value.ToString();
            }

            // During a tutorial sell or use step, slots holding the item that step asks for flash.
            QuestManager questManager = QuestManager.Instance;
            if( questManager.IsTutorialMode() )
            {
                if( questManager.GetTutorialRequireType() == QuestManager.QuestRequireType.QuestRequirement_SellItem
                    || questManager.GetTutorialRequireType() == QuestManager.QuestRequireType.QuestRequirement_UseItem )
                {
                    if( item.typeID == QuestManager.Instance.GetTutorialBuildItemID() )
                    {
                        // activate tutorial flash animation
                        inventoryItem.EnableFlashing(true);
                    }
                }
            }
        }

        // Example: a capacity of 10 with 7 stored items gives 3 empty slots. When the count
        // reaches or exceeds capacity, the result is zero or negative and the loop adds none.
        int numEmptySlots = ( levelCapacity - inventory.Count );

        for ( int i = 0; i < numEmptySlots; ++i )
        {
            GameObject go = GameObject.Instantiate( this.inventoryItemPrefab );
            go.transform.SetParent( this.scrollView.transform );
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            InventoryItem inventoryItem = go.GetComponent<InventoryItem>();
            // Icon, label and lock are all hidden. Highlight shows "Empty" for a slot whose
            // itemTypeID is 0.
            inventoryItem.icon.gameObject.SetActive(false);
            inventoryItem.valueLabel.gameObject.SetActive(false);
            inventoryItem.lockView.gameObject.SetActive(false);
        }

        // Previews at most three of the slots that later levels add. A capacity of 10 with a top
        // level of 20 shows 3 locked slots, 10 with 11 shows 1, and the top level shows none.
        for ( int i=0, n=Mathf.Min(3, maxCapacity - levelCapacity); i<n; ++i)
        {
            GameObject go = GameObject.Instantiate( this.inventoryItemPrefab );
            go.transform.SetParent( this.scrollView.transform );
            go.transform.localScale = Vector3.one;
            go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            InventoryItem inventoryItem = go.GetComponent<InventoryItem>();
            inventoryItem.icon.gameObject.SetActive(false);
            inventoryItem.valueLabel.gameObject.SetActive(false);
            inventoryItem.lockView.SetActive(true);
        }
    }

    override public void BulldozeBuilding()
    {
        WarehouseBuilding building = this._building.GetComponent<WarehouseBuilding>();

        List<Item> inventory = building.GetInventory();

        // can't bulldoze warehouse with items inside
        if ( 0 < inventory.Count )
        {
            // Any entry in the inventory blocks demolition, including entries that UpdateTable
            // skips.
            GameManager.ShowCustomMessage( "Can't bulldoze building while there are items inside.", null, null );
        }
        else
        {
            base.BulldozeBuilding();
        }
    }

    public void Highlight( InventoryItem item )
    {
		// The sound plays on every highlight, including when the same slot is chosen again.
		AudioManager.GetInstance().PlayConfirmSound();
		
        // Re-highlighting the same slot leaves it selected instead of deselecting it.
        if ( null != this._highLighted && this._highLighted != item )
        {
            this._highLighted.Deselect();
        }

        // make sure flash is off if available...
        UseButtonFlashEnable(false);

        // Stored even for an empty slot, so the branch below and later taps work on the newest
        // selection.
        this._highLighted = item;

        // An itemTypeID of 0 marks an empty slot from UpdateTable's second loop. For it, the
        // description reads "Empty" and the use button is hidden.
        if ( 0 != this._highLighted.itemTypeID )
        {
            this.upgradePanel.gameObject.SetActive(false);
            this.descriptionPanel.gameObject.SetActive(true);
            this.useButton.gameObject.SetActive(true);
            
            Dictionary<string, object> itemDefinition = GameManager.Instance.GetItemDefinition( _highLighted.itemTypeID );
            this.description.text = itemDefinition["name"] + " - " + itemDefinition["description"];

            int category = syUtils.GetAsInt( itemDefinition["category"] );

            // An item definition whose uid is 107 is labelled "Open" before any category check
            // applies.
            if (syUtils.GetAsInt(itemDefinition["uid"]) == 107)
            {
                this.useButtonLabel.text = "Open";
            }
            else if (category == (int)GameEntity.ItemCategory.Category_Food || category == (int)GameEntity.ItemCategory.Category_Supplies)
            {
                // Food and supplies read "Use". Every other category reads "Sell", and
                // UseButtonTapped sells resource, material, craft and booster items.
                this.useButtonLabel.text = "Use";
            }
            else
            {
                this.useButtonLabel.text = "Sell";
            }

            {
                QuestManager questManager = QuestManager.Instance;
                if( questManager.IsTutorialMode() )
                {
                    if( questManager.GetTutorialRequireType() == QuestManager.QuestRequireType.QuestRequirement_SellItem
                        || questManager.GetTutorialRequireType() == QuestManager.QuestRequireType.QuestRequirement_UseItem )
                    {
                        // Compares the highlighted slot's type with the tutorial's item, so the
                        // use button flashes only for that item.
                        if( questManager.GetTutorialBuildItemID() == item.itemTypeID )
                        {
                            // activate tutorial flash animation
                            UseButtonFlashEnable(true);
                        }
                    }
                }
            }
        }
        else
        {
            this.upgradePanel.gameObject.SetActive(false);
            this.descriptionPanel.gameObject.SetActive(true);
            this.useButton.gameObject.SetActive(false);

            this.description.text = "Empty";
        }
    }

    /// <summary>
    /// Does nothing without a highlighted item, and _highLighted is cleared after each sale. Resource,
    /// material, craft and booster items are sold, food is placed, and other categories do nothing.
    /// </summary>
    public void UseButtonTapped()
    {
        if ( null == this._highLighted )
            return;
        // The category comes from the item's definition, not from the Item object itself.
        Dictionary<string, object> itemDefinition = GameManager.Instance.GetItemDefinition( this._highLighted.itemTypeID );
		GameEntity.ItemCategory category = (GameEntity.ItemCategory)syUtils.GetAsInt ( itemDefinition["category"] );
        
		if( category == GameEntity.ItemCategory.Category_Resource 
            || category == GameEntity.ItemCategory.Category_Materials
            || category == GameEntity.ItemCategory.Category_Crafts
            || category == GameEntity.ItemCategory.Category_Boosters )
        {
            WarehouseBuilding building = this._building.GetComponent<WarehouseBuilding>();

            // Looked up by uid, so two slots of the same type stay distinct. A null result makes
            // the tap do nothing.
            Item item = building.GetItem( this._highLighted.itemUID );

            if ( null != item )
            {
                int value = item.value;
                if(item.IsRedPocket){
                    // Range with int arguments excludes its upper bound, so the packet pays 1 to 9
                    // times ten, from $10 to $90.
                    value = UnityEngine.Random.Range(1, 10);
                    value *= 10;
                    string message = "There is $"+value.ToString()+" inside the red packet!";
                    GameManager.ShowCustomMessage(message, null, null);
                }
                PlayerInfo.Instance.AddCash(value);

                // Quest progress records one sale of this type and the cash actually paid. For a
                // red packet that is the rolled amount, not item.value.
                QuestManager.Instance.Notify( QuestManager.QuestRequireType.QuestRequirement_SellItem, item.typeID, 1 );
                QuestManager.Instance.Notify( QuestManager.QuestRequireType.QuestRequirement_EarnMoney, 0, value );

                // The item is removed from the building before its GameObject is destroyed. The
                // highlight is cleared before UpdateTable rebuilds the grid.
                building.RemoveItem(item);
                Destroy( item.gameObject );

                AudioManager.GetInstance().PlaySound("12_sellingConfirm");
					
                this._highLighted = null;
					
                this.UpdateTable();
            }
        }
        else if( category == GameEntity.ItemCategory.Category_Food )
        {
            WarehouseBuilding building = this._building.GetComponent<WarehouseBuilding>();
            // Unlike the sale branch, there is no null check here: the item goes straight to
            // placement and the menu closes.
            Item item = building.GetItem( this._highLighted.itemUID );

            HUD.Instance.StartItemPlacement( item );

            this.Dismiss();
        }

    }

    /// <summary>
    /// Enabling only starts the animator. Disabling also resets the button image color, because a
    /// stopped animator leaves whatever color its last frame set.
    /// </summary>
    public void UseButtonFlashEnable( bool enable )
    {
        if ( enable )
        {
            this.useButtonAnimator.enabled = true;
        }
        else
        {
            this.useButtonAnimator.enabled = false;
            this.useButton.GetComponent<Image>().color = new Color(255, 255, 255, 255);
        }
    }
}
