/*
 * Boots the program as a console run: Main reads one command per line from standard input, and the
 * printed log is checked for ads consent, store start-up, screen texts and the no-ads buy. Static
 * ads and purchase state is cleared first so an earlier test cannot leave it set.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    public StartTests()
    {
        EngineLoop.Reset();
        ADManager.noadsEnabled = false;
        AdsAndPurchaseTests.ClearStatics(typeof(ADManager), "onNoAdsEnabled", "onNoAdsDisabled");
        AdsAndPurchaseTests.ClearStatics(typeof(IAPManager), "m_StoreController", "m_StoreExtensionProvider", "IAPCustomManager");
    }

    [Fact]
    public void BootsTheFirstSceneThenRunsTypedTaps()
    {
        // Consent is saved before start-up, so the ads call must receive True.
        PlayerPrefs.SetString("GDPRConsent", "accepted");
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        // The wait 2 line lets the restart finish before the no-ads buy.
        Console.SetIn(new StringReader("UIReviveScreen.ShowReviveScreen\nUIRateUs.Show\nUIManager.UpdateMoneyText true\nUIManager.Restart 0.1\nwait 2\nADManager.BuyNoAds\n"));
        Console.SetOut(printed);
        // The console is put back even if Main throws, so later tests print normally.
        try { Program.Main(); }
        finally { Console.SetIn(input); Console.SetOut(output); }

        // The loader's remote config answer reached the ads SDK, and the store initialised the no-ads product.
        string text = printed.ToString();
        Assert.Contains("MaxSdk.SetHasUserConsent(True)", text);
        Assert.Contains("Purchasing Initialaized succsessfull", text);
        Assert.Contains("text reviveScreen/progressText: \"MIN 0 / ", text);
        Assert.Contains("> UIManager.UpdateMoneyText true" + Environment.NewLine + "  text UIManager/coinsText", text);
        Assert.Contains("instance ADManager.BuyNoAds", text);
        Assert.DoesNotContain("NullReferenceException", text);
    }
}
