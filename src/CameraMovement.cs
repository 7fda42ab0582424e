using UnityEngine;

/// <summary>
/// Pans the main camera with a one-finger drag. DraggingObject pauses it while something is dragged.
/// </summary>
public class CameraMovement : MonoBehaviour {

	public delegate void CameraMoveDelegate();
	public static event CameraMoveDelegate OnCameraMove;

	public bool pause = false;

	void Update() {
		if (pause || Input.touchCount != 1)
			return;

		Touch touch = Input.GetTouch(0);
		if (touch.phase != TouchPhase.Moved)
			return;

		// Screen pixels to world units
		float unitsPerPixel = GetComponent<Camera>().orthographicSize * 2.0f / Screen.height;
		Vector2 delta = touch.deltaPosition;
		transform.position -= new Vector3(delta.x * unitsPerPixel, delta.y * unitsPerPixel, 0);

		if (OnCameraMove != null)
			OnCameraMove();
	}
}
