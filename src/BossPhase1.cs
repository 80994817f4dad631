/*
 * Runs the first boss phase: a self-repeating fire loop, health thresholds that switch phases, and
 * a short lock on player input at the start. Shoot schedules ShootCooldown, which calls Shoot
 * again until stopShooting is set, so one call starts an endless stream; ShootPhase1 makes that
 * first call from the animator. Update watches the shared BossHP. At 180 or less, enemy spawning
 * starts. At 130 or less, spawning stops, the player's shooting and this loop stop, and the
 * animator's phase2 bool is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossPhase1 : MonoBehaviour
{
    public GameObject bullet;

    public Transform gunTip;

    private GameManagement gameManagement;

    private float bulletSpeed = 35f;
    private float shootCooldown = 0.06f;

    public BossHP hpScript;

    private bool phase1_5isCalled;
    private bool phase2isCalled;

    public GameObject ParticleFX;

    private Player playerScript;

    private CameraShake cameraShake;

    public GameObject transition;

    public Animator animator;

    private bool stopShooting;

    // Start is called before the first frame update
    void Start()
    {
        cameraShake = GameObject.Find("CameraParent").GetComponent<CameraShake>();
        gameManagement = GameObject.Find("GameManagement").GetComponent<GameManagement>();

        if (GameObject.Find("Player"))
        {
            playerScript = GameObject.Find("Player").GetComponent<Player>();
        }
        StartCoroutine(PlayerControls());
    }
    /// <summary>
    /// Freezes player movement and shooting for the first 3 seconds of the fight.
    /// </summary>
    IEnumerator PlayerControls()
    {
        playerScript.disableMoving = true;
        playerScript.disableShooting = true;
        yield return new WaitForSeconds(3f);
        playerScript.disableMoving = false;
        playerScript.disableShooting = false;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Bullet")
        {
            hpScript.TakeDamage(1);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Each phase flag makes its step run once; if HP falls past both marks in one frame,
        // Phase1_5 runs first and Phase2 then turns spawning back off.
        if (hpScript.currentHP <= 180 && !phase1_5isCalled)
        {
            Phase1_5();
        }
        if (hpScript.currentHP <= 130 && !phase2isCalled)
        {
            Phase2();
        }
    }

    public void Shoot()
    {
        GameObject Bullet = Instantiate(bullet, gunTip.position, transform.rotation);
        Rigidbody2D rb = Bullet.GetComponent<Rigidbody2D>();
        // An impulse of 35 along the gun tip's up axis; with the 0.06 s cooldown this gives at
        // most about 16 bullets a second.
        rb.AddForce(gunTip.up * bulletSpeed, ForceMode2D.Impulse);

        StartCoroutine(ShootCooldown());
    }
    IEnumerator ShootCooldown()
    {
        yield return new WaitForSeconds(shootCooldown);

        if (!stopShooting)
        {
            Shoot();
        }
    }
    IEnumerator Transition()
    {
        transition.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        transition.SetActive(false);
    }

    private void Phase1_5()
    {
        phase1_5isCalled = true;
        cameraShake.PlayerShake();
        StartCoroutine(Transition());
        gameManagement.doEnemiesSpawn = true;
        gameManagement.doesEnemy1Spawn = true;
        gameManagement.SpawnLoop();
    }

    private void Phase2()
    {
        phase2isCalled = true;
        cameraShake.PlayerShake();
        StartCoroutine(Transition());
        gameManagement.doEnemiesSpawn = false;
        gameManagement.doesEnemy1Spawn = false;
        if (GameObject.Find("Player"))
        {
            playerScript.disableShooting = true;
        }
        stopShooting = true;
        animator.SetBool("phase2", true);
    }
}
