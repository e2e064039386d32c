// The host's part: launches the scene, runs the engine's loop, and turns typed commands into
// touches, button presses, keys and stick moves; `show` prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using admob;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class Host
{
	public Scene scene;

	/// <summary>Builds the scene, loads it and runs its first frame.</summary>
	public void Launch()
	{
		scene = new Scene();
		Engine.Load();
		Engine.Frame();
	}

	/// <summary>
	/// The int goes to the action the scene wires to the button; pause and resume press the same
	/// PauseButton, with 1 to pause and 0 to resume.
	/// </summary>
	static readonly Dictionary<string, (string button, int value)> presses = new Dictionary<string, (string, int)>
	{
		["tap"] = ("tap", 0), ["joystick"] = ("JoystickButton", 0), ["tapmode"] = ("TapButton", 0),
		["toggle"] = ("ToggleButton", 0), ["store"] = ("StoreButton", 0), ["close"] = ("CloseButton", 0),
		["coins"] = ("CoinsButton", 0), ["revive"] = ("ReviveButton", 0), ["x2"] = ("X2Button", 0),
		["menu"] = ("HomeButton", 0), ["shield"] = ("ShieldButton", 0), ["rate"] = ("RateButton", 0),
		["pause"] = ("PauseButton", 1), ["resume"] = ("PauseButton", 0),
	};

	/// <summary>Carries out one command; what it prints is returned. An action is followed by one
	/// frame, in which the game takes it in.</summary>
	public string Do(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		// A missing argument reads as "0", so a bare "wait" runs zero seconds and a bare "axis"
		// centres both axes.
		string arg = words.Length > 1 ? words[1] : "0";
		string said = "";
		switch (words[0])
		{
			// These four return before the closing frame, so they never advance the game by a
			// frame themselves.
			case "seed": UnityEngine.Random.InitState(int.Parse(arg)); return "";
			case "wait": Engine.Run(Number(arg)); return "";
			case "show": return Show();
			case "quit": Engine.Quit(); return "";
			case "axis":
				Input.SetAxis("Horizontal", Number(arg));
				Input.SetAxis("Vertical", Number(words.Length > 2 ? words[2] : "0"));
				break;
			// A key other than escape falls through to the default case and comes back as an
			// unknown command.
			case "key" when arg == "escape": Input.PressKey(KeyCode.Escape); break;
			case "shadows": said = Press("ShadowToggle", arg == "on" ? 1 : 0); break;
			// "buy 1" presses Ship1Button; an index with no such button throws from the dictionary
			// lookup in Press.
			case "buy": said = Press("Ship" + arg + "Button", 0); break;
			case "watch":
			case "skip":
				if (!Admob.Instance().FinishRewardedVideo(words[0] == "watch"))
					said = "no video is open";
				break;
			case "leave":
			case "return":
				// Leaving sends focus false and pause true; returning sends focus true and pause
				// false, with focus first in both.
				Engine.Broadcast("OnApplicationFocus", words[0] == "return");
				Engine.Broadcast("OnApplicationPause", words[0] == "leave");
				break;
			default:
				if (!presses.TryGetValue(words[0], out var press))
					return "unknown command: " + line;
				said = Press(press.button, press.value);
				break;
		}
		// Every action, including a press refused because the button is hidden, is followed by
		// exactly one frame.
		Engine.Frame();
		return said;
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on any machine; text that is not a number
	/// throws.
	/// </summary>
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>A touch on the button's object: pointer down and up to the handlers there, then what
	/// the scene wires to it; only while it is shown.</summary>
	string Press(string name, int value)
	{
		(GameObject button, Action<int> wired) = scene.buttons[name];
		// A button under a hidden menu counts as off screen, since activeInHierarchy checks every
		// parent.
		if (!button.activeInHierarchy)
			return name + " is not on screen";
		foreach (IPointerDownHandler h in button.GetComponents<IPointerDownHandler>())
			h.OnPointerDown(new PointerEventData());
		foreach (IPointerUpHandler h in button.GetComponents<IPointerUpHandler>())
			h.OnPointerUp(new PointerEventData());
		// The wired action can be null: "tap" only sends pointer events to the start menu's
		// handlers.
		wired?.Invoke(value);
		return "";
	}

	string Show()
	{
		var s = new StringBuilder();
		GUIManager gui = scene.gui;
		string[] menus = { "StartMenu", "Controls", "ScoreContainer", "SecondChanceMenu", "DeathMenu", "BonusCoinPanel", "X2Button", "Store", "CoinsButton" };
		s.AppendLine("menus: " + string.Join(", ", Engine.Objects.Where(o => menus.Contains(o.name) && o.activeInHierarchy).Select(o => o.name)));
		// Index 0 is the joystick marker, as the scene builds ccSelected.
		string controls = gui.ccSelected[0].activeSelf ? "joystick" : "tap";
		s.AppendLine($"score {gui.scoreText.text}  coins {gui.tokenScoreText.text}  best {gui.bestScore.text}  controls {controls}  shadows {QualitySettings.shadows}  {string.Join(" ", GUI.drawn)}");
		if (gui.bonusCoinPanel.activeInHierarchy)
			s.AppendLine("bonus coins " + gui.bonusCoinz.text);
		foreach (TextMeshProUGUI popup in gui.scoreAnimText.Where(p => p.IsActive()))
			s.AppendLine($"popup {popup.text} alpha {popup.alpha:0.00}");
		if (gui.secondShanceMenu.activeInHierarchy)
			s.AppendLine($"second chance {gui.cooldownSecondChance.fillAmount:0.00}  heart {gui.heartImage.rectTransform.localScale.x:0.00}");
		s.AppendLine($"meter {gui.bonusFill.fillAmount:0.00} {gui.bonusFill.color}  multiplier {scene.game.scoreMult}");
		Transform ship = scene.ship.transform;
		s.AppendLine($"ship {(scene.ship.activeSelf ? "flying" : "gone")} at {ship.position} heading {ship.eulerAngles.z:0} speed {scene.player.moveSpeed} shield {scene.player.isShieldActive} invincible {scene.player.invincibleParticles.activeSelf} tilt {scene.player.VFX.localRotation.eulerAngles.y:0}");
		s.AppendLine($"camera {scene.camera.transform.position}");
		// Pool clones sit directly under their pool's transform, so only those active children are
		// counted.
		string Count(params ObjectPooler[] pools) => pools.Sum(p => Engine.Objects.Count(o => o.transform.parent == p.transform && o.activeSelf)).ToString();
		s.AppendLine($"field: torpedoes {Count(scene.torpedoes)} (activeHazards {scene.game.activeHazards}), enemy ships {Count(scene.enemyShips)}, shields {Count(scene.shields)}, coins {Count(scene.coins)}, explosions {Count(scene.explosions)}, tiles {Count(scene.backgrounds)}");
		foreach (GameObject torpedo in Engine.Objects.Where(o => o.activeSelf && o.GetComponent<TorpedoBehaviour>() != null))
			s.AppendLine($"  torpedo at {torpedo.transform.position} heading {torpedo.transform.eulerAngles.z:0}");
		if (scene.store.RootUI.activeInHierarchy)
			foreach (Shippy model in scene.store.shipz)
				s.AppendLine($"store ship {model.shipIndex}: {(model.unlocked ? "owned" : "locked, price " + model.priceTxt.text)} alpha {model.artImg.color.a}{(model.selectedImg.gameObject.activeSelf ? ", selected" : "")}");
		Admob ads = Admob.Instance();
		// An open video is reported ahead of a ready one.
		s.AppendLine($"time scale {Time.timeScale}  ads: video {(ads.videoOpen ? "open" : ads.isRewardedVideoReady() ? "ready" : "none")}, interstitials shown {ads.interstitialsShown}, banner {ads.banner ?? "none"}  url {Application.openedURL ?? "none"}");
		return s.ToString();
	}
}
