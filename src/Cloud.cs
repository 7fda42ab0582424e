using UnityEngine;

/// <summary>
/// A cloud drifting across the farm with its shadow; gone once past the farm's right edge.
/// </summary>
public class Cloud : MonoBehaviour {

	public GameObject shadow;
	public float speed = 10.0f;

	void Start() {
		transform.position = new Vector3(Random.Range(-200.0f, 2048.0f), Random.Range(0.0f, 2048.0f), transform.position.z);
	}

	void Update() {
		transform.position += new Vector3(speed * Time.deltaTime, 0, 0);
		if (transform.position.x > 2048 + 200)
			Destroy(gameObject);
	}
}
