using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    public float diamondCount;
    public Text diamondText;

    void Start()
    {
        // The count is saved as a float under "Diamonds", as AdsManager saves a reward.
        if (PlayerPrefs.HasKey("Diamonds"))
        {
            diamondCount = PlayerPrefs.GetFloat("Diamonds");
        }
        diamondText.text = diamondCount.ToString();
    }

    public void Buy(BuyProjectiles item)
    {
        // A bought item costs nothing more; with too few diamonds nothing changes.
        if (item.IsBought != 0 && diamondCount >= item.Price)
        {
            diamondCount -= item.Price;
            diamondText.text = diamondCount.ToString();
            PlayerPrefs.SetFloat("Diamonds", diamondCount);
            item.IsBought = 0;
            item.Check();
        }
    }
}
