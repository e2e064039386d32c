/*
 * Launches the example scene through the host and checks the start menu, saved settings, both
 * control modes, flight, the field's reset, buttons, pause and leaving, background tiles and
 * animations. Play gives the tests their helpers: Launch resets every static piece before a new
 * Host, Restart quits and launches on the same preference file, Torpedo and Crash put hazards in
 * by hand, Active counts live pooled objects and Shown reads whether an object is visible through
 * its parents.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static, as Unity is: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Launches the example's scene as the program does, with preferences in a file of the test's own.</summary>
static class Play
{
	public static Host Launch(bool keepPrefs = false)
	{
		// A new file per launch keeps one test's saves out of the next; with keepPrefs the
		// previous path stays, so a restart reads what the last run wrote.
		if (!keepPrefs)
			PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "shipgame-tests", Guid.NewGuid() + ".json");
		// The engine is reset first, so nothing left from the previous scene runs; seed 1 makes
		// spawns repeat the same way on every run.
		Engine.Reset();
		UnityEngine.Random.InitState(1);
		// Cleared so the new scene's scripts don't find the previous test's instances.
		GameController.Instance = null;
		GUIManager.guiInstance = null;
		TileManager.instance = null;
		var host = new Host();
		host.Launch();
		return host;
	}

	/// <summary>Quits, as the player does, and launches again.</summary>
	public static Host Restart(Host host)
	{
		host.Do("quit");
		return Launch(true);
	}

	/// <summary>Launches a torpedo as GameController's spawners do: placed, turned, activated, counted.</summary>
	public static GameObject Torpedo(Host host, Vector3 at, float heading, int pool = 0)
	{
		GameObject torpedo = host.scene.torpedoes[pool].GetFree();
		torpedo.transform.position = at;
		torpedo.transform.rotation = Quaternion.Euler(0f, 0f, heading);
		torpedo.SetActive(true);
		// The count is raised by hand because the torpedo skips the spawner that would count it;
		// the home test expects it back at 0.
		host.scene.game.activeHazards++;
		return torpedo;
	}

	/// <summary>A torpedo reaches the ship.</summary>
	public static void Crash(Host host)
	{
		Torpedo(host, host.scene.ship.transform.position, 0f);
		// 0.05 seconds lets the engine run frames so the hit is handled before the test goes on.
		host.Do("wait 0.05");
	}

	/// <summary>
	/// Only direct children of each pool's transform that are themselves active are counted, summed
	/// over the pools given.
	/// </summary>
	public static int Active(params ObjectPooler[] pools) =>
		pools.Sum(p => Engine.Objects.Count(o => o.transform.parent == p.transform && o.activeSelf));

	/// <summary>
	/// A menu inside a hidden parent counts as hidden, though its own activeSelf is true.
	/// </summary>
	public static bool Shown(GameObject go) => go.activeInHierarchy;
}

public class PlayTests
{
	[Fact]
	public void LaunchRestoresWhatWasSavedAndShowsTheStartMenu()
	{
		Host host = Play.Launch();
		Assert.True(Play.Shown(host.scene.gui.startMenu));
		Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
		Assert.True(host.scene.gui.ccTapControls.activeSelf);
		// 25 background tiles are live at launch.
		Assert.Equal(25, Play.Active(host.scene.backgrounds));
		Assert.True(admob.Admob.Instance().isRewardedVideoReady() && admob.Admob.Instance().isInterstitialReady());

		host.scene.game.AddTokenScore(60);
		host.scene.game.SaveTokenScore();
		ZPlayerPrefs.SetInt("bestScore", 40);
		host.Do("joystick");
		host.Do("shadows off");
		host.Do("store");
		host.Do("buy 1");
		host = Play.Restart(host);

		Assert.Equal("40", host.scene.gui.bestScore.text);
		// The 60 coins added show as 10 after buying ship 1, so the purchase took 50, and the
		// bought ship is the one shown after restart.
		Assert.Equal("10", host.scene.gui.tokenScoreText.text);
		Assert.True(host.scene.gui.ccJoystick.activeSelf);
		Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
		Assert.False(host.scene.shadowToggle.isOn);
		Assert.True(host.scene.store.shipz[1].obj.activeSelf);
		Assert.False(host.scene.store.shipz[0].obj.activeSelf);
		Assert.True(Play.Shown(host.scene.gui.startMenu));
	}

	[Fact]
	public void TapStartsARunThatScoresAPointASecond()
	{
		Host host = Play.Launch();
		host.Do("tap");
		Assert.False(Play.Shown(host.scene.gui.startMenu));
		Assert.True(Play.Shown(host.scene.gui.scoreContainer));
		host.Do("wait 2.5");
		// 2.5 seconds give "2": whole seconds only.
		Assert.Equal("2", host.scene.gui.scoreText.text);
		Assert.True(Play.Active(host.scene.torpedoes) > 0);
	}

	[Fact]
	public void TheShipFliesForwardAndTurnsInBothControlModes()
	{
		Host host = Play.Launch();
		Transform ship = host.scene.ship.transform;
		host.Do("wait 1");
		// About 7.5 units up in one second with no input, and no sideways drift.
		Assert.InRange(ship.position.y, 7f, 7.7f);
		Assert.InRange(ship.position.x, -0.01f, 0.01f);

		// Tap mode: right turns the ship clockwise, and its visual tilts.
		host.Do("axis 1 0");
		host.Do("wait 0.5");
		float heading = ship.eulerAngles.z;
		// A clockwise turn lowers z, which wraps below 0 to near 360.
		Assert.InRange(heading, 300f, 359f);
		Assert.NotEqual(180f, host.scene.player.VFX.localRotation.eulerAngles.y, 0);

		// Joystick mode: the ship turns toward the stick, pushed left, and holds it.
		host.Do("joystick");
		host.Do("axis -1 0");
		host.Do("wait 3");
		// Stick left: up rotated 90 degrees about z points along -x, so the heading settles near
		// 90 and stays there with the stick released.
		Assert.InRange(ship.eulerAngles.z, 85f, 95f);
		host.Do("axis 0 0");
		host.Do("wait 1");
		Assert.InRange(ship.eulerAngles.z, 85f, 95f);
		// up.x near -1 times 7.5 gives about -7.5, the same speed the forward check found.
		Assert.InRange(ship.up.x * 7.5f, -7.6f, -7.4f);
		// Pushed straight up, it turns back to up.
		host.Do("axis 0 1");
		host.Do("wait 3");
		Assert.True(ship.up.y > 0.99f);

		// Tap mode with the script's own settings, where the retarder exceeds the turn speed: right
		// still turns clockwise.
		host.Do("tapmode");
		// With the retarder at 20 above a turn speed of 5, a right tap must still give a clockwise
		// heading, not a left turn.
		host.scene.player.TurnSpeed = 5f;
		host.scene.player.TapTurnRetarder = 20f;
		host.Do("axis 1 0");
		host.Do("wait 1");
		Assert.InRange(ship.eulerAngles.z, 300f, 359f);
	}

	[Fact]
	public void ControlsAndShadowsAreSaved()
	{
		Host host = Play.Launch();
		host.Do("joystick");
		// Joystick mode is saved as 1 and tap mode as 2; the second toggle goes back to joystick,
		// seen as inputType false.
		Assert.Equal(1, PlayerPrefs.GetInt("inputType"));
		Assert.True(host.scene.gui.ccSelected[0].activeSelf && !host.scene.gui.ccSelected[1].activeSelf);
		host.Do("toggle");
		Assert.Equal(2, PlayerPrefs.GetInt("inputType"));
		Assert.True(host.scene.gui.ccTapControls.activeSelf && !host.scene.gui.ccJoystick.activeSelf);
		host.Do("toggle");
		Assert.True(host.scene.game.inputType == false);

		host.Do("shadows off");
		// Off saves 0 with shadows disabled; on saves 1 with hard shadows only.
		Assert.Equal((ShadowQuality.Disable, 0), (QualitySettings.shadows, PlayerPrefs.GetInt("shadows")));
		host.Do("shadows on");
		Assert.Equal((ShadowQuality.HardOnly, 1), (QualitySettings.shadows, PlayerPrefs.GetInt("shadows")));
	}

	[Fact]
	public void HomeClearsTheFieldResetsTheShipAndShowsTheStartMenu()
	{
		Host host = Play.Launch();
		host.Do("tap");
		host.Do("axis 1 0");
		host.Do("wait 0.5");
		Play.Crash(host);
		// 6 seconds outlast the second-chance countdown, so the death menu is up when menu is
		// pressed.
		host.Do("wait 6");
		host.Do("axis 0 0");
		host.Do("menu");
		Assert.True(Play.Shown(host.scene.gui.startMenu));
		Assert.False(Play.Shown(host.scene.gui.deathMenu));
		// Going home returns every torpedo to its pool, clears the hazard count and sets the ship
		// back upright.
		Assert.Equal(0, Play.Active(host.scene.torpedoes));
		Assert.Equal(0, host.scene.game.activeHazards);
		Assert.True(host.scene.ship.activeSelf);
		Assert.InRange(host.scene.ship.transform.eulerAngles.z, -0.5f, 0.5f);
		host.Do("tap");
		Assert.True(Play.Shown(host.scene.gui.scoreContainer) && !Play.Shown(host.scene.gui.startMenu));
	}

	[Fact]
	public void ShieldButtonRateAndPause()
	{
		Host host = Play.Launch();
		host.Do("rate");
		Assert.StartsWith("market://details?id=", Application.openedURL);
		// Do returns this message when the named button isn't visible, as the shield is before a
		// run and the rate button is during one.
		Assert.Equal("ShieldButton is not on screen", host.Do("shield"));
		host.Do("tap");
		Assert.Equal("RateButton is not on screen", host.Do("rate"));
		host.Do("shield");
		Assert.True(host.scene.player.isShieldActive && host.scene.player.shieldParticles.activeSelf);

		host.Do("pause");
		Vector3 at = host.scene.ship.transform.position;
		host.Do("wait 1");
		// Paused, a second passes with the time scale at 0 and the ship standing still.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(at, host.scene.ship.transform.position);
		host.Do("resume");
		host.Do("wait 0.5");
		// After resuming, the only label drawn is the frame rate.
		Assert.Equal("FPS: 60", GUI.drawn.Single());

		host.Do("joystick");
		// Changing controls alone writes no file; leaving the app saves the preferences and
		// freezes time until return.
		Assert.False(File.Exists(PlayerPrefs.path));
		host.Do("leave");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(File.Exists(PlayerPrefs.path));
		host.Do("return");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void BackgroundTilesFollowTheCamera()
	{
		Host host = Play.Launch();
		host.Do("wait 20");
		// After 20 seconds the camera's y divided by the tile size rounds to 3.
		int cameraTile = Mathf.RoundToInt(host.scene.camera.transform.position.y / host.scene.tiles.tileSize);
		Assert.Equal(3, cameraTile);
		var tiles = Engine.Objects.Where(o => host.scene.backgrounds.Any(p => o.transform.parent == p.transform) && o.activeSelf).ToList();
		Assert.Equal(25, tiles.Count);
		// Each live tile's y over 50, rounded, lies within two of the camera's tile, here 1 to 5.
		Assert.All(tiles, t => Assert.InRange(Mathf.RoundToInt(t.transform.position.y / 50f), cameraTile - 2, cameraTile + 2));
	}

	[Fact]
	public void WaterPickupsAndUiMove()
	{
		Host host = Play.Launch();
		Vector3[] rest = host.scene.water.GetComponent<MeshFilter>().mesh.vertices;
		TMPro.TextMeshProUGUI tapText = host.scene.gui.startMenu.GetComponent<StartMenuAnim>().tapText;
		host.Do("wait 0.3");
		Vector3[] moved = host.scene.water.GetComponent<MeshFilter>().mesh.vertices;
		// After 0.3 seconds some vertex heights differ while x and z stay put: the water moves
		// only up and down.
		Assert.Contains(moved.Zip(rest), p => p.First.y != p.Second.y);
		Assert.All(moved.Zip(rest), p => Assert.Equal((p.Second.x, p.Second.z), (p.First.x, p.First.z)));
		// The tap text's alpha lies strictly between 0.1 and 0.9, partway through a fade.
		Assert.InRange(tapText.alpha, 0.1f, 0.9f);

		GameObject coin = host.scene.coins.GetFree();
		coin.transform.position = new Vector3(30f, 0f, 0f);
		coin.SetActive(true);
		Transform vfx = coin.GetComponent<Token>().VFX.transform;
		host.Do("wait 0.1");
		// A coin placed by hand at x 30 moves and turns its visual within 0.1 seconds.
		Assert.NotEqual(0f, vfx.position.z);
		Assert.NotEqual(0f, vfx.eulerAngles.z);

		UIButton store = host.scene.buttons["StoreButton"].button.GetComponent<UIButton>();
		store.OnPointerDown(null);
		// Pressing scales the button to 1.1; the store tap puts it back to 1.
		Assert.Equal(1.1f, store.button.localScale.x);
		host.Do("store");
		Assert.Equal(1f, store.button.localScale.x);
		host.Do("wait 0.4");
		// 0.4 seconds after opening the store, the bonus object's scale is between 0.9 and 0.99.
		Assert.InRange(host.scene.gui.AdPlusBonusObj.transform.localScale.x, 0.9f, 0.99f);
	}
}
