using System.Collections.Generic;
using UnityEngine;

public class TimeLimitedOfferManager : MonoBehaviour
{
    [System.Serializable]
    public class Offer
    {
        public string itemId;

        // Kept per product, where AccountManager.IsPurchased reads it.
        public bool owned
        {
            get => AccountManager.IsPurchased(itemId);
            set => PlayerPrefs.SetInt("Purchased_" + itemId, value ? 1 : 0);
        }
    }

    public static TimeLimitedOfferManager Instance;

    public bool realBuyButtonEnabled;
    public List<Offer> offers;

    // Offer time in whole minutes.
    public int counter => (int)(Utils.CurrentUnixTime / 60);

    void Awake()
    {
        Instance = this;
    }

    // The buy button sells offer 3 until it is owned, then offer 4.
    public Offer GetOffer34()
    {
        return offers[3].owned ? offers[4] : offers[3];
    }
}
