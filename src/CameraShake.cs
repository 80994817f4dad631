using UnityEngine;


public class CameraShake : MonoBehaviour {
    //manages multiple animations for camera shake effect

	private Animator animator;
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
	}
	
    public void PlayerShake() { //when player is hit
        // The int overload excludes the upper bound, so shake is 1, 2 or 3 and exactly one trigger
        // fires.
        int shake = UnityEngine.Random.Range(1, 4);
        if (shake == 1) {
            animator.SetTrigger("1");
        }
        if (shake == 2) {
            animator.SetTrigger("2");
        }
        if (shake == 3) {
            animator.SetTrigger("3");
        }
    }

    public void EnemyShake() {//when enemy is hit
        // Same 1 to 3 pick, using the enemy triggers.
        int shake = UnityEngine.Random.Range(1, 4);
        if (shake == 1) {
            animator.SetTrigger("a");
        }
        if (shake == 2) {
            animator.SetTrigger("b");
        }
        if (shake == 3) {
            animator.SetTrigger("c");
        }
    }
}
