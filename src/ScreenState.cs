/// <summary>
/// Screen states; Playing is the only one defined.
/// </summary>
public enum ScreenState
{
    Playing
}
