public class EventFactory
{
    public const string PlayerAddItem = "PlayerAddItem";

    public static readonly EventFactory Instance = new EventFactory();

    public void FireEvent(EventCategory category, EventReward eventReward)
    {
        if (eventReward.eventType != PlayerAddItem) return;

        foreach (var reward in eventReward.rewards)
        {
            if (reward.factoryType == RewardFactory.Gold)
                DataManager.instance.AddMoney(reward.amount, false);
        }
    }
}
