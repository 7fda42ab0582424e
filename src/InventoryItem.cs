using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One warehouse slot: an item, an empty slot (itemTypeID 0) or a locked slot. Tap is the slot's
/// button.
/// </summary>
public class InventoryItem : MonoBehaviour
{
	public delegate void HighlightDelegate(InventoryItem item);
	public static event HighlightDelegate OnHighlight;

	public int itemTypeID;
	public ulong itemUID;

	public Text valueLabel;
	public Image icon;
	public GameObject lockView;
	public GameObject highlightView;
	public Animator flashAnimator;

	/// <summary>
	/// The warehouse fills the slot before its first frame, so the name tells what it holds.
	/// </summary>
	void Start()
	{
		name = lockView.activeSelf ? "LockedSlot" : (0 == itemTypeID ? "EmptySlot" : "Item" + itemTypeID);
		highlightView.SetActive(false);
	}

	public void Tap()
	{
		// A locked slot has no button.
		if (lockView.activeSelf)
			return;

		highlightView.SetActive(true);
		if (null != OnHighlight)
			OnHighlight(this);
	}

	public void EnableFlashing(bool enable)
	{
		Debug.Log("Inventory slot " + itemTypeID + " flashing: " + enable);
		flashAnimator.enabled = enable;
	}

	public void Deselect()
	{
		highlightView.SetActive(false);
	}
}
