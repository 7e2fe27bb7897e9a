/*
 * Routes the game's ad requests to one provider object chosen at startup, and turns a remotely set
 * experiment into chance tiers for full-screen ads. Initialize must run first: it keeps the object
 * alive across scene loads, creates the provider and builds the tier list. Until then, every call
 * that checks the provider does nothing or returns false. The tier list is static and is read by
 * CheckTest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class ZALVATIAAdManager : MonoSingletonAuto<ZALVATIAAdManager> {

    public static Action OnVideoStarted;
    public static Action<bool> OnVideoFinished;
    public static Action OnInterstitialFinished;
    public static Action<bool> OnInterstitialAvailable;
    public static Action OnInterstitialClicked;

    ZALVATIAAdProvider AdProvider;


    public ZALVATIAAdNetworks adNetwork { get; set; }

    public string CustomID { get; private set; }

    /// <summary>
    /// Should be called when first loading Home Scene
    /// </summary>
    /// <param name="network">Network.</param>
    /// <param name="ID">Identifier.  Network ID</param>
    public void Initialize(
        ZALVATIAAdNetworks network = ZALVATIAAdNetworks.AdColony,
        string ID = ""
        ) {
        
        DontDestroyOnLoad(gameObject);

        adNetwork = network;
        CustomID = ID;

        // Only Fuseboxx creates a provider; any other network, including the default AdColony,
        // leaves AdProvider null.
        switch (network) {
            case ZALVATIAAdNetworks.Fuseboxx:
                AdProvider = new ZALVATIAAdProviderFuseboxx();
                break;
            default:
                Debug.Log("ZALVATIAAdManager.Initialize No AdProvider");
                break;
        }
        
        if (AdProvider != null) AdProvider.Initialize();

        InitInterstitialTests();
    }
        
    public bool IsVideoAvailable() {
        if (AdProvider != null) return AdProvider.IsVideoAvailable();

        Debug.Log("ZALVATIAAdManager.IsVideoAvailable NULL AdProvider");
        return false;
    }

    public bool ShowVideoAd() {
        if (AdProvider != null) {
            AdProvider.ShowVideoAd();
            // True means the request was handed to the provider, not that a video played.
            return true;
        }

        Debug.Log("ZALVATIAAdManager.ShowVideoAd NULL AdProvider");
        return false;
    }

    public void CacheVideoAd() {
        if (AdProvider != null) AdProvider.CacheVideoAd();
    }


    public bool IsInterstitialAvailable() {
        if (AdProvider != null) return AdProvider.IsInterstitialAvailable();

        return false;
    }

    public struct InterstitialTest {
        public float probability;
        public int days;
        public int level;
    }

    static List<InterstitialTest> InterstitialTests;

    void InitInterstitialTests() {
        var exp = MetaExperimentManager.GetExperimentValue("interstitialJobEnd");
        if (exp != null) {
            var dataList = exp.Value.Split('|');
            // first element is version -- skip
            // else split into groups of (prob, days, level)
            if (dataList.Length >= 7) {
                // Fields after the version come in triples, and integer division drops a trailing
                // partial group, e.g. 8 fields give (8 - 1) / 3 = 2 tiers.
                var cnt = dataList.Length - 1;
                cnt /= 3;
                // When the experiment is absent or has fewer than 7 fields, this list is not built
                // here.
                InterstitialTests = new List<InterstitialTest>();
                var idx = 1;
                for (int i = 0; i < cnt; i++) {
                    InterstitialTest test;
                    // A field that fails to parse becomes 0, so a tier with bad days or level
                    // numbers matches every player.
                    if (!float.TryParse(dataList[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out test.probability)) test.probability = 0f;
                    if (!int.TryParse(dataList[idx++], out test.days)) test.days = 0;
                    if (!int.TryParse(dataList[idx++], out test.level)) test.level = 0;
                    InterstitialTests.Add(test);
                }
                // sort from highest to lowest number of days
                InterstitialTests.Sort((InterstitialTest t1, InterstitialTest t2) => {
                    // Descending by days, so CheckTest meets the tier needing the most days first.
                    return t2.days.CompareTo(t1.days);
                });
            }
        }
    }


    bool CheckTest(int days, int level) {
        var rand = UnityEngine.Random.value;
        foreach (var test in InterstitialTests) {
            // Only the first tier whose days and level are both met is tried, against a single
            // draw; with probability 0.3 the result is true when rand < 0.3. With no matching
            // tier, the result is false.
            if (days >= test.days && level >= test.level) {
                // we found a competent test based on days and level requirement
                // check rand to see if we get an interstitial now
                if (rand < test.probability) return true;
                break;
            }
        }
        return false;
    }


    public void IsInterstitialAvailable(string zone) {
        if (AdProvider != null) {
            
        }
    }


    public void ShowInterstitialAd() {
        if (AdProvider != null) AdProvider.ShowInterstitialAd();
    }

    /// <summary>
    /// zone is not passed on, so this acts like the parameterless overload.
    /// </summary>
    public void ShowInterstitialAd(string zone) {
        if (AdProvider != null) AdProvider.ShowInterstitialAd();
    }

    public void CacheInterstitialAd() {
        if (AdProvider != null) AdProvider.CacheInterstitialAd();
    }

    /// <summary>
    /// zone is not passed on here either.
    /// </summary>
    public void CacheInterstitialAd(string zone) {
        if (AdProvider != null) AdProvider.CacheInterstitialAd();
    }

    public void ShowBanner() {
    }

    public void HideBanner() {
    }

    public bool BannerVisible() {
        return false;
    }

}
