/*
 * Shows a floating coin amount, adds it to the saved Coins total in PlayerPrefs after half a
 * second, and removes itself one second later.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CoinPop : MonoBehaviour
{
    public int howManyCoins = 1;
    public TextMeshPro coinPopText;
    // Start is called before the first frame update
    void Start()
    {
        coinPopText.text = "$ " + howManyCoins.ToString();
        StartCoroutine(AddCoin());
    }
    IEnumerator AddCoin()
    {
        yield return new WaitForSeconds(0.5f);
        // A missing key reads as 0, so the first pop starts the total.
        int currentCoins = PlayerPrefs.GetInt("Coins");
        currentCoins += howManyCoins;
        PlayerPrefs.SetInt("Coins", currentCoins);
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
