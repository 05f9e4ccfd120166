// Stand-in for Meta Audience Network's RewardedVideoAd: LoadAd loads, Show plays it at once (impression, complete).
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class RewardedVideoAd
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;
        public Action RewardedVideoAdComplete;

        private readonly string placementId;
        private bool disposed;

        public RewardedVideoAd(string placementId)
        {
            this.placementId = placementId;
            AudienceNetworkAds.Record($"new RewardedVideoAd({placementId})");
        }

        public void Register(GameObject gameObject) => AudienceNetworkAds.Record($"Register({placementId}, {gameObject?.name})");

        public void LoadAd()
        {
            AudienceNetworkAds.Record($"LoadAd({placementId})");
            ServiceStandIns.Later(() =>
            {
                if (!disposed)
                {
                    RewardedVideoAdDidLoad?.Invoke();
                }
            });
        }

        public bool Show()
        {
            AudienceNetworkAds.Record($"Show({placementId})");
            ServiceStandIns.Later(() =>
            {
                if (!disposed)
                {
                    RewardedVideoAdWillLogImpression?.Invoke();
                    RewardedVideoAdComplete?.Invoke();
                }
            });
            // Always true, even before a load; the real Show returns false when no ad is loaded.
            return true;
        }

        public void Dispose()
        {
            AudienceNetworkAds.Record($"Dispose({placementId})");
            disposed = true;
        }
    }
}
