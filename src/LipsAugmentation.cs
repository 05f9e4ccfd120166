/*
 * Declares a Procedure subclass whose Start and Update callbacks are empty.
 */
using UnityEngine;
using DG.Tweening;

public class LipsAugmentation : Procedure
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
