/*
 * Lists the ad networks and the interface each provider implements to cache, check and show video
 * and interstitial ads.
 */
using UnityEngine;
public enum ZALVATIAAdNetworks
{
	None,
	AdColony,
	UnityAds,
	ChartBoost,
	Vungle,
	Leadbolt,
	Fuseboxx,	
};

public interface ZALVATIAAdProvider
{
	void Initialize();
	void CacheVideoAd();
	void ShowVideoAd();
	bool IsVideoAvailable();
	void CacheInterstitialAd();
	void ShowInterstitialAd();
	bool IsInterstitialAvailable();
};
