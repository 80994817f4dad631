using UnityEngine;
using System.Collections;


public class EnemyShoot : MonoBehaviour {

	private Enemy enemyScript;
    private Player playerScript;
    private GameManagement gameManagementScript;
	public GameObject bullet;
    public Transform gunTip1;
    public Transform gunTip2;
	public bool canShootLR; //if enemy can shoot left and right
	private bool isPlayerInside;
	public bool canExplode; //if green enemy can explode
	public LayerMask playerMask; //checks if player is inside of explosion
    private float bulletSpeed = 25;
    private float explosionTime = 4f;
    private AudioSource audioSource;

	// Use this for initialization
	void Start () {
        gameManagementScript = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        audioSource = gameManagementScript.GetComponent<AudioSource>();

        enemyScript = GetComponent<Enemy>();
		StartCoroutine(SpawnWait());
	}
	
	// Update is called once per frame
	void Update () { //finds player script
        if(GameObject.Find("Player")) {
            playerScript = GameObject.Find("Player").GetComponent<Player>();
        }

        // Shooters keep the shared flag in step with the source every frame.
        if(canShootLR) {
            if (audioSource.isPlaying) {
                gameManagementScript.soundAlreadyPlaying = true;
            }
            else {
                gameManagementScript.soundAlreadyPlaying = false;
            }
        }
	}

	/// <summary>
	/// Any explosion timer starts before the one second wait, so a green enemy blows up
	/// explosionTime seconds after Start.
	/// </summary>
	IEnumerator SpawnWait() { //waits before beginning
		if (canExplode) { //green guy
			StartCoroutine(Explode()); //blow up one time
		}
        // Set for every enemy carrying this script, exploding ones included.
        enemyScript.dropsCoin = false; //doesn't drop coin if just spawning laser bullets
		yield return new WaitForSeconds(1);

		if (canShootLR == true) { //purple guy
			LoopShootLR();
		}
	}

	/// <summary>
	/// Fires from gunTip1 then gunTip2, one second apart, then restarts itself, so it runs until
	/// the object is gone.
	/// </summary>
	IEnumerator ShootLR() { //makes enemy spawn bullets in both directions on left and right
		yield return new WaitForSeconds(1);
        Rigidbody2D bulletShoot = Instantiate(bullet, gunTip1.position, transform.rotation).GetComponent<Rigidbody2D>();
        bulletShoot.AddForce(-gunTip1.up * bulletSpeed, ForceMode2D.Impulse);
        // The clip plays from the shared GameManagement source and is not restarted while still
        // playing.
        if (gameManagementScript.soundAlreadyPlaying == false) {
            audioSource.Play();
        }

        yield return new WaitForSeconds(1);
        Rigidbody2D bulletShootLeft = Instantiate(bullet, gunTip2.position, transform.rotation).GetComponent<Rigidbody2D>();
        bulletShootLeft.AddForce(-gunTip2.up * bulletSpeed, ForceMode2D.Impulse);
        if (gameManagementScript.soundAlreadyPlaying == false) {
            audioSource.Play();
        }

        LoopShootLR();
	}

	void LoopShootLR() {
		StartCoroutine(ShootLR());
	}

	IEnumerator Explode() {//explosion
		yield return new WaitForSeconds(explosionTime);
		ExplodeInitiate();
	}

	public void ExplodeInitiate () { //checks enemy explosion area for player
		isPlayerInside = Physics2D.OverlapCircle(transform.position, 3.2f, playerMask);
		if (isPlayerInside) {
            // The player object may already be destroyed, and playerScript is only refreshed while
            // it exists.
            if (GameObject.Find("Player")) { //checks if player is alive
			    playerScript.KillPlayer();
            }

        }
		enemyScript.KillEnemy();
	}


}
