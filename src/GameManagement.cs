/*
 * Escape flips isPaused and switches Time.timeScale between 1 and 0. SpawnLoop starts a chain of
 * coroutines: each waits spawnSpeed seconds, spawns at one random point and, while doEnemiesSpawn
 * holds, starts the next.
 */
using System.Collections;
using UnityEngine;

public class GameManagement : MonoBehaviour
{
    public bool gameOverVictory;
    public bool isPaused;
    public bool soundAlreadyPlaying;
    public int enemiesKilled;

    public bool doEnemiesSpawn;
    public bool doesEnemy1Spawn;
    public bool doesEnemy2Spawn;
    public float spawnSpeed = 3f;

    public GameObject enemy1;
    public GameObject enemy2;
    public Transform[] spawnPoints;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            isPaused = !isPaused;
            Time.timeScale = isPaused ? 0 : 1;
        }
    }

    public void SpawnLoop()
    {
        StartCoroutine(SpawnWait());
    }

    IEnumerator SpawnWait()
    {
        // The wait uses scaled time, so a pause halts spawning. With both enemy flags set, both
        // enemies spawn at the same point.
        yield return new WaitForSeconds(spawnSpeed);
        if (doEnemiesSpawn)
        {
            Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
            if (doesEnemy1Spawn)
            {
                Instantiate(enemy1, spawnPoint.position, Quaternion.identity);
            }
            if (doesEnemy2Spawn)
            {
                Instantiate(enemy2, spawnPoint.position, Quaternion.identity);
            }
            SpawnLoop();
        }
    }
}
