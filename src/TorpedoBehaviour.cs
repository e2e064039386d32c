using UnityEngine;

/// <summary>
/// A pooled torpedo: flies straight at its speed, explodes on what it hits, and feeds the bonus
/// meter while it flies near the ship.
/// </summary>
public class TorpedoBehaviour : MonoBehaviour {
	public float speed = 5f;
	// Within this distance of the ship the torpedo fills the bonus meter.
	public float nearDistance = 3f;
	// Passed to ScoreGradientChange: 1 fills the meter at one per second against its drain.
	public float fillAmount = 1f;
	public float flightTime = 8f;

	// True while it waits in its pool; GameController launches only available torpedoes.
	public bool isAvailable = true;
	float launchTime;

	void OnEnable () {
		isAvailable = false;
		launchTime = Time.time;
	}

	void OnDisable () {
		isAvailable = true;
	}

	void Update () {
		// The spawners turn the Atan2 angle into a z rotation, so right is the axis aimed at the ship.
		transform.position += transform.right * speed * Time.deltaTime;

		if (Time.time - launchTime > flightTime) {
			Free();
			return;
		}

		GameObject ship = GameController.Instance.player;
		if (ship.activeInHierarchy && Vector3.Distance(transform.position, ship.transform.position) < nearDistance) {
			GUIManager.guiInstance.ScoreGradientChange(fillAmount);
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("PickUp")) {
			return;
		}

		// The explosion is skipped if the pool has none free.
		GameObject explosion = GameController.Instance.explosionPoolTorp.GetFree();
		if (explosion != null) {
			explosion.transform.position = transform.position;
			explosion.SetActive(true);
		}

		// Another torpedo or an enemy ship: both torpedoes of a collision call these, and the
		// limiters in GameController make that one score and one coin.
		if (!other.CompareTag("Player")) {
			GameController.Instance.AddScoreHazardOnHit(10);
			GameController.Instance.SpawnToken(transform.position);
		}

		Free();
	}

	// Back to the pool; the torpedo no longer counts as a hazard.
	void Free () {
		GameController.Instance.activeHazards--;
		gameObject.SetActive(false);
	}
}
