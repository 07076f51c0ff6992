/*
 * Tracks whether one projectile item has been bought, and restores and saves that state and its
 * price label's visibility through PlayerPrefs.
 */
using UnityEngine;

public class BuyProjectiles : MonoBehaviour
{
    /// <summary>
    /// 1 means not bought and 0 means bought; Check acts only on 0.
    /// </summary>
    private int isBought = 1;
    public string saveIndex;
    public string savePriceState;
    public float price;
    public GameObject priceText;
    public float Price => price;
    
    public int IsBought
    {
        get { return isBought; }
        set { isBought = value; }
    }

    void Start()
    {
        if (PlayerPrefs.HasKey(saveIndex)) 
        {
            isBought = PlayerPrefs.GetInt(saveIndex);
        }

        if (PlayerPrefs.HasKey(savePriceState))
        {
            if (PlayerPrefs.GetInt(savePriceState) == 0)
            {
                priceText.SetActive(false);
            }
        }
        
        Check();
    }

    public void Check()
    {
        if (isBought == 0)
        {
            if (priceText.activeInHierarchy)
            {
                priceText.SetActive(false);
            }
            PlayerPrefs.SetInt(saveIndex, isBought);
            // Runs after the label is hidden, so the saved price state is 0 and Start hides the
            // label on the next launch.
            PlayerPrefs.SetInt(savePriceState,priceText.activeInHierarchy? 1 : 0);
        }
    }
}
