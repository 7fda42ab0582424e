using UnityEngine;

/// <summary>
/// States of the farm's animals. Execute runs when the wolf reaches its goal (Wolf.Tick).
/// </summary>
public static class SheepState {

	/// <summary>
	/// Running to a goal; on arrival it scares the sheep there and looks for the next one.
	/// </summary>
	public class Wolf_Running : State<Wolf> {
		static Wolf_Running s_Instance = new Wolf_Running();

		public static Wolf_Running Instance() {
			return s_Instance;
		}

		public override void Execute(Wolf wolf) {
			foreach (GameObject go in Game.Instance._flock) {
				if (go.activeSelf && Vector3.Distance(go.transform.position, wolf.transform.position) < 50f) {
					Sheep sheep = go.GetComponent<Sheep>();
					sheep.mood = Mathf.Max(0f, sheep.mood - 20f);
					sheep.health = Mathf.Max(0f, sheep.health - 10f);
					Debug.Log("The wolf scares " + sheep._name);
				}
			}
			wolf.GetFSM().ChangeState(Wolf_LookForSheep.Instance());
		}
	}

	/// <summary>
	/// Picks the nearest sheep not already beside the wolf (or a random spot when all are) and
	/// runs there; with no sheep out, the wolf leaves.
	/// </summary>
	public class Wolf_LookForSheep : State<Wolf> {
		static Wolf_LookForSheep s_Instance = new Wolf_LookForSheep();

		public static Wolf_LookForSheep Instance() {
			return s_Instance;
		}

		public override void Enter(Wolf wolf) {
			GameObject target = null;
			bool anySheep = false;
			float best = float.MaxValue;
			foreach (GameObject go in Game.Instance._flock) {
				if (!go.activeSelf) {
					continue;
				}
				anySheep = true;
				float dist = Vector3.Distance(go.transform.position, wolf.transform.position);
				if (dist >= 50f && dist < best) {
					best = dist;
					target = go;
				}
			}
			if (!anySheep) {
				wolf.Runaway();
				return;
			}
			wolf.StartRunning(null != target ? target.transform.position : new Vector3(UnityEngine.Random.Range(0f, 2048f), UnityEngine.Random.Range(0f, 2048f), 0f));
			wolf.GetFSM().ChangeState(Wolf_Running.Instance());
		}

		public override void Execute(Wolf wolf) {
		}
	}

	/// <summary>
	/// Runs back to the start corner and stops there; it is destroyed two seconds later, so the
	/// rest of this frame's Wolf.Update still finds its components.
	/// </summary>
	public class Wolf_Runaway : State<Wolf> {
		static Wolf_Runaway s_Instance = new Wolf_Runaway();

		public static Wolf_Runaway Instance() {
			return s_Instance;
		}

		public override void Enter(Wolf wolf) {
			wolf.StartRunning(wolf.startPosition);
		}

		public override void Execute(Wolf wolf) {
			Debug.Log("The wolf has left the farm");
			wolf.velocity = Vector3.zero;
			Object.Destroy(wolf.gameObject, 2f);
		}
	}
}
