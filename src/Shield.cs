/*
 * A pickup that gives the player a shield on contact, plays a pooled coin effect and deactivates
 * itself. Meanwhile its VFX spins about z and bobs along z while following the shield's x and y.
 */
using UnityEngine;

public class Shield : MonoBehaviour {

    public GameObject VFX;
    GameObject effect;

    //Magnitude is the maximum distance it will move.
    public float magnitude = 0.2f;
    //Speed is how fast it will get from 0 to magnitude
    public float speed = 2;
    /// <summary>
    /// pongSpeed sets the bob rate, while speed scales the 30 degrees per second spin.
    /// </summary>
    public float pongSpeed = 1.5f;
    
    void Update () {

        
        VFX.transform.Rotate(new Vector3(0f, 0f, 30f) * speed * Time.deltaTime);
        VFX.transform.position = new Vector3(
            transform.position.x,
            transform.position.y,
            -Mathf.PingPong(Time.time * pongSpeed, magnitude));

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            effect = GameController.Instance.coinEffect.GetFree();
            if (effect != null)
            {
                effect.transform.position = transform.position;
                effect.SetActive(true);
            }
            GameController.Instance.GivePlayerShield();
            gameObject.SetActive(false);
        }
    }
}
