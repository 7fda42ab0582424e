/*
 * Lists the flock as text rows and remembers the sheep the player picks. GetSelectedSheep hands
 * that sheep to callers, and null means nothing is picked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the flock, one row per sheep ("Pick0", ...); Pick(index) is a row's button.
/// </summary>
public class SheepPicker : MonoBehaviour
{
	public GameObject scrollView;
	public Text pickedLabel;

	private Sheep _selected;

	public void UpdateTable()
	{
		foreach (Transform child in scrollView.transform)
		{
			Destroy(child.gameObject);
		}
		// Rebuilding the table clears the pick, so a stale selection is not kept.
		_selected = null;
		pickedLabel.text = string.Empty;

		for (int i = 0; i < Game.Instance._flock.Count; i++)
		{
			Sheep sheep = Game.Instance._flock[i].GetComponent<Sheep>();
			GameObject row = new GameObject("Pick" + i);
			row.AddComponent<Text>().text = sheep._name + " (health " + (int)sheep.health + ", mood " + (int)sheep.mood + ")";
			row.transform.SetParent(scrollView.transform);
		}
	}

	public void Pick(int index)
	{
		AudioManager.GetInstance().PlayConfirmSound();
		// The index is a flock position, so it matches row i only while the flock is unchanged
		// since UpdateTable.
		_selected = Game.Instance._flock[index].GetComponent<Sheep>();
		pickedLabel.text = "Picked " + _selected._name;
	}

	public Sheep GetSelectedSheep()
	{
		return _selected;
	}
}
