using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The farm's grass: one GrassPatch child per saved patch {"x","y","water"}.
/// </summary>
public class Grass : MonoBehaviour {

	public static Grass Instance;

	public int borderType = 1;

	List<GrassPatch> _patches = new List<GrassPatch>();

	void Awake() {
		Instance = this;
	}

	public GrassPatch[] GetGrassPatches() {
		return _patches.ToArray();
	}

	public List<object> CreateEncodedGrassPatches() {
		List<object> list = new List<object>();
		foreach (GrassPatch patch in _patches) {
			Dictionary<string, object> record = new Dictionary<string, object>();
			record["x"] = patch.transform.position.x;
			record["y"] = patch.transform.position.y;
			record["water"] = patch.water;
			list.Add(record);
		}
		return list;
	}

	/// <summary>
	/// Replaces the current patches with those of the list.
	/// </summary>
	public void LoadGrassPatches(List<object> list, int border) {
		foreach (GrassPatch patch in _patches) {
			Destroy(patch.gameObject);
		}
		_patches.Clear();
		borderType = border;
		foreach (Dictionary<string, object> record in list) {
			GameObject go = new GameObject("GrassPatch");
			go.transform.SetParent(transform);
			go.transform.position = new Vector3(syUtils.GetAsFloat(record["x"]), syUtils.GetAsFloat(record["y"]), 0f);
			go.AddComponent<SpriteRenderer>();
			GrassPatch patch = go.AddComponent<GrassPatch>();
			patch.water = syUtils.GetAsInt(record["water"]);
			_patches.Add(patch);
		}
		TouchTiles();
		Debug.Log("Grass: " + _patches.Count + " patches, border " + borderType);
	}

	/// <summary>
	/// Refreshes the tiles' tint after watering: dry grass is yellow, watered grass green.
	/// </summary>
	public void TouchTiles() {
		foreach (GrassPatch patch in _patches) {
			patch.GetComponent<SpriteRenderer>().color = new Color(0.8f - 0.5f * patch.water / 100f, 0.8f, 0.3f);
		}
	}
}
