using UnityEngine;

/// <summary>
/// A pooled particle effect: VFXManager hands it out by type and takes it back when it has played.
/// </summary>
public class ParticlePool : MonoBehaviour
{
    public enum ParticleType
    {
        COIN_SMASH
    }

    public ParticleType type;
    public float lifeTime = 1f;
    public InitData Settings;

    public void InitializeParticle(InitData data)
    {
        Settings.InitialVelocity = data.InitialVelocity;
        Settings.SizeMultiplier = data.SizeMultiplier;
        transform.localScale = Vector3.one * data.SizeMultiplier;
    }
}
