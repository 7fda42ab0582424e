// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): the object model,
// Object, GameObject, Component, Behaviour, MonoBehaviour, and the small attribute and yield types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int counter;
		internal int id = ++counter;
		internal bool destroyed;
		string _name = "";

		public virtual string name { get => _name; set => _name = value; }

		// Unity's fake null: a destroyed object equals null (two live or two distinct objects compare by reference).
		public static bool operator ==(Object a, Object b)
		{
			if (a is null) return b is null || b.destroyed;
			if (b is null) return a.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is null ? destroyed : o is Object x && this == x;
		public override int GetHashCode() => id;
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyImmediate(obj);
		/// <summary>
		/// Does nothing in this stub, whereas Unity keeps the object alive when a new scene is
		/// loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static GameObject Instantiate(GameObject original) => Engine.Clone(original);

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var l = new List<T>();
			foreach (var g in Engine.objects)
				if (g.Live)
				{
					if (g is T x) l.Add(x);
					foreach (var c in g.comps) if (!c.destroyed && c is T t) l.Add(t);
				}
			return l.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, inScene;

		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			inScene = scene;
			// Every object gets a RectTransform here, whereas Unity's new GameObject gets a plain
			// Transform.
			transform = (Transform)Attach(new RectTransform());
			Engine.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parentRef is null || transform.parentRef.gameObject.activeInHierarchy);
		// In the scene, not destroyed and active: what lifecycle, Find and the pointer look at.
		internal bool Live => inScene && !destroyed && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = Attach((Component)Activator.CreateInstance(type, true));
			if (Live) Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps) if (!c.destroyed && c is T t) return t;
			return default;
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in comps) if (!c.destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}
		// Includes the object itself; inactive objects and their children are skipped.
		public T[] GetComponentsInChildren<T>()
		{
			var l = new List<T>();
			Collect(l);
			return l.ToArray();
		}
		void Collect<T>(List<T> l)
		{
			if (destroyed || !activeInHierarchy) return;
			foreach (var c in comps) if (!c.destroyed && c is T t) l.Add(t);
			foreach (var ch in transform.children) ch.gameObject.Collect(l);
		}

		/// <summary>
		/// Matches the whole name only, whereas Unity's Find also takes a path with '/' separators
		/// and walks the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (var g in Engine.objects) if (g.name == name && g.Live) return g;
			return null;
		}

		// Calls the method (any access level) on every component of an active object.
		public void SendMessage(string methodName, object value = null)
		{
			if (!Send(methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		internal bool Send(string methodName, object value)
		{
			if (!Live) return false;
			bool any = false;
			foreach (var c in comps.ToArray())
			{
				if (c.destroyed) continue;
				var t = c.GetType();
				var m = (value != null ? Engine.Method(t, methodName, 1) : null) ?? Engine.Method(t, methodName, 0) ?? Engine.Method(t, methodName, 1);
				if (m == null) continue;
				any = true;
				Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return any;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, enabledCalled;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go?.name; set => go.name = value; }
		// Active and enabled in the scene: gets Start, Update and the rest.
		internal bool Running => !destroyed && go.Live && (!(this is Behaviour b) || b.enabled);

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go is null || destroyed) return;
				if (!value) Engine.Deactivate(this);
				else if (go.Live) Engine.Activate(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.Method(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
		}
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double wakeAt;
		internal int frame;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
