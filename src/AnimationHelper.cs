/*
 * Plays a clip by creating a clip playable for it in the given graph and starting that graph.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

public static class AnimationHelper
{
	public static void Play(AnimationClip clip, PlayableGraph graph)
	{
		AnimationClipPlayable.Create(graph, clip);
		graph.Play();
	}
}
