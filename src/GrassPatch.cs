using UnityEngine;

/// <summary>
/// One grass tile; water runs 0-100.
/// </summary>
public class GrassPatch : MonoBehaviour {

	public int water;

	public void Water(int amount) {
		water = Mathf.Min(100, water + amount);
	}
}
