// Stand-in for AppLovin MAX's MaxSdkBase: the nested types ADManager uses.
public class MaxSdkBase
{
    public enum BannerPosition
    {
        BottomCenter
    }

    public struct Reward
    {
        public string Label;
        public int Amount;
    }

    public class SdkConfiguration
    {
    }
}
