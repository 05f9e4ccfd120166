public class EventFactory
{
    public const string PlayerAddItem = "PlayerAddItem";

    public static readonly EventFactory Instance = new EventFactory();

    // Gold is the only reward kind: it goes to the player's money.
    public void FireEvent(EventCategory category, EventReward eventReward)
    {
        foreach (var reward in eventReward.rewards)
            DataManager.instance.AddMoney(reward.amount, false);
    }
}
