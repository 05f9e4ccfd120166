/// <summary>
/// Sound effect names; Victory is the only one defined.
/// </summary>
public enum SfxName
{
    Victory
}
