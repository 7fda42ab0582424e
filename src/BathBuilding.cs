using System.Collections.Generic;

/// <summary>
/// Sheep are washed here; a finished bath waits for a tap to be collected.
/// </summary>
public class BathBuilding : Building {

	protected override bool TakesSheep {
		get { return true; }
	}

	protected override void JobFinished(Dictionary<string, object> job) {
		buildStatus = BuildStatus.BuildStatus_BathDone;
	}

	protected override void Finish(Sheep sheep) {
		sheep.isDirty = false;
	}
}
