/*
 * A MonoBehaviour whose Start and Update hooks both have empty bodies.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
