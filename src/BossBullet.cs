/*
 * Destroys a boss projectile with a sound and an effect when it hits a player bullet, the player
 * or anything on layer 8, or as soon as the game is won. GameManagement and SoundManager are
 * looked up by object name in Start, so both must exist in the scene.
 */
using UnityEngine;

public class BossBullet : MonoBehaviour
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
        if (col.tag == "Bullet" || col.tag == "Player" || col.gameObject.layer == 8)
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
