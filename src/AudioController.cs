using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds asked for every frame as short bursts, through AudioHandler.
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController Instance;

    private readonly Dictionary<string, List<float>> bursts = new Dictionary<string, List<float>>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Plays clipKey unless it already played count times in the last window seconds.
    /// </summary>
    public void PlaySoundBurst(int count, float window, string clipKey)
    {
        if (!bursts.TryGetValue(clipKey, out List<float> played))
            bursts[clipKey] = played = new List<float>();

        played.RemoveAll(x => Time.time - x >= window);

        if (played.Count >= count)
            return;

        played.Add(Time.time);
        AudioHandler.instance.PlayClip(clipKey);
    }
}
