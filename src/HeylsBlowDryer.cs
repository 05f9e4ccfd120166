/// <summary>
/// A procedure that adds only a static Singleton, set in Awake; everything else comes from
/// Procedure.
/// </summary>
public class HeylsBlowDryer : Procedure
{
    public static HeylsBlowDryer Singleton;

    private void Awake()
    {
        Singleton = this;
    }
}
