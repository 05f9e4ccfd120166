/*
 * Keeps one playable graph alive across scene loads and, on Play, spawns the effect, plays the
 * sound and passes the clip and graph to AnimationHelper.
 */
using UnityEngine;
using UnityEngine.Playables;

public class SimplePlay : MonoBehaviour
{
    public AnimationClip clip;
    public AudioClip sound;
    public GameObject effect;
    private PlayableGraph graph;

    void Start()
    {
        graph = PlayableGraph.Create();
        graph.Play();
        DontDestroyOnLoad(this.gameObject);
    }

    public void Play()
    {
        if (effect)
        {
            Instantiate(effect);
        }
        if(sound != null)
            AudioHandler.instance.PlayClip(sound.name);
        if(clip != null)
            AnimationHelper.Play(clip, graph);
    }

    void OnDestroy()
    {
        graph.Destroy();
    }
}
