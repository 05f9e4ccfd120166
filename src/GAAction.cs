/// <summary>
/// Action values spend, offer, impression and unlocked, numbered 0 to 3.
/// </summary>
public enum GAAction
{
    spend,
    offer,
    impression,
    unlocked
}
