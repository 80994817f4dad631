/*
 * Drives the player ship: each frame it turns toward the mouse, reads the movement axes, picks one
 * of three gun layouts from saved preferences and fires on a cooldown, while the physics step
 * turns the stored axes into velocity. Update writes moveInputX/moveInputY and FixedUpdate reads
 * them. Contact with DestroyBullet-tagged objects or Laser-tagged triggers calls KillPlayer, which
 * spawns death particles, shows the game-over UI, shakes the camera and destroys the ship unless
 * victory was already reached.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    Rigidbody2D rb;
    float moveInputX;
    float moveInputY;
    /// <summary>
    /// Not units per second on its own; PlayerMovement multiplies it by 60 and by fixedDeltaTime.
    /// </summary>
    float moveSpeed = 15f;

    public GameObject bulletPrefab;
    public float bulletSpeed = 25f;
    /// <summary>
    /// Seconds left until the next shot is allowed; canShoot starts true, so this starting value
    /// never delays the first shot.
    /// </summary>
    float shootTime = 0.5f;
    bool canShoot = true;

    public ParticleSystem deathParticles;

    public Transform gun1Tip; public GameObject gun1; 
    public Transform gun2Tip1; public Transform gun2Tip2; public GameObject gun2;
    public Transform gun3Tip1; public Transform gun3Tip2; public Transform gun3Tip3; public GameObject gun3;

    /// <summary>
    /// Update overwrites these from PlayerPrefs every frame while shooting is enabled, so inspector
    /// values don't hold then.
    /// </summary>
    public bool shootSingle = true; public bool shootDouble; public bool shootTriple;
    /// <summary>
    /// Cooldown copied into shootTime after every shot.
    /// </summary>
    public float shootTime1 = 0.5f;

    public bool disableShooting;
    public bool disableMoving;
    public bool gameOverDie;

    public GameObject gameOverScreen;
    public Animator ScoreUIAnimator;

    GameManagement gameManagementScript;
    EnemyShoot enemyShootScript;
    SoundManager soundManager;
    CameraShake cameraShakeScript;

    private void Awake()
    {
        // With vSync on, the frame rate follows the display refresh and targetFrameRate is
        // ignored.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 0;
    }

    void Start()
    {
        // Time.timeScale is static and survives scene loads, so a scale left at another value
        // (such as 0) is reset here.
        Time.timeScale = 1;

        rb = GetComponent<Rigidbody2D>();

        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        // Requires the main camera to have a parent carrying CameraShake.
        cameraShakeScript = Camera.main.transform.parent.GetComponent<CameraShake>();
        gameManagementScript = GameObject.Find("GameManagement").GetComponent<GameManagement>();
    }
    
    void Update()
    {
        RotatePlayer();

        // Zeroing the input on victory lets FixedUpdate bring the ship to a stop.
        if (!gameManagementScript.gameOverVictory)
        {
            moveInputX = Input.GetAxisRaw("Horizontal");
            moveInputY = Input.GetAxisRaw("Vertical");
        } else
        {
            moveInputX = 0;
            moveInputY = 0;
        }

        if (!disableShooting)
        {
            // GetInt returns 0 for a missing key, so a fresh save gives the single gun; the
            // TripleGuns check runs last, so it wins over DoubleGuns.
            if (PlayerPrefs.GetInt("DoubleGuns") == 0) { shootSingle = true; shootDouble = false; shootTriple = false; }
            if (PlayerPrefs.GetInt("DoubleGuns") == 1) { shootSingle = false; shootDouble = true; shootTriple = false; }
            if (PlayerPrefs.GetInt("TripleGuns") == 1) { shootSingle = false; shootDouble = false; shootTriple = true; }

            if (shootSingle) 
            { 
                gun1.SetActive(true); 
                gun2.SetActive(false); 
                gun3.SetActive(false); 
            }
            else if (shootDouble) 
            { 
                gun1.SetActive(false); 
                gun2.SetActive(true); 
                gun3.SetActive(false); 
            }
            else if (shootTriple) 
            { 
                gun1.SetActive(false); 
                gun2.SetActive(false); 
                gun3.SetActive(true); 
            }

            Shoot();

        } else
        {
            // Shoot isn't called here, so the cooldown stops counting down while shooting is
            // disabled.
            gun1.SetActive(false);
            gun2.SetActive(false);
            gun3.SetActive(false);
        }

    }

    private void FixedUpdate()
    {
        PlayerMovement();
    }

    void PlayerMovement()
    {
        if (!disableMoving)
        {
            // With a fixed step of 0.02 s and full input on one axis, 15 * 60 * 0.02 = 18 units
            // per second.
            rb.velocity = new Vector2(moveSpeed * 60f * moveInputX, moveSpeed * 60f * moveInputY) * Time.fixedDeltaTime;
        } else
        {
            rb.velocity =  new Vector3 (0, 0, 0);
        }
    }

    void RotatePlayer()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // The z component is dropped so the ship only rotates in the 2D plane to face the cursor.
        Vector2 direction = new Vector2(mousePos.x - transform.position.x, mousePos.y - transform.position.y);
        transform.up = direction;
    }

    void Shoot()
    {
        // Counts down only while Shoot runs; at 60 fps a 0.5 s cooldown takes about 30 frames to
        // reach 0.
        shootTime -= Time.deltaTime;

        shootTime = Mathf.Max(shootTime, 0);

        if (shootTime == 0) { canShoot = true; }

        // Holding the button fires again each time the cooldown reaches 0.
        if (Input.GetMouseButton(0) && canShoot && !gameManagementScript.gameOverVictory && !gameManagementScript.isPaused)
        {
            if (shootSingle)
            {
                GameObject bullet = Instantiate(bulletPrefab, gun1Tip.position, gun1Tip.rotation);

                Rigidbody2D bulletRB = bullet.GetComponent<Rigidbody2D>();
                // The impulse follows each tip's own up direction, so angled tips spread the
                // shots.
                bulletRB.AddForce(gun1Tip.up * bulletSpeed, ForceMode2D.Impulse);
            }

            else if (shootDouble)
            {
                GameObject bullet1 = Instantiate(bulletPrefab, gun2Tip1.position, gun2Tip1.rotation);
                GameObject bullet2 = Instantiate(bulletPrefab, gun2Tip2.position, gun2Tip2.rotation);

                Rigidbody2D bullet1RB = bullet1.GetComponent<Rigidbody2D>();
                bullet1RB.AddForce(gun2Tip1.up * bulletSpeed, ForceMode2D.Impulse);

                Rigidbody2D bullet2RB = bullet2.GetComponent<Rigidbody2D>();
                bullet2RB.AddForce(gun2Tip2.up * bulletSpeed, ForceMode2D.Impulse);
            }

            else if (shootTriple)
            {
                GameObject bullet1 = Instantiate(bulletPrefab, gun3Tip1.position, gun3Tip1.rotation);
                GameObject bullet2 = Instantiate(bulletPrefab, gun3Tip2.position, gun3Tip2.rotation);
                GameObject bullet3 = Instantiate(bulletPrefab, gun3Tip3.position, gun3Tip3.rotation);

                Rigidbody2D bullet1RB = bullet1.GetComponent<Rigidbody2D>();
                bullet1RB.AddForce(gun3Tip1.up * bulletSpeed, ForceMode2D.Impulse);

                Rigidbody2D bullet2RB = bullet2.GetComponent<Rigidbody2D>();
                bullet2RB.AddForce(gun3Tip2.up * bulletSpeed, ForceMode2D.Impulse);

                Rigidbody2D bullet3RB = bullet3.GetComponent<Rigidbody2D>();
                bullet3RB.AddForce(gun3Tip3.up * bulletSpeed, ForceMode2D.Impulse);
            }

            soundManager.Shoot();
            shootTime = shootTime1;
            canShoot = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // While the ship's object is on layer 8, these hits don't kill it.
        if (col.gameObject.tag == "DestroyBullet" && gameObject.layer != 8)
        {
            KillPlayer();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "DestroyBullet" && gameObject.layer != 8)
        {
            KillPlayer();
        }

        // Touching an EnemyShoot object starts that enemy's explosion; the ship isn't killed by
        // this branch itself.
        if (col.gameObject.GetComponent<EnemyShoot>())
        {
            enemyShootScript = col.gameObject.GetComponent<EnemyShoot>();
            enemyShootScript.ExplodeInitiate();
        }

        if (col.tag == "Laser")
        {
            KillPlayer();
        }
    }

    public void KillPlayer()
    {
        // Destroy comes last so the particles, UI and sounds are triggered first; the particles
        // are a separate object and outlive the ship.
        if (!gameManagementScript.gameOverVictory)
        {
            Instantiate(deathParticles, transform.position, transform.rotation);
            gameOverDie = true;
            gameOverScreen.SetActive(true);

            if (ScoreUIAnimator.gameObject.activeInHierarchy)
            {
                ScoreUIAnimator.SetTrigger("GameOver");
            }

            cameraShakeScript.PlayerShake();
            soundManager.GameOver();
            Destroy(gameObject);
        }
    }

}
