using System.Collections.Generic;

/// <summary>
/// Sheep sleep here; a barn job ends by itself when its time is up.
/// </summary>
public class BarnBuilding : Building {

	protected override bool TakesSheep {
		get { return true; }
	}

	protected override void JobFinished(Dictionary<string, object> job) {
		Release(job);
		if (_jobs.Count == 0) {
			buildStatus = BuildStatus.BuildStatus_None;
		}
	}

	protected override void Finish(Sheep sheep) {
		sheep.isTired = false;
		HUD.Instance.DisplayMessage(sheep._name + " is well rested");
	}
}
