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
        PlayerPrefs.SetString("GDPRConsent", "accepted");
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        Console.SetIn(new StringReader("UIManager.FadeInAndOut 0.2 0.4\nwait 0.3\n"));
        Console.SetOut(printed);
        try { Program.Main(); }
        finally { Console.SetIn(input); Console.SetOut(output); }

        // The loader's remote config answer reached the ads SDK, and the store initialised the no-ads product.
        Assert.Contains("MaxSdk.SetHasUserConsent(True)", printed.ToString());
        Assert.Contains("Purchasing Initialaized succsessfull", printed.ToString());
        Assert.Contains("> wait 0.3" + Environment.NewLine + "  colour UIManager/cameraBlackFade: RGBA(0.000, 0.000, 0.000, 1.000)", printed.ToString());
    }
}
