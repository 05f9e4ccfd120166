/// <summary>
/// These are the ways PlayerController.Appear can bring the player in; Jump grows it from zero
/// scale.
/// </summary>
public enum AppearType
{
    Jump
}
