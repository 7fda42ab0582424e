// The host: builds the scene the editor would hold, registers the prefabs, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
	public const float FrameTime = 1f / 30f;
	static readonly Assembly GameAssembly = typeof(HUD).Assembly;

	// GameObject fields the code reads through GetComponent<T>() get T on their child.
	static readonly Dictionary<string, Type> ChildComponents = new Dictionary<string, Type> {
		{ "HUD.shearMenu", typeof(ShearMenu) }, { "HUD.barnMenu", typeof(BarnMenu) }, { "HUD.bathMenu", typeof(BathMenu) },
		{ "HUD.toolShedMenu", typeof(ToolsMenu) }, { "HUD.warehouseMenu", typeof(WarehouseMenu) },
		{ "HUD.loveHutMenu", typeof(NurseryMenu) }, { "FairMenu.bestInShowView", typeof(BestInShow) } };
	// Shown later by the code, so they start inactive (as do game types named *Menu or with a public Show…/Init…/Dismiss).
	static readonly HashSet<string> Hidden = new HashSet<string> { "buildPanel", "commandPanel", "foodBar", "giftAlert",
		"questAlert", "questAlertGlow", "arrowScreenSpace", "messageView", "bestInShowView", "sheepPickerView", "sheepPicker" };
	// Runtime state the code fills itself (as are "_…" fields and entity references).
	static readonly HashSet<string> Skip = new HashSet<string> { "arrowWorldSpace", "selected" };
	// What a "…Prefab" field's prefab carries ("Owner.field", then "field"; else the game type named like the field).
	// Entity prefabs also get SpriteRenderer + BoxCollider2D + Animator.
	static readonly Dictionary<string, Type[]> PrefabComponents = new Dictionary<string, Type[]> {
		{ "jobItemPrefab", new[] { typeof(JobItemCell) } }, { "inventoryItemPrefab", new[] { typeof(InventoryItem) } },
		{ "PostOfficeMenu.itemPrefab", new[] { typeof(StoreItemCell) } }, { "dogCellPrefab", new[] { typeof(DogItemCell) } },
		{ "playerFramePrefab", new[] { typeof(BestInShowPlayerFrame) } }, { "orderItemPrefab", new[] { typeof(OrderItem) } },
		{ "messagePrefab", new[] { typeof(Text), typeof(DisplayMessage) } },
		{ "arrowPrefab", new[] { typeof(SpriteRenderer), typeof(Animator) } },
		{ "cloudPrefab", new[] { typeof(SpriteRenderer), typeof(Cloud) } },
		{ "birdPrefab", new[] { typeof(SpriteRenderer), typeof(Animator), typeof(Bird) } },
		{ "gunshotPrefab", new[] { typeof(SpriteRenderer), typeof(EffectLifetime) } },
		{ "waterPrefab", new[] { typeof(SpriteRenderer), typeof(EffectLifetime) } },
		{ "sheepPrefab", new[] { typeof(Sheep) } }, { "dogPrefab", new[] { typeof(Dog) } }, { "Game.itemPrefab", new[] { typeof(Item) } },
		{ "decorationPrefab", new[] { typeof(Decoration) } }, { "buildingPrefab", new Type[0] } };
	static readonly (string, Type[])[] Roots = {
		("Main Camera", new[] { typeof(Camera), typeof(CameraMovement) }), ("EventSystem", new[] { typeof(EventSystem) }),
		("GameManager", new[] { typeof(GameManager), typeof(NetworkManager), typeof(QuestManager), typeof(TownInfo), typeof(DebugSettings) }),
		("PlayerInfo", new[] { typeof(PlayerInfo) }), ("Game", new[] { typeof(Game), typeof(Grass) }), ("HUD", new[] { typeof(HUD) }),
		("Weather", new[] { typeof(Weather) }), ("AudioManager", new[] { typeof(AudioManager) }),
		("MusicController", new[] { typeof(MusicController) }), ("AppLovinHelper", new[] { typeof(AppLovinHelper) }),
		("FacebookHelper", new[] { typeof(FacebookHelper) }), ("GooglePlayHelper", new[] { typeof(GooglePlayHelper) }) };

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static readonly List<Component> rootComponents = new List<Component>();
	static readonly List<Animator> alerts = new List<Animator>();

	/// <summary>Builds the scene (dropping a previous one) and runs a few frames: the game starts.</summary>
	public static void Start()
	{
		foreach (GameObject r in Engine.RootObjects()) r.SetActive(false);
		Engine.Reset();
		prefabs.Clear(); rootComponents.Clear(); alerts.Clear();
		Resources.RegisterPrefab("Prefabs/Wolf", MakePrefab("Wolf", new[] { typeof(Wolf) }));
		var roots = new List<GameObject>();
		foreach (var (name, types) in Roots) {
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (Type t in types) rootComponents.Add(go.AddComponent(t));
			roots.Add(go);
		}
		roots[0].tag = "MainCamera";
		roots[0].transform.position = new Vector3(1024, 1024, -10);
		foreach (Component c in rootComponents.ToList()) Fill(c, false, new List<Component>());
		foreach (GameObject go in roots) go.SetActive(true);
		// The language buttons of the settings screen.
		var languages = new GameObject("Languages");
		foreach (string language in new[] { "English", "Spanish" }) {
			var button = new GameObject(language);
			button.transform.SetParent(languages.transform);
			button.AddComponent<I2.Loc.SetLanguage>()._Language = language;
		}
		Frames(10);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.RunFrame(FrameTime);
	}

	// ---- the inspector, filled like the editor would ----

	static bool IsGame(Type t) { return t != null && t.Assembly == GameAssembly; }

	static bool StartsHidden(string field, Type t)
	{
		return Hidden.Contains(field) || IsGame(t) && (t.Name.EndsWith("Menu") || t.GetMethods().Any(m => IsGame(m.DeclaringType)
			&& (m.Name.StartsWith("Show") || m.Name.StartsWith("Init") || m.Name == "Dismiss")));
	}

	// Every null public field of an engine or game object type gets a value; path guards depth and cycles.
	static void Fill(Component owner, bool asset, List<Component> path)
	{
		if (!IsGame(owner.GetType()) || path.Count >= 4) return;
		path = new List<Component>(path) { owner };
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
				.OrderBy(f => f.FieldType == typeof(GameObject) ? 0 : 1)) {
			Type t = f.FieldType, e = t.IsArray ? t.GetElementType()
				: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (f.Name.StartsWith("_") || Skip.Contains(f.Name) || f.IsInitOnly || f.GetValue(owner) != null
				|| !typeof(UnityEngine.Object).IsAssignableFrom(e ?? t) || typeof(GameEntity).IsAssignableFrom(e ?? t)) continue;
			if (e == null) { f.SetValue(owner, Make(owner, f.Name, t, asset, path)); continue; }
			Array a = Array.CreateInstance(e, 3);
			for (int i = 0; i < 3; i++) a.SetValue(Make(owner, f.Name + (i + 1), e, asset, path), i);
			f.SetValue(owner, t.IsArray ? a : Activator.CreateInstance(t, a));
		}
	}

	static object Make(Component owner, string name, Type t, bool asset, List<Component> path)
	{
		if (t == typeof(GameObject) && name.EndsWith("Prefab")) return Prefab(owner.GetType(), name);
		if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) return Resources.Load(name, t);
		if (t != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(t)) {
			// The same object, an owner up the path or a root component of that type before a new child.
			Component near = owner.GetComponent(t) ?? path.FirstOrDefault(t.IsInstanceOfType) ?? (asset ? null : rootComponents.FirstOrDefault(t.IsInstanceOfType));
			if (near != null && near != owner) return near;
		}
		Type extra;
		ChildComponents.TryGetValue(owner.GetType().Name + "." + name, out extra);
		// The dialog's label lives inside the dialog, as in the editor's hierarchy.
		Transform parent = name == "messageLabel" ? owner.transform.Find("messageView") ?? owner.transform : owner.transform;
		GameObject go = asset ? Engine.CreatePrefab(name) : new GameObject(name);
		go.transform.SetParent(parent);
		if (StartsHidden(name, t == typeof(GameObject) ? extra : t)) go.SetActive(false);
		if (t == typeof(GameObject)) go.AddComponent<SpriteRenderer>();
		Component comp = t == typeof(GameObject) ? null : go.GetComponent(t) ?? go.AddComponent(t);
		if (extra != null) Fill(go.AddComponent(extra), asset, path);
		// A flash animator is switched on by the code only while a tutorial step points at it.
		if (comp is Animator anim) { anim.SetBool("isHidden", name != "startButton"); anim.enabled = name != "flashAnimator"; if (!asset) alerts.Add(anim); }
		if (comp is Button) go.AddComponent<Image>();
		if (comp is AudioSource src) src.clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;
		if (comp != null) Fill(comp, asset, path);
		return t == typeof(GameObject) ? go : (object)comp;
	}

	// One prefab per (components, field), shared by the fields that name the same kind.
	static GameObject Prefab(Type owner, string field)
	{
		Type[] types;
		string kind = char.ToUpper(field[0]) + field.Substring(1, field.Length - 7);
		if (!PrefabComponents.TryGetValue(owner.Name + "." + field, out types) && !PrefabComponents.TryGetValue(field, out types)) {
			Type t = GameAssembly.GetType(kind);
			types = t != null && typeof(Component).IsAssignableFrom(t) ? new[] { t } : new[] { typeof(SpriteRenderer) };
		}
		string key = field + ":" + string.Join(",", types.Select(t => t.Name));
		GameObject go;
		if (!prefabs.TryGetValue(key, out go)) prefabs[key] = go = MakePrefab(kind, types);
		return go;
	}

	static GameObject MakePrefab(string name, Type[] types)
	{
		GameObject go = Engine.CreatePrefab(name);
		if (name == "Building" || types.Any(typeof(GameEntity).IsAssignableFrom)) {
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<BoxCollider2D>().size = name == "Building" ? new Vector2(96, 96) : new Vector2(48, 48);
			go.AddComponent<Animator>();
		}
		foreach (Component c in types.Select(go.AddComponent).ToList()) Fill(c, true, new List<Component>());
		return go;
	}

	// ---- scene queries ----

	/// <summary>Active scene objects, depth first in hierarchy order.</summary>
	public static IEnumerable<GameObject> All()
	{
		var stack = new Stack<Transform>(Engine.RootObjects().Select(g => g.transform).Reverse());
		while (stack.Count > 0) {
			Transform t = stack.Pop();
			if (!t.gameObject.activeInHierarchy) continue;
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
		}
	}

	/// <summary>The Nth (1-based) active scene object named "NAME" or "NAME#N"; null when none.</summary>
	public static GameObject Find(string nameN)
	{
		int n = 1, hash = nameN.LastIndexOf('#');
		if (hash > 0 && int.TryParse(nameN.Substring(hash + 1), out n)) nameN = nameN.Substring(0, hash);
		return All().Where(g => g.name == nameN).Skip(n - 1).FirstOrDefault();
	}

	static bool IsMenu(Component c)
	{
		Type t = c.GetType();
		return IsGame(t) && (t.Name.EndsWith("Menu") || typeof(BuildingMenu).IsAssignableFrom(t)
			|| new[] { "SheepDetail", "DogDetail", "TutorialPrompt", "LevelUpAlert" }.Contains(t.Name));
	}

	// ---- commands ----

	static void Finger(Vector2 p, Vector2 delta, TouchPhase phase, bool held)
	{
		Input.mousePosition = new Vector3(p.x, p.y, 0);
		Input.mouseButtonHeld = held;
		Input.SetTouches(new Touch { position = p, deltaPosition = delta, phase = phase, fingerId = 0 });
		Engine.RunFrame(FrameTime);
	}

	public static void Tap(float x, float y)
	{
		Finger(new Vector2(x, y), Vector2.zero, TouchPhase.Began, true);
		Finger(new Vector2(x, y), Vector2.zero, TouchPhase.Ended, false);
		Input.SetTouches();
	}

	public static void Drag(float x1, float y1, float x2, float y2)
	{
		var step = new Vector2((x2 - x1) / 10, (y2 - y1) / 10);
		Finger(new Vector2(x1, y1), Vector2.zero, TouchPhase.Began, true);
		for (int i = 1; i <= 10; i++) Finger(new Vector2(x1 + step.x * i, y1 + step.y * i), step, TouchPhase.Moved, true);
		// HUD.Update ends a sheep or dog drag only on a still release (under one pixel this frame and the last),
		// so the finger rests a frame before it lifts.
		Finger(new Vector2(x2, y2), Vector2.zero, TouchPhase.Stationary, true);
		Finger(new Vector2(x2, y2), Vector2.zero, TouchPhase.Ended, false);
		Input.SetTouches();
	}

	static void Press(GameObject go, string method, string arg)
	{
		foreach (Component c in go.GetComponents<Component>()) {
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.Name == method
				&& x.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.IsOptional) && (arg == null || x.GetParameters().Length > 0))
				.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Select(p => p.DefaultValue).ToArray();
			if (arg != null) args[0] = Arg(arg, ps[0].ParameterType);
			object r = m.Invoke(c, args);
			if (m.ReturnType != typeof(void)) Console.WriteLine("-> " + r);
			return;
		}
		Console.WriteLine("error: no method " + method + " on " + go.name);
	}

	// An int when it parses, else the string; converted to the parameter's type (objects are looked up by name).
	static object Arg(string arg, Type t)
	{
		int i;
		if (t == typeof(GameObject)) return Find(arg);
		if (typeof(Component).IsAssignableFrom(t)) return Find(arg)?.GetComponent(t);
		if (t.IsEnum) return Enum.Parse(t, arg);
		if (t == typeof(string) || t == typeof(object)) return t == typeof(object) && int.TryParse(arg, out i) ? (object)i : arg;
		return Convert.ChangeType(arg, t, CultureInfo.InvariantCulture);
	}

	// What a person sees of a widget: its text, a bar's fill, a picture, a greyed-out button.
	static string Shown(Component c)
	{
		if (c is Text x) return x.text.Replace("\n", "\\n");
		if (c is Slider s) return Mathf.RoundToInt(s.value * 100) + "%";
		if (c is Image i && i.sprite != null) return "[" + i.sprite.name + "]";
		return c is Button b && !b.interactable ? "(disabled)" : null;
	}

	static void PrintScreen()
	{
		foreach (var g in All().SelectMany(go => go.GetComponents<Component>()).Select(c => (c, s: Shown(c))).Where(x => !string.IsNullOrEmpty(x.s))
				.GroupBy(x => { Transform t = x.c.transform; while (t.parent != null) t = t.parent; return t.name; })) {
			Console.WriteLine("[" + g.Key + "]");
			foreach (var (c, s) in g) {
				string p = c.name;
				for (Transform t = c.transform.parent; t != null && t.parent != null; t = t.parent) p = t.name + "/" + p;
				Console.WriteLine("  " + p + ": " + s);
			}
		}
		var menus = All().Where(go => new[] { "messageView", "commandPanel", "foodBar", "buildPanel" }.Contains(go.name) || go.GetComponents<Component>().Any(IsMenu)).Select(go => go.name);
		Console.WriteLine("menus: " + string.Join(", ", menus));
		var shown = alerts.Where(a => a != null && a.gameObject.activeInHierarchy && !a.GetBool("isHidden")).Select(a => a.gameObject.name);
		Console.WriteLine("alerts: " + string.Join(", ", shown));
	}

	static void Objects()
	{
		var count = new Dictionary<string, int>();
		foreach (GameObject go in All()) {
			int n;
			count[go.name] = n = (count.TryGetValue(go.name, out n) ? n : 0) + 1;
			GameEntity e = go.GetComponent<GameEntity>();
			if (e == null) continue;
			Vector3 p = go.transform.position, s = Camera.main.WorldToScreenPoint(p);
			Console.WriteLine($"{go.name}#{n} {e.GetType().Name} {e.type} typeID={e.typeID} world=({p.x:0},{p.y:0}) screen=({s.x:0},{s.y:0})");
		}
	}

	/// <summary>Runs one command line and then 3 frames; returns everything printed meanwhile (it is printed too).</summary>
	public static string Run(string line)
	{
		TextWriter old = Console.Out;
		var tee = new Tee(old);
		Console.SetOut(tee);
		try {
			string[] a = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Cast<Match>()
				.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
			Func<int, float> F = i => float.Parse(a[i], CultureInfo.InvariantCulture);
			GameObject go = a.Length > 1 && (a[0] == "tapon" || a[0] == "press") ? Find(a[1]) : null;
			if (a.Length == 0) return "";
			else if (a[0] == "quit") { Engine.Pause(); Console.WriteLine("bye"); return tee.ToString(); }
			else if (a[0] == "wait") Frames(Mathf.RoundToInt(F(1) / FrameTime));
			else if (a[0] == "tap") Tap(F(1), F(2));
			else if (a[0] == "drag") Drag(F(1), F(2), F(3), F(4));
			else if (a[0] == "screen") PrintScreen();
			else if (a[0] == "objects") Objects();
			else if (a[0] != "tapon" && a[0] != "press") Console.WriteLine("error: unknown command " + a[0]);
			else if (go == null) Console.WriteLine("error: no active object " + a[1]);
			else if (a[0] == "press") Press(go, a[2], a.Length > 3 ? a[3] : null);
			else { Vector3 s = Camera.main.WorldToScreenPoint(go.transform.position); Tap(s.x, s.y); }
			Frames(3);
		} catch (Exception ex) {
			if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			Console.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
		} finally {
			Console.SetOut(old);
		}
		return tee.ToString();
	}

	// Echoes to the real output and keeps a copy (so Debug.Log lines are both printed and returned).
	class Tee : StringWriter
	{
		readonly TextWriter to;
		public Tee(TextWriter to) { this.to = to; }
		public override void Write(char c) { base.Write(c); to.Write(c); }
		public override void Write(string s) { base.Write(s); to.Write(s); }
		public override void Write(char[] b, int i, int n) { base.Write(b, i, n); to.Write(b, i, n); }
	}

	public static void Main()
	{
		Console.WriteLine("Farm host. Commands: wait SECONDS | tap X Y | tapon NAME[#N] | drag X1 Y1 X2 Y2 | "
			+ "press NAME[#N] METHOD [ARG] | screen | objects | quit");
		Start();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Run(line);
		Run("quit");
	}
}
