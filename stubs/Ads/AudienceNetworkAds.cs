// Stand-in for Meta Audience Network's AudienceNetworkAds: initialisation, and the call record of the whole SDK.
using System.Collections.Generic;

namespace AudienceNetwork
{
    public static class AudienceNetworkAds
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Initialize() => Record("Initialize()");

        internal static void Record(string entry) => ServiceStandIns.Record(Calls, "AudienceNetwork." + entry);
    }
}
