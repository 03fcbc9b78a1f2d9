using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match scene: the HUD (UIManager with its slots, panels and queues under its canvas), the HUD
/// singletons, the match, the local player and the loot, as the scene file has them; then activated in a
/// room, where this client is the master. Every serialized reference of the HUD gets its own child object,
/// named after the field (array elements: name + index), so "smgSlot/ammoText" finds a slot's part.
/// </summary>
public class MatchScene
{
	public GameObject root;
	public Transform canvas, cameraRig;
	public UIManager ui;
	public MatchManager match;
	public NetworkedPlayer player;
	public MenuMatchOverMP matchOver;
	public MenuStart menuStart;
	public FollowPlayer follow;
	public MatchWorld world;

	public static readonly Color[] rarityColors = { Color.grey, Color.green, new Color(0.2f, 0.4f, 1) };
	public static readonly Color[] teammateColors = { new Color(1, 0.8f, 0), new Color(0.3f, 0.7f, 1) };

	public static MatchScene Build(GameType type = GameType.FFA)
	{
		var s = new MatchScene();
		s.root = Scene.Begin("Match");
		var r = s.root.transform;
		Scene.Node("UICamera", r, typeof(Camera)).tag = "UICamera";
		s.cameraRig = Scene.Node("CameraRig", r, typeof(Camera), typeof(FollowPlayer)).transform;
		s.follow = s.cameraRig.GetComponent<FollowPlayer>();

		var hud = Scene.Node("UIManager", r, typeof(PhotonView), typeof(UIManager), typeof(CameraShake));
		s.canvas = Scene.UI("Canvas", hud.transform, typeof(Canvas)).transform;
		s.ui = hud.GetComponent<UIManager>();
		Scene.Wire(hud.GetComponent<CameraShake>(), new { target = s.cameraRig });
		Scene.Wire(s.ui, new
		{
			progressCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.25f), new Keyframe(1, 1)),
			teammateIconColors = teammateColors,
			spectateButtons = new[] { Scene.UI("SpectatePrev", s.canvas), Scene.UI("SpectateNext", s.canvas) },
		});
		Fill(s.ui, s.canvas);
		// Shown only when called for.
		foreach (var n in new[] { "spectateGroup", "connectionFailureObj", "badPingObj", "countDown", "battleHeader", "screenCover",
			"pistolHighlight", "smgHighlight", "shotgunHighlight", "rifleHighlight", "healthSlot/comparison" })
			s.canvas.Find(n).gameObject.SetActive(false);
		s.Get<CanvasGroup>("spectateGroup").alpha = s.Get<CanvasGroup>("screenCover").alpha = 0;
		foreach (var slot in new[] { "pistolSlot", "smgSlot", "shotgunSlot", "rifleSlot" })
		{
			foreach (var n in new[] { "moreAmmo", "fullAmmo", "dryFire", "noGunNoAmmo" }) s.Get<Image>(slot + "/" + n).enabled = false;
			s.canvas.Find(slot + "/ammoText").gameObject.SetActive(false);
			s.canvas.Find(slot + "/ammoText_plus").gameObject.SetActive(false);
		}
		s.matchOver = Scene.Add<MenuMatchOverMP>("MatchOverMenu", s.canvas);
		foreach (var c in new Component[] { s.matchOver, Scene.Add<SpawnSelector>("SpawnSelector", s.canvas),
			Scene.Add<TeammateList>("TeammateList", s.canvas), Scene.Add<EdgeMarkerController>("EdgeMarkers", s.canvas),
			Scene.Add<MiniMap>("MiniMap", s.canvas), Scene.Add<DebugCanvas>("DebugCanvas", s.canvas) })
			Fill(c);

		s.match = Scene.Add<MatchManager>("MatchManager", r);
		s.match.gameType = type;
		ArMatchManager.inArMode = GameController.arMode = type == GameType.AR;
		s.menuStart = Scene.Add<MenuStart>("MenuStart", s.canvas);
		s.menuStart.solosObj = Scene.UI("Solos", s.menuStart.transform);
		s.menuStart.duosObj = Scene.UI("Duos", s.menuStart.transform);
		s.menuStart.solosObj.SetActive(type != GameType.DUOS);
		s.menuStart.duosObj.SetActive(type == GameType.DUOS);
		Fill(s.menuStart);

		s.AddPlayer<NetworkedPlayer>("Player", 0);
		LootScene.Add(r);
		s.world = MatchWorld.Add(r, s.canvas);

		PhotonNetwork.JoinRandomRoom();
		s.root.SetActive(true);
		return s;
	}

	/// <summary>A player as spawned: its view, its health bar, and its team in the match. The first is the local player.</summary>
	public T AddPlayer<T>(string name, int team) where T : NetworkedPlayer
	{
		var p = Scene.Node(name, root.transform, typeof(PhotonView), typeof(T)).GetComponent<T>();
		Fill(Scene.Add<HealthBar>("HealthBar", p.transform));
		p.hasSpawned = true;
		if (player == null) NetworkedPlayer.myPlayer = player = p;
		match.AddPlayer(p, team);
		return p;
	}

	/// <summary>A part of the HUD by its path under the canvas.</summary>
	public T Get<T>(string path)
	{
		return canvas.Find(path).GetComponent<T>();
	}

	// Gives each empty serialized reference of a game component (GameObject, component, or an array of 3)
	// a new child, filled in turn; colour arrays get the rarity colours.
	static void Fill(Component c, Transform parent = null)
	{
		parent = parent ?? c.transform;
		foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) != null) continue;
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t == typeof(Color)) f.SetValue(c, rarityColors.Clone());
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t)) continue;
			if (!f.FieldType.IsArray)
			{
				f.SetValue(c, Make(t, f.Name, parent));
				continue;
			}
			var a = Array.CreateInstance(t, 3);
			for (int i = 0; i < 3; i++) a.SetValue(Make(t, f.Name + i, parent), i);
			f.SetValue(c, a);
		}
	}

	static object Make(Type t, string name, Transform parent)
	{
		var g = Scene.UI(name, parent);
		if (t == typeof(GameObject)) return g;
		if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
		var c = g.AddComponent(t);
		if (c is Animator anim) anim.runtimeAnimatorController = Controller(name);
		if (c is WeaponSlot || c is ClothingSlot) g.AddComponent(typeof(Animator)); // the comparison animator ("Active")
		if (t.Assembly == typeof(UIManager).Assembly) Fill(c);
		return c;
	}

	static RuntimeAnimatorController Controller(string field)
	{
		switch (field)
		{
			case "animator":
				return new RuntimeAnimatorController("MessageIdle").AddTransition("MessageIdle", "On", "MessageShown").AddTransition("MessageShown", "Off", "MessageIdle");
			case "radialAnimator":
				return new RuntimeAnimatorController("RadialEmpty").AddTransition("RadialEmpty", "Fill", "RadialFull").AddTransition("RadialFull", "Clear", "RadialEmpty");
			case "miniMapAnimator":
				return new RuntimeAnimatorController("MapSmall").AddTransition("MapSmall", "Press", "MapLarge").AddTransition("MapLarge", "Press", "MapSmall");
		}
		return null;
	}
}
