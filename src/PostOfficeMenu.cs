/*
 * Shows the gift-sending panel. When opened, it either reports how long until gifts can be sent
 * again or fills a scroll view with gift cells. Cells are created from a prefab with this object
 * as their delegate, tracked in itemsList and destroyed on the next refresh. Highlight swaps the
 * selected cell and shows its description, and SendItem posts a Facebook gift request for a cell's
 * gift.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PostOfficeMenu : MonoBehaviour
{
    // DEBUG
    private static bool SF_DEBUG_UNLOCK_ALL_GIFTS = false;

    public Text             titleLabel;
    public Text             descriptionLabel;
    public Image            titleImage;
    
    public Text             inviteButtonLabel;
    public Button           inviteButton;
    
    public GameObject       scrollView;
    public GameObject       itemPrefab;
    
    /// <summary>
    /// The cells currently in the scroll view; Clear replaces this list on each refresh.
    /// </summary>
    private List <GameObject> itemsList;
    public StoreItemCell    selected;
    
    public void Show()
    {
        gameObject.SetActive(true);
        inviteButtonLabel.text = "Invite Friends";

        UpdateTable();
    }
    
    private void UpdateTable()
    {
        Clear();
        
        ulong lastUsedTime = TownInfo.Instance.postOfficeLastUsedTime;
        ulong waitTime = TownInfo.Instance.postOfficeWaitTime;
        ulong curTime = Game.Instance.GetAbsoluteMachineTime();
        
        // Gifts stay locked while the last send time plus the wait is still in the future.
        if(lastUsedTime + waitTime > curTime)
            ShowWaitView();
        else
            ShowGiftSelectView();
    }
    
    void ShowWaitView()
    {
        // Only called while the wait is running, so the ready time is still ahead.
        ulong readyTime = TownInfo.Instance.postOfficeLastUsedTime + TownInfo.Instance.postOfficeWaitTime;
        // The subtraction is done on ulong values before the cast to int.
        int secondsLeft = (int)(readyTime - Game.Instance.GetAbsoluteMachineTime());
        descriptionLabel.text = "You can send gifts again in " + syUtils.FormatSecondsToTimeString(secondsLeft);
    }
    
    void ShowGiftSelectView()
    {
        int level = PlayerInfo.Instance.level;
        
        // DEBUG
        if (SF_DEBUG_UNLOCK_ALL_GIFTS)
            level = 100;
        
        // Gifts up to two levels above the player's are listed, and each cell receives the
        // player's level, or 100 with the debug flag.
        int showUpToLevel = level + 2;
        
        List <Dictionary <string,object>> gifts = GameManager.Instance.GetGiftsForLevel(showUpToLevel);
        
        foreach(Dictionary <string, object> giftInfo in gifts) {
            // Gifts not marked active get no cell.
            if(!syUtils.GetAsBool(giftInfo["active"]))
                continue;
            
            GameObject item = Instantiate(itemPrefab);
            item.transform.SetParent(scrollView.transform);
            item.transform.localScale = Vector3.one;
            
            item.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            
            StoreItemCell cell = item.GetComponent<StoreItemCell>();
            cell.InitWithGiftItem(giftInfo, level);
            cell._delegate = gameObject;
            itemsList.Add(item);
        }
    }
    
    public void InviteFriends()
    {
        FacebookHelper.InviteFriends();
    }
    
    private void Clear()
    {
        if(itemsList != null) {
            foreach(GameObject o in itemsList) {
                Destroy(o);
            }
        }

        itemsList = new List<GameObject>();
    }
    
    public void Dismiss()
    {
        gameObject.SetActive(false);
    }
    
    public void Highlight(StoreItemCell item)
    {
        // The previous cell is deselected only when a different cell is chosen, so choosing the
        // same one again keeps its highlight.
        if(item != selected && selected != null) {
            selected.Deselect();
        }
        
        selected = item;
        Dictionary <string, object> giftInfo = GameManager.Instance.GetGiftDefinition(selected.itemID);
        
        descriptionLabel.text = giftInfo["description"].ToString(); 
    }
    
    public void SendItem(StoreItemCell item)
    {
        Dictionary <string,object> giftInfo = GameManager.Instance.GetGiftDefinition(item.itemID);
        // Int Random.Range excludes the upper bound, so the check value is between 1 and 999.
        int checkVal = UnityEngine.Random.Range(1, 1000);

        // The request carries the gift's name and item, the check value, the sender's uid and the
        // gift id.
        FacebookHelper.SendGiftRequest(new Dictionary<string, object>{ {"giftName", giftInfo["name"].ToString()},
                                                                        {"itemID", syUtils.GetAsInt(giftInfo["itemID"])},
                                                                        {"check", checkVal},
                                                                        {"from", PlayerInfo.Instance.uid},
                                                                        {"giftID", item.itemID}
                                                                            });
    }
}
