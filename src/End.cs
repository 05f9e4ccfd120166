using UnityEngine;

/// <summary>
/// The blood splash at a blob's end. The scene's first End is the shared one; each splash spawned
/// from BloodGreen carries its own and plays its sound as it starts.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class End : MonoBehaviour
{
    public static End instance;

    public GameObject BloodGreen;
    public Sprite balloonImage;
    public GameObject core;

    [HideInInspector]
    public MeshCollider col;
    [HideInInspector]
    public AudioClip sound;

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }

    private void Start()
    {
        if (sound != null)
            GetComponent<AudioSource>().PlayOneShot(sound);
    }
}
