// The scene, built in code: the objects that the game's scene would hold, their inspector values,
// and the buttons wired to the scripts' handlers, as the scene wires them.
using System;
using System.Collections.Generic;
using System.Linq;
using EZCameraShake;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
	public GameController game;
	public GUIManager gui;
	public StoreMenu store;
	public Player player;
	public GameObject ship, water;
	public Camera camera;
	public TileManager tiles;
	public Toggle shadowToggle;
	public ObjectPooler explosions, enemyShips, shields, coins;
	public ObjectPooler[] torpedoes, backgrounds;
	/// <summary>Each button's object, and what the scene wires to it.</summary>
	public readonly Dictionary<string, (GameObject button, Action<int> wired)> buttons = new Dictionary<string, (GameObject, Action<int>)>();

	/// <summary>
	/// Components in types are added while the object is still active at the root, so Enable runs
	/// for them even when the object ends up inactive or under an inactive parent.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true, params Type[] types)
	{
		var go = new GameObject(name, types);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The RectTransform among the types makes the object a UI object.
	/// </summary>
	static T Ui<T>(string name, Transform parent, bool active = true) where T : Component =>
		Make(name, parent, active, typeof(RectTransform), typeof(T)).GetComponent<T>();

	static GameObject Ui(string name, Transform parent, bool active = true) => Make(name, parent, active, typeof(RectTransform));

	GameObject Button(string name, Transform parent, Action<int> wired, bool active = true)
	{
		GameObject go = Ui(name, parent, active);
		go.AddComponent<UIButton>().button = (RectTransform)go.transform;
		// Keyed by object name, which is what Host.Press looks up; a second button with the same
		// name replaces the first.
		buttons[name] = (go, wired);
		return go;
	}

	static void Pulse(GameObject go) => go.AddComponent<VideoUIanim>().obj = (RectTransform)go.transform;

	/// <summary>A prefab: an inactive object that a pool clones, with a trigger collider.</summary>
	static GameObject Prefab(string name, string tag, float radius, params Type[] types)
	{
		// Kept inactive and without a parent, so the prefab itself never takes part in play; pools
		// clone it.
		GameObject go = Make(name, null, false, types);
		go.tag = tag;
		// A radius of 0 leaves the object without a collider.
		if (radius > 0f)
			go.AddComponent<SphereCollider>().radius = radius;
		return go;
	}

	static ObjectPooler Pool(GameObject prefab, int count, bool expandable, Transform parent)
	{
		var pool = Make(prefab.name + "Pool", parent).AddComponent<ObjectPooler>();
		pool.pooledObject = prefab;
		pool.count = count;
		pool.expandable = expandable;
		// Clones are parented under the pool's own object, which is where Host counts the active
		// ones.
		pool.parent = pool.transform;
		return pool;
	}

	static GameObject Pickup<T>(string name, float radius) where T : Component
	{
		GameObject prefab = Prefab(name, "PickUp", radius, typeof(T));
		GameObject vfx = Make(name + "VFX", prefab.transform);
		// T must be Token or Shield; any other type finds no Shield, and the assignment to VFX
		// throws.
		if (prefab.GetComponent<T>() is Token token)
			token.VFX = vfx;
		else
			prefab.GetComponent<Shield>().VFX = vfx;
		return prefab;
	}

	public Scene()
	{
		// The ship, its visual with the store's models, its particles and the camera that follows it.
		ship = Make("Ship", null, true, typeof(Rigidbody), typeof(SphereCollider));
		ship.tag = "Player";
		player = ship.AddComponent<Player>();
		player.TurnSpeed = 150f;
		player.TapTurnRetarder = 50f;
		player.VFX = Make("ShipVFX", ship.transform).transform;
		player.shieldParticles = Make("ShieldParticles", ship.transform, false);
		player.invincibleParticles = Make("InvincibleParticles", ship.transform, false);
		player.trailParticles = Make("Trail", ship.transform, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		GameObject cam = Make("Camera", ship.transform, true, typeof(Camera));
		// As a child of the ship, the camera follows it, 10 units behind on z.
		cam.transform.localPosition = new Vector3(0f, 0f, -10f);
		cam.AddComponent<CameraShaker>();
		camera = cam.GetComponent<Camera>();

		water = Make("Water", null, true, typeof(MeshFilter));
		// A 4×4 grid of vertices on x and z; for example, i = 6 gives (2, 0, 1).
		water.GetComponent<MeshFilter>().mesh.vertices = Enumerable.Range(0, 16).Select(i => new Vector3(i % 4, 0f, i / 4)).ToArray();
		water.AddComponent<Waves>();
		Make("Fps", null, true, typeof(Fps));

		// The pools.
		Transform pools = Make("Pools", null).transform;
		// Six torpedo kinds with speeds 4, 4.5, up to 6.5 (i = 5); each pool holds 4 and cannot
		// grow, so at most 4 of a kind are out at once.
		torpedoes = Enumerable.Range(0, 6).Select(i =>
		{
			GameObject torpedo = Prefab("Torpedo" + i, "Hazard", 0.3f, typeof(TorpedoBehaviour));
			torpedo.GetComponent<TorpedoBehaviour>().speed = 4f + i * 0.5f;
			return Pool(torpedo, 4, false, pools);
		}).ToArray();
		explosions = Pool(Prefab("Explosion", "Untagged", 0f), 5, true, pools);
		shields = Pool(Pickup<Shield>("ShieldPickup", 0.8f), 2, true, pools);
		coins = Pool(Pickup<Token>("Coin", 0.6f), 5, true, pools);
		enemyShips = Pool(Prefab("EnemyShip", "Enemy", 0.8f), 2, true, pools);
		// One pool of 13 for each background kind, both handed to the tile manager.
		backgrounds = new[] { "Island", "Reef" }.Select(n => Pool(Prefab(n, "Untagged", 0f), 13, true, pools)).ToArray();

		game = Make("GameController", null, true, typeof(GameController)).GetComponent<GameController>();
		game.torpedoPools = torpedoes;
		game.explosionPoolTorp = explosions;
		game.shieldPool = shields;
		game.tokenPool = coins;
		game.coinEffect = Pool(Prefab("CoinEffect", "Untagged", 0f), 3, true, pools);
		game.shipEnemy = enemyShips;
		game.shipShots = Pool(Prefab("EnemyShot", "Hazard", 0.2f), 3, true, pools);
		game.shipShotsEffect = Pool(Prefab("EnemyShotEffect", "Untagged", 0f), 3, true, pools);
		game.shipShotsMuzzle = Pool(Prefab("EnemyShotMuzzle", "Untagged", 0f), 3, true, pools);
		game.player = ship;
		game.playerScript = player;
		game.spawnWait = 0.4f;
		game.startWait = 1f;
		game.waveWait = 2f;

		tiles = Make("TileManager", null, true, typeof(TileManager)).GetComponent<TileManager>();
		tiles.gameCamera = camera;
		tiles.objPool = backgrounds;

		// The UI.
		Transform canvas = Ui("Canvas", null).transform;
		gui = Make("GUIManager", null, true, typeof(GUIManager)).GetComponent<GUIManager>();
		store = Make("StoreMenu", null, true, typeof(StoreMenu)).GetComponent<StoreMenu>();
		game.store = store;
		gui.logoName = Make("Logo", null);
		gui.scoreGradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.8f, 0f), 0.5f), new GradientColorKey(new Color(1f, 0.2f, 0f), 1f) } };
		gui.bestScore = Ui<TextMeshProUGUI>("BestScore", canvas);
		gui.tokenScoreText = Ui<TextMeshProUGUI>("Coins", canvas);

		GameObject start = Ui("StartMenu", canvas);
		gui.startMenu = start;
		start.AddComponent<UIFastGameStart>();
		start.AddComponent<StartMenuAnim>().tapText = Ui<TextMeshProUGUI>("TapText", start.transform);
		// The start menu itself serves as the "tap" button: it has no wired action, only its own
		// pointer handlers.
		buttons["tap"] = (start, null);
		Transform joystickButton = Button("JoystickButton", start.transform, _ => gui.ChangeControlsJoystick()).transform;
		Transform tapButton = Button("TapButton", start.transform, _ => gui.ChangeControlsTap()).transform;
		// Index 0 belongs to joystick and 1 to tap, in both arrays.
		gui.ccSelected = new[] { Ui("JoystickSelected", joystickButton), Ui("TapSelected", tapButton) };
		gui.ccImg = new[] { Ui("JoystickImg", joystickButton), Ui("TapImg", tapButton) };
		Button("ToggleButton", start.transform, _ => gui.ChangeInputToggler());
		shadowToggle = gui.shadowToggle = Ui<Toggle>("ShadowToggle", start.transform);
		// The value sets isOn (1 is on), and the assignment's result is what gets saved.
		buttons["ShadowToggle"] = (shadowToggle.gameObject, on => game.SaveQualityToggle(shadowToggle.isOn = on == 1));
		Button("StoreButton", start.transform, _ => store.OpenStore());
		Button("RateButton", start.transform, _ => gui.RateButtonPressed());

		gui.controlsContrainer = Ui("Controls", canvas);
		gui.ccJoystick = Ui("Joystick", gui.controlsContrainer.transform);
		gui.ccTapControls = Ui("TapControls", gui.controlsContrainer.transform);

		gui.scoreContainer = Ui("ScoreContainer", canvas, false);
		Transform hud = gui.scoreContainer.transform;
		gui.scoreText = Ui<TextMeshProUGUI>("Score", hud);
		gui.scoreAnimText = Enumerable.Range(0, 3).Select(i => Ui<TextMeshProUGUI>("ScorePopup" + i, hud, false)).ToArray();
		gui.bonusFill = Ui<Image>("BonusFill", hud);
		Button("PauseButton", hud, paused => gui.GamePauseStateButton(paused == 1));
		Button("ShieldButton", hud, _ => gui.OnBuyShield());

		gui.secondShanceMenu = Ui("SecondChanceMenu", canvas, false);
		gui.heartImage = Ui<Image>("Heart", gui.secondShanceMenu.transform);
		gui.cooldownSecondChance = Ui<Image>("Cooldown", gui.secondShanceMenu.transform);
		// The menu is hidden only after OnTakeSecondChance has run.
		Button("ReviveButton", gui.secondShanceMenu.transform, _ =>
		{
			gui.OnTakeSecondChance();
			gui.secondShanceMenu.SetActive(false);
		});

		gui.deathMenu = Ui("DeathMenu", canvas, false);
		gui.bonusCoinPanel = Ui("BonusCoinPanel", gui.deathMenu.transform);
		gui.bonusCoinz = Ui<TextMeshProUGUI>("BonusCoins", gui.bonusCoinPanel.transform);
		gui.AdX2BonusObj = Button("X2Button", gui.deathMenu.transform, _ => gui.OnAdX2Clicked());
		Pulse(gui.AdX2BonusObj);
		Button("HomeButton", gui.deathMenu.transform, _ =>
		{
			gui.deathMenu.SetActive(false);
			gui.ShowStartMenu();
		});

		store.RootUI = Ui("Store", canvas, false);
		gui.AdPlusBonusObj = Button("CoinsButton", store.RootUI.transform, _ => gui.OnAdPlusClicked());
		Pulse(gui.AdPlusBonusObj);
		Button("CloseButton", store.RootUI.transform, _ => store.CloseStore());
		// Prices come out as 0, 50 and 100, and only ship 0 starts unlocked; the models hang under
		// the ship's visual.
		store.shipz = Enumerable.Range(0, 3).Select(i =>
		{
			// Each lambda captures its own i, so every button buys its own ship.
			Transform button = Button("Ship" + i + "Button", store.RootUI.transform, _ => store.BuyShip(i)).transform;
			return new Shippy
			{
				shipIndex = i,
				obj = Make("ShipModel" + i, player.VFX),
				price = i * 50,
				unlocked = i == 0,
				selectedImg = Ui<Image>("Selected", button),
				artImg = Ui<Image>("Art", button),
				priceTxt = Ui<Text>("Price", button),
			};
		}).ToArray();
	}
}
