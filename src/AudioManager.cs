/*
 * Passes sound requests on to AudioHandler.instance. Clip names go to its PlayClip, speed becomes
 * its music pitch, volume goes to its mixer, and stopping or muting touches its sound sources.
 * Awake publishes instance; the static methods need only AudioHandler.instance.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour, IAudioService
{
	public const string ParticleExplosion = "PARTICLE_EXPLOSION";
	public const string CoinsPop = "COINS_POP";

	public static AudioManager instance;

	public float volumeLevel = 1f;

	public float speed
	{
		// Speed is the music's pitch, so 2 plays the music twice as fast and higher.
		get => AudioHandler.instance.musicSource.pitch;
		set => AudioHandler.instance.musicSource.pitch = value;
	}

	private void Awake()
	{
		instance = this;
	}

	public static void PlaySound(string clip, float minPitch, float maxPitch, float volume)
	{
		// The pitch is drawn anew on each call, anywhere between minPitch and maxPitch.
		AudioHandler.instance.PlayClip(clip, volume, Random.Range(minPitch, maxPitch));
	}

	public static void StopAllSound()
	{
		AudioHandler.instance.StopRapidPlay();
		AudioHandler.instance.soundSource.Stop();
		AudioHandler.instance.soundLoopSource.Stop();
	}

	public void Play(string clip, Transform at)
	{
		PlaySFX(clip);
	}

	public void PlaySFX(string clip)
	{
		AudioHandler.instance.PlayClip(clip);
	}

	public void PlaySFXByName(string clip)
	{
		PlaySFX(clip);
	}

	public void ButtonClickSound()
	{
		PlaySFX("BUTTON_CLICK");
	}

	public void ChangeSkinSound()
	{
		PlaySFX("CHANGE_SKIN");
	}

	public void PlayBell()
	{
		PlaySFX("BELL");
	}

	public void PlayFinale()
	{
		PlaySFX("FINALE");
	}

	// volumeLevel is linear (0..1); the mixer takes decibels, -80 being silence.
	public void SetVolumeLevel(float level)
	{
		// For example, 0.5 gives 20 × log10(0.5), about -6 dB; 1 gives 0 dB; 0 or below gives -80.
		AudioHandler.instance.master.SetFloat("Volume", level > 0 ? 20f * (float)System.Math.Log10(level) : -80f);
	}

	public void MuteAllEffects()
	{
		AudioHandler audio = AudioHandler.instance;
		// Both sources take the opposite of soundSource's current state, so they end up matched
		// even if they differed before.
		audio.soundSource.mute = audio.soundLoopSource.mute = !audio.soundSource.mute;
	}
}
