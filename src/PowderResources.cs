/*
 * Keeps the powder count on the instance set last in Awake; RemovePowder subtracts the given
 * amount.
 */
using UnityEngine;

public class PowderResources : MonoBehaviour
{
    public static PowderResources Singleton;
    public int powderResource;

    private void Awake()
    {
        Singleton = this;
    }

    public void RemovePowder(int amount)
    {
        powderResource -= amount;
    }
}
