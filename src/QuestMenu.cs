/*
 * Fills the quest panel from the quest definitions. It shows either the active quest with its
 * start text and its progress against the amount, or a just-completed quest with its end text;
 * both views show the cash and exp reward. Only showing the active quest reports it through
 * QuestManager.QuestShown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the active quest with its progress, or a completed quest with its reward.
/// </summary>
public class QuestMenu : MonoBehaviour
{
	public Text description;
	public Text rewardLabel;

	public void ShowCurrentQuests()
	{
		gameObject.SetActive(true);

		int questID = QuestManager.Instance.GetActiveQuestID();
		if (0 == questID)
		{
			description.text = "No quests right now";
			rewardLabel.text = string.Empty;
			return;
		}

		Dictionary<string, object> quest = GameManager.Instance.GetQuestDefinition(questID);
		description.text = QuestText(quest, "start_text") + "\nProgress: " + QuestManager.Instance.GetProgress() + " / " + syUtils.GetAsInt(quest["amount"]);
		rewardLabel.text = RewardText(quest);
		// Reported only here: the "no quests" case and the completed view do not call QuestShown.
		QuestManager.Instance.QuestShown(questID);
	}

	public void ShowCompletedQuest(int questID)
	{
		gameObject.SetActive(true);

		Dictionary<string, object> quest = GameManager.Instance.GetQuestDefinition(questID);
		description.text = "Quest complete! " + QuestText(quest, "end_text");
		rewardLabel.text = RewardText(quest);
	}

	static string QuestText(Dictionary<string, object> quest, string key)
	{
		// A missing text key gives an empty string instead of failing.
		return quest.ContainsKey(key) ? quest[key].ToString() : string.Empty;
	}

	static string RewardText(Dictionary<string, object> quest)
	{
		Dictionary<string, object> reward = (Dictionary<string, object>)quest["reward"];
		return "Reward: $" + syUtils.GetAsInt(reward["cash"]) + ", " + syUtils.GetAsInt(reward["exp"]) + " exp";
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
