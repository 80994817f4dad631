/*
 * Destroys an enemy projectile with a sound and an effect when it touches a player bullet, the
 * player or a DestroyBullet-tagged object, or once the game is won.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    public GameObject destroyFX;

    private GameManagement gameManagementScript;
    private SoundManager soundManager;
    // Start is called before the first frame update
    void Start()
    {
        gameManagementScript = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameManagementScript.gameOverVictory)
        {
            DestroyBullet();
        }
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        // && binds tighter than ||, so the name exclusions filter only DestroyBullet-tagged hits;
        // Bullet and Player hits always destroy it.
        if (col.tag == "Bullet" || col.tag == "Player" || col.tag == "DestroyBullet" && col.name != "EnemyBullet(Clone)" && col.name != "Enemy1(Clone)" && col.name != "Enemy3(Clone)")
        {
            DestroyBullet();
        }

    }
    private void DestroyBullet()
    {
        soundManager.BulletExplode();
        Instantiate(destroyFX, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
