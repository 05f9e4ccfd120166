/*
 * Interacting with the key opens the current stage's prison and detaches the effect transform
 * while keeping its world position, so it outlives the destroyed key object. It then restarts the
 * pickup particles.
 */
using System;
using UnityEngine;

public class Key : MonoBehaviour, IInteractable
{
    public ParticleSystem pickupSfx;
    
    public Transform keySfx;

    public void Start()
    {
        this.keySfx.localPosition = new Vector3(0f, 0f, 0f);
    }

    public bool Interact()
    {
        this.Start();
        StageManager.Instance.currentStage.prison.Open();
        this.keySfx.SetParent(null, true);
        UnityEngine.Object.Destroy(base.gameObject);
        GamesController.Instance.finishPrice = 4;
        this.pickupSfx.Stop();
        this.pickupSfx.Play();
        return true;
    }
}
