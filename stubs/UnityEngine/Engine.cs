// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): the frame loop, the
// lifecycle messages found by reflection, coroutines, Instantiate (deep clone), deferred Destroy and DestroyImmediate.
// Engine is the host's entry point (stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();   // scene and prefab objects, creation order
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(Object obj, double due)> doomed = new List<(Object, double)>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static Collider2D pressed;

		// One frame: mouse messages, Start (once), Update, coroutines, LateUpdate, then the deferred Destroys.
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.t += deltaTime;
			Time.frameCount++;
			MouseMessages();
			foreach (var c in LiveComponents()) if (!c.started && c.Running) { c.started = true; Call(c, "Start"); }
			foreach (var c in LiveComponents()) if (c.started && c.Running) Call(c, "Update");
			StepCoroutines();
			foreach (var c in LiveComponents()) if (c.started && c.Running) Call(c, "LateUpdate");
			Input.prevHeld = Input.mouseButtonHeld;
			for (int i = 0; i < doomed.Count; i++)
			{
				var (o, due) = doomed[i];
				if (due > Time.t) continue;
				doomed.RemoveAt(i--);
				if (due > 0 && o != null) Mark(o);
				Kill(o);
			}
		}

		// Drops every object (they turn fake-null) and the engine's statics.
		public static void Reset()
		{
			foreach (var g in objects) Mark(g);
			objects.Clear();
			coroutines.Clear();
			doomed.Clear();
			pressed = null;
			Time.t = 0; Time.deltaTime = 0; Time.frameCount = 0;
			Input.Reset();
			Camera.cached = null;
			EventSystem.current = null;
			PlayerPrefs.Reset();
			Resources.Reset();
			Social.Reset();
		}

		// The game goes to the background (as a phone leaves it): OnApplicationPause(true) to the active objects' components.
		public static void Pause()
		{
			foreach (var g in objects.ToArray()) g.Send("OnApplicationPause", true);
		}

		public static List<GameObject> RootObjects() => objects.Where(g => g.inScene && !g.destroyed && g.transform.parentRef is null).ToList();

		// An asset object: outside the scene, no lifecycle; Instantiate clones it into the scene.
		public static GameObject CreatePrefab(string name) => new GameObject(name, false);

		static List<Component> LiveComponents()
		{
			var l = new List<Component>();
			foreach (var g in objects) if (g.Live) l.AddRange(g.comps);
			return l;
		}

		internal static MethodInfo Method(Type t, string name, int argc)
		{
			if (methods.TryGetValue((t, name, argc), out var m)) return m;
			for (var b = t; m == null && b != null && b != typeof(Object); b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
			return methods[(t, name, argc)] = m;
		}

		// Like Unity, an exception in a message is logged and the frame goes on.
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static void Call(Component c, string message)
		{
			var m = Method(c.GetType(), message, 0);
			if (m != null) Invoke(c, m, null);
		}

		// --- activation -------------------------------------------------------------------------------------------

		internal static void Activate(Component c)
		{
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (!c.enabledCalled && c.Running) { c.enabledCalled = true; Call(c, "OnEnable"); }
		}

		internal static void Deactivate(Component c)
		{
			if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
		}

		// Brings the callbacks of g and its descendants in line with their state (Awake/OnEnable or OnDisable).
		internal static void Refresh(GameObject g)
		{
			foreach (var c in g.comps.ToArray())
				if (!c.destroyed)
				{
					if (g.Live) Activate(c);
					else Deactivate(c);
				}
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void SetScene(GameObject g, bool inScene)
		{
			g.inScene = inScene;
			foreach (var t in g.transform.children) SetScene(t.gameObject, inScene);
		}

		// --- Destroy ------------------------------------------------------------------------------------------------

		internal static void Destroy(Object o, float t)
		{
			if (o == null || o is Transform) return;
			if (t > 0) { doomed.Add((o, Time.t + t)); return; }
			Mark(o);
			doomed.Add((o, 0));
		}

		internal static void DestroyImmediate(Object o)
		{
			if (o == null || o is Transform) return;
			Mark(o);
			Kill(o);
		}

		static void Mark(Object o)
		{
			o.destroyed = true;
			if (!(o is GameObject g)) return;
			foreach (var c in g.comps) c.destroyed = true;
			foreach (var t in g.transform.children) Mark(t.gameObject);
		}

		static void Kill(Object o)
		{
			if (o is GameObject g)
			{
				foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
				foreach (var c in g.comps.ToArray()) Kill(c);
				g.transform.Link(null);
				objects.Remove(g);
			}
			else if (o is Component c)
			{
				Deactivate(c);
				if (c.awoken) { c.awoken = false; Call(c, "OnDestroy"); }
				c.go.comps.Remove(c);
				if (c is MonoBehaviour mb) StopCoroutines(co => ReferenceEquals(co.owner, mb));
			}
		}

		// --- Instantiate --------------------------------------------------------------------------------------------

		// Clones the whole hierarchy of a GameObject, remapping references inside it, then puts the clone in the scene:
		// Awake and OnEnable run here, Start before its first Update.
		internal static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
			root.name = src.name + "(Clone)";
			Transform t = root.transform;
			t.localPosition = src.transform.position;
			t.localRotation = src.transform.localRotation;
			SetScene(root, true);
			Refresh(root);
			return root;
		}

		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name, false) { tag = s.tag, active = s.active };
			map[s] = g;
			map[s.transform] = g.transform;
			foreach (var c in s.comps)
				if (!c.destroyed && !(c is Transform)) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (var ch in s.transform.children)
				if (!ch.destroyed) CloneTree(ch.gameObject, map).transform.Link(g.transform);
			return g;
		}

		// Copies what Unity would serialize: public (or [SerializeField]) fields of game classes and all engine fields,
		// of value, string, Object, array or List<T> type (arrays and lists are new ones). Other reference fields keep
		// the value the constructor gave them.
		static void CopyFields(Component src, object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!f.IsPublic && t.Assembly != typeof(Object).Assembly && !f.IsDefined(typeof(SerializeField))) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(src);
					if (ft.IsArray && v is Array a)
					{
						var n = Array.CreateInstance(ft.GetElementType(), a.Length);
						for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
						v = n;
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && v is IList l)
					{
						var n = (IList)Activator.CreateInstance(ft);
						foreach (var e in l) n.Add(Remap(e, map));
						v = n;
					}
					else if (!ft.IsValueType && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft)) continue;
					else v = Remap(v, map);
					f.SetValue(dst, v);
				}
		}

		static object Remap(object v, Dictionary<Object, Object> map) => v is Object o && map.TryGetValue(o, out var c) ? c : v;

		// --- coroutines ---------------------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (var co in coroutines) if (which(co)) co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		// Runs the coroutine to its next yield: null waits a frame, WaitForSeconds scaled time.
		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			co.wakeAt = 0;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception x) { Debug.LogException(x); more = false; }
			if (more)
			{
				if (co.routine.Current is WaitForSeconds w) co.wakeAt = Time.t + w.seconds;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		static void StepCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.gameObject.Live) { co.done = true; coroutines.Remove(co); continue; }
				if (co.frame == Time.frameCount || Time.t < co.wakeAt) continue;
				Step(co);
			}
		}

		// --- pointer ------------------------------------------------------------------------------------------------

		// Active enabled colliders whose 2D bounds contain p, closest to the camera (lowest z) first, ties: last created.
		internal static List<Collider2D> Hits(Vector2 p)
		{
			var l = new List<Collider2D>();
			foreach (var g in objects)
				if (g.Live)
					foreach (var c in g.comps)
						if (c is Collider2D k && k.Running && k.OverlapPoint(p)) l.Add(k);
			return l.OrderBy(k => k.transform.position.z).ThenByDescending(k => k.id).ToList();
		}

		// OnMouseDown on press, OnMouseDrag while held, OnMouseUpAsButton (still over it) and OnMouseUp on release,
		// all to the top collider under the pointer at press time.
		static void MouseMessages()
		{
			bool held = Input.mouseButtonHeld, was = Input.prevHeld;
			if (!held && !was) return;
			Camera cam = Camera.main;
			var hits = cam == null ? new List<Collider2D>() : Hits(cam.ScreenToWorldPoint(Input.mousePosition));
			Collider2D hit = hits.Count > 0 ? hits[0] : null;
			if (held && !was)
			{
				pressed = hit;
				if (hit != null) hit.gameObject.Send("OnMouseDown", null);
			}
			else if (!held)
			{
				if (pressed != null)
				{
					if (hit == pressed) pressed.gameObject.Send("OnMouseUpAsButton", null);
					pressed.gameObject.Send("OnMouseUp", null);
				}
				pressed = null;
			}
			else if (pressed != null) pressed.gameObject.Send("OnMouseDrag", null);
		}
	}
}
