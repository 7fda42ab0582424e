using System.Collections.Generic;

/// <summary>
/// Sheep are sheared here; collecting puts a wool item (76) into the warehouse.
/// </summary>
public class ShearBuilding : Building {

	protected override bool TakesSheep {
		get { return true; }
	}

	protected override void JobFinished(Dictionary<string, object> job) {
		buildStatus = BuildStatus.BuildStatus_ShearingDone;
	}

	protected override void Finish(Sheep sheep) {
		sheep.hasWool = false;
		if (null == Game.Instance.AddItemToWarehouse(76)) {
			HUD.Instance.DisplayMessage("Your warehouse is full, the wool was lost");
		}
	}
}
