/*
 * Spins and bobs a collectible's visual. On contact with a Player-tagged collider, it shows a
 * pooled pickup effect, adds one token to the score and hides itself.
 */
using UnityEngine;

public class Token : MonoBehaviour {
	public GameObject VFX;
	GameObject effect;
	public float magnitude = 0.2f;
	public float speed = 2f;
	public float pongSpeed = 1.5f;
	
	// Update is called once per frame
	void Update () {
		VFX.transform.Rotate(new Vector3(0, 0, 30) * speed * Time.deltaTime);
		// The visual follows the token in x and y, while z swings between 0 and -magnitude.
		VFX.transform.position = new Vector3(transform.position.x,transform.position.y, -Mathf.PingPong(Time.time * pongSpeed, magnitude));
	}
	private void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			
			effect = GameController.Instance.coinEffect.GetFree();
			if (effect != null) {
				effect.transform.position = transform.position;
				effect.SetActive(true);
			}
			GameController.Instance.AddTokenScore(1);
			gameObject.SetActive(false);
			
		}
	}
}
