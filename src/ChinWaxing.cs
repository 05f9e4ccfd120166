/// <summary>
/// A procedure that adds only a static Singleton, set in Awake, for other code to reach it.
/// </summary>
public class ChinWaxing : Procedure
{
    public static ChinWaxing Singleton;

    private void Awake()
    {
        Singleton = this;
    }
}
