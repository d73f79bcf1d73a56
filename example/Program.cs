// Does the engine's part for the game's scripts: builds the scenes in code and turns typed lines into frames and input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppAdvisory.Ads;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	/// <summary>
	/// One frame is 1/60 s, so 60 frames advance Time.time by one second and, with the engine's
	/// 0.02 s physics step, run about five FixedUpdate passes per six frames.
	/// </summary>
	const float FrameTime = 1 / 60f;
	/// <summary>
	/// Tile parts sit at x = 12 * (i + 1) / 4, that is 3, 6, 9 and 12, and the generator starts one
	/// length ahead, so spawned tiles land at 12, 24 and on.
	/// </summary>
	const float TileLength = 12;

	public static void Main () => Run(Console.In);

	/// <summary>
	/// Reads commands until the reader gives null; each line is trimmed and split at its first
	/// space only, so the rest, such as "key value" for set, stays one argument. A blank line does
	/// nothing; a count that is not a number makes int.Parse throw out of Run.
	/// </summary>
	public static void Run (TextReader input) {
		// The builders must be registered before any load; a name without a builder, such as one a
		// script loads itself, leaves an empty scene under that name.
		SceneManager.builders["Samples"] = Samples;
		SceneManager.builders["Game"] = Game;
		for (string line; (line = input.ReadLine()) != null; ) {
			string[] words = line.Trim().Split(' ', 2);
			string arg = words.Length > 1 ? words[1] : "";
			switch (words[0]) {
				case "": break;
				case "load": SceneManager.LoadScene(arg); break;
				case "frames": Frames(int.Parse(arg)); break;
				// Space is down only for these frames and released afterwards, so later frames see
				// no key.
				case "hold":
					Input.held.Add(KeyCode.Space);
					Frames(int.Parse(arg));
					Input.held.Remove(KeyCode.Space);
					break;
				case "press": Press(arg); break;
				case "click":
					// drawn holds what the last frame's OnGUI pass drew, so a button can be
					// clicked only after at least one frame; the click frame's OnGUI sees clicked,
					// and Engine.Frame clears it right after OnGUI, so one click counts for one
					// frame.
					if (!GUILayout.drawn.Contains(arg)) Console.WriteLine("no button " + arg);
					else {
						GUILayout.clicked = arg;
						Frames(1);
					}
					break;
				case "hit": Hit(arg); break;
				case "set":
					string[] pair = arg.Split(' ');
					PlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));
					break;
				// Any argument other than ready turns interstitials off.
				case "ads": AdsManager.ready = arg == "ready"; break;
				case "show": Show(); break;
				default: Console.WriteLine("unknown command " + line); break;
			}
		}
	}

	static void Frames (int count) {
		for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
	}

	/// <summary>A UI button's OnClick: a public method of the scene's UiManager.</summary>
	static void Press (string method) {
		// Only a public instance method declared on UiManager itself is found, so inherited ones
		// such as StartCoroutine are not; it is invoked with no arguments, so it must take none.
		UiManager ui = Object.FindObjectOfType<UiManager>();
		MethodInfo onClick = typeof(UiManager).GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		if (ui == null || onClick == null) Console.WriteLine("no button " + method);
		else onClick.Invoke(ui, null);
	}

	static void Hit (string name) {
		// The first active object with that name wins; Objects lists roots in creation order with
		// parents before children, so with several tiles the oldest tile's part is hit. The
		// message goes to each player component that has an OnTriggerEnter method, carrying the
		// target's Collider, or null if it has none.
		GameObject target = Engine.Objects().FirstOrDefault(g => g.name == name);
		Wave player = Object.FindObjectOfType<Wave>();
		if (target == null || player == null) Console.WriteLine("no object " + name);
		else player.gameObject.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
	}

	/// <summary>
	/// Prints the scene name, then each active object's world position, angles, local scale and
	/// text, then every label and button from the last OnGUI pass.
	/// </summary>
	static void Show () {
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
		foreach (GameObject g in Engine.Objects()) {
			Transform t = g.transform;
			Text text = g.GetComponent<Text>();
			Console.WriteLine($"{g.name} at {t.position} turned {t.eulerAngles} scaled {t.localScale}" + (text == null ? "" : $" \"{text.text}\""));
		}
		foreach (string text in GUILayout.drawn) Console.WriteLine(text);
	}

	/// <summary>
	/// The constructor makes a root; with a parent the object is moved under it, and the position
	/// given is then local to that parent.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, Vector3 position = default) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = position;
		return g;
	}

	static void Samples () {
		Make("MoveSample").AddComponent<MoveSample>();
		Make("RotateSample").AddComponent<RotateSample>();
		Make("SampleInfo").AddComponent<SampleInfo>();
	}

	/// <summary>
	/// AddComponent runs Awake at once, before the fields below are set, so these behaviours find
	/// their references only from Start on, which the first frame calls.
	/// </summary>
	static void Game () {
		Camera camera = Make("Main Camera").AddComponent<Camera>();
		// Templates are prefab assets: under one inactive holder they neither run nor show.
		GameObject prefabs = Make("Prefabs");
		// Engine.Objects skips inactive objects along with their children, so neither
		// FindObjectOfType nor the frame loop reaches the templates.
		prefabs.SetActive(false);
		GameObject spark = Make("Spark", prefabs.transform), explosion = Make("Explosion", prefabs.transform);
		GameObject floating = Make("FloatingText", prefabs.transform);
		floating.AddComponent<Text>();
		floating.AddComponent<bl_FloatingText>();
		GameObject tile = Make("Tile", prefabs.transform);
		string[] parts = { "Ring", "Sphere", "Block", "Quad" };
		for (int i = 0; i < parts.Length; i++) Make(parts[i], tile.transform, new Vector3(TileLength * (i + 1) / parts.Length, 0, 0)).AddComponent<Collider>();

		GameObject player = Make("Player");
		// Without gravity the player hangs in place until something turns it on.
		player.AddComponent<Rigidbody>().useGravity = false;
		player.AddComponent<Renderer>();
		player.AddComponent<Collider>();
		// Fourteen characters, of which only Character0 starts active.
		for (int i = 0; i < 14; i++) Make("Character" + i, player.transform).SetActive(i == 0);
		Wave wave = player.AddComponent<Wave>();
		// Disabled behaviours get neither Start nor Update from the engine until they are enabled.
		wave.enabled = false;

		Sounds sounds = Make("Sounds").AddComponent<Sounds>();
		sounds.life = Make("LifeSound", sounds.transform).AddComponent<AudioSource>();
		sounds.block = Make("BlockSound", sounds.transform).AddComponent<AudioSource>();
		sounds.ring = Make("RingSound", sounds.transform).AddComponent<AudioSource>();
		sounds.coin = Make("CoinSound", sounds.transform).AddComponent<AudioSource>();

		// The clone is an active root named Tile(Clone) at the origin, since the Tile template
		// itself is active and only its holder is not.
		Object.Instantiate(tile);
		// Placed at x = 12; TileGenerator's Start reads this position as its first spawn point.
		TileGenerator generator = Make("TileGenerator", null, new Vector3(TileLength, 0, 0)).AddComponent<TileGenerator>();
		generator.tile = tile;
		generator.tileLength = TileLength;

		GameObject canvas = Make("Canvas");
		UiManager ui = canvas.AddComponent<UiManager>();
		ui.player = player;
		ui.canvas = canvas;
		ui.panelResize = Make("Panel", canvas.transform);
		ui.highScorePanelResize = Make("HighScorePanel", canvas.transform);
		// The high score panel starts flat, with y scale 0.
		ui.highScorePanelResize.transform.localScale = new Vector3(1, 0, 1);
		ui.scoreText = Make("Score", canvas.transform).AddComponent<Text>();
		ui.lifesText = Make("Lifes", canvas.transform).AddComponent<Text>();
		ui.bestScoreText = Make("BestScore", canvas.transform).AddComponent<Text>();
		ui.internet = Make("Internet", canvas.transform).AddComponent<Text>();
		ui.coinScoreText = Make("Coins", canvas.transform).AddComponent<Text>();

		wave.camera = camera;
		wave.player = player;
		wave.FloatingParent = canvas.transform;
		wave.ps = spark;
		wave.psDeath = explosion;
		// Set as Unity's serializer sets a private [SerializeField] field.
		typeof(Wave).GetField("FloatingText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wave, floating);
	}
}
