/// <summary>
/// Category values IAP and REWARD, numbered 0 and 1.
/// </summary>
public enum GACategory
{
    IAP,
    REWARD
}
