using UnityEngine;

/// <summary>
/// The customer as a procedure drives it: physics, the brushes in play, input, colour, render
/// order and animations by clip.
/// </summary>
public class SmartCharacter : Character
{
    [System.Serializable]
    public class Agent
    {
        public bool agentVisible = true;
    }

    public Agent agent;
    public Color darkColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    [HideInInspector]
    public GameObject[] brushes;

    /// <summary>
    /// With physics on, the character's bodies stop being kinematic and its front area collides.
    /// </summary>
    public void PhysicsData(bool physics, Collider area)
    {
        area.enabled = physics;

        foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
            body.isKinematic = !physics;
    }

    public void BrushesData(GameObject[] brushes)
    {
        this.brushes = brushes;
    }

    public void Movable(bool movable)
    {
        move = movable;
    }

    public void SetDarkColor()
    {
        character.material.color = darkColor;
    }

    public void SetRenderQueue(int queue)
    {
        character.material.renderQueue = queue;
    }

    /// <summary>
    /// Plays the clip on the layer from its start; a null clip sends the layer to its empty state.
    /// </summary>
    public void SetAnimation(AnimationClip clip, int layer, bool loop)
    {
        anim.SetBool("Loop", loop);
        anim.Play(clip != null ? clip.name : "Empty", layer, 0);
    }
}
