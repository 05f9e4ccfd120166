/*
 * Drives the ad manager, the purchase manager, the no-ads button and a rewarded-video scene
 * through the simulated engine loop, then checks the ordered call logs kept by MaxSdk,
 * FirebaseAnalytics, AD_analytics, StoreStandIn and AudienceNetworkAds. The constructor resets the
 * loop and nulls static state on the managers, so no subscriber, flag or store controller carries
 * over from an earlier test. The builders activate the objects a manager may look up before the
 * manager itself, and EngineLoop.Step runs the frame work that follows activation. Most assertions
 * compare whole ordered sequences, so reordering calls inside the managers breaks them even when
 * the same calls happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AdsAndPurchaseTests
{
    /// <summary>
    /// Rewarded is the rewarded unit id the tests expect to be loaded; LogEvent is the prefix that
    /// Events strips from recorded analytics calls.
    /// </summary>
    const string Rewarded = "YOUR_REWARDED_AD_UNIT_ID", LogEvent = "FirebaseAnalytics.LogEvent(";

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one, but statics
    /// belong to the types and would otherwise survive between tests.
    /// </summary>
    public AdsAndPurchaseTests()
    {
        EngineLoop.Reset();
        ADManager.noadsEnabled = false;
        ADManager.isADPlaying = false;
        // Nulling the events drops lambdas added by earlier tests, which would otherwise bump
        // counters that no longer belong to anyone.
        ClearStatics(typeof(ADManager), "onNoAdsEnabled", "onNoAdsDisabled", "onInterstitialHideCallback");
        ClearStatics(typeof(IAPManager), "m_StoreController", "m_StoreExtensionProvider", "IAPCustomManager");
    }

    /// <summary>
    /// Sets each named static field, public or private, to null by reflection; a misspelt name
    /// makes GetField return null, so SetValue throws and the constructor fails.
    /// </summary>
    internal static void ClearStatics(System.Type type, params string[] names)
    {
        foreach (string name in names)
            type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// CCPA and age restriction are always "true" here, which is why SetDoNotSell(True) and
    /// SetIsAgeRestrictedUser(True) appear in the expected startup calls; only the GDPR value
    /// varies.
    /// </summary>
    static void MakeData(string gdpr = "accepted")
    {
        var data = Scene.Add<OpenGameData>("data");
        data.GDPRConsent = new OpenGameData.Parameter { value = gdpr };
        data.ccpaconsent = new OpenGameData.Parameter { value = "true" };
        data.ageRestricted = new OpenGameData.Parameter { value = "true" };
        data.gameObject.SetActive(true);
    }

    /// <summary>
    /// The ADManager is added and activated last, after the consent data, game data, loading screen
    /// and audio objects.
    /// </summary>
    static ADManager MakeAds(string gdpr = "accepted")
    {
        MakeData(gdpr);
        Scene.Add<GameData>("gameData").gameObject.SetActive(true);
        Scene.Add<Loading>("loading").gameObject.SetActive(true);
        var audio = Scene.Add<AudioHandler>("audio");
        // Both audio sources are assigned before activation; the rewarded test reads
        // soundSource.mute through AudioHandler.instance.
        audio.soundSource = audio.gameObject.AddComponent<AudioSource>();
        audio.soundLoopSource = audio.gameObject.AddComponent<AudioSource>();
        audio.master = new AudioMixer();
        audio.gameObject.AddComponent<AudioManager>();
        audio.gameObject.SetActive(true);
        var ads = Scene.Add<ADManager>("ads");
        ads.gameObject.SetActive(true);
        return ads;
    }

    static IAPManager MakeStore()
    {
        // Reuses an existing OpenGameData so the scene holds a single consent object.
        if (OpenGameData.Instance == null) MakeData();
        var iap = Scene.Add<IAPManager>("iap");
        iap.gameObject.SetActive(true);
        // After this step the store log already holds "Store.Initialize(noAds)", as the no-ads
        // button test asserts.
        EngineLoop.Step();
        return iap;
    }

    static IAPHandler MakeNoAdsButton(float alpha)
    {
        MakeStore();
        var handler = Scene.Add<IAPHandler>("noAdsButton");
        handler.noAdsbuttonCanvas = handler.gameObject.AddComponent<CanvasGroup>();
        handler.noAdsbuttonCanvas.alpha = alpha;
        handler.gameObject.SetActive(true);
        // Two frames run before returning; by then only the store initialisation should be logged.
        EngineLoop.Step();
        EngineLoop.Step();
        return handler;
    }

    /// <summary>
    /// Example: "FirebaseAnalytics.LogEvent(gift, {giftType=chest, reward=coins, level=4})" comes
    /// out as "gift, {giftType=chest, reward=coins, level=4}". An empty prefix keeps every LogEvent
    /// call.
    /// </summary>
    static IEnumerable<string> Events(string prefix) =>
        FirebaseAnalytics.Calls.Where(c => c.StartsWith(LogEvent + prefix)).Select(c => c.Substring(LogEvent.Length).TrimEnd(')'));

    [Fact]
    public void AwakeReadsRemoteConfigStartsTheSdkAndRaisesTheAdsState()
    {
        // The saved consent is "accepted" while the data object says "pending"; the expected calls
        // still include SetHasUserConsent(True).
        PlayerPrefs.SetString("GDPRConsent", "accepted");
        int disabled = 0;
        ADManager.onNoAdsDisabled += () => disabled++;

        var ads = MakeAds(gdpr: "pending");
        // A second ADManager is woken while one already exists; the assertion expects it to be
        // destroyed (false as a Unity object) and the first to stay the instance.
        var second = Scene.Add<ADManager>("ads2");
        second.gameObject.SetActive(true);
        EngineLoop.Step();

        Assert.Equal((true, false, true, 1), (ads == ADManager.instance, (bool)second, ads.enableAds, disabled));
        // The SDK is initialised before the app-open ad is shown and the rewarded ad is loaded,
        // and the three consent flags are set after those.
        Assert.Equal(new[] { "MaxSdk.SetVerboseLogging(False)", "MaxSdk.InitializeSdk()", "MaxSdk.ShowAppOpenAd(YOUR_APP_OPEN_AD_UNIT_ID)",
            "MaxSdk.LoadRewardedAd(YOUR_REWARDED_AD_UNIT_ID)", "MaxSdk.SetHasUserConsent(True)", "MaxSdk.SetDoNotSell(True)", "MaxSdk.SetIsAgeRestrictedUser(True)" }, MaxSdk.Calls);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BuyNoAdsStoresItRaisesTheEventAndTurnsAdsOff()
    {
        var ads = MakeAds();
        // The step lets startup finish; clearing the SDK log then leaves only the calls made by
        // the purchase.
        EngineLoop.Step();
        MaxSdk.Calls.Clear();
        int enabled = 0;
        ADManager.onNoAdsEnabled += () => enabled++;

        ADManager.BuyNoAds();

        Assert.Equal((true, 1, false, 1), (ADManager.noadsEnabled, PlayerPrefs.GetInt("noAds"), ads.enableAds, enabled));
        Assert.Equal(new[] { "FirebaseAnalytics.LogBoughtNoAds(success)" }, FirebaseAnalytics.Calls);
        // Buying no-ads sets all three consent flags back to False, in the reverse order of
        // startup.
        Assert.Equal(new[] { "MaxSdk.SetIsAgeRestrictedUser(False)", "MaxSdk.SetDoNotSell(False)", "MaxSdk.SetHasUserConsent(False)" }, MaxSdk.Calls);
    }

    [Fact]
    public void StoredNoAdsTurnsAdsOffAtStartUntilDisabled()
    {
        // A stored noAds of 1 must suppress the app-open ad at startup even though consent is
        // "declined".
        PlayerPrefs.SetInt("noAds", 1);
        int enabled = 0, disabled = 0;
        ADManager.onNoAdsEnabled += () => enabled++;
        ADManager.onNoAdsDisabled += () => disabled++;

        var ads = MakeAds(gdpr: "declined");
        EngineLoop.Step();
        Assert.Equal((true, false, 1), (ADManager.noadsEnabled, ads.enableAds, enabled));
        Assert.DoesNotContain(MaxSdk.Calls, c => c.StartsWith("MaxSdk.ShowAppOpenAd"));

        MaxSdk.Calls.Clear();
        ADManager.DisableNoAds();
        ads.CreateBanner();
        ADManager.CheckNoAds();

        Assert.Equal((false, 0, true, 1), (ADManager.noadsEnabled, PlayerPrefs.GetInt("noAds"), ads.enableAds, disabled));
        // After DisableNoAds the banner is shown again, and the expected consent calls carry
        // HasUserConsent False from the declined GDPR value.
        Assert.Equal(new[] { "MaxSdk.SetDoNotSell(True)", "MaxSdk.SetIsAgeRestrictedUser(True)", "MaxSdk.SetHasUserConsent(False)",
            "MaxSdk.ShowBanner(YOUR_BANNER_AD_UNIT_ID)" }, MaxSdk.Calls);
    }

    [Fact]
    public void InterstitialLoadsShowsAtItsPlacementAndCallsBackOnce()
    {
        // The saved level 3 shows up as ad_placement=level_3 in the loaded event.
        PlayerPrefs.SetInt("NextInterPlacementOpenLevel", 3);
        var ads = MakeAds();
        ads.InitializeInterstitialAds();
        EngineLoop.Step();
        Assert.Equal(new[] { "sdk_ad_interstitial_video_ads_available, {ad_placement=level_3, result=loaded, MAX=true}" }, Events("sdk_ad_inter"));

        int hidden = 0;
        ADManager.ShowInterstitialAd("chest", () => hidden++);
        EngineLoop.Step();
        // The second show passes no callback; hidden must still end at 1, so the first callback
        // fires once and is not kept for later ads.
        ADManager.ShowInterstitialAd("shop");
        EngineLoop.Step();

        // InterPlacement holds the most recent placement, "shop", not the first.
        Assert.Equal((1, "shop"), (hidden, PlayerPrefs.GetString("InterPlacement")));
        Assert.Contains("MaxSdk.ShowInterstitial(YOUR_INTERSTITIAL_AD_UNIT_ID, chest)", MaxSdk.Calls);
        Assert.Equal(new[] { "AD_analytics.VideoWatch(interstitial, chest)", "AD_analytics.VideoWatch(interstitial, shop)" }, AD_analytics.Calls);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BannerIsCreatedHiddenThenShownAndHidden()
    {
        var ads = MakeAds();
        ads.InitializeBannerAds();
        EngineLoop.Step();
        ads.CreateBanner();
        ads.DisableBanner();

        // Only banner calls are kept and their "MaxSdk." prefix is removed; the banner is created,
        // made transparent and hidden first, so it stays invisible until CreateBanner shows it.
        Assert.Equal(new[] { "CreateBanner(YOUR_BANNER_AD_UNIT_ID, BottomCenter)", "SetBannerBackgroundColor(YOUR_BANNER_AD_UNIT_ID, RGBA(0.000, 0.000, 0.000, 0.000))",
            "HideBanner(YOUR_BANNER_AD_UNIT_ID)", "ShowBanner(YOUR_BANNER_AD_UNIT_ID)", "HideBanner(YOUR_BANNER_AD_UNIT_ID)" },
            MaxSdk.Calls.Where(c => c.Contains("Banner")).Select(c => c.Substring("MaxSdk.".Length)));
        Assert.Equal(new[] { "sdk_ad_banner_video_ads_available, {ad_placement=permanent, result=loaded, MAX=true}" }, Events("sdk_ad_banner"));
    }

    [Fact]
    public void RewardedAdCallsBackTrueOncePerWatchedAdWithSoundsMutedMeanwhile()
    {
        var ads = MakeAds();
        ads.InitializeRewardedAds();
        EngineLoop.Step();
        var results = new List<bool>();

        ADManager.ShowRewardedAd(results.Add, "chest");
        // Sounds are muted as soon as the ad starts, before any frame runs; one step later they
        // are unmuted and exactly one result has arrived.
        Assert.True(AudioHandler.instance.soundSource.mute);
        EngineLoop.Step();
        Assert.False(AudioHandler.instance.soundSource.mute || results.Count != 1);
        ADManager.ShowRewardedAd(results.Add, "shop");
        EngineLoop.Step();
        // The second ad needs two frames before its result is in.
        EngineLoop.Step();

        Assert.Equal(new[] { true, true }, results);
        // A rewarded ad is ready again after both watches, so the manager reloads after each one.
        Assert.True(MaxSdk.IsRewardedAdReady(Rewarded));
        Assert.Equal(new[] { "AD_analytics.VideoWatch(rewarded, chest)", "AD_analytics.VideoWatch(rewarded, shop)" }, AD_analytics.Calls);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReportsReachAnalyticsWithTheirNamesAndValues()
    {
        // These reporting calls need no scene objects.
        ADManager.SendEvent_LevelStart(4, "Salon", 12, "easy", 1, false, "shave");
        ADManager.SendEvent_LevelFinish(4, "Salon", 12, "easy", 1, true, "shave", "win", 100, 35, 2);
        ADManager.SendEvent_unlockSkin("hair", "bob", "rare", "coins");
        ADManager.SendEvent_gift("chest", "coins", 4);
        ADManager.SendEvent_unlockUpgrade("speed", 2, "ad");
        ADManager.SendEvent_rateUs("level_end", 5);
        ADManager.SendEvent_paymentSucceed("noAds", "USD", 0.99f, "consumable");

        // Unlocking an upgrade logs two events: upgrade_unlock and a second one named from the
        // upgrade name and level, here speed_u_2, with the same parameters.
        Assert.Equal(new[]
        {
            "level_start, {level=4, levelName=Salon, levelCount=12, levelDiff=easy, level_loop=1, level_random=False, level_type=shave}",
            "level_finish, {level=4, levelName=Salon, levelCount=12, levelDiff=easy, level_loop=1, level_random=True, level_type=shave, result=win, progress=100, time=35, continueCount=2}",
            "skin_unlock, {skinType=hair, skinName=bob, skinRarity=rare, unlockType=coins}",
            "gift, {giftType=chest, reward=coins, level=4}",
            "upgrade_unlock, {upgradeName=speed, upgradeLevel=2, unlockType=ad}",
            "speed_u_2, {upgradeName=speed, upgradeLevel=2, unlockType=ad}",
            "rate_us, {show_reason=level_end, rateResult=5}",
            "payment_succeed, {inappID=noAds, currency=USD, price=0.99, inappType=consumable}",
        }, Events(""));
    }

    [Fact]
    public void UnpaidPurchaseInitialisesFirstClearsTheBusyFlagAndGrantsNothing()
    {
        var iap = MakeStore();
        // The store is not initialised yet, so the first buy initialises it rather than
        // purchasing, as the log's first entry shows.
        iap.BuyProductID("noAds");
        EngineLoop.Step();
        iap.BuyProductID("noAds");
        // Two buys in the same frame produce a single InitiatePurchase; the second is dropped
        // while the first is in flight.
        iap.BuyProductID("noAds");
        EngineLoop.Step();
        // After the declined payment a new buy goes through again, so the busy flag is cleared on
        // failure.
        iap.BuyProductID("noAds");
        EngineLoop.Step();

        Assert.Equal(new[] { "Store.Initialize(noAds)", "Store.InitiatePurchase(noAds)", "Store.OnPurchaseFailed(noAds, PaymentDeclined)",
            "Store.InitiatePurchase(noAds)", "Store.OnPurchaseFailed(noAds, PaymentDeclined)" }, StoreStandIn.Calls);
        // The price string comes from the store; no no-ads grant and no analytics call happen, and
        // the manager still exists.
        Assert.Equal(("$0.99", false, 0, true), (OpenGameData.Instance.noAdsPrice, ADManager.noadsEnabled, FirebaseAnalytics.Calls.Count, (bool)iap));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PaidPurchaseIsReportedAndTheManagerRemoved()
    {
        var iap = MakeStore();
        iap.InitializePurchasing();
        EngineLoop.Step();
        // Makes the next purchase succeed.
        StoreStandIn.PayNextPurchase();

        iap.BuyProductID("noAds");
        EngineLoop.Step();

        // A paid no-ads purchase logs four analytics calls in this order, and the manager removes
        // itself afterwards (false as a Unity object).
        Assert.Equal(new[] { "LogPurchase(noAds, 0.99, USD)", "LogBuy(noAds, 1)", "LogInAppPurchase(0.693, USD, noAds, noAds, standin-1, 0.99)", "LogBoughtNoAds(success)" },
            FirebaseAnalytics.Calls.Select(c => c.Substring("FirebaseAnalytics.".Length)));
        Assert.Contains("Store.ProcessPurchase(noAds) -> Complete", StoreStandIn.Calls);
        Assert.False(iap);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RestoreAsksTheStoreOnApplePlatformsOnlyAndGrantsNothingWhenRefused()
    {
        var handler = MakeNoAdsButton(1f);
        Application.platform = RuntimePlatform.IPhonePlayer;
        // Two restore requests in the same frame yield one store request and one set of restore
        // events.
        handler.RestoreNoADS();
        handler.RestoreNoADS();
        EngineLoop.Step();

        Assert.Equal(new[]
        {
            "restore_purchase_start, {buyResult=click}",
            "restore_purchase, {rewardID=test_NoAds, result=failed}",
            "restore_purchase_fail, {buyResult=fail}",
        }, Events("restore"));
        Assert.False(ADManager.noadsEnabled);

        Application.platform = RuntimePlatform.Android;
        var output = new System.IO.StringWriter();
        // Console output is captured to read the warning; the finally block puts the real writer
        // back even if RestoreNoADS throws.
        var console = Console.Out;
        Console.SetOut(output);
        try { handler.RestoreNoADS(); }
        finally { Console.SetOut(console); }

        Assert.Contains("Warning: Restore purchase supports only on the Apple devices and OSX", output.ToString());
        // Assert.Single with a value demands exactly one matching entry: the refused iPhone
        // request, with no new store call from Android.
        Assert.Single(StoreStandIn.Calls, "Store.RestoreTransactions() -> false");
    }

    [Fact]
    public void NoAdsButtonStartsPurchasingAndHidesOnceNoAdsIsBought()
    {
        var handler = MakeNoAdsButton(1f);
        Assert.Equal(new[] { "Store.Initialize(noAds)" }, StoreStandIn.Calls);

        // This purchase is not paid, so the button stays fully visible and clickable and no noAds
        // key is saved.
        handler.BuyNoAds("noAds");
        EngineLoop.Step();

        var canvas = handler.noAdsbuttonCanvas;
        Assert.Equal((false, false, 1f, true, true), (ADManager.noadsEnabled, PlayerPrefs.HasKey("noAds"), canvas.alpha, canvas.blocksRaycasts, canvas.interactable));

        StoreStandIn.PayNextPurchase();
        // Once paid, the button hides itself by alpha, raycasts and interactivity together.
        handler.BuyNoAds("noAds");
        EngineLoop.Step();
        Assert.Equal((true, 1, 0f, false, false), (ADManager.noadsEnabled, PlayerPrefs.GetInt("noAds"), canvas.alpha, canvas.blocksRaycasts, canvas.interactable));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NoAdsButtonShowsWhenNoAdsIsDisabledAndStopsListeningWhenDestroyed()
    {
        // Starting with no-ads enabled and a hidden button checks the reverse path: DisableNoAds
        // must show it.
        ADManager.noadsEnabled = true;
        var handler = MakeNoAdsButton(0f);
        var canvas = handler.noAdsbuttonCanvas;
        canvas.blocksRaycasts = canvas.interactable = false;

        ADManager.DisableNoAds();
        Assert.Equal((1f, true, true), (canvas.alpha, canvas.blocksRaycasts, canvas.interactable));

        // Destroy is deferred to the end of the frame, hence the step; after it BuyNoAds must
        // leave the alpha alone, so the destroyed handler no longer listens.
        UnityEngine.Object.Destroy(handler.gameObject);
        EngineLoop.Step();
        ADManager.BuyNoAds();
        Assert.Equal(1f, canvas.alpha);
    }

    static RewardedVideoAdScene MakeAdScene()
    {
        var scene = Scene.Add<RewardedVideoAdScene>("adScene");
        // Android and iOS get different placement ids so the log shows which one was used; the
        // test expects the ios id.
        scene.adsTokens = new BaseScene.AdsTokens { rewarded_video_placementID = "android", rewarded_video_IOS = "ios" };
        scene.statusLabel = scene.gameObject.AddComponent<Text>();
        scene.gameObject.SetActive(true);
        return scene;
    }

    [Fact]
    public void RewardedVideoSceneLoadsShowsAfterAQuarterSecondThenLoadsTheNextScene()
    {
        var scene = MakeAdScene();
        Assert.Equal(new[] { "AudienceNetwork.Initialize()" }, AudienceNetworkAds.Calls);

        scene.LoadRewardedVideo();
        // Loading twice must still lead to a single show and a single dispose.
        scene.LoadRewardedVideo();
        Assert.Equal("Ad Loading", scene.statusLabel.text);
        // Scene.RunUntil steps the loop until the condition holds.
        Scene.RunUntil(() => AudienceNetworkAds.Calls.Contains("AudienceNetwork.Show(ios)"));
        float shown = Time.time;
        Scene.RunUntil(() => SceneManager.LastLoadedScene != null);

        // The ad is shown between 0.25 and 0.3 s, and the next scene loads 0.045 to 0.09 s after
        // that.
        Assert.InRange(shown, 0.25f, 0.3f);
        Assert.InRange(Time.time - shown, 0.045f, 0.09f);
        Assert.Equal("Scene1", SceneManager.LastLoadedScene);
        Assert.Single(AudienceNetworkAds.Calls, "AudienceNetwork.Dispose(ios)");
        Assert.Single(AudienceNetworkAds.Calls, "AudienceNetwork.Show(ios)");
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ShowingARewardedVideoBeforeLoadingTellsTheUser()
    {
        var scene = MakeAdScene();
        scene.ShowRewardedVideo();
        // A full second passes with no ad loaded; the label explains this and no scene is loaded.
        EngineLoop.Run(1f);

        Assert.Equal("Ad not loaded. Click load to request an ad.", scene.statusLabel.text);
        Assert.Null(SceneManager.LastLoadedScene);
    }
}
