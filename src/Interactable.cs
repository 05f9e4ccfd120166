/*
 * Makes a trigger collider act as a pickup or a zone, with myType choosing the reaction. Start
 * runs a bob-and-turn loop for coins or a turn loop for keys, and both loops end once the
 * component is disabled. A collider on a layer in triggerMask collects a coin or key once, or just
 * fires onTriggerEnter for other types. Finish reacts in OnTriggerStay instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public partial class Interactable : MonoBehaviour
{
    public Interactable.InteractableType myType;

    public LayerMask triggerMask;

    public UnityEvent onTriggerEnter;

    public ParticleSystem effect;

    public MeshRenderer mesh;

    public Rigidbody rg;

    private bool isDone;

    public enum InteractableType
    {
        Trigger,
        Finish,
        Coin,
        Key
    }

    public void Start()
    {
        if (this.myType == Interactable.InteractableType.Coin)
        {
            base.StartCoroutine(this.Anim());
            return;
        }
        if (this.myType == Interactable.InteractableType.Key)
        {
            base.StartCoroutine(this.Spin());
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        // Builds the collider's layer bit, e.g. layer 8 gives 256, and ignores the collider unless
        // that bit is set in triggerMask.
        if (((1 << other.gameObject.layer) & this.triggerMask.value) == 0)
        {
            return;
        }
        if (this.myType == Interactable.InteractableType.Coin || this.myType == Interactable.InteractableType.Key)
        {
            this.mesh.enabled = false;
            if (this.effect)
            {
                this.effect.Play();
            }
            // Disabling the component makes the while loops in Anim and Spin exit on their next
            // resume.
            this.enabled = false;
            this.isDone = false;
            base.GetComponent<Collider>().enabled = false;
            this.onTriggerEnter?.Invoke();
            base.GetComponent<IInteractable>()?.Interact();
            // The object is removed half a second later, after its mesh is already hidden.
            UnityEngine.Object.Destroy(base.gameObject, 0.5f);
            return;
        }
        this.onTriggerEnter?.Invoke();
    }

    public void OnTriggerStay(Collider other)
    {
        // There is no layer check here, so any collider staying in a Finish trigger counts.
        // Disabling the collider right away stops further stay calls, so the event fires once.
        if (this.myType == Interactable.InteractableType.Finish)
        {
            base.GetComponent<Collider>().enabled = false;
            base.GetComponent<IInteractable>()?.Interact();
            this.onTriggerEnter?.Invoke();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if ((this.myType == Interactable.InteractableType.Coin || this.myType == Interactable.InteractableType.Key) && !this.isDone)
        {
            this.isDone = true;
        }
    }

    private void OnDisable()
    {
        this.enabled = false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (this.myType != Interactable.InteractableType.Key)
        {
            return;
        }
        Gizmos.DrawCube(base.transform.position, new Vector3(1f, 1f, 1f));
    }

    // Coins bob and turn until they are picked up.
    private IEnumerator Anim()
    {
        Vector3 start = this.mesh.transform.localPosition;
        while (this.enabled)
        {
            // Bobs up to 0.15 units above and below the start position at 4 radians a second,
            // about 1.57 s per cycle, and turns 180° a second, a full turn every 2 s.
            this.mesh.transform.localPosition = start + Vector3.up * (Mathf.Sin(Time.time * 4f) * 0.15f);
            this.mesh.transform.Rotate(0f, 180f * Time.deltaTime, 0f);
            yield return null;
        }
    }

    // Keys turn until they are picked up.
    private IEnumerator Spin()
    {
        while (this.enabled)
        {
            // At 90° a second, one full turn takes 4 s.
            this.mesh.transform.Rotate(0f, 90f * Time.deltaTime, 0f);
            yield return null;
        }
    }
}
