/*
 * Wraps the Vungle plugin as a video and interstitial provider. Initialize passes both platform
 * IDs to the SDK and then subscribes the event handlers. Readiness is read straight from the SDK
 * rather than tracked locally, so caching needs no work here. Started and ended events are
 * forwarded to ZALVATIAAdManager's static callbacks, while viewed and cached events are only
 * logged.
 */
using UnityEngine;

public sealed class ZALVATIAAdProviderVungle : ZALVATIAAdProvider
{
	public ZALVATIAAdProviderVungle():base()
	{
	}

	//Set up event listeners and start caching a video
	public void Initialize()
	{
		if (!string.IsNullOrEmpty(ZALVATIA.ZALVATIAPluginSettings.VungleIosGameID) ||
			!string.IsNullOrEmpty(ZALVATIA.ZALVATIAPluginSettings.VungleAndroidGameID))
		{ 
			Debug.Log("Init Vungle");
			Vungle.init(ZALVATIA.ZALVATIAPluginSettings.VungleAndroidGameID, 
						ZALVATIA.ZALVATIAPluginSettings.VungleIosGameID);
			// Handlers are attached only after init, and each call adds them again, so repeated
			// Initialize calls make every event run its handler more than once.
			OnEnable();
		}
	}
	
	//Returns true if an ad is available, otherwise - false
	public bool IsVideoAvailable()
	{
		return Vungle.isAdvertAvailable();	
	}
	
	//Shows a video ad. Before calling this function check isVideoAvailable
	//to make sure there is an ad to be played. You should also call Initialization 
	//before calling this method. Video will be played in the main 
	//unity view, as soon as playback ends Vungle framework will return control back 
	//to main view.
	public void ShowVideoAd()
	{
		// Video and interstitial both call playAd with the same last argument; they differ only in
		// the first flag and in passing the manager's CustomID instead of an empty string.
		Vungle.playAd(true, MonoSingletonAuto<ZALVATIAAdManager>.Instance.CustomID, 6);
	}
	
	/// <summary>
	/// Does nothing; readiness is read from Vungle.isAdvertAvailable, so there is no local state to
	/// set.
	/// </summary>
	public void CacheVideoAd()
	{		
	}

	public void CacheInterstitialAd()
	{
		
	}
	
	public void ShowInterstitialAd()
	{
		Vungle.playAd(false, string.Empty, 6);
	}
	
	public bool IsInterstitialAvailable()
	{
		return Vungle.isAdvertAvailable();
	}

	private void OnEnable()
	{
		Vungle.onAdStartedEvent += onAdStartedEvent;
		Vungle.onAdEndedEvent += onAdEndedEvent;
		Vungle.onAdViewedEvent += onAdViewedEvent;
		Vungle.onCachedAdAvailableEvent += onCachedAdAvailableEvent;
	}

	private void OnDisable()
	{
		Vungle.onAdStartedEvent -= onAdStartedEvent;
		Vungle.onAdEndedEvent -= onAdEndedEvent;
		Vungle.onAdViewedEvent -= onAdViewedEvent;
		Vungle.onCachedAdAvailableEvent -= onCachedAdAvailableEvent;
	}

	private void onAdStartedEvent()
	{
		Debug.Log("onAdStartedEvent");
		Debug.Log("On Video Started");
		if (ZALVATIAAdManager.OnVideoStarted != null)
		{
			ZALVATIAAdManager.OnVideoStarted();
		}
	}
	
	private void onAdEndedEvent()
	{
		Debug.Log("onAdEndedEvent");
		Debug.Log("On Video Finished, and Ad was shown: ");
		// Reports true on every ad end; how much was watched only reaches onAdViewedEvent, which
		// just logs it.
		if (ZALVATIAAdManager.OnVideoFinished != null)
        {
            ZALVATIAAdManager.OnVideoFinished(true);
        }
	}
	
	private void onAdViewedEvent(double watched, double length)
	{
		Debug.Log("onAdViewedEvent. watched: " + watched + ", length: " + length);
	}
	
	private void onCachedAdAvailableEvent()
	{
		Debug.Log("onCachedAdAvailableEvent");
	}
}
