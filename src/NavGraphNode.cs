using UnityEngine;

/// <summary>
/// One point of a path on the farm.
/// </summary>
public class NavGraphNode {
	public Vector3 position;

	public NavGraphNode(Vector3 pos) {
		position = pos;
	}
}
