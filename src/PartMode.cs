/// <summary>
/// Two part modes, Levitate and Fall, numbered 0 and 1.
/// </summary>
public enum PartMode
{
    Levitate,
    Fall
}
