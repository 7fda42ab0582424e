/*
 * Fills one trading-post order row from an order dictionary and handles its selection highlight.
 * Init reads the reward and timing fields and sets the labels and sprites. Highlight shows the
 * highlight and reports this row to the owning TradingPostMenu. Deselect hides the highlight
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderItem : MonoBehaviour
{
    public Text             nameLabel;
    public Image            cashIcon;
    public Text             cashAmount;
    public Image            crystalIcon;
    public Text             crystalAmount;
    public Text             expiresLabel;
    public Image            highlightView;
    public GameObject       lockView;
    
    public TradingPostMenu  _delegate;
    public ulong            orderID;
    
    public Sprite           cashSprite;
    public Sprite           crystalSprite;
    public Sprite           expSprite;
    
    public void Init(System.Collections.Generic.Dictionary<string, object> dict)
    {
        // "uid":orderID,"duration":numSeconds,"buyer":randomName,
        // "cash":priceCash, "crystals":priceCrystals, "exp":expValue,"startTime":absMachineSeconds

        orderID = syUtils.GetAsLong(dict["uid"]);
        
        ulong duration = syUtils.GetAsLong(dict["duration"]);
        string buyerName = dict["buyer"].ToString();
        int cashReward = syUtils.GetAsInt(dict["cash"]);
        int crystalReward = syUtils.GetAsInt(dict["crystals"]);
        int expReward = syUtils.GetAsInt(dict["exp"]);
        ulong startTime = syUtils.GetAsLong(dict["startTime"]);

        // The second reward slot is hidden first and turned back on only when the order grants
        // experience.
        crystalIcon.gameObject.SetActive(false);
        crystalAmount.gameObject.SetActive(false);
            
        nameLabel.text = buyerName;
        // The first slot shows crystals when any are offered and cash otherwise, never both.
        if (crystalReward > 0)
        {
            cashAmount.text = crystalReward.ToString();
            cashIcon.sprite = crystalSprite;
        }
        else
        {
            cashAmount.text = cashReward.ToString();
            cashIcon.sprite = cashSprite;
        }
        
        if (expReward > 0)
        {
            crystalIcon.gameObject.SetActive(true);
            crystalAmount.gameObject.SetActive(true);
            crystalAmount.text = expReward.ToString();
            crystalIcon.sprite = expSprite;
        }
        
        ulong absTime = Game.Instance.GetAbsoluteMachineTime();
        // Casting to signed long lets an expired order go negative and clamp to 0 instead of
        // wrapping. For example, start 1000 and duration 3600 give 600 seconds at time 4000, and 0
        // at time 5000.
        int secondsToLive = (int)Mathf.Max(0, (long)(startTime + duration) - (long)absTime);
        string timeString = syUtils.FormatSecondsToTimeString(secondsToLive);
        
        expiresLabel.text = "Expires in " + timeString;
    }
    
    public void Highlight()
    {
		highlightView.gameObject.SetActive(true);    
        _delegate.Highlight(this);
    }
    
    public void Deselect()
    {
        highlightView.gameObject.SetActive(false);
    }
}
