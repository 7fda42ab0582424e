// Stand-in for the Unity engine's UnityEngine.EventSystems (plain stand-in: no UI layout, so UI raycasts hit nothing).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		// The last enabled one.
		public static EventSystem current { get; set; }
		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
	}
}
