// The host's part of Unity for the main scene: its objects (every one has a RectTransform in the stand-in), prefabs,
// serialized fields and button bindings, built from the game's classes
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Build empties the host, rolls the game's static fields back to their first snapshot and makes
/// the whole scene while Host.Loading is set, so no Awake runs before objects and fields are in
/// place. Each object made outside a template is recorded by name as it is made, and later steps
/// depend on that map: Get and Bind find objects through it, and a reflection pass copies matching
/// objects into UIController's public and [SerializeField] fields. Templates stay outside the scene
/// and are registered as prefabs by path. EndLoading runs last, after the button bindings and touch
/// handlers exist.
/// </summary>
public static class Scene
{
	public static GameObject Canvas, ListMenu;
	public static GameObject[] Slots;             // main_menu's 64 ItemController slots, in order
	public static Action TouchDown, TouchUp;      // the full-screen touch area's pointer down / up

	static Dictionary<string, GameObject> named;  // scene objects by name (first one wins)
	/// <summary>
	/// Holds the template roots and every object made below them, so children of prefabs such as an
	/// entry's "coin" or "gauge" never enter the name map and never shadow scene objects.
	/// </summary>
	static HashSet<GameObject> templates;
	static List<(FieldInfo f, object v)> statics;
	/// <summary>
	/// Has no Instance or Static flag, so each use adds one; GetFields with this value alone would
	/// return no fields.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic;

	public static void Build()
	{
		// Reset has to come first: GameObject's constructor appends to the scene list that Reset
		// empties, and Reset also drops the previous build's prefabs.
		Host.Reset();
		RestoreStatics();
		named = new Dictionary<string, GameObject>();
		templates = new HashSet<GameObject>();
		// With Loading set, adding a behaviour does not wake it, so UIController's Awake cannot
		// run before the reflection pass below has filled its fields.
		Host.Loading = true;

		GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(ScreenOverlay), typeof(CameraController));
		cam.tag = "MainCamera";
		GameObject cloud = Make("cloud", cam, typeof(SpriteRenderer));
		GameObject back = Make("back", cam, typeof(SpriteRenderer));
		Make("MapBase", null);
		Make("Effect", null, typeof(EffectRoot));

		GameObject player = Make("Player", null, typeof(PlayerController), typeof(TrailRenderer));
		player.tag = "Player";
		player.transform.localScale = new Vector3(3, 3, 3);
		foreach (string n in new[] { "head", "body", "weapon" }) Make(n, player, typeof(SpriteRenderer));
		player.GetComponent<PlayerController>().WeaponRoot = Get<SpriteRenderer>("weapon");
		cam.GetComponent<CameraController>().cloud = cloud;

		// Canvas: the UIController's objects, named as its serialized fields
		Canvas = Make("Canvas", null, typeof(UIController));
		UIController ui = Canvas.GetComponent<UIController>();
		Make("ClickArea", Canvas, typeof(Image));
		Make("backLine0", Canvas, typeof(Image));
		Make("backLine1", Canvas, typeof(Image));
		GameObject up = Make("menu_UP", Canvas);
		foreach (string n in new[] { "zoom_button", "sub_menu_base", "volume", "zoom" }) Btn(n, up);
		foreach (string n in new[] { "Stamina_Text", "coinText", "gemText" }) Make(n, up, typeof(Text));
		foreach (string n in new[] { "HP_Bar_Back", "HP_Bar", "SP_Bar" }) Make(n, up, typeof(Slider));
		Make("HP_Bar_Back_image", Get("HP_Bar_Back"), typeof(Image));
		GameObject down = Make("menu_DOWN", Canvas);
		foreach (string n in new[] { "sword", "armor", "helm" }) Item("item_" + n, Btn(n + "_button", down));
		GameObject etc = Make("menu_base_move", Canvas);
		etc.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);    // top left: the game slides it to x 410
		etc.GetComponent<RectTransform>().anchoredPosition = new Vector2(410, 500);    // where the game rests it when closed
		foreach (string n in new[] { "sub_menu_item", "sub_menu_soul", "sub_menu_option" }) Btn(n, etc).SetActive(false);
		// top centre: the game slides it to x -78 (all three buttons on screen), -396 (the inn button only), -600 (none), y -655
		GameObject town = Make("town_base", Canvas);
		town.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
		string[] tb = { "shop_button", "talk_button", "inn_button" };
		// Centres the three buttons 160 apart: i = 0, 1, 2 give x = -160, 0 and 160.
		for (int i = 0; i < tb.Length; i++) Btn(tb[i], town).GetComponent<RectTransform>().anchoredPosition = new Vector2(160 * i - 160, 0);
		town.SetActive(false);
		GameObject menu = Make("main_menu", Canvas);
		Slots = new GameObject[64];
		// Names run item00 to item63, and Slots[i] holds the object named with i, which the click
		// bindings below rely on.
		for (int i = 0; i < Slots.Length; i++) Slots[i] = Item("item" + i.ToString("00"), menu);
		GameObject listBase = Make("list_base", Canvas);
		ListMenu = Make("list_menu", listBase);
		listBase.SetActive(false);
		foreach (string n in new[] { "status_message", "menu_back", "event_back", "face_image" })
			Make(n, Canvas, n == "status_message" ? typeof(Text) : typeof(Image)).SetActive(false);
		GameObject mes = Make("meswindow", Canvas, typeof(Image));
		Make("message", mes, typeof(Text));
		Item("item_mess", mes).SetActive(false);
		foreach (string n in new[] { "YES_button", "NO_button" }) Btn(n, mes).SetActive(false);
		mes.SetActive(false);
		foreach (string n in new[] { "Left_button", "Right_button" }) Btn(n, Canvas).SetActive(false);
		Make("banner_message", Canvas, typeof(Text));

		// A field whose name matches no recorded object keeps its value; a GameObject field gets
		// the object itself, any other field the object's first component of the field's type, or
		// null if it has none, e.g. a Text field named coinText receives coinText's Text.
		foreach (FieldInfo f in typeof(UIController).GetFields(All | BindingFlags.Instance))
			if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && named.TryGetValue(f.Name, out GameObject g))
				f.SetValue(ui, f.FieldType == typeof(GameObject) ? g : g.GetComponent(f.FieldType));
		ui.window_sprites = Sprites(4);
		ui.ui_sprites = Sprites(13);
		ui.material_hutuu = new Material(Shader.Find("Sprites/Default"));
		ui.material_kasan = new Material(Shader.Find("Sprites/Default"));

		// the list entry prefab held in UIController.ListPrefab
		GameObject list = Template("ListPrefab", typeof(Image), typeof(Button), typeof(ListController));
		Make("coin", list, typeof(Image));
		Make("Text1", list, typeof(Text));
		Make("Text2", list, typeof(Text));
		Item("item_list", list);
		// Set finds the field by name, non-public ones included, and fails with a
		// NullReferenceException if UIController has no field of that name.
		Set(ui, "ListPrefab", list);

		// prefabs loaded through Resources
		GameObject block = Template("Block00", typeof(SpriteRenderer), typeof(BlockController));
		block.transform.localScale = new Vector3(20.2f, 20.2f, 1);   // BlockController.Reset's scale
		block.SetActive(false);
		GameObject eff = Template("EffDot", typeof(SpriteRenderer), typeof(EffectController));
		eff.transform.localScale = new Vector3(20, 20, 1);           // EffectController.Reset's scale
		GameObject shadow = Template("mon_Shadow", typeof(SpriteRenderer));
		GameObject mon = Template("mon0", typeof(SpriteRenderer), typeof(BlockRoot));
		// Instantiate re-points a reference into the copied hierarchy at the clone's matching
		// component, so each clone draws with its own renderer.
		block.GetComponent<BlockController>().mySpriteRenderer = block.GetComponent<SpriteRenderer>();
		eff.GetComponent<EffectController>().mySpriteRenderer = eff.GetComponent<SpriteRenderer>();
		Host.RegisterPrefab("Prefabs/Block00", block);
		Host.RegisterPrefab("Prefabs/EffDot", eff);
		Host.RegisterPrefab("Enemys/mon_Shadow", shadow);
		Host.RegisterPrefab("Enemys/mon0", mon);
		for (int i = 0; i < 2; i++)
		{
			GameObject map = Template("Map0" + i, typeof(SpriteRenderer), typeof(MapController));
			map.transform.localScale = new Vector3(2, 2, 1);
			MapController mc = map.GetComponent<MapController>();
			mc.layer = i;
			mc.mySpriteRenderer = map.GetComponent<SpriteRenderer>();
			Host.RegisterPrefab("Prefabs/Map0" + i, map);
		}

		// the root last: its Awakes (EventRoot, then Data) find every other object in place
		GameObject root = Make("GameRoot", null, typeof(EventRoot), typeof(TMXLoader), typeof(Data));
		EventRoot ev = root.GetComponent<EventRoot>();
		ev.Battle_BackBmp = back;
		ev.mySpriteRenderer = back.GetComponent<SpriteRenderer>();

		// button bindings
		Bind("shop_button", ui.ShopButton);
		Bind("talk_button", ui.TalKButton);
		Bind("inn_button", ui.InnButton);
		Bind("zoom_button", ui.ZoomCamera);
		Bind("sword_button", () => ui.ButtonEquip(0));
		Bind("armor_button", () => ui.ButtonEquip(1));
		Bind("helm_button", () => ui.ButtonEquip(2));
		Bind("sub_menu_base", ui.SubMenuButton);
		Bind("sub_menu_item", () => ui.ButtonEquip(3));
		Bind("sub_menu_soul", () => ui.ButtonEquip(4));
		Bind("sub_menu_option", () => ui.ButtonEquip(5));
		Bind("YES_button", ui.ButtonYES);
		Bind("NO_button", ui.ButtonNO);
		Bind("Left_button", () => ui.btn_LR(0));
		Bind("Right_button", () => ui.btn_LR(1));
		Bind("volume", ui.btn_volume);
		Bind("zoom", ui.btn_zoom);
		for (int i = 0; i < Slots.Length; i++)
		{
			// The copy gives each listener its own index; capturing i directly would share one
			// variable, and every slot would report 64 once the loop ends.
			int k = i;
			Slots[i].GetComponent<Button>().onClick.AddListener(() => ui.OnClickItem(k));
		}
		PlayerController pc = player.GetComponent<PlayerController>();
		GameObject area = Get("ClickArea");
		TouchDown = () => { if (area.activeInHierarchy) pc.ClickAreaDown(); };
		TouchUp = () => { if (area.activeInHierarchy) pc.ClickAreaUp(); };

		// Awake then OnEnable run for each active scene behaviour in the order it was added;
		// objects left inactive above wake only when first activated.
		Host.EndLoading();
	}

	/// <summary>
	/// A root object always enters the name map; a child enters the template set instead when its
	/// parent belongs to a template, and SetParent with false keeps the child's local position,
	/// rotation and scale as made.
	/// </summary>
	static GameObject Make(string name, GameObject parent, params Type[] comps)
	{
		GameObject g = new GameObject(name, comps);
		if (parent == null) { named.TryAdd(name, g); return g; }
		g.transform.SetParent(parent.transform, false);
		if (templates.Contains(parent)) templates.Add(g);
		else named.TryAdd(name, g);
		return g;
	}

	static GameObject Btn(string name, GameObject parent) => Make(name, parent, typeof(Image), typeof(Button));

	// an item icon: ItemController on a button with its gauge and icon images
	static GameObject Item(string name, GameObject parent)
	{
		GameObject g = Make(name, parent, typeof(Image), typeof(Button), typeof(ItemController));
		Make("gauge", g, typeof(Image));
		Make("icon", g, typeof(Image));
		return g;
	}

	static GameObject Template(string name, params Type[] comps)
	{
		GameObject g = Host.Template(name);
		foreach (Type t in comps) g.AddComponent(t);
		templates.Add(g);
		return g;
	}

	static GameObject Get(string name) => named[name];
	static T Get<T>(string name) where T : Component => named[name].GetComponent<T>();
	static void Bind(string name, UnityEngine.Events.UnityAction a) => Get<Button>(name).onClick.AddListener(a);
	static void Set(object o, string field, object v) => o.GetType().GetField(field, All | BindingFlags.Instance).SetValue(o, v);

	static Sprite[] Sprites(int n) =>
		Enumerable.Range(0, n).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))).ToArray();

	// the game keeps much state in statics: snapshot them before any game code runs, restore them on later builds
	static void RestoreStatics()
	{
		if (statics == null)
		{
			// Skips open generic types, whose static fields cannot be read, constants, and
			// readonly fields other than arrays; DeclaredOnly keeps each field to the type that
			// declares it.
			statics = typeof(Data).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(All | BindingFlags.Static | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && (!f.IsInitOnly || f.FieldType.IsArray))
				.Select(f => (f, Copy(f.GetValue(null)))).ToList();
			return;
		}
		foreach ((FieldInfo f, object v) in statics)
		{
			// Writable fields get a fresh copy of the snapshot, so later changes by the game never
			// reach it; readonly arrays cannot be reassigned, so their elements are copied back
			// into the existing array, e.g. a snapshot {1, 2} undoes a later {5, 2}.
			if (!f.IsInitOnly) f.SetValue(null, Copy(v));
			else if (v is Array a) Array.Copy(a, (Array)f.GetValue(null), a.Length);
		}
	}

	static object Copy(object v) => v is Array a ? a.Clone() : v;
}
