using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sheep breed here. When the time is up the breeding has worked or failed (even odds); a
/// collected success gives a lamb.
/// </summary>
public class NurseryBuilding : Building {

	protected override bool TakesSheep {
		get { return true; }
	}

	protected override void JobFinished(Dictionary<string, object> job) {
		if (buildStatus != BuildStatus.BuildStatus_BreedingDone && buildStatus != BuildStatus.BuildStatus_BreedingFailed) {
			buildStatus = UnityEngine.Random.Range(0, 2) == 0 ? BuildStatus.BuildStatus_BreedingDone : BuildStatus.BuildStatus_BreedingFailed;
		}
	}

	/// <summary>
	/// One lamb (or one failure message) per collect, however many sheep come out.
	/// </summary>
	protected override void Finish(Sheep sheep) {
		if (buildStatus == BuildStatus.BuildStatus_BreedingDone) {
			Game.Instance.CreateSheep("Lamb", sheep.transform.position + new Vector3(40f, -20f, 0f), true);
			HUD.Instance.DisplayMessage("A lamb was born!");
		} else if (buildStatus == BuildStatus.BuildStatus_BreedingFailed) {
			HUD.Instance.DisplayMessage("The breeding failed");
		}
		buildStatus = BuildStatus.BuildStatus_Working;
	}
}
