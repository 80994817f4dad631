/*
 * When the animator enters this state, enemy spawning restarts with Enemy2 enabled and spawnSpeed
 * at 2; each entry calls SpawnLoop again.
 */
using UnityEngine;

public class Phase3_5 : StateMachineBehaviour
{
    private GameManagement gameManagement;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        gameManagement = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        gameManagement.doesEnemy2Spawn = true;
        gameManagement.doEnemiesSpawn = true;
        gameManagement.spawnSpeed = 2f;
        gameManagement.SpawnLoop();
    }
}
