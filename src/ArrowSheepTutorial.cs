/*
 * Points a tutorial arrow from a sheep toward a barn for the barn-use quest. InitWithQuestType
 * picks the sheep, looks up a barn from the sheep's position, parents the arrow to the sheep and
 * sets it above the sheep. Update then slides it toward the barn at velocity units per second and
 * snaps it back above the sheep on arrival, so the motion loops.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowSheepTutorial : MonoBehaviour {

	/// <summary>
	/// All three stay at their defaults unless InitWithQuestType takes the barn path; Update does
	/// nothing while targetBuilding is null.
	/// </summary>
	QuestManager.QuestRequireType _questType;
	GameObject targetSheep = null;
	GameObject targetBuilding = null;
	public float velocity = 200f;

	public void InitWithQuestType(QuestManager.QuestRequireType questType, int requireTypeID, int questID)
	{
		_questType = questType;
		// Only the UseBuilding quest for the barn places the arrow. Quest 62 starts from
		// the newest sheep in the flock, others from the first.
		if (questType == QuestManager.QuestRequireType.QuestRequirement_UseBuilding && requireTypeID == (int)Building.BuildingType.BuildingType_Barn) {
			List<GameObject> _flock = Game.Instance._flock;
			if (_flock != null && _flock.Count > 0) {
				if(questID == 62){
					targetSheep = _flock [_flock.Count - 1];
				}else{
					targetSheep = _flock [0];
				}

			}
			// An empty or null flock leaves no sheep, so the arrow is not placed at all.
			if (null == targetSheep)
				return;
			Building building = Game.Instance.FindClosestBuildingOfType (requireTypeID, targetSheep.transform.position, false);
			if(null != building)
			{
				targetBuilding = building.gameObject;
			}
			gameObject.transform.position = targetSheep.transform.position;
			gameObject.transform.parent = targetSheep.transform;
			gameObject.transform.localScale = new Vector3(1, 1, 1);
			// Raises the arrow by half the sheep sprite's height; a sprite 100 units tall puts it
			// 50 units above the sheep's position.
			gameObject.transform.position = targetSheep.transform.position + new Vector3(0f, (targetSheep.GetComponent<SpriteRenderer> ().bounds.size.y / 2.0f), 0);
			gameObject.GetComponent<Animator> ().enabled = false;
		}
	}

	void Update()
	{

		if (_questType == QuestManager.QuestRequireType.QuestRequirement_UseBuilding && null != targetBuilding) {
		
			var step = velocity * Time.deltaTime;
			// MoveTowards never overshoots, so the exact equality below is reached; at 200 units
			// per second and 60 frames per second each step is about 3.3 units.
			transform.position = Vector3.MoveTowards (transform.position, targetBuilding.transform.position, step);

			if (transform.position == targetBuilding.transform.position) {
				transform.position = targetSheep.transform.position + new Vector3 (0f, (targetSheep.GetComponent<SpriteRenderer> ().bounds.size.y / 2.0f), 0);
			}
		}
	}
}
