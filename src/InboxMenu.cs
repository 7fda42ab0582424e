using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gift mail from friends, one row each ("Mail0", ...). Collect(index) is a row's button: the
/// gift's item goes into the warehouse and the mail is deleted.
/// </summary>
public class InboxMenu : MonoBehaviour
{
	public GameObject scrollView;

	private List<object> _mail = new List<object>();

	public void Show()
	{
		gameObject.SetActive(true);
		UpdateTable();
	}

	void UpdateTable()
	{
		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}

		NetworkManager.Instance.GetMail(mail =>
		{
			_mail = mail;
			for (int i = 0; i < _mail.Count; i++)
			{
				Dictionary<string, object> letter = (Dictionary<string, object>)_mail[i];
				Dictionary<string, object> gift = (Dictionary<string, object>)letter["gift"];
				GameObject row = new GameObject("Mail" + i);
				row.AddComponent<Text>().text = "From " + letter["from"] + ": " + gift["giftName"];
				row.transform.SetParent(scrollView.transform);
			}
			if (0 == _mail.Count)
			{
				HUD.Instance.HideInboxAlert();
			}
		});
	}

	public void Collect(int index)
	{
		Dictionary<string, object> letter = (Dictionary<string, object>)_mail[index];
		int itemID = syUtils.GetAsInt(((Dictionary<string, object>)letter["gift"])["itemID"]);

		// A full warehouse keeps the mail for later.
		if (null == Game.Instance.AddItemToWarehouse(itemID))
		{
			AudioManager.GetInstance().PlayCancelSound();
			GameManager.ShowCustomMessage("Your warehouse is full", null, null);
			return;
		}

		QuestManager.Instance.Notify(QuestManager.QuestRequireType.QuestRequirement_CollectGift, itemID, 1);
		NetworkManager.Instance.DeleteMail(letter["id"].ToString());
		AudioManager.GetInstance().PlayConfirmSound();
		UpdateTable();
		GameManager.Instance.SaveGame();
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
