// Stand-in for the project's Firebase Analytics wrapper FirebaseAnalytics: records events, sends nothing.
using System;
using System.Collections.Generic;

public class FirebaseAnalytics
{
    public class AnalyticsInitException : Exception
    {
        public AnalyticsInitException(string message) : base(message)
        {
        }
    }

    public static readonly List<string> Calls = new List<string>();
    private static FirebaseAnalytics instance;
    public static FirebaseAnalytics Instance => instance ??= new FirebaseAnalytics();

    internal static void ResetStandIn()
    {
        Calls.Clear();
        instance = null;
    }

    private static void Record(string entry) => ServiceStandIns.Record(Calls, "FirebaseAnalytics." + entry);

    public void LogEvent(string name, Dictionary<string, object> parameters) => Record($"LogEvent({name}, {ServiceStandIns.Format(parameters)})");
    public void LogAD(string adType, string action) => Record($"LogAD({adType}, {action})");
    public void LogAD_ads(string name, string value) => Record($"LogAD_ads({name}, {value})");
    public void LogBoughtNoAds(string result) => Record($"LogBoughtNoAds({result})");
    public void LogBuy(string productId, int count) => Record($"LogBuy({productId}, {count})");
    public void LogPurchase(string productId, float price, string currency) => Record($"LogPurchase({productId}, {price}, {currency})");

    public void LogInAppPurchase(float revenue, string currency, string title, string description, string transactionId, string price)
    {
        Record($"LogInAppPurchase({revenue}, {currency}, {title}, {description}, {transactionId}, {price})");
    }
}
