/*
 * Adapts FuseSDK rewarded-video calls to the ZALVATIAAdProvider interface. Initialize reads the
 * zone ID from plugin settings, subscribes handlers to FuseSDK events and sets the rewarded-video
 * user ID from the ad manager. From then on, CacheVideoAd preloads the zone, the availability
 * callback records whether a video is ready, ShowVideoAd plays it without pre- or post-roll, and
 * closing an ad reports a finished video to the ad manager. Interstitials are never reported as
 * available.
 */
using System.Collections.Generic;

using UnityEngine;

public sealed class ZALVATIAAdProviderFuseboxx : ZALVATIAAdProvider
{
    private string FuseZoneID = string.Empty;
    private bool videoAvailable;
    public ZALVATIAAdProviderFuseboxx()
    {

    }
    /// <summary>
    /// Must run before CacheVideoAd or ShowVideoAd, since both use FuseZoneID, which is empty until
    /// this point.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Init Fuseboxx");
        FuseZoneID = ZALVATIA.ZALVATIAPluginSettings.FuseAndroidZoneID;
        FuseboxxOnEnable();
        FuseSDK.SetRewardedVideoUserID(MonoSingletonAuto<ZALVATIAAdManager>.Instance.CustomID);
    }
    public bool IsVideoAvailable()
    {
        return videoAvailable;
    }
    public void ShowVideoAd()
    {
        // bool.ToString yields "False", the string passed for both roll options.
        Dictionary<string, string> adOptions = new Dictionary<string, string>
        {
            { FuseMisc.Constants.RewardedAdOptionKey_ShowPreRoll, false.ToString() },
            { FuseMisc.Constants.RewardedAdOptionKey_ShowPostRoll, false.ToString() },
        };
        Debug.Log("Show Ad for Zone: " + FuseZoneID);
        FuseSDK.ShowAdForZoneID(FuseZoneID, adOptions);
    }
    public void CacheVideoAd()
    {
        FuseSDK.PreloadAdForZoneID(FuseZoneID);
    }
    public bool IsInterstitialAvailable()
    {
        return false;
    }
    public void ShowInterstitialAd()
    {

    }
    public void CacheInterstitialAd()
    {

    }

    void FuseboxxOnEnable()
    {
        FuseSDK.SessionStartReceived += FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError += FuseSDK_SessionLoginError;
        FuseSDK.AdAvailabilityResponse += FuseSDK_AdAvailabilityResponse;
        FuseSDK.AdWillClose += FuseSDK_AdWillClose;
        FuseSDK.RewardedAdCompletedWithObject += FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject += FuseSDK_IAPOfferAcceptedWithObject;
        FuseSDK.VirtualGoodsOfferAcceptedWithObject += FuseSDK_VirtualGoodsOfferAcceptedWithObject;
    }
    /// <summary>
    /// Removes exactly the handlers FuseboxxOnEnable adds; subscribing twice without this would run
    /// each handler twice.
    /// </summary>
    void FuseboxxOnDisable()
    {
        FuseSDK.SessionStartReceived -= FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError -= FuseSDK_SessionLoginError;
        FuseSDK.AdAvailabilityResponse -= FuseSDK_AdAvailabilityResponse;
        FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
        FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject -= FuseSDK_IAPOfferAcceptedWithObject;
        FuseSDK.VirtualGoodsOfferAcceptedWithObject -= FuseSDK_VirtualGoodsOfferAcceptedWithObject;
    }

    void FuseSDK_SessionStartReceived()
    {

    }
    void FuseSDK_SessionLoginError(FuseMisc.FuseError obj)
    {
        Debug.Log(obj.ToString());
    }
    void FuseSDK_AdAvailabilityResponse(bool adAvailable, FuseMisc.FuseError error)
    {
        // IsVideoAvailable returns whatever the most recent response said, and stays false until
        // the first response arrives.
        videoAvailable = adAvailable;
        if (adAvailable)
        {

        }
        else
        {
            Debug.Log(error.ToString());
        }
    }
    void FuseSDK_AdWillClose()
    {
        // Reports true on every close, whether or not the rewarded video completed.
        if (ZALVATIAAdManager.OnVideoFinished != null)
            ZALVATIAAdManager.OnVideoFinished(true);
    }
    void FuseSDK_RewardedAdCompletedWithObject(FuseMisc.RewardedInfo rewardedInfo)
    {

    }
    void FuseSDK_IAPOfferAcceptedWithObject(FuseMisc.IAPOfferInfo iapOfferInfo)
    {

    }
    void FuseSDK_VirtualGoodsOfferAcceptedWithObject(FuseMisc.VGOfferInfo vgOfferInfo)
    {

    }
}
