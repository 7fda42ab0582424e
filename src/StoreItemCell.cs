using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One gift of the post office. Gifts above the player's level are shown locked and can't be
/// picked or sent. Tap and Send are the cell's buttons; they call back the PostOfficeMenu on
/// _delegate.
/// </summary>
public class StoreItemCell : MonoBehaviour
{
	public Text nameLabel;
	public GameObject lockView;
	public GameObject highlightView;

	public GameObject _delegate;
	public int itemID;

	private bool _locked;

	public void InitWithGiftItem(Dictionary<string, object> giftInfo, int playerLevel)
	{
		itemID = syUtils.GetAsInt(giftInfo["id"]);
		string giftName = giftInfo["name"].ToString();
		int giftLevel = syUtils.GetAsInt(giftInfo["level"]);
		_locked = giftLevel > playerLevel;

		name = giftName.Replace(" ", "");
		nameLabel.text = _locked ? giftName + " (level " + giftLevel + ")" : giftName;
		lockView.SetActive(_locked);
		highlightView.SetActive(false);
	}

	public void Tap()
	{
		if (_locked)
			return;

		highlightView.SetActive(true);
		_delegate.GetComponent<PostOfficeMenu>().Highlight(this);
	}

	public void Send()
	{
		if (_locked)
			return;

		_delegate.GetComponent<PostOfficeMenu>().SendItem(this);
	}

	public void Deselect()
	{
		highlightView.SetActive(false);
	}
}
