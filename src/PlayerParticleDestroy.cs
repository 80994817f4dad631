/*
 * Plays the death particle effect at normal speed for one second, then runs it ten times faster
 * for three more seconds and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerParticleDestroy : MonoBehaviour
{
    public ParticleSystem ps;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DestroyTimer());
    }
    
    IEnumerator DestroyTimer()
    {
        yield return new WaitForSeconds(1);

        var main = ps.main;
        // Runs the remaining effect faster so it finishes before the object is destroyed.
        main.simulationSpeed = 10; 

        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
