/*
 * Runs one play session of a dodge game and keeps its scores and settings. Awake keeps a single
 * persistent instance and sets up encrypted prefs, and Start then loads saved values into the GUI.
 * StartGame resets the score and starts the SpawnTorpedos coroutine, which sends waves of pooled
 * torpedoes, enemy ships and shields toward the player. The gameOver flag gates all scoring.
 * PlayerDied and ContinueGameReward flip that flag, and EndGame stops the spawner and writes best
 * and token scores to storage.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EZCameraShake;

public class GameController : MonoBehaviour {

	#region Object assigments & Particles

	/// <summary>
	/// Singleton set in Awake; other scripts reach the controller through it.
	/// </summary>
	public static GameController Instance;

	/// <summary>
	/// Indices 0 to 4 are picked at random for normal waves, and index 5 serves line and fan
	/// patterns, so at least six pools are required.
	/// </summary>
	public ObjectPooler[] torpedoPools;
	public ObjectPooler explosionPoolTorp;
	public ObjectPooler shieldPool;
	public ObjectPooler tokenPool;
	public ObjectPooler coinEffect;
	public ObjectPooler shipEnemy;
	public ObjectPooler shipShots;
	public ObjectPooler shipShotsEffect;
	public ObjectPooler shipShotsMuzzle;

	#endregion

	/// <summary>
	/// Raised for each torpedo activated by SpawnTorpedo and zeroed by ClearBattlefield; the
	/// spawner reads it to pace waves.
	/// </summary>
	public short activeHazards;

	public enum InputType {
		Joystick = 1,
		TapControls = 2,
	}

	/// <summary>
	/// Starts true so that Update adds no score before StartGame.
	/// </summary>
	private bool gameOver = true;

	public float spawnRadius = 10.0f;

	public GameObject player;
	public Player playerScript;

	public float spawnWait;

	public float startWait;

	public float waveWait;

	private TorpedoBehaviour tb;

	private Coroutine SpawnTorpedoes;

	public int finalScore;

	private bool tokenSpawnLimiter = false;

	private bool scoreAddLimiter = false;

	private int score;

	public static int tokenScore;

	public int scoreMult;

	private float lastUpdate;

	/// <summary>
	/// False means joystick and true means tap controls, as set by SetInputType.
	/// </summary>
	public bool inputType;

	public StoreMenu store;

	public static int activeShip = 0; // current active ship

	public static string activeUnlockedShips; // which ships are available


    private void Awake()
    {

		if (Instance == null)
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}


		// Must run before any ZPlayerPrefs read, which is why it sits in Awake and LoadData runs
		// later in Start.
		ZPlayerPrefs.Initialize("PREFS_PASSWORD_PLACEHOLDER", "PREFS_SALT_PLACEHOLDER");
    }


	void SetQuality() {

		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
		QualitySettings.antiAliasing = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

	}

	void AddScore(int add) {

		if (!gameOver) {

			finalScore += add;
			score += add;
			UpdateScore();

		}

	}

	/// <summary>
	/// Only every other call scores, because the limiter toggles on each call and a call that finds
	/// it set just clears it. For example, add 10 with scoreMult 2 gives (10 + 8) * 2 = 36.
	/// </summary>
	public void AddScoreHazardOnHit(int add) {

		if (!gameOver) {

			if (scoreAddLimiter == true) {

				scoreAddLimiter = !scoreAddLimiter;
				return;
			}
			scoreAddLimiter = !scoreAddLimiter;

			// The multiplier bonus is added before doubling, so it is doubled too.
			add += 4 * scoreMult;
			add *= 2;

			// finalScore jumps at once while the displayed score catches up in AddScoreSlowly.
			finalScore += add;
			StartCoroutine(AddScoreSlowly(add));
			GUIManager.guiInstance.ScoreTextAddAnimShow(add);


		}

	}


	/// <summary>
	/// Same bonus as AddScoreHazardOnHit, without the alternation or doubling: add 10 with
	/// scoreMult 2 gives 18.
	/// </summary>
	public void AddScoreHazardOnce(int add) {

		if (!gameOver) {

			add += 4 * scoreMult;

			finalScore += add;
			StartCoroutine(AddScoreSlowly(add));
			GUIManager.guiInstance.ScoreTextAddAnimShow(add);

		}

	}

	/// <summary>
	/// Raises the shown score by one per frame, so a gain of 36 takes 36 frames. If the game ends
	/// meanwhile, the score snaps to finalScore so the display matches what SaveData stores.
	/// </summary>
	private IEnumerator AddScoreSlowly(int add) {

		for (int i = 0; i < add; i++) {
			score ++;
			UpdateScore();
			if (gameOver) {
				score = finalScore;
				UpdateScore();
				break;
			}
			yield return null;
		}

	}

	void UpdateScore() {

		GUIManager.guiInstance.scoreText.text = "" + score;

	}

	public void AddTokenScore(int addToken) {

		tokenScore += addToken;
		UpdateTokenScore();


	}

	void UpdateTokenScore() {

		GUIManager.guiInstance.tokenScoreText.text = "" + tokenScore;
		GUIManager.guiInstance.AddCoinAnim();

	}

	/// <summary>
	/// The limiter toggles like the one in AddScoreHazardOnHit, so only every second request spawns
	/// a token; nothing spawns if the pool has no free object.
	/// </summary>
	public void SpawnToken (Vector3 pos) {

		if (tokenSpawnLimiter == true) {
			tokenSpawnLimiter = !tokenSpawnLimiter;
			return;
		}
		tokenSpawnLimiter = !tokenSpawnLimiter;


		GameObject token = tokenPool.GetFree();
		if (token != null) {
			token.transform.position = pos;
			token.SetActive(true);
		}

	}

	public void SetInputType (InputType type) {
		switch (type)
		{
			case InputType.Joystick:
				inputType = false;
				break;
			case InputType.TapControls:
				inputType = true;
				break;

			default:
				break;
		}
		// Written with plain PlayerPrefs as 1 or 2, the same values as the InputType enum.
		SaveInputType();
	}


	/// <summary>
	/// Saving game data
	/// </summary>
	void SaveData() {

		// Only a higher score replaces the stored best, and the GUI is updated along with it.
		if (finalScore > ZPlayerPrefs.GetInt("bestScore")) {
			ZPlayerPrefs.SetInt("bestScore", finalScore);
			GUIManager.guiInstance.bestScore.text = "" + finalScore;
		}

		// Token score is written only when it exceeds the stored value.
		if (tokenScore > ZPlayerPrefs.GetInt("tokenScore")) {
			SaveTokenScore();
		}

	}

	public void SaveTokenScore() {
		ZPlayerPrefs.SetInt("tokenScore", tokenScore);
	}

	public void SaveQualityToggle(bool newValue) {
		if (newValue) {
			QualitySettings.shadows = ShadowQuality.HardOnly;
			PlayerPrefs.SetInt("shadows", 1);
		} else {
			QualitySettings.shadows = ShadowQuality.Disable;
			PlayerPrefs.SetInt("shadows", 0);
		}
	}

	public void SaveSelectedShip(int shipIndex) {
		ZPlayerPrefs.SetInt("selectedShip", shipIndex);
	}

	public void SaveUnlockedShips(string numbs) {
		ZPlayerPrefs.SetString("unlockedShips", numbs);
	}


	void SaveInputType() {

		if (!inputType) {
			// joystick
			PlayerPrefs.SetInt("inputType", 1);
		} else {
			//static
			PlayerPrefs.SetInt("inputType", 2);
		}

	}



	/// <summary>
	/// Load game state on start
	/// </summary>
	void LoadData() {

		GUIManager.guiInstance.bestScore.text = "" + ZPlayerPrefs.GetInt("bestScore");

		int tokenScoreSaved = ZPlayerPrefs.GetInt("tokenScore");
		tokenScore = tokenScoreSaved;
		GUIManager.guiInstance.tokenScoreText.text = "" + tokenScoreSaved;

		// With no saved value this defaults to 2, so tap controls are chosen.
		if (PlayerPrefs.GetInt("inputType", 2) == 1) {
			GUIManager.guiInstance.ChangeControlsJoystick();
		} else {
			GUIManager.guiInstance.ChangeControlsTap();
		}

		// Shadows default to on when nothing is saved.
		if (PlayerPrefs.GetInt("shadows", 1) == 1) {
			QualitySettings.shadows = ShadowQuality.HardOnly;
			GUIManager.guiInstance.shadowToggle.isOn = true;
		} else {
			QualitySettings.shadows = ShadowQuality.Disable;
			GUIManager.guiInstance.shadowToggle.isOn = false;
		}

		activeShip = ZPlayerPrefs.GetInt("selectedShip");
		activeUnlockedShips = ZPlayerPrefs.GetString("unlockedShips", "0");

		// Called last, after activeShip and activeUnlockedShips have been loaded.
		store.Init();
	}

	void OnApplicationFocus(bool hasFocus)
     {
         // Flushes ZPlayerPrefs whenever the app loses focus.
         if (!hasFocus)
         {
             //save data
             ZPlayerPrefs.Save();
         }
     }

     void OnApplicationPause(bool isPaused)
     {
         GUIManager.guiInstance.GamePauseStateButton(isPaused);
     }

	void Start () {

		LoadData();
		SetQuality();

	}

	void Update () {

		if (!gameOver) {
			// Grants one point per second of play; lastUpdate marks the last tick.
			if (Time.time - lastUpdate > 1) {
				AddScore(1);
				lastUpdate = Time.time;
			}
		}

	}

	public void GivePlayerShield() {

		playerScript.ActivateShield();

	}

	public void GoFrenzy() {

		CameraShaker.Instance.ShakeOnce(3f, 3f, 0.1f, 2f);

		// Raises speed from the 7.5 set by EndFrenzy; EndGame calls EndFrenzy so the next run
		// starts at normal speed.
		playerScript.moveSpeed = 10.5f;

		var frenzyFX = playerScript.trailParticles.colorOverLifetime;
		frenzyFX.enabled = true;

	}

	public void EndFrenzy () {

		playerScript.moveSpeed = 7.5f;

		var frenzyFX = playerScript.trailParticles.colorOverLifetime;
		frenzyFX.enabled = false;

	}

	public void StartGame() {

		gameOver = false;

		score = 0;
		finalScore = 0;
		scoreMult = 0;
		UpdateScore();
		// The handle is kept so that EndGame can stop this coroutine, which means EndGame must not
		// run before StartGame.
		SpawnTorpedoes = StartCoroutine(SpawnTorpedos());

	}

	public void ResetPlayer() {

		player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		player.gameObject.SetActive(true);

	}

	public void PlayerDied () {

		gameOver = true;
		GUIManager.guiInstance.ShowRespawnMenu();
	}

	/// <summary>
	/// Clears gameOver without restarting the spawner, because only EndGame stops SpawnTorpedos.
	/// </summary>
	public void ContinueGameReward () {
		playerScript.MakeInvincible();
		gameOver = false;

		player.gameObject.SetActive(true);

	}

	public void EndGame () {

		gameOver = true;

		playerScript.ResetControlInput();

		EndFrenzy();

		StopCoroutine(SpawnTorpedoes);

		SaveData();

	}

	public void ClearBattlefield() {

		for (int i = 0; i < torpedoPools.Length; i++) {
			torpedoPools[i].DisableAll();
		}

		tokenPool.DisableAll();
		shipEnemy.DisableAll();
		shipShots.DisableAll();
		shieldPool.DisableAll();

		activeHazards = 0;

	}

	/// <summary>
	/// Each pass of the loop is one wave. Waves 0, 1 and 2 fire five torpedoes from random pools.
	/// From wave 3 on, every third wave fires three torpedoes from a single pool and then a line or
	/// a fan of straight torpedoes. From wave 1 on, half the waves also add an enemy ship and a
	/// shield.
	/// </summary>
	IEnumerator SpawnTorpedos() {

		int counter = 0;

		int torpedoPoolIndex = 0; // objectPools index;
		int mainSpawnCount = 5; // torpedos to spawn until error

		yield return new WaitForSeconds(startWait);

		while (true) {

			if (UnityEngine.Random.value < 0.5f && counter > 0) {
				SpawnShipEnemy();
				SpawnShield();
			}

			bool isSingle = false;

			if (counter % 3 == 0 && counter > 0) {
				isSingle = true;
				torpedoPoolIndex = UnityEngine.Random.Range(0, 5);
				mainSpawnCount = 3;

			}

			for (int i = 0; i < mainSpawnCount; ++i) {

				// Picks a point on an arc from 0 to 140 degrees around the player at spawnRadius.
				// At 90 degrees the point is straight above, diff is (0, -r), and the heading is
				// -90 degrees plus a random offset of up to 30 degrees either way.
				float spreadInCircle = 140 * UnityEngine.Random.value;
				Vector3 spawnPosition;
				spawnPosition = new Vector3(Mathf.Cos(spreadInCircle * Mathf.Deg2Rad), Mathf.Sin(spreadInCircle * Mathf.Deg2Rad), 0) * spawnRadius + player.transform.position;
				Vector2 diff = player.transform.position - spawnPosition;
				float angle = (Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg) + UnityEngine.Random.Range(30f, -30f);

				Quaternion spawnRotation = Quaternion.Euler(0.0f, 0.0f, angle);

				if (!isSingle) {
					torpedoPoolIndex = UnityEngine.Random.Range(0, 5);
				}

				GameObject torpedo = torpedoPools[torpedoPoolIndex].GetFree();

				// An empty pool extends the loop by one try. A second failure pushes the count
				// past 6 and ends the burst early. In single mode a null torpedo is passed on and
				// ignored by SpawnTorpedo.
				if (torpedo == null && !isSingle) {
					mainSpawnCount++;
					if (mainSpawnCount > 6) {
						mainSpawnCount = 5;
						break;
					}
				} else {
					SpawnTorpedo(torpedo, spawnPosition, spawnRotation);
					yield return new WaitForSeconds(spawnWait);
				}
			}

			// Resets the count so that a retry or a single wave does not carry into the next wave.
			mainSpawnCount = 5;
			isSingle = false;

			if (counter % 3 == 0 && counter > 0) {
				if (UnityEngine.Random.value < 0.5f) {
					SpawnLineTorpedos(UnityEngine.Random.Range(2, 6), 4.5f);
				} else {
					// Range with ints excludes the upper bound, so the fan has 3 to 5 torpedoes,
					// released half a second apart.
					int spawnCount = UnityEngine.Random.Range(3, 6);
					for (int i = 0; i < spawnCount; i++) {

						GameObject torpedoStraight = torpedoPools[5].GetFree();

						Spawn180degTorpedos(torpedoStraight, spawnCount, i);

						yield return new WaitForSeconds(0.5f);
					}

				}
			}

			// With three or fewer active hazards the next wave starts on the next frame; otherwise
			// it waits waveWait.
			if (activeHazards <= 3) {
			yield return null;
			} else {
				yield return new WaitForSeconds (waveWait);
			}

			counter++;
		}
	}


	void SpawnShield() {

		float spreadInCircle = 200 * UnityEngine.Random.value;

		Vector3 randomSpawnPos;

		// Shields appear farther out than other spawns, at radius 22 on an arc from 0 to 200
		// degrees.
		randomSpawnPos = new Vector3(Mathf.Cos(spreadInCircle * Mathf.Deg2Rad), Mathf.Sin(spreadInCircle * Mathf.Deg2Rad), 0) * 22 + player.transform.position;

		GameObject shield = shieldPool.GetFree();

		if (shield != null) {
			shield.transform.position = randomSpawnPos;
			shield.transform.rotation = Quaternion.identity;
			shield.SetActive(true);
		}
	}

	void SpawnShipEnemy() {

		float spreadInCircle = 180 * UnityEngine.Random.value;

		Vector3 spawnPosition = new Vector3(Mathf.Cos(spreadInCircle * Mathf.Deg2Rad), Mathf.Sin(spreadInCircle * Mathf.Deg2Rad), 0) * spawnRadius + player.transform.position;

		Vector2 diff = player.transform.position - (spawnPosition);
		float angle = (Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);

		Quaternion spawnRotation = Quaternion.Euler(0.0f, 0.0f, angle);

		GameObject enemy = shipEnemy.GetFree();

		if (enemy != null) {
			enemy.transform.position = spawnPosition;
			enemy.transform.rotation = spawnRotation;
			enemy.SetActive(true);
		}

	}

	/// <summary>
	/// All torpedoes share one heading toward the player. Each placed torpedo moves the next spawn
	/// point spread units along its up axis, so they form a line.
	/// </summary>
	void SpawnLineTorpedos(int torpedoCount, float spread) {

		float spreadInCircle = 180 * UnityEngine.Random.value;

		Vector3 spawnPosition = new Vector3(Mathf.Cos(spreadInCircle * Mathf.Deg2Rad), Mathf.Sin(spreadInCircle * Mathf.Deg2Rad), 0) * spawnRadius + player.transform.position;

		Vector2 diff = player.transform.position - (spawnPosition);
		float angle = (Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);

		Quaternion spawnRotation = Quaternion.Euler(0.0f, 0.0f, angle);

		for (int i = 0; i < torpedoCount; ++i) {

			GameObject torpedo = torpedoPools[5].GetFree();
			SpawnTorpedo(torpedo, spawnPosition, spawnRotation);
			if (torpedo != null) {
				spawnPosition += torpedo.transform.up * spread;
			}
		}

	}


	void Spawn180degTorpedos(GameObject torpedo, int torpedoCount, int loopNum) {

		// Sin and cos are swapped, so -90, 0 and 90 degrees land left, above and right of the
		// player. With three torpedoes, loopNum 0, 1 and 2 give -90, 0 and 90. torpedoCount must
		// be at least 2, or the division fails.
		float angle = 180f / (torpedoCount - 1) * loopNum - 90f;
		Vector3 spawnPosition = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0) * spawnRadius + player.transform.position;

		Vector2 diff = player.transform.position - (spawnPosition);
		float angleRot = (Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);

		Quaternion spawnRotation = Quaternion.Euler(0.0f, 0.0f, angleRot);

			SpawnTorpedo(torpedo, spawnPosition, spawnRotation);

	}


	void SpawnTorpedo(GameObject torpedo, Vector3 pos, Quaternion rot) {

		if (torpedo != null) {

			tb = torpedo.GetComponent<TorpedoBehaviour>();

			// Only an available torpedo is placed and counted in activeHazards.
			if (tb.isAvailable) {
				torpedo.transform.position = pos;
				torpedo.transform.rotation = rot;
				torpedo.SetActive(true);
				activeHazards++;
			}
		}

	}

}
