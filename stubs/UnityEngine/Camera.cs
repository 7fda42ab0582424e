// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): an orthographic Camera.
// The screen centre is the camera's x,y; orthographicSize is half the screen height in world units.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static Camera cached;

		public float orthographicSize { get; set; } = 384f;

		// The first enabled camera in the scene on an object tagged "MainCamera" or named "Main Camera".
		public static Camera main
		{
			get
			{
				if (cached != null && cached.Running && IsMain(cached.gameObject)) return cached;
				cached = null;
				foreach (var g in Engine.objects)
					if (g.Live && IsMain(g))
						foreach (var c in g.GetComponents<Camera>())
							if (c.enabled) return cached = c;
				return null;
			}
		}
		static bool IsMain(GameObject g) => g.tag == "MainCamera" || g.name == "Main Camera";

		float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		// z of the result = the given z (distance from the camera) + the camera's z.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float s = UnitsPerPixel;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * s, c.y + (p.y - Screen.height / 2f) * s, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float s = UnitsPerPixel;
			return new Vector3((p.x - c.x) / s + Screen.width / 2f, (p.y - c.y) / s + Screen.height / 2f, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
	}
}
