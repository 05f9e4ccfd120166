/// <summary>
/// Tutorial kinds; TransitionHitTarget is the only one defined.
/// </summary>
public enum UITutorialType
{
    TransitionHitTarget
}
