using UnityEngine;

public class Player : MonoBehaviour
{
    //the particles shown around the player while invincible
    public GameObject invincibleParticles;
    //the shield around the player
    public GameObject shieldParticles;
    //the trail attached to the back of the spaceship
    public ParticleSystem trailParticles;
    //visual part of the spaceship that tilts in the turn direction
    public Transform VFX;
    Rigidbody rb;

    GameObject explosion;

    float h;
    float v;
    float targetAngle;
    float inputDir;
    float tiltDir;
    //this speed is constant, so the spaceship's fix speed is constantly given
    public float moveSpeed = 7.5f;

    //possible to adjust as much as you like
    public float TurnSpeed = 5;

    //values to adjust
    public float TapTurnRetarder = 20;

    //the angle in which the spaceship is rotated when it is turning
    public float TiltAmount = 10;
    //the speed of the tilt effect of the spaceship
    public float TiltSpeed = 10;

    //simple bool to keep track of the shield
    public bool isShieldActive = false;

    [SerializeField]
    bool invincible = false;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // Rigidbody velocities are set in the physics step; Update only animates visuals.
        InputData(Time.fixedDeltaTime);
    }

    void Update()
    {
        //our virtual space plane (VFX) within our spaceship will always tilt in the direction, where the move command came from
        VFX.localRotation = Quaternion.Slerp(VFX.localRotation, Quaternion.Euler(0, tiltDir * TiltAmount + 180, 0f), TiltSpeed * Time.deltaTime);

        if (invincible)
        {
            //the invincibleParticles rotate around the player while the player is invincible
            invincibleParticles.transform.Rotate(0, 0, 180 * Time.deltaTime);
        }

        if (isShieldActive)
        {
            //the shield rotates around the player to indicate the shield is active
            shieldParticles.transform.Rotate(0, 0, 180 * Time.deltaTime);
        }
    }

    void InputData(float deltaTime)
    {
        //a bool is used to switch between making the spaceship turning sharply on a button press or turning soothly (this is called either TAP-Mode or HOLD-Mode)
        //TAP inputType/Mode is a fix turn angle speed for each buttom press
        if (GameController.Instance.inputType)
        {
            //getting the horizontal cross-platform axis from the asset package CnControls
            h = CnControls.CnInputManager.GetAxis("Horizontal");

            /*important to understand here! we want to change direction by our axis input, while the spaceship keeps flying along its own up direction
             "Up" of the spaceship transform is rotated with the turning, so the flight direction follows the turn*/
            inputDir = h * deltaTime * Mathf.Abs(TurnSpeed - TapTurnRetarder);

            //our tilt direction for tilting the spaceship smoothly when changing direction
            tiltDir = h;

            //apply the direction we calculated, so the spaceship is rotated smoothly (if you change TurnSpeed value, the turning speed will also change!), use angularVelocity for rotation
            rb.angularVelocity = new Vector3(0, 0, -inputDir);

            //addition of forward direction, spaceship flies (up - relative to the spaceship) and use velocity for directional movement
            rb.velocity = transform.up * moveSpeed;
        }
        //HOLD- Mode is a soft turning method
        else
        {
            //getting the horizontal and veritcal cross-platform axis from the asset package CnControls
            h = CnControls.CnInputManager.GetAxis("Horizontal");
            v = CnControls.CnInputManager.GetAxis("Vertical");

            //calculate the desired target angle we should turn towards by our input
            float theta = Mathf.Atan2(h, v);
            // With no stick input the last target is kept and the ship holds its heading; pushing
            // straight up gives 0, which is a target like any other.
            if (h != 0 || v != 0)
            {
                targetAngle = theta;
            }

            //calculate the current angle by our velocity
            float angle = Mathf.Atan2(rb.velocity.x, rb.velocity.y);

            //calculate the angleDiff between the current angle and the target angle
            float angleDiff = (targetAngle - angle);

            //Angle offset is due to crossing between negativ and positiv values in our angle
            if (angleDiff > Mathf.PI)
            {
                // (PI / 180) * 360 is 2π. Wrapping keeps angleDiff within -π..π so the ship turns
                // the shorter way, e.g. target 3.0, angle -3.0 gives 6.0, wrapped to about -0.28.
                angleDiff -= ((Mathf.PI / 180) * 360);
            }
            if (angleDiff < -Mathf.PI)
            {
                angleDiff = ((Mathf.PI / 180) * 360) + angleDiff;
            }

            //make sure the calculated angleDiff is still between -1 and 1
            tiltDir = Mathf.Clamp(angleDiff, -1f, 1f);

            //calculate the direction we want to change, used for the soft hold turning
            inputDir = tiltDir * deltaTime * TurnSpeed;

            //apply the direction we calculated, so the spaceship is rotated smoothly (if you change TurnSpeed value, the turning speed will also change!), use angularVelocity for rotation
            rb.angularVelocity = new Vector3(0, 0, -inputDir);

            //calculate the directional movement of the spaceship, use velocity for directional movement, the spaceship flies in the direction and speed the angularVelocity is and changes direction if we change our direction with the input
            rb.velocity = transform.up * moveSpeed;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Pickups return early so they never consume the shield or kill the ship.
        if (other.gameObject.CompareTag("PickUp"))
        {
            return;
        }

        //if shield is active, the shield just gets deactivated and the player spaceship is spared
        if (isShieldActive == true)
        {
            // The shield absorbs exactly one hit and is spent even while invincible.
            isShieldActive = false;
            //disable the shield particles
            shieldParticles.SetActive(false);
        }
        else if (invincible == false)
        {
            //otherwise, if there is a hit without a shield and we are not invincible, get the explosion object from the pooled object
            Explode();
            // This runs after Explode has deactivated the ship.
            GameController.Instance.PlayerDied();
        }
    }

    //method called from game controller
    public void ActivateShield()
    {
        // Avoids re-enabling particles that are already running.
        if (isShieldActive == true)
        {
            return;
        }
        //enabled shield and the shield particles
        isShieldActive = true;
        shieldParticles.SetActive(true);
    }

    //simple helper method to reset the input
    public void ResetControlInput()
    {
        h = 0;
        v = 0;
        targetAngle = 0;
        inputDir = 0;
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;
    }

    //method called from game controller
    public void MakeInvincible()
    {
        invincible = true;
        //enable the invincibleparticles
        invincibleParticles.SetActive(true);
        // The string must match the method name. A second activation schedules another call, and
        // the first one ends invincibility 3 s after the first activation.
        Invoke("BreakInvincible", 3);
    }

    //the power-up lasts for a few seconds
    void BreakInvincible()
    {
        invincibleParticles.SetActive(false);
        invincible = false;
    }

    //activates the explosion (from the game controller), spawns it at the player location and then deactivates the spaceship
    void Explode()
    {
        explosion = GameController.Instance.explosionPoolTorp.GetFree();
        // If the pool has no free explosion, none is shown, but the ship is still deactivated.
        if (explosion != null)
        {
            explosion.transform.position = transform.position;
            explosion.SetActive(true);
        }

        gameObject.SetActive(false);
    }
}
