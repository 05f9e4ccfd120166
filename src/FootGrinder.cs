/// <summary>
/// A procedure that adds only a static Singleton, set in Awake; everything else comes from
/// Procedure.
/// </summary>
public class FootGrinder : Procedure
{
    public static FootGrinder Singleton;

    private void Awake()
    {
        Singleton = this;
    }
}
