/*
 * Holds the UI references for one contestant's frame on the Best in Show screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestInShowPlayerFrame : MonoBehaviour {
	public Image ribbonIcon;
	public Image sheepIcon;
	public Text sheepNameLabel;
	public Image playerIcon;
	public Sprite[] ribbonIconSprites;	
}
