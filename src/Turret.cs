/*
 * Runs a timed turret. It aims at the player each frame, starts firing 3 seconds after spawning,
 * and fires every 0.9 seconds until its overheat timer expires, then dies on its next shot. All
 * turrets share one AudioSource on GameManagement, and each Update mirrors its playing state into
 * soundAlreadyPlaying, so shots skip Play while the clip runs. The turret named Turret4 also ends
 * the phase when it dies: it deals 30 boss damage, hides its parent group and activates the phase3
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
    public GameObject bullet;
    public Transform gunTip;
    private bool overheatComplete;

    private float shootCooldown = 0.9f;

    public GameObject spawnParticles;
    public GameObject overheatParticles;
    public GameObject deathParticles;

    public float overheatTime = 20f;

    private GameManagement gameManagement;
    private float bulletSpeed = 10f;

    private AudioSource audioSource;

    private SoundManager soundManager;

    private Player playerScript;

    public GameObject phase3;
    public GameObject transition;

    public BossHP hpScript;

    private CameraShake cameraShake;
    // Start is called before the first frame update
    void Start()
    {
        gameManagement = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        cameraShake = GameObject.Find("CameraParent").GetComponent<CameraShake>();
        audioSource = gameManagement.GetComponent<AudioSource>();
        Instantiate(spawnParticles, transform.position, transform.rotation);
        StartCoroutine(SpawnWait());
        StartCoroutine(OverheatTimer());
    }

    // Update is called once per frame
    void Update()
    {
        if (GameObject.Find("Player"))
        {
            playerScript = GameObject.Find("Player").GetComponent<Player>();
            Vector3 direction = GameObject.Find("Player").transform.position - transform.position;

            // Turns the turret's up axis toward the player, the opposite of how Enemy orients
            // itself.
            transform.up = direction;
            direction.Normalize();
        }
        if (audioSource.isPlaying)
        {
            gameManagement.soundAlreadyPlaying = true;
        }
        else
        {
            gameManagement.soundAlreadyPlaying = false;
        }
    }

    IEnumerator OverheatTimer()
    {
        // With the default 20 s, overheat particles appear at 15 s and the turret is marked
        // overheated at 20 s, but only if a player still exists.
        yield return new WaitForSeconds(overheatTime - 5f);
        Instantiate(overheatParticles, transform.position, Quaternion.identity);
        yield return new WaitForSeconds(5);
        if (GameObject.Find("Player"))
        {
            overheatComplete = true;
        }
    }
    IEnumerator SpawnWait()
    {
        yield return new WaitForSeconds(3);
        Shoot();
    }
    void Shoot()
    {
        GameObject Bullet = Instantiate(bullet, gunTip.position, transform.rotation);
        Rigidbody2D rb = Bullet.GetComponent<Rigidbody2D>();
        rb.AddForce(gunTip.up * bulletSpeed, ForceMode2D.Impulse);
        if (!gameManagement.soundAlreadyPlaying)
        {
            audioSource.Play();
        }
        // While not overheated, each shot schedules the next, so SpawnWait's single call keeps the
        // turret firing; once overheated, the final shot is still fired before the turret is
        // destroyed.
        if (!overheatComplete)
        {
            StartCoroutine(ShootCooldown());
        }
        else
        {
            // Range 1 to 4 yields 1, 2 or 3, one per death sound.
            int ranSound = Random.Range(1, 4);
            if (ranSound == 1)
            {
                soundManager.Die1();
            }
            else if (ranSound == 2)
            {
                soundManager.Die2();
            }
            else
            {
                soundManager.Die3();
            }
            Instantiate(deathParticles, transform.position, transform.rotation);
            if (gameObject.name == "Turret4")
            {
                Phase3();
            }

            Destroy(gameObject);
        }
    }
    IEnumerator ShootCooldown()
    {
        yield return new WaitForSeconds(shootCooldown);
        Shoot();
    }
    IEnumerator Transition()
    {
        transition.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        transition.SetActive(false);
    }

    private void Phase3()
    {
        hpScript.TakeDamage(30);
        cameraShake.PlayerShake();
        StartCoroutine(Transition());
        playerScript.disableShooting = false;
        transform.parent.gameObject.SetActive(false);
        phase3.SetActive(true);
    }
}
