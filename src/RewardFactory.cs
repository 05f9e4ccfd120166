/// <summary>
/// Reward kinds; Gold is the only one defined.
/// </summary>
public enum RewardFactory
{
    Gold
}
