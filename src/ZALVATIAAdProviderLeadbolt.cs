/*
 * Wraps the Leadbolt AppTracker Android plugin as a video ad provider. Initialize starts a
 * session, hooks the SDK callbacks and requests the first cached video. The cached callback raises
 * a local ready flag, showing clears it, and the media-finished callback reports the outcome to
 * ZALVATIAAdManager and requests the next video, so caching, showing and re-caching form a loop.
 * Interstitials are not offered and always report unavailable.
 */
using Leadbolt;
using UnityEngine;

public sealed class ZALVATIAAdProviderLeadbolt : ZALVATIAAdProvider
{
	/// <summary>
	/// Only the cached callback sets this to true and only ShowVideoAd sets it to false; a failed
	/// load is just logged and leaves it unchanged.
	/// </summary>
	bool IsAdAvailable = false;
	
	public ZALVATIAAdProviderLeadbolt():base()
	{
	}

	//Set up event listeners and start caching a video
	public void Initialize()
	{
		// Only the Android ID is passed to the session, so the provider starts only when it is set. Each
		// call adds the handlers again, so calling this twice makes every callback run twice.
		if (!string.IsNullOrEmpty(ZALVATIA.ZALVATIAPluginSettings.LeadboltIosGameID) ||
			!string.IsNullOrEmpty(ZALVATIA.ZALVATIAPluginSettings.LeadboltAndroidGameID))
		{ 
			if (string.IsNullOrEmpty(ZALVATIA.ZALVATIAPluginSettings.LeadboltAndroidGameID))
				return;

			Debug.Log("Init Leadbolt");
			
			AppTrackerAndroid.startSession(ZALVATIA.ZALVATIAPluginSettings.LeadboltAndroidGameID);
			
			AppTrackerAndroid.onModuleClosedEvent += onModuleClosedEvent;
			AppTrackerAndroid.onModuleFailedEvent += onModuleFailedEvent;
			AppTrackerAndroid.onModuleLoadedEvent += onModuleLoadedEvent;
			AppTrackerAndroid.onModuleCachedEvent += onModuleCachedEvent;
			AppTrackerAndroid.onMediaFinishedEvent+=onMediaFinished;

			CacheVideoAd();
		}
	}
	
	//Returns true if an ad is available not - 
	//only valid after a cacheVideoAd call has succeeded. 
	//Otherwise - false
	public bool IsVideoAvailable()
	{
		return IsAdAvailable;
	}
	
	//Shows a video ad. Before calling this function check isVideoAvailable
	//to make sure there is an ad to be played. You should also call Initialization 
	//before calling this method.
	public void ShowVideoAd()
	{
		AppTrackerAndroid.loadModule ("video");
		// Cleared straight away so the flag stays false until the next cached callback.
		IsAdAvailable = false;
	}
	
	//Cache a video ad to play. Once the ad is cached, call 
	//isVideoAvailable to check whenever the ad is ready to be played.
	public void CacheVideoAd()
	{			
		AppTrackerAndroid.loadModuleToCache ("video", MonoSingletonAuto<ZALVATIAAdManager>.Instance.CustomID);
	}

	public void CacheInterstitialAd()
	{
		
	}
	
	public void ShowInterstitialAd()
	{
		
	}
	
	public bool IsInterstitialAvailable()
	{
		return false;	
	}

	private void onModuleClosedEvent (string placement)
	{
		Debug.Log ("ZALVATIAAdProviderLeadbolt:onModuleClosed:" + placement);
	}
	
	private void onModuleFailedEvent (string placement, string error, bool cached)
	{
		Debug.Log ("ZALVATIAAdProviderLeadbolt:onModuleFailed:" + placement + ":" + error + ":" + cached);
	}
	
	private void onModuleLoadedEvent (string placement)
	{
		Debug.Log ("ZALVATIAAdProviderLeadbolt:onModuleLoaded:" + placement );
	}
	
	private void onModuleCachedEvent (string placement)
	{
		Debug.Log ("ZALVATIAAdProviderLeadbolt:onModuleCached:" + placement );
		IsAdAvailable=true;
	}

	private void onMediaFinished(bool viewCompleted)
	{
		if(ZALVATIAAdManager.OnVideoFinished != null)
		{
			if(viewCompleted)
			{
				ZALVATIAAdManager.OnVideoFinished(true);
			}
			else
			{
				ZALVATIAAdManager.OnVideoFinished(false);
			}
		}
		// Runs whether or not a listener exists, so a new video is requested after every playback.
		CacheVideoAd();
	}
}
