// Stand-in for the Fuse Powered (Fuseboxx) ad SDK: no ad is ever available; a preload is answered with
// AdAvailabilityResponse(false, ...), and showing plays nothing.
using System;
using System.Collections.Generic;

public static class FuseSDK
{
#pragma warning disable 67
	public static event Action SessionStartReceived;

	public static event Action<FuseMisc.FuseError> SessionLoginError;

	public static event Action<bool, FuseMisc.FuseError> AdAvailabilityResponse;

	public static event Action AdWillClose;

	public static event Action<FuseMisc.RewardedInfo> RewardedAdCompletedWithObject;

	public static event Action<FuseMisc.IAPOfferInfo> IAPOfferAcceptedWithObject;

	public static event Action<FuseMisc.VGOfferInfo> VirtualGoodsOfferAcceptedWithObject;
#pragma warning restore 67

	public static void SetRewardedVideoUserID(string userID)
	{
	}

	public static void PreloadAdForZoneID(string zoneID)
	{
		if (AdAvailabilityResponse != null)
		{
			AdAvailabilityResponse(false, new FuseMisc.FuseError());
		}
	}

	public static void ShowAdForZoneID(string zoneID, Dictionary<string, string> options)
	{
	}
}
