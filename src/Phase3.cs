/*
 * Controls the last boss form. Damage is enabled after an intro delay. At 30 HP the boss turns
 * invulnerable to player bullets and switches the animator to phase3_5. At 0 HP it stops spawning,
 * stops player movement and declares victory a second later. Health lives in the shared BossHP,
 * which clamps it to 0, so the death check can test for equality. Enemy bullets passing through
 * the boss deal 3 damage while a player exists, and this still applies while it is invincible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Phase3 : MonoBehaviour
{
    public GameObject introParticles;

    public BossHP hpScript;

    private bool canTakeDamage;
    private bool isInvincible;

    private Animator animator;

    public GameObject transition;

    private bool phase3_5isCalled;
    private bool deathIsCalled;

    private CameraShake cameraShake;

    private GameManagement gameManagement;

    private Player playerScript;

    public GameObject deathParticles;
    // Start is called before the first frame update
    void Start()
    {
        gameManagement = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        cameraShake = GameObject.Find("CameraParent").GetComponent<CameraShake>();
        animator = GetComponent<Animator>();
        StartCoroutine(BossActivate());
    }
    /// <summary>
    /// Intro particles appear at 5.7 s, and damage is enabled at 8.5 s, when the transition overlay
    /// is also hidden.
    /// </summary>
    IEnumerator BossActivate()
    {
        yield return new WaitForSeconds(5.7f);
        Instantiate(introParticles, transform.position, transform.rotation);
        yield return new WaitForSeconds(2.8f);
        canTakeDamage = true;
        transition.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {

        // Runs every frame at 30 or below; Phase3_5 guards itself with its own flag.
        if (hpScript.currentHP <= 30)
        {
            Phase3_5();
        }

        // HP stays 0 until DeathWait destroys the object, so the death runs only once.
        if (hpScript.currentHP == 0 && !deathIsCalled)
        {
            deathIsCalled = true;
            if (GameObject.Find("Player"))
            {
                playerScript = GameObject.Find("Player").GetComponent<Player>();
                playerScript.disableMoving = true;
            }
            gameManagement.doEnemiesSpawn = false;
            gameManagement.doesEnemy2Spawn = false;
            Instantiate(deathParticles, transform.position, transform.rotation);
           StartCoroutine(DeathWait());
        }
    }
    IEnumerator DeathWait()
    {
        yield return new WaitForSeconds(1f);
        // Victory is flagged only after the one-second wait, and bullets and enemies that read
        // gameOverVictory then clear themselves.
        gameManagement.gameOverVictory = true;
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (!isInvincible && canTakeDamage)
        {
            if (col.gameObject.tag == "Bullet")
            {
                hpScript.TakeDamage(1);
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "EnemyBullet(Clone)")
        {
            if (GameObject.Find("Player"))
            {
                hpScript.TakeDamage(3);
            }
        }
    }

    IEnumerator Transition()
    {
        transition.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        transition.SetActive(false);
    }

    private void Phase3_5()
    {
        if (!phase3_5isCalled)
        {
            phase3_5isCalled = true;
            cameraShake.PlayerShake();
            StartCoroutine(Transition());
            isInvincible = true;
            animator.SetBool("phase3_5", true);
        }
    }
}
