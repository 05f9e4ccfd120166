/// <summary>
/// A serializable pairing of a RewardFactory kind with an integer amount.
/// </summary>
[System.Serializable]
public class Reward
{
    public RewardFactory factoryType;
    public int amount;
}
