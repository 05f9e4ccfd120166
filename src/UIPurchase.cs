/*
 * Nests the PurchaseType enum, whose only value is EmptyRubySpendForChest.
 */
using UnityEngine;

public class UIPurchase : MonoBehaviour
{
    public enum PurchaseType
    {
        EmptyRubySpendForChest
    }
}
