/// <summary>
/// A class with no fields or methods.
/// </summary>
public class MissionWatchInterstitialAd
{
}
