/*
 * Keeps the town plot definitions, with levels raised by upgrades or restored from save data, and
 * the post office's last-use time. GetPlots builds the working list on its first call; every
 * lookup, upgrade, encode and load goes through it, so none of them needs the list built first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The town plots and their levels (definitions, then the saved state), and the post office's cooldown.
/// Plot: {"id","type","name","level","levels":[{"cash"}]}; levels[i]["cash"] is the price of reaching level i+1.
/// </summary>
public class TownInfo : MonoBehaviour {

	public static TownInfo Instance;

	public ulong postOfficeLastUsedTime = 0;
	public ulong postOfficeWaitTime = 4 * 60 * 60;	// 4 hours

	/// <summary>
	/// Null until GetPlots first runs; after that the same list and dictionaries are reused, so
	/// level changes persist for the session.
	/// </summary>
	private List<Dictionary<string, object>> _plots = null;

	void Awake() {
		Instance = this;
	}

	public List<Dictionary<string, object>> GetPlots() {
		if (_plots == null) {
			_plots = new List<Dictionary<string, object>>();
			// Each definition is copied at the top level only, so setting "level" on the copy
			// leaves GameManager's dictionary unchanged while the nested "levels" list stays
			// shared.
			foreach (Dictionary<string, object> plot in GameManager.Instance.GetTownPlots())
				_plots.Add(new Dictionary<string, object>(plot));
		}
		return _plots;
	}

	public Dictionary<string, object> GetBuildingInfoForPlotID(int plotID) {
		foreach (Dictionary<string, object> plot in GetPlots()) {
			// Linear scan; an unknown id gives null, which GetUpgradePrice and UpgradePlot index
			// directly, so they need an existing id, while Load checks for it.
			if (syUtils.GetAsInt(plot["id"]) == plotID)
				return plot;
		}
		return null;
	}

	public int GetUpgradePrice(int plotID) {
		Dictionary<string, object> plot = GetBuildingInfoForPlotID(plotID);
		int level = syUtils.GetAsInt(plot["level"]);
		List<object> levels = (List<object>)plot["levels"];
		// The current level doubles as the index of the next price: at level 2 with three entries
		// levels[2] is read, at level 3 the -1 is shown by UpgradeTownBuilding as "Max level".
		if (level >= levels.Count)
			return -1;
		return syUtils.GetAsInt(((Dictionary<string, object>)levels[level])["cash"]);
	}

	public void UpgradePlot(int plotID) {
		Dictionary<string, object> plot = GetBuildingInfoForPlotID(plotID);
		// UpgradeTownBuilding calls this only after GetUpgradePrice gave a price, which keeps
		// level no higher than levels.Count.
		plot["level"] = syUtils.GetAsInt(plot["level"]) + 1;
		Debug.Log("Town plot " + plotID + " upgraded to level " + plot["level"]);
	}

	public void UsePostOffice() {
		postOfficeLastUsedTime = Game.Instance.GetAbsoluteMachineTime();
	}

	// {"levels": {plotID: level}, "postOfficeLastUsedTime": seconds}
	public Dictionary<string, object> Encode() {
		// Keys are plot ids as strings because JSON object keys are strings; Load turns them back
		// with int.Parse.
		Dictionary<string, object> levels = new Dictionary<string, object>();
		foreach (Dictionary<string, object> plot in GetPlots())
			levels.Add(plot["id"].ToString(), syUtils.GetAsInt(plot["level"]));

		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("levels", levels);
		dict.Add("postOfficeLastUsedTime", postOfficeLastUsedTime);
		return dict;
	}

	public void Load(Dictionary<string, object> dict) {
		// Saved ids with no matching plot are skipped, and plots absent from the save keep their
		// defined level.
		foreach (KeyValuePair<string, object> level in (Dictionary<string, object>)dict["levels"]) {
			Dictionary<string, object> plot = GetBuildingInfoForPlotID(int.Parse(level.Key));
			if (plot != null)
				plot["level"] = syUtils.GetAsInt(level.Value);
		}
		postOfficeLastUsedTime = syUtils.GetAsLong(dict["postOfficeLastUsedTime"]);
	}
}
