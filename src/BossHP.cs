/*
 * Holds boss health, which TakeDamage lowers and each frame clamps to 0 before copying it to the
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHP : MonoBehaviour
{
    public int currentHP = 200;
    public Slider hpSlider;
    public void TakeDamage(int i)
    {
        currentHP -= i;
    }
    // Update is called once per frame
    void Update()
    {
        if (currentHP <= 0)
        {
            currentHP = 0;
        }
        hpSlider.value = currentHP;
    }
}
