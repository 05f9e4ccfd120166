using UnityEngine;

/// <summary>
/// The customer's skin in the procedure zone: where tools go back to, the animated body and the
/// thumb up shown at the end.
/// </summary>
public class CharacterSkin : MonoBehaviour
{
    public Transform HandMoveObject;
    public Transform AnimatorObject;
    public Animator characterAnimator;
    public GameObject thumbUp;
    public GameObject Boobs;
}
