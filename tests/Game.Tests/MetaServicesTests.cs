/*
 * Checks the fallback answers of the ad, social sign-in, push and Twitter wrappers when no video,
 * user or login is available. Sign-in and Twitter complete only as frames are stepped through
 * PlayerLoop.RunFrame, so each of those tests runs a few frames before asserting.
 */
using UnityEngine;
using Xunit;

public class MetaServicesTests : EngineReset
{
	[Fact]
	public void AdsAreNeverAvailableAndTheNoProviderBranchAnswersFalse()
	{
		ZALVATIAAdManager ads = MonoSingletonAuto<ZALVATIAAdManager>.Instance;

		// a network other than Fuseboxx makes no provider: nothing can be shown
		ads.Initialize(ZALVATIAAdNetworks.AdColony);
		Assert.False(ads.ShowVideoAd());
		Assert.False(ads.IsVideoAvailable());

		// Fuseboxx asks for a video and is told there is none
		ads.Initialize(ZALVATIAAdNetworks.Fuseboxx, "custom1");
		ads.CacheVideoAd();
		// Initialize keeps the custom ID it was given even though no video ever becomes available.
		Assert.Equal("custom1", ads.CustomID);
		Assert.False(ads.IsVideoAvailable());
		Assert.False(ads.IsInterstitialAvailable());
	}

	[Fact]
	public void SocialSignInEndsNotSignedInWithNoUserID()
	{
		ZALVATIAUnitySocialHelper social = new GameObject("Social").AddComponent<ZALVATIAUnitySocialHelper>();
		int calls = 0;
		bool signedIn = true;
		bool timedOut = true;
		social.SignIn((authenticated, timeout, id) => { calls++; signedIn = authenticated; timedOut = timeout; });
		social.TrySilentSignIn((authenticated, timeout, id) => { calls++; signedIn = authenticated; timedOut = timeout; });
		// At most five frames of 0.1 s are stepped, and the loop stops as soon as sign-in ends.
		for (int i = 0; i < 5 && social.IsSigningIn(); i++)
		{
			PlayerLoop.RunFrame(0.1f);
		}

		// Two sign-in requests made back to back produce a single callback.
		Assert.Equal(1, calls);
		Assert.False(signedIn);
		Assert.False(timedOut);
		Assert.False(social.IsSigningIn());
		Assert.False(social.IsUserAuthenticated());
		Assert.Equal(string.Empty, social.GetUserID());
	}

	[Fact]
	public void PushRegistersOnceAndTagsReachGameThrive()
	{
		CardCatalogueTests.FeedTweak();
		MonoSingletonAuto<ZALVATIAGameThrive>.Instance.Init();
		// Init is called a second time, and the tag calls after it must still reach
		// GameThrive.tags.
		MonoSingletonAuto<ZALVATIAGameThrive>.Instance.Init();
		ZALVATIAGameThrive.SendTag("InviteID", "ABC123");
		ZALVATIAGameThrive.SendTag("Level", "4");

		Assert.Equal("YOUR_GAMETHRIVE_APP_ID", GameThrive.appId);
		Assert.Equal("ABC123", GameThrive.tags["InviteID"]);
		Assert.Equal("4", GameThrive.tags["Level"]);
	}

	[Fact]
	public void TwitterInitialisesButAPostWithoutSignInIsDropped()
	{
		new GameObject("TwitterListener").AddComponent<ZALVATIATwitterEventListener>();
		int failedLogins = 0;
		int failedPosts = 0;
		System.Action<string> onLoginFailed = e => failedLogins++;
		System.Action<string> onPostFailed = e => failedPosts++;
		// These are static events, so the finally block detaches the handlers even if an assert
		// fails, keeping the counters out of later tests.
		Prime31.TwitterManager.loginFailedEvent += onLoginFailed;
		Prime31.TwitterManager.requestDidFailEvent += onPostFailed;
		try
		{
			ZALVATIATwitterManager.Init();
			Assert.True(ZALVATIATwitterManager.isInitialized);

			// With no sign-in, each post ends in a login failure and neither reaches a failed
			// request.
			ZALVATIATwitterManager.PostMessage("Join my cartel", "http://example.invalid/invite");
			ZALVATIATwitterManager.PostMessage("Second try", "http://example.invalid/invite");
			for (int i = 0; i < 3; i++)
			{
				PlayerLoop.RunFrame(0.1f);
			}

			Assert.Equal(2, failedLogins);
			Assert.Equal(0, failedPosts);
			Assert.False(ZALVATIATwitterManager.isLoggingIn);
		}
		finally
		{
			Prime31.TwitterManager.loginFailedEvent -= onLoginFailed;
			Prime31.TwitterManager.requestDidFailEvent -= onPostFailed;
		}
	}
}
