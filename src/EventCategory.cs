/// <summary>
/// Event categories, of which Game is the only one.
/// </summary>
public enum EventCategory
{
    Game
}
