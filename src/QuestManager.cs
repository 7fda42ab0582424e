/*
 * Tracks one active quest by ID and counts the progress reported through Notify. When the count
 * reaches the quest's amount, Notify pays the cash and exp reward, raises OnQuestCompleted and
 * moves to the quest named by "next". AnnounceQuest runs after that switch and after Load; it
 * raises the new-quest events and points the HUD's tutorial arrow. After a tutorial quest,
 * _promptPending holds back the next quest's prompt until PromptDismissed is called. Encode and
 * Load carry only the ID and the progress.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the active quest and its progress. Quests come from the definitions and follow each other through "next".
/// State: {"active": questID (0 = none), "progress": n}.
/// </summary>
public class QuestManager : MonoBehaviour {

	public enum QuestRequireType {
		QuestRequirement_None,
		QuestRequirement_UseBuilding,
		QuestRequirement_BuyItem,
		QuestRequirement_UseItem,
		QuestRequirement_SellItem,
		QuestRequirement_CollectGift,
		QuestRequirement_EarnMoney,
		QuestRequirement_ShootWolf
	}

	public delegate void QuestDelegate(int questID);
	public delegate void NewQuestDelegate();

	public static event QuestDelegate OnQuestCompleted;
	public static event QuestDelegate OnNewQuestShown;
	public static event NewQuestDelegate OnHasNewQuest;
	public static event QuestDelegate OnShowNewQuest;

	public static QuestManager Instance;

	/// <summary>
	/// Zero means no active quest. ActiveQuest then returns null, and the tutorial queries fall
	/// back to false, QuestRequirement_None and 0.
	/// </summary>
	private int _active = 0;
	private int _progress = 0;
	/// <summary>
	/// Set when a tutorial quest completes, so that AnnounceQuest skips OnShowNewQuest for the next
	/// quest until PromptDismissed raises it.
	/// </summary>
	private bool _promptPending = false;

	void Awake() {
		Instance = this;
	}

	private Dictionary<string, object> ActiveQuest() {
		return _active == 0 ? null : GameManager.Instance.GetQuestDefinition(_active);
	}

	public int GetActiveQuestID() {
		return _active;
	}

	public int GetProgress() {
		return _progress;
	}

	public bool IsTutorialMode() {
		Dictionary<string, object> quest = ActiveQuest();
		return quest != null && quest.ContainsKey("tutorial") && syUtils.GetAsBool(quest["tutorial"]);
	}

	public QuestRequireType GetTutorialRequireType() {
		Dictionary<string, object> quest = ActiveQuest();
		return quest == null ? QuestRequireType.QuestRequirement_None : (QuestRequireType)syUtils.GetAsInt(quest["requireType"]);
	}

	public int GetTutorialBuildItemID() {
		Dictionary<string, object> quest = ActiveQuest();
		return quest == null ? 0 : syUtils.GetAsInt(quest["typeID"]);
	}

	public void Notify(QuestRequireType type, int typeID, int amount) {
		Dictionary<string, object> quest = ActiveQuest();
		if (quest == null || GetTutorialRequireType() != type)
			return;
		int questTypeID = syUtils.GetAsInt(quest["typeID"]);
		// A quest typeID of 0 accepts any typeID. For example, a BuyItem quest with typeID 0
		// counts every purchase, while one with typeID 30 counts only purchases of item 30.
		if (questTypeID != 0 && questTypeID != typeID)
			return;

		// Progress adds up over calls. With amount 5, two calls of Notify with 3 give 6, which
		// completes the quest; the surplus is lost when progress resets to 0.
		_progress += amount;
		Debug.Log("Quest " + _active + " progress " + _progress);
		if (_progress < syUtils.GetAsInt(quest["amount"]))
			return;

		// Completed
		int questID = _active;
		// Read before _active moves on, because IsTutorialMode looks at the quest that is
		// currently active.
		bool tutorial = IsTutorialMode();
		Debug.Log("Quest completed " + questID);
		Dictionary<string, object> reward = (Dictionary<string, object>)quest["reward"];
		PlayerInfo.Instance.AddCash(syUtils.GetAsInt(reward["cash"]));
		PlayerInfo.Instance.AddExp(syUtils.GetAsInt(reward["exp"]));
		if (OnQuestCompleted != null)
			OnQuestCompleted(questID);
		if (tutorial)
			HUD.Instance.ShowTutorialPromptDialog(questID);

		// Next quest; after a tutorial quest its prompt waits until the completion prompt is dismissed.
		_active = syUtils.GetAsInt(quest["next"]);
		_progress = 0;
		_promptPending = tutorial;
		AnnounceQuest();
	}

	public void PromptDismissed() {
		// Fires only when a prompt was held back and a next quest exists. The flag is cleared
		// either way, so a second dismissal does nothing.
		if (_promptPending && _active != 0 && OnShowNewQuest != null)
			OnShowNewQuest(_active);
		_promptPending = false;
	}

	public void QuestShown(int questID) {
		if (OnNewQuestShown != null)
			OnNewQuestShown(questID);
	}

	public void Load(Dictionary<string, object> dict) {
		// Sets the state directly, without paying a reward or checking the amount. A loaded
		// progress at or above the amount completes only on the next matching Notify.
		_active = syUtils.GetAsInt(dict["active"]);
		_progress = syUtils.GetAsInt(dict["progress"]);
		AnnounceQuest();
	}

	public Dictionary<string, object> Encode() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("active", _active);
		dict.Add("progress", _progress);
		return dict;
	}

	// The active quest's alert and prompt, then its tutorial arrow.
	private void AnnounceQuest() {
		if (_active != 0) {
			if (OnHasNewQuest != null)
				OnHasNewQuest();
			if (!_promptPending && OnShowNewQuest != null)
				OnShowNewQuest(_active);
		}
		PointTutorialArrow();
	}

	// The tutorial arrow for the active quest: build button, buy-sheep button, or sheep to building.
	private void PointTutorialArrow() {
		if (IsTutorialMode()) {
			QuestRequireType type = GetTutorialRequireType();
			int typeID = GetTutorialBuildItemID();
			if (type == QuestRequireType.QuestRequirement_BuyItem) {
				HUD.Instance.ShowBuildButtonArrow();
				return;
			}
			if (type == QuestRequireType.QuestRequirement_UseBuilding) {
				// The order matters. A flock is needed before any building can be used, and a
				// building of the quest's typeID must exist before the arrow can point at it.
				if (Game.Instance._flock.Count == 0)
					HUD.Instance.ShowBuySheepArrow();
				else if (null == Game.Instance.FindClosestBuildingOfType(typeID, Vector3.zero, false))
					HUD.Instance.ShowBuildButtonArrow();	// none of that type on the farm: build one first
				else
					HUD.Instance.ShowTutorialArrowForQuest(type, typeID, _active);
				return;
			}
		}
		// Reached for non-tutorial quests and for tutorial quests of any other requirement type,
		// so an arrow left from an earlier quest is taken down.
		HUD.Instance.HideTutorialArrow();
	}
}
