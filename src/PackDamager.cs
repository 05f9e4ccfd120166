/*
 * Counts packs and is shared through Singleton, which Awake sets. SpendPack subtracts the count,
 * so a negative count adds packs.
 */
using UnityEngine;

public class PackDamager : MonoBehaviour
{
    public static PackDamager Singleton;
    public int packs;

    private void Awake()
    {
        Singleton = this;
    }

    public void SpendPack(int count)
    {
        packs -= count;
    }
}
