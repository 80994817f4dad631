/*
 * On entering its animator state, starts the BossPhase1 fire loop; the flag keeps later entries on
 * this behaviour from starting a second, overlapping loop.
 */
using UnityEngine;

public class ShootPhase1 : StateMachineBehaviour
{
    private BossPhase1 bossPhase1;

    private bool alreadyStartedShooting = false;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (GameObject.Find("BossPhase1"))
        {
            bossPhase1 = GameObject.Find("BossPhase1").GetComponent<BossPhase1>();
        }
        if (!alreadyStartedShooting)
        {
            StartShooting();
        }
    }
    private void StartShooting()
    {
        bossPhase1.Shoot();
        alreadyStartedShooting = true;
    }
}
