/*
 * Each public method plays one assigned clip as a one-shot on this object's AudioSource. The
 * source is fetched in Start, so these methods must be called only after Start has run.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip shootSound;
    public AudioClip bulletExplodeSound;
    public AudioClip die1Sound;
    public AudioClip die2Sound;
    public AudioClip die3Sound;
    public AudioClip gameOverSound;

    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Shoot()
    {
        audioSource.PlayOneShot(shootSound);
    }

    public void BulletExplode()
    {
        audioSource.PlayOneShot(bulletExplodeSound);
    }

    public void Die1()
    {
        audioSource.PlayOneShot(die1Sound);
    }

    public void Die2()
    {
        audioSource.PlayOneShot(die2Sound);
    }

    public void Die3()
    {
        audioSource.PlayOneShot(die3Sound);
    }

    public void GameOver()
    {
        audioSource.PlayOneShot(gameOverSound);
    }
}
