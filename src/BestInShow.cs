/*
 * Runs a Best in Show contest screen for one sheep. Init stores the sheep, labels co-op status
 * from the player's clan id, shows one player frame and resets the contest. Each later
 * UpdateContest call advances one stage: judge 1 remarks on health, judge 2 on mood, then a
 * judging status, an idle stage, and last the update button is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BestInShow : MonoBehaviour {
	public GameObject playerFramePrefab;
	public Image judgeIcon, judgeSpeechBubble;
	public Text judgeSpeechText;
	public Text statusText;
	public GameObject playerPanel;
	public Text clanLabel;
	public Button contestUpdateButton;
	public List<Sprite> judgeIcons;
	public bool inProgress = false;
	private bool isInCoop;
	/// <summary>
	/// Counts UpdateContest calls; StartContest resets it to 0 and every call raises it, so values
	/// past 4 match no case and change nothing.
	/// </summary>
	private int contestStage;
	public Sheep selectedSheep = null;
	private BestInShowPlayerFrame playerFrame;

	public void Init(Sheep contestant)
	{
		// Either early return leaves the screen and selectedSheep unchanged.
		if(null == PlayerInfo.Instance)
			return;

		if(null == contestant)
			return;

		selectedSheep = contestant;

		string clanname = PlayerInfo.Instance.clanID;
		// An empty clan id means not in a co-op.
		if(clanname.Length == 0)
		{
			isInCoop = false;
			clanLabel.text = "Co-op: None\nJoin a Co-op";
		}
		else
		{
			isInCoop = true;
			clanLabel.text = "Co-op: " + clanname;
		}

		AddPlayer();
		StartContest();
	}

	public void AddPlayer()
	{
		// Only one frame is kept; the previous one is destroyed before the new one is made.
		if(null != playerFrame)
		{
			Destroy(playerFrame.gameObject);
		}

		GameObject go = Instantiate(playerFramePrefab);
		go.transform.SetParent(playerPanel.transform);
		go.transform.localScale = Vector3.one;
		go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		BestInShowPlayerFrame frame = go.GetComponent<BestInShowPlayerFrame>();
		frame.ribbonIcon.gameObject.SetActive(false);
		frame.sheepNameLabel.text = selectedSheep._name;
		playerFrame = frame;

	}

	/// <summary>
	/// Both branches open the social menu.
	/// </summary>
	public void CoopButtonTapped()
	{
		if(!isInCoop)
		{
			ShowJoinCoopView();
		}
		else
		{
			ShowCoopInfo();
		}
	}

	public void ShowJoinCoopView()
	{
		HUD.Instance.ShowSocialMenu();
	}

	public void ShowCoopInfo()
	{
		HUD.Instance.ShowSocialMenu();
	}

	public void ToggleChat()
	{

		if(!isInCoop)
			return;


	}

	public void StartContest()
	{
		statusText.gameObject.SetActive(true);
		statusText.text = "Tap to continue";
		contestStage = 0;
		contestUpdateButton.interactable = true;
		judgeIcon.gameObject.SetActive(false);
		judgeSpeechBubble.gameObject.SetActive(false);
	}

	public void UpdateContest()
	{
		string speech = string.Empty;
		switch(contestStage)
		{
		case 0:
		{
			judgeIcon.gameObject.SetActive(true);
			judgeIcon.sprite = judgeIcons[0];
			judgeSpeechBubble.gameObject.SetActive(true);
			speech = "Judge 1: 'This sheep is nice and plump";
			if(null != selectedSheep)
			{
				// Health of 50 or less reads unhealthy, below 80 needs fattening, and 80 or more
				// keeps the plump remark; health 65 gets the fattening line.
				if(selectedSheep.health <= 50)
				{
					speech = "Judge 1: 'This sheep looks unhealthy...";
				}
				else if(selectedSheep.health < 80)
				{
					speech = "Judge 1: 'This sheep could use some fattening up!";
				}
			}
			judgeSpeechText.text = speech;
			break;
		}
		case 1:
		{
			judgeIcon.gameObject.SetActive(true);
			judgeIcon.sprite = judgeIcons[1];
			judgeSpeechBubble.gameObject.SetActive(true);

			// Mood of 80 or more is top quality, above 50 is nice but dirty, and 50 or less is
			// dirty and depressed; mood 50 gets the last line.
			if(selectedSheep.mood >= 80)
			{
				speech = "Judge 2: 'This sheep has top quality wool!'";
			}
			else if(selectedSheep.mood > 50)
			{
				speech = "Judge 2: 'Nice wool, too bad it's a little dirty!'";
			}
			else
			{
				speech = "Judge 2: 'Thisi sheep looks dirty and depressed...";
			}
			judgeSpeechText.text = speech;
			break;
		}
		case 2:
		{
			judgeIcon.gameObject.SetActive(false);
			judgeSpeechBubble.gameObject.SetActive(false);
			statusText.gameObject.SetActive(true);
			statusText.text = "Judging...";
			break;
		}
		// Changes nothing, so "Judging..." stays up for one more tap.
		case 3:
			break;
		case 4:
			// From here the button no longer takes taps, so no further stages can be requested
			// through it.
			contestUpdateButton.interactable = false;
			break;
		}

		contestStage++;

	}
}
