/// <summary>
/// A ZoneController with nothing of its own, distinct only by its type.
/// </summary>
public class MakeupZoneController : ZoneController
{
}
