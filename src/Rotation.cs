/*
 * On entering the state, picks the clockwise or antiClockwise trigger with even odds, unless the
 * animator's phase2 bool is already set.
 */
using UnityEngine;

public class Rotation : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!animator.GetBool("phase2"))
        {
            int ranDir = Random.Range(0, 2);

            if (ranDir == 0)
            {
                animator.SetTrigger("clockwise");
            }
            else
            {
                animator.SetTrigger("antiClockwise");
            }
        }
    }
}
