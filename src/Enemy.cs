/*
 * Drives a chasing enemy: each physics step it moves toward the player. It dies on a player bullet
 * hit, on victory, or while the boss health bar reads 100 to 130 or 0. KillEnemy is the single
 * exit path: it counts the kill, spawns a coin popup, plays one of three death sounds, shakes the
 * camera and destroys the object. The isDead flag makes repeated calls from collisions, triggers
 * and FixedUpdate in the same frame harmless.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public float moveSpeed = 0.1f;
    public int howManyCoinsToDrop = 1;

    private Rigidbody2D rb;

    public GameObject deathParticles;

    private GameObject Player;
    private Vector3 direction;
    private GameManagement gameManagementScript;
    private Player playerScript;
    private bool gameOverDieTranslate;
    private bool hasCollided;

    private bool hasTriggered;
    private bool isDead;
    [HideInInspector]
    public bool dropsCoin = true;

    public GameObject coinPop;

    private SoundManager soundManager;

    private CameraShake cameraShakeScript;

    private EnemyShoot enemyShootScript;

    private BossHP bossHP;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        enemyShootScript = GetComponent<EnemyShoot>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        cameraShakeScript = Camera.main.transform.parent.GetComponent<CameraShake>();
        gameManagementScript = GameObject.Find("GameManagement").GetComponent<GameManagement>();

        // bossHP is set only when the health bar exists at spawn; FixedUpdate re-checks the bar
        // before reading it.
        if (GameObject.Find("BossHealthBar"))
        {
            bossHP = GameObject.Find("BossHealthBar").GetComponent<BossHP>();
        }
    }

    private void FixedUpdate()
    {
        FollowPlayer();
        if (gameManagementScript.gameOverVictory)
        {
            KillEnemy();
        }

        if (GameObject.Find("BossHealthBar"))
        {
            // Clears enemies while boss HP is between 130 and 100 inclusive, or exactly 0; for
            // example at 125 they die, at 99 they stay.
            if ((bossHP.currentHP <= 130 && bossHP.currentHP >= 100) || bossHP.currentHP == 0)
            {
                KillEnemy();
            }
        }

    }
    private void FollowPlayer()
    {
        if (GameObject.Find("Player"))
        {
            Player = GameObject.Find("Player");

            playerScript = Player.GetComponent<Player>();
            if (playerScript.gameOverDie)
            {
                gameOverDieTranslate = true;
            }

            direction = Player.transform.position - transform.position;

            // The sprite's up axis is pointed away from the player; the vector is normalized only
            // afterwards, for the movement step.
            transform.up = -direction;
            direction.Normalize();
        }
        else
        {
            // Without a player, direction keeps its last value, so the enemy keeps drifting the
            // same way.
            Player = gameObject;
        }
        // Speed is scaled to the fixed step: 0.1 × 60 × 0.02 s gives 0.12 units per step at a 0.02
        // s timestep.
        rb.MovePosition(transform.position + direction * moveSpeed * 60f * Time.fixedDeltaTime);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Bullet" && !hasCollided)
        {
            hasCollided = true;
            dropsCoin = true;
            KillEnemy();
        }
        if (col.gameObject.layer == 8)
        {
            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), col.gameObject.GetComponent<Collider2D>());
        }
        if (col.gameObject.layer == 10)
        {
            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), col.gameObject.GetComponent<Collider2D>());
        }
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Bullet" && !hasTriggered)
        {
            hasTriggered = true;
            dropsCoin = true;
            KillEnemy();
        }
        // An Enemy2 clone hit by an enemy bullet dies without dropping a coin.
        if (name == "Enemy2(Clone)" && col.name == "EnemyBullet(Clone)")
        {
            dropsCoin = false;
            KillEnemy();
        }
    }

    public void KillEnemy()
    {
        // Destroy waits for the frame's end, so a second call in the same frame is ignored.
        if (isDead)
        {
            return;
        }
        isDead = true;
        if (GetComponent<EnemyShoot>())
        {
            if(enemyShootScript.canExplode)
            {
                // Exploding shooters drop a random 1 to 5 coins, since the int upper bound is
                // exclusive.
                howManyCoinsToDrop = Random.Range(1, 6);
            }
        }

        if (!gameManagementScript.gameOverVictory && !gameOverDieTranslate)
        {
            gameManagementScript.enemiesKilled++;
        }
        if (dropsCoin)
        {
            GameObject Coinpop = Instantiate(coinPop, transform.position, Quaternion.Euler(0, 0, Random.Range(-25, 25)));
            CoinPop coin = Coinpop.GetComponent<CoinPop>();

            // This is set right after Instantiate, before the popup's Start reads it for display
            // and payout.
            coin.howManyCoins = howManyCoinsToDrop;
        }

        int sound = Random.Range(0, 3);
        if (sound == 0)
        {
            soundManager.Die1();
        }
        else if (sound == 1)
        {
            soundManager.Die2();
        }
        else if (sound == 2)
        {
            soundManager.Die3();
        }

        cameraShakeScript.EnemyShake();
        Instantiate(deathParticles, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
