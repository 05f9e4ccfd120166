using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    public static VFXManager instance;

    public List<ParticlePool> prefabs;
    private readonly List<ParticlePool> pool = new List<ParticlePool>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The effect plays after delay, so the caller can set its colour and init data first. Unless
    /// it loops, it goes back to the pool after its lifeTime.
    /// </summary>
    public ParticlePool PlayVFX(ParticlePool.ParticleType type, Vector3 position, Vector3 euler, float delay, bool loop)
    {
        ParticlePool particle = pool.Find(x => x.type == type && !x.gameObject.activeSelf);
        if (particle == null)
        {
            particle = Instantiate(prefabs.Find(x => x.type == type), transform);
            pool.Add(particle);
        }
        particle.transform.position = position;
        particle.transform.eulerAngles = euler;
        particle.gameObject.SetActive(true);
        DOVirtual.DelayedCall(delay, () =>
        {
            particle.GetComponentInChildren<ParticleSystem>().Play();
            if (!loop)
            {
                DOVirtual.DelayedCall(particle.lifeTime, () => particle.gameObject.SetActive(false));
            }
        });
        return particle;
    }
}
