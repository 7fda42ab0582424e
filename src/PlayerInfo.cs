/*
 * Holds the current player's identity, stats, currency and trading orders in one persistent
 * instance, and moves farm state to and from dictionaries. Identity comes from the device's stored
 * ID, a Facebook or Google Play account lookup, or NewPlayer; on success each sets uid and
 * isInitialized, and AddExp and UpdateCrystalBalance do nothing before that. encodeFarmInfo
 * gathers the scene's grass, buildings, decorations, items, sheep and dogs into one dictionary,
 * and parseFarmInfo clears the scene and rebuilds it from such a dictionary. Orders live in
 * _orders as raw dictionaries: GetCurrentOrders prunes them by expiry and GenerateNewOrder creates
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInfo : MonoBehaviour
{
    // Wolf
    public const ulong wolfWaitTimeMax = 3 * 60 * 60;   // 3 hours
    /// <summary>
    /// Bounds in seconds for the random wolf wait picked in NewPlayer.
    /// </summary>
    public const ulong wolfWaitTimeMin = 2 * 60 * 60;   // 2 hours
    
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so Instance refers to the first
    /// object that woke.
    /// </summary>
    private static PlayerInfo instance = null;
    
    public string       uid = "";
    public bool         isInitialized = false;
    public bool         isNewPlayer = false;
    
    // Stats
    private static int  s_CrystalCountCached = 0;
    public int          exp = 0;
    public int          fairScore = 0;
    public int          level = 1;
    
    public int          cash = 0;
    

    // Clan
    public string       clanID = "";
    
    // Misc
    public int          currentFarmIndex = 0;
    public string       displayName = "";
    public string       email = "";
    
    public string       fbID = "";
    public string       gameCenterID = "";
    public string       gameCenterAlias = "";
    public string       googlePlayID = "";
    
    /// <summary>
    /// Divisor used by GemsForTime; replaced by the farm's crystal_rate when parseFarmInfo finds
    /// one.
    /// </summary>
    public int          gemsRate = 1;
    
    // Wolf
    public bool         hasWolf;
    /// <summary>
    /// Absolute machine times and the wolf wait, saved with the farm by encodeFarmInfo and restored
    /// by parseFarmInfo.
    /// </summary>
    public ulong        wolfLastAppearTime;
    public ulong        rainLastUsedTime;
    public ulong        wolfWaitTime;
    
    // Orders
    public List <Dictionary <string, object>> _orders = null;
    
    // Saving
    public List <Dictionary <string, object>> farms = null;

    ////////////////////////////////////////////////////////////  
    // BASE CLASS
    
    public static PlayerInfo Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Keeps the first instance across scene loads and destroys any later copy. The analytics setup
    /// below runs on every Awake, including that of a copy being destroyed.
    /// </summary>
    private void Awake()
    {
        if(instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);  
        }
		
		Debug.Log("Initializing Amplitude");
		Amplitude amplitude = Amplitude.Instance;
		amplitude.logging = true;
		amplitude.init("YOUR_AMPLITUDE_API_KEY");
    }
    
    ////////////////////////////////////////////////////////////  
    // LOADER
    
    public static string GetUUID()
    {
        return Guid.NewGuid().ToString();
	}
    
    /// <summary>
    /// Returns true when a player ID saved by NewPlayer is found in PlayerPrefs, and adopts it as
    /// uid. The debug forceNewGame flag skips the lookup and reports a new player.
    /// </summary>
    public bool LoadPlayerInfoFromDevice()
    {
        if(DebugSettings.Instance.forceNewGame) {
            Debug.Log("PlayerID not found - new player");
            isNewPlayer = true;
            return false;
        }
        
        // PlayerPrefs.GetString returns an empty string for a missing key, so the length check
        // covers the not-found case.
        string playerID = PlayerPrefs.GetString("Sheep_PlayerID");
        if (playerID != null && playerID.Length > 0)
        {
            Debug.Log("Existing Player " + playerID);
            uid = playerID;
			Amplitude.Instance.setUserId(uid);
            isInitialized = true;
            isNewPlayer = false;
            
            return true;
        }
        
        Debug.Log("PlayerID not found - new player");
        isNewPlayer = true;
        return false;
    }
    
    public void LoadPlayerInfoFromFacebook()
    {
        // Starts the FacebookLogin coroutine by name, so this string must keep matching the
        // method's name.
        StartCoroutine("FacebookLogin");
    }
    
    /// <summary>
    /// Callback form of the Facebook lookup. It reports true only when the login yields an ID and
    /// the server finds a matching account, whose first entry's id becomes uid. Unlike
    /// FacebookLogin, it never creates a new player.
    /// </summary>
    public void LoadPlayerFromFacebook(Action<bool> callback)
    {
        FacebookHelper.Login((bool success) => {
            if(success == true && FacebookHelper.fbID.Length > 0) {
                Debug.Log("FacebookLogin: " + FacebookHelper.fbID);

				NetworkManager.Instance.RequestCheckForExistingAccount("",FacebookHelper.fbID,"","",(accounts) => {
                    if(accounts != null) {
                        Debug.Log(accounts.Count);
                        
                        if(accounts.Count > 0) {
                            // Only the first matching account is used when several come back.
                            Dictionary <string, object> player = (Dictionary <string, object>) accounts[0];
                            uid = player["id"].ToString();
                            
                            fbID = FacebookHelper.fbID;
                            
                            isNewPlayer = false;
                            isInitialized = true;
							Amplitude.Instance.setUserId(uid);
                            
                            if(callback != null)
                                callback(true);
                        }
                        else if(callback != null) {
                            callback(false);
                        }
                    }
                });
            }
            else {
                if(callback != null)
                    callback(false);
            }
        });
    }
    
    /// <summary>
    /// Coroutine that polls FacebookHelper.loggedIn once per frame, then asks the server for an
    /// account tied to the Facebook ID and waits for the reply. A found account is adopted; if none
    /// exists, NewPlayer creates one.
    /// </summary>
    private IEnumerator FacebookLogin()
    {
        FacebookHelper.Login(null); 
        while(FacebookHelper.loggedIn == false) {
            yield return null;
        }

        if(FacebookHelper.fbID.Length > 0) {
            
            Debug.Log("FacebookLogin: " + FacebookHelper.fbID);

            // The request callback sets this on every reply, including a null one, so the wait
            // loop below ends once the server answers.
            bool checkAccountCompleted = false;
			
			NetworkManager.Instance.RequestCheckForExistingAccount("", FacebookHelper.fbID,"","",(accounts) => {
                if(accounts != null) {
                    Debug.Log(accounts.Count);
                    
                    if(accounts.Count > 0) {
                        Dictionary <string, object> player = (Dictionary <string, object>) accounts[0];
                        uid = player["id"].ToString();
                        
                        fbID = FacebookHelper.fbID;
                        
                        isNewPlayer = false;
                        isInitialized = true;
						Amplitude.Instance.setUserId(uid);
                    }
                    else {
                        // Make a new game account here and link it to the Facebook ID
                        isNewPlayer = true;
                        // NewPlayer assigns a fresh uid and already copies FacebookHelper.fbID, so
                        // the assignment after it stores the same value.
                        NewPlayer();
                        
                        fbID = FacebookHelper.fbID;
						Amplitude.Instance.setUserId(uid);
                    }
                }
                checkAccountCompleted = true;
            });
            
            while (checkAccountCompleted == false) {
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Looks up the account linked to the Google Play ID. A found account is adopted and reported
    /// as true; otherwise googlePlayID is still stored and false is reported. With no Google Play
    /// ID the method does nothing and the callback is not invoked.
    /// </summary>
    public void LoadPlayerInfoFromGooglePlay(Action<bool> callback = null)
    {
        if(GooglePlayHelper.playerID != null && GooglePlayHelper.playerID.Length > 0) {

            Debug.Log("GooglePlayLogin: " + GooglePlayHelper.playerID);
            
			NetworkManager.Instance.RequestCheckForExistingAccount("", "","", GooglePlayHelper.playerID, (accounts) => {
                if(accounts != null) {
                    Debug.Log(accounts.Count);
                    
                    if(accounts.Count > 0) {
                        Debug.Log("Found existing GooglePlay Account");
                        Dictionary <string, object> player = (Dictionary <string, object>) accounts[0];
                        uid = player["id"].ToString();
                        
                        googlePlayID = GooglePlayHelper.playerID;
                        
                        isNewPlayer = false;
                        isInitialized = true;
						Amplitude.Instance.setUserId(uid);
                        
                        if(callback != null) {
                            callback(true);
                            // Returning here keeps the shared false callback below from also
                            // firing.
                            return;
                        }
                        
                    }
                    else {
                        // Clearing isInitialized makes AddExp and UpdateCrystalBalance ignore
                        // calls until a player is set up.
                        isInitialized = false;
                        googlePlayID = GooglePlayHelper.playerID;
                    }
                }
                
                if(callback != null)
                    callback(false);
            });
        }
    }
    
    // Called on log in only - local states should not change after this
    public void NewPlayer()
    {
        // Resets stats to their starting values, including 250 cash, and saves the new uid so
        // LoadPlayerInfoFromDevice recognises this player on the next launch.
        uid = GetUUID();
        exp = 0;
        fairScore = 0;
        level = 1;
        cash = 250;

        // The ulong bounds convert to float, so Random.Range returns a float between 2 and 3 hours
        // in seconds, which the cast truncates to whole seconds.
        wolfWaitTime = (ulong)UnityEngine.Random.Range(wolfWaitTimeMin, wolfWaitTimeMax);
        hasWolf = false;
        
        PlayerPrefs.SetString("Sheep_PlayerID", uid);
        PlayerPrefs.Save();
        
        Debug.Log("New Player UID set " + Instance.uid );
        
        isNewPlayer = true;
        isInitialized = true;
        
        // Platform IDs already known at this point are copied so the new account carries them.
        if(GooglePlayHelper.playerID != null)
            googlePlayID = GooglePlayHelper.playerID;
        
        fbID = FacebookHelper.fbID;
		Amplitude.Instance.logEvent("Register");
    }
    

    ////////////////////////////////////////////////////////////  
    // STAT MODIFIERS
    
    // ------------------------------
    public void AddExp(int amount)
    {
        // Ignored until a player is loaded or created.
        if(!isInitialized)
            return;

        exp += amount;
        // At most one level is gained per call, even if the added experience covers several. A
        // negative requirement blocks levelling, as does reaching GetMaxLevel. Example: at level 3
        // with 90 exp, AddExp(20) gives 110; if level 4 needs 100, level becomes 4 and the
        // level-up alert shows.
        int nextLevel = level+1;
        int expRequired = GameManager.Instance.GetExpRequiredForLevel(nextLevel);
        if(expRequired >= 0 && exp >= expRequired && level < GameManager.Instance.GetMaxLevel()) {
            level = nextLevel;
            HUD.Instance.ShowLevelUpAlert(0);
        }
        
    }
    
    // ------------------------------
    public void AddCash(int amount)
    {
        // Cash never drops below 0: with 50 cash, AddCash(-80) leaves 0 rather than -30.
        cash += amount;
        cash = Mathf.Max(0, cash);
    }
    
    // ------------------------------
    public static List <object> encodeGrassPatches()
    {
        return Grass.Instance.CreateEncodedGrassPatches();
    }
    
    /// <summary>
    /// An empty list returns false without touching Grass, so the current patches stay in place.
    /// </summary>
    public bool ParseGrassPatches(List <object> grassArray, int borderType = 1)
    {
        Debug.Log("Parsing grass patches");
        if(grassArray.Count == 0)
            return false;
        
        Grass.Instance.LoadGrassPatches(grassArray, borderType);
        return true;
    }
    
    ////////////////////////////////////////////////////////////  
    // FARM
    
    public Dictionary <string, object> encodeFarmInfo()
    {
        // Builds the save dictionary for the current farm under the keys parseFarmInfo reads.
        // Objects without the expected component (Building, Decoration, Item, Sheep, Dog) are
        // skipped rather than written as empty entries.
        Dictionary <string, object> obj = new Dictionary <string, object>();
        obj.Add("owner", uid);
        obj.Add("wolflastappeartime", wolfLastAppearTime);
        obj.Add("wolfwaittime", wolfWaitTime);
        obj.Add("rainlastusedtime", rainLastUsedTime);

        List <object> grasspatches = encodeGrassPatches();
        obj.Add("grass_patches", grasspatches);
        obj.Add("border", Game.Instance.borderType);

        
        List <object> buildingList = new List <object>();
        List <GameObject> buildings = Game.Instance.GetBuildings();
        foreach(GameObject bld in buildings) {
            Building b = bld.GetComponent <Building>();
            if(b != null) {
                Dictionary <string, object> d = b.Encode();
                buildingList.Add(d);
            }
        }
        
        List <object> decoList = new List <object>();
        List <GameObject> decorations = Game.Instance.GetDecorations();
        foreach(GameObject dc in decorations) {
            Decoration d = dc.GetComponent <Decoration>();
            if(d != null) {
                Dictionary <string, object> e = d.Encode();
                decoList.Add(e);
            }
        }
        
        obj.Add("buildings", buildingList);
        obj.Add("decorations", decoList);

        List <object> itemList = new List <object>();
        List <GameObject> items = Game.Instance._items;
        foreach(GameObject item in items) {
            Item i = item.GetComponent <Item>();
            if(null != i) {
                Dictionary <string, object> itemInfo = i.Encode();
                itemList.Add(itemInfo);
            }
        }
        obj.Add("items", itemList);
        
        List <object> flockList = new List <object>();
        List <GameObject> flock = Game.Instance._flock;
        foreach(GameObject s in flock) {
            Sheep sheep = s.GetComponent <Sheep>();
            if(null != sheep) {
                Dictionary <string, object> sheepData = sheep.Encode();
                flockList.Add(sheepData);
            }
        }
        obj.Add("flock", flockList);
        
        List <object> dogList = new List <object>();
        List <GameObject> dogs = Game.Instance._dogs;
        foreach(GameObject d in dogs) {
            Dog dog = d.GetComponent <Dog>();
            if(null != dog) {
                Dictionary <string, object> dogData = dog.Encode();
                dogList.Add(dogData);
            }
        }
        obj.Add("dogs", dogList);

        return obj;
    }
    
    /// <summary>
    /// Rebuilds the farm from a save dictionary and returns false when it is null, empty or has no
    /// grass patches. The two wolf keys must be present. The rain time, crystal rate and border
    /// fall back to 0, the current gemsRate and 1, and each object section is optional.
    /// </summary>
    public bool parseFarmInfo(Dictionary<string, object> farmData)
    {
        Debug.Log("Parsing farm info");
        if(farmData == null || farmData.Count == 0)
            return false;
        
        wolfLastAppearTime = syUtils.GetAsLong(farmData["wolflastappeartime"]);
        wolfWaitTime = syUtils.GetAsLong(farmData["wolfwaittime"]);
        rainLastUsedTime = 0;
        
        object rainLastUsedTimeObject;
        if (farmData.TryGetValue("rainlastusedtime", out rainLastUsedTimeObject))
        {            
            rainLastUsedTime = syUtils.GetAsLong(rainLastUsedTimeObject);            
        }

        if(farmData.ContainsKey("crystal_rate")) {
            gemsRate = syUtils.GetAsInt(farmData["crystal_rate"]);
        }
        
        int borderType = 1;
        if(farmData.ContainsKey("border")) {
            borderType = syUtils.GetAsInt(farmData["border"]);
        }
        // borderType is stored on Game before the grass check, so it changes even when the method
        // then returns false.
        Game.Instance.borderType = borderType;
        
        // Grass patches
        object grassPatchesObj;
        bool hasGrassPatches = farmData.TryGetValue("grass_patches", out grassPatchesObj);
        // Both grass checks run before Game.Instance.Clear, so a save without patches leaves the
        // current scene untouched.
        if(!hasGrassPatches)
            return false;
        
        // The cast requires grass_patches to be a List<object>; any other type throws
        // InvalidCastException.
        List <object> gpList = (List <object>) grassPatchesObj;
        if(gpList.Count == 0)
            return false;
        
        Game.Instance.Clear();
        ParseGrassPatches(gpList, borderType);
        
        // Buildings
        if(farmData.ContainsKey("buildings")) {
            List <object> buildings = (List <object>)farmData["buildings"];
            Game.Instance.LoadBuildings(buildings);
        }
        
        // Decorations
        if(farmData.ContainsKey("decorations")) {
            List <object> decorations = (List <object>)farmData["decorations"];
            Game.Instance.LoadDecorations(decorations);
        }
        
        
        if(farmData.ContainsKey("items")) {
            List <object> items = (List <object>)farmData["items"];
            Game.Instance.LoadItems(items);
        }
        
        if(farmData.ContainsKey("flock")) {
            List <object> flock = (List <object>)farmData["flock"];
            Game.Instance.LoadFlock(flock);
        }

        if(farmData.ContainsKey("dogs")) {
            List <object> dogs = (List <object>)farmData["dogs"];
            Game.Instance.LoadDogs(dogs);
        }

        // While visiting, the stored quests and orders are left as they were.
        if(!GameManager.Instance.isVisiting) {
            
            if(farmData.ContainsKey("quest_dict")) {
                Dictionary <string, object> p = (Dictionary <string, object>) farmData["quest_dict"];
                QuestManager.Instance.Load(p);
            }
            
            if(farmData.ContainsKey("orders")) {
                List <object> orders = (List <object>)farmData["orders"];
                LoadOrders(orders);
            }
        }
        
        // Marking Game as initialized lets UpdateCrystalBalance start making requests.
        Game.Instance.isInitialized = true;

        return true;
    }
    
    ////////////////////////////////////////////////////////////  
    // CRYSTALS
    
    public static int GetCrystalCount()
    {
        // The debug flag reports a fixed 1000. Otherwise this returns the last balance cached from
        // the server or set by UpdateCachedCrystalBalance, which is 0 before either.
        if (NetworkManager.SF_DEBUG_UNLIMITED_CRYSTALS)
            return 1000;

        return s_CrystalCountCached;
    }
    
    public static void UpdateCrystalBalance(Action <int> callback = null)
    {
        // Requests the balance only once the player has a uid and is initialized and the game
        // scene is initialized. If any check fails, nothing happens and the callback is not
        // invoked. The cache is updated before the callback runs.
        if(Instance == null || Instance.uid == null || Instance.uid == "")
            return;
        
        if(!Instance.isInitialized)
            return;
        
        // Don't update crystal balance if we are not within the game context - this causes several un-needed requests
        if(Game.Instance == null || !Game.Instance.isInitialized)
            return;
        
        NetworkManager.UpdateCrystalBalance((int balance) => {
            s_CrystalCountCached = balance;
            
            if(callback != null)
                callback(balance);
        });
    }
    
    public static void UpdateCachedCrystalBalance(int balance)
    {
        s_CrystalCountCached = balance;
    }

    public int GemsForTime(int seconds)
    {
        // Converts a wait into a crystal cost: whole minutes divided by gemsRate, at least 1. With
        // gemsRate 1, 7200 seconds costs 120, and 30 seconds costs 1 because 0 minutes is raised
        // to the minimum.
        int minutes = seconds / 60;
        return Math.Max(1, minutes / gemsRate);
    }

    ////////////////////////////////////////////////////////////  
    // ORDERS
    
    /*
        "orders":
        [{"uid":orderID,"duration":numSeconds,"buyer":randomName,
        "cash":priceCash, "crystals":priceCrystals, "exp":expValue,
        "startTime":absMachineSeconds}]
	*/
    
    public List <Dictionary <string, object>> GetCurrentOrders()
    {
        // Drops orders whose startTime plus duration has passed and returns the live _orders list
        // itself, so callers share it and see later changes. A missing list is created empty.
        if(_orders != null)
        {
            for(int i = 0; i < _orders.Count; i++) {
                Dictionary <string, object> orderInfo = _orders[i];

                ulong startTime = syUtils.GetAsLong(orderInfo["startTime"]);
                ulong duration  = syUtils.GetAsLong(orderInfo["duration"]);
                ulong absTime   = Game.Instance.GetAbsoluteMachineTime();
                if(absTime >= startTime + duration) {
                    // Stepping i back after a removal stops the next order, which has shifted into
                    // slot i, from being skipped.
                    _orders.Remove(orderInfo);
                    i--;
                }
            }
        }
        else
        {
            _orders = new List <Dictionary <string, object>>();
        }

        return _orders;
    }
    
    public void LoadOrders(List <object> ordersList)
    {
        // The old list is emptied before being replaced, so any caller still holding it, such as a
        // result of GetCurrentOrders, now sees it empty.
        if(_orders != null)
            _orders.Clear();
        
        
        _orders = new List <Dictionary <string, object>>();

        // Every entry must be a Dictionary<string, object>; the foreach cast throws on anything
        // else.
        foreach(Dictionary <string,object> info in ordersList)
        {
            _orders.Add(info);
        }
    }
    
    public Dictionary <string, object> GetOrderInfoForUID(ulong uid)
    {
        if(_orders == null)
            return null;
        
        // Returns the first order with a matching uid, or null when there is none. Expired orders
        // are not filtered out here.
        foreach(Dictionary <string,object> info in _orders)
        {
            if(uid == syUtils.GetAsLong(info["uid"])) {
                return info;
            }
        }

        return null;
    }
    
    public void RemoveOrder(ulong orderID)
    {
        if(_orders == null)
            return;
        
        // Removes only the first order with the given uid.
        for(int i = 0; i < _orders.Count; i++)
        {
            if(orderID == syUtils.GetAsLong(_orders[i]["uid"])) {
                _orders.RemoveAt(i);
                return;
            }
        }
    }
    
    /// <summary>
    /// Builds a random order for the given type, appends it to _orders and returns it, or returns
    /// null when the type has no items. Earlier entries in the type's item list are more likely to
    /// be picked. The number of distinct items depends on the level of the plot 6 building, up to
    /// 3, and rewards and duration scale with the summed item value.
    /// </summary>
    public Dictionary <string, object> GenerateNewOrder(TradingPostMenu.OrderType orderType)
    {
        if(_orders == null)
            _orders = new List <Dictionary <string, object>>();
        
        List <object> reqdItems = new List<object>();
        // Prunes expired orders before the new one is added.
        PlayerInfo.Instance.GetCurrentOrders();

        List <object> itemsForOrder = GameManager.Instance.GetItemsForOrderType(orderType);

        List <int> availableItems = new List <int>();
        // Each index i is added count - i times, which weights picks toward the front. With 3
        // items, index 0 appears 3 times, index 1 twice and index 2 once, giving chances of 3/6,
        // 2/6 and 1/6.
        if(itemsForOrder != null && itemsForOrder.Count > 0) {
            for(int i = 0; i < itemsForOrder.Count; i++) {
                for(int j = itemsForOrder.Count - i, k = 0; k < j ; k++) {
                    availableItems.Add(i);
                }
            }
        }
        else {
            return null;
        }
        
        // Determine how many items we're gonna request
        Dictionary <string,object> plotInfo = TownInfo.Instance.GetBuildingInfoForPlotID(6);
        int level = syUtils.GetAsInt(plotInfo["level"]);
        
        // Random.Range with ints excludes the upper bound, so level 2 yields 1 or 2 items and
        // level 5 yields 1 to 3.
        int maxRequestedItems = Mathf.Min(3, level);
        int numItems = UnityEngine.Random.Range(1, maxRequestedItems + 1);

        int maxCashPrice = 0;
        
        List <int> existingItemIDs = new List<int>();
        
        // Create order items
        for(int i = 0; i < numItems; i++) {
            int attempts = 0;
            
            bool foundMatch = false;
            int itemID = 0;
            // Up to 10 draws try to find an item not already in this order. If all of them repeat,
            // itemID stays 0, that slot is skipped and the order ends up with fewer items.
            while(attempts < 10 && !foundMatch) {
                attempts ++;
                
                int randomIndex = UnityEngine.Random.Range(0, availableItems.Count);
                int itemIndexForOrder = availableItems[randomIndex];
                Dictionary <string, object> itemInfo = (Dictionary <string, object>) itemsForOrder[itemIndexForOrder];
                itemID = syUtils.GetAsInt(itemInfo["id"]);
                
                if(!existingItemIDs.Contains(itemID)) {
                    foundMatch = true;
                }
                else {
                    itemID = 0;
                }
            }
            
            if(itemID > 0) {
                existingItemIDs.Add(itemID);
                
                int maxItemCount = 3;
                switch(orderType) {
                    case TradingPostMenu.OrderType.Order_Clothing:
                    maxItemCount = 3;
                    break;
                    case TradingPostMenu.OrderType.Order_Flowers:
                    maxItemCount = 10;
                    break;
                    case TradingPostMenu.OrderType.Order_Toy:
                    maxItemCount = 2;
                    break;
                    case TradingPostMenu.OrderType.Order_Wool:
                    maxItemCount = 10;
                    break;
                }
                
                // The count runs from 1 to the type's maximum, inclusive: up to 3 for clothing and
                // the default, 10 for flowers and wool, and 2 for toys.
                int itemCount = UnityEngine.Random.Range(1, maxItemCount + 1);
                
                Dictionary <string, object> reqItem = new Dictionary<string, object>();
                reqItem.Add("id", itemID);
                reqItem.Add("count", itemCount);
                reqdItems.Add(reqItem);
                
                Dictionary <string,object> itemDef = GameManager.Instance.GetItemDefinition(itemID);
                
                int itemCashValue = syUtils.GetAsInt(itemDef["cash"]);
                GameEntity.ItemCategory category = (GameEntity.ItemCategory)syUtils.GetAsInt(itemDef["category"]);
                // Resources and supplies are valued by their uses field instead of their cash
                // price.
                if(category == GameEntity.ItemCategory.Category_Resource || category == GameEntity.ItemCategory.Category_Supplies) {
                    itemCashValue = syUtils.GetAsInt(itemDef["uses"]);
                }
                
                maxCashPrice += (itemCashValue * itemCount);

            }
        }
                    
        Dictionary <string, object> orderRewardDef = GameManager.Instance.GetRewardInfoForOrderType(orderType);
        
        float rewardMult    = syUtils.GetAsFloat(orderRewardDef["rewardMult"]);
        int minDuration     = syUtils.GetAsInt(orderRewardDef["duration"]);
        
        // Example: items worth 100 in total, rewardMult 1.5 and duration 40 give 150 cash, 100/40
        // = 2 exp and a duration of 2 hours (7200 seconds). Totals below the duration value still
        // give 1 exp and 1 hour.
        int rewardCash      = (int)(maxCashPrice * rewardMult);
        int rewardExp       = Math.Max(1, maxCashPrice / minDuration);

        // Generated orders never carry crystals, so OrderItem shows their cash reward.
        int rewardCrystals  = 0;
        int duration        = (Math.Max(1, maxCashPrice / minDuration) * 60 * 60);
        ulong orderID       = GameManager.GenerateUID();
        ulong startTime     = Game.Instance.GetAbsoluteMachineTime();
        
        string buyerName    = orderRewardDef["name"].ToString();
        
        Dictionary <string, object> order = new Dictionary <string,object>();
        // These field names match what OrderItem.Init and GetCurrentOrders read; items holds the
        // required id and count pairs.
        order.Add("uid", orderID);
        order.Add("duration", duration);
        order.Add("buyer", buyerName);
        order.Add("cash", rewardCash);
        order.Add("crystals", rewardCrystals);
        order.Add("exp", rewardExp);
        order.Add("startTime", startTime);
        order.Add("items", reqdItems);
        
        _orders.Add(order);
        
        return order;
    }
}
