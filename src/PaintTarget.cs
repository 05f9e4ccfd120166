using Es.InkPainter;
using UnityEngine;

/// <summary>
/// A spot a tool paints or places ink on, for one procedure. Not Makeup.PaintTarget, which names
/// the canvases.
/// </summary>
public class PaintTarget : MonoBehaviour
{
    public Level.ProcedureType procedureRequired;
    public InkCanvas inkCanvas;

    public bool onCanvas;
    public bool onlyToolAlign;
    public bool executeOnlyOnce;

    public Vector3 inkScale = Vector3.one;
    public Quaternion inkRotation = Quaternion.identity;
    public Vector3 velocityOffset;

    public Color paintColor = Color.white;

    public AudioSource audioSource;
    public float audioInitVolume = 1f;
    public bool skipAudio;

    [HideInInspector]
    public bool wasInit;

    public void SetAudioSource()
    {
        if (!audioSource.isPlaying)
        {
            audioSource.volume = audioInitVolume;
            audioSource.Play();
        }
    }

    /// <summary>
    /// A done target stops answering the tool's overlap.
    /// </summary>
    public void DisableCollision()
    {
        foreach (Collider col in GetComponents<Collider>())
            col.enabled = false;
    }
}
