using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's analytics events, sent in chunks through ZALVATIAAnalyticsManager, reach the Flurry
/// plugin with the device's app version and install time, the current game point and the event's own fields.
/// </summary>
public class AnalyticsTests : EngineReset
{
	// the chunks of an event ("iap_action0", "iap_action1" ...) joined again; null when none was sent
	static Dictionary<string, string> Sent(string eventId)
	{
		Dictionary<string, string> all = null;
		foreach (FlurryAnalytics.LoggedEvent e in FlurryAnalytics.Instance().loggedEvents)
		{
			if (e.eventName.StartsWith(eventId) && char.IsDigit(e.eventName[eventId.Length]))
			{
				Assert.True(e.parameters.Count <= 10);
				all = all ?? new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> p in e.parameters)
				{
					all[p.Key] = p.Value;
				}
			}
		}
		return all;
	}

	[Fact]
	public void GamePointsAndEventsReachFlurryWithTheDeviceVersionAndAnInhibitedEventDoesNot()
	{
		long mask = 0;
		using (new MenuFixture.Server())
		{
			MenuFixture.Start("Common:MenuScene_Overlays");
			AnalyticsDataManager analytics = MonoSingletonAuto<AnalyticsDataManager>.Instance;
			bool? error = null;
			analytics.StartCoroutine(analytics.PlayerProfileChanged_Async(e => error = e));
			MenuFixture.RunUntil(() => error.HasValue);
			mask = MetaConstsManager.metaConsts.eventInhibitMask;
			FlurryAnalytics.Instance().loggedEvents.Clear();
			try
			{
				// the menu's modes are the game points, the newest last; a store purchase asked before the store has its items is refused
				MenuController.SetMode(MenuController.MenuModes.noMode);
				MenuController.SetMode(MenuController.MenuModes.mainMenu);
				MonoSingletonAuto<PurchaseManager>.Instance.RequestPurchase(new PurchaseManager.IapItem { productId = "gold_small" }, false, (code, text) => { });
				Dictionary<string, string> iap = Sent("iap_action");
				Assert.Equal("PreBuyStart", iap["action_source"]);
				Assert.Equal("Cache", iap["error_code"]);
				Assert.Equal("False", iap["action_success"]);
				Assert.Equal("gold_small", iap["iap_id"]);
				// the version info read from the device's package manager
				Assert.Equal(AndroidDevice.versionName.ToLower(), iap["sw_version"]);
				Assert.Equal(AndroidDevice.packageName.ToLower(), iap["sw_bundle"]);
				Assert.Equal(ZALVATIAAnalyticsManager.ToISO8601(DateTime.UnixEpoch.AddMilliseconds(AndroidDevice.installTime)), iap["installed_at"]);
				Assert.Equal(GlobalVersion.Version, iap["build_number"]);
				Assert.Equal(ProfileManager.Instance.GetAnalID().ToString(), iap["player_id"]);

				// the app paused: the session's end carries the game point; the tweak sheet inhibits store events from the next session
				MetaConstsManager.metaConsts.eventInhibitMask = 1L << (int)AnalyticsDataManager.EventMask.IapAction;
				analytics.gameObject.SendMessage("OnApplicationPause", true);
				Dictionary<string, string> end = Sent("player_finishes_session");
				Assert.Equal("uiMode_mainMenu", end["last_ui_point"]);
				Assert.EndsWith("uiMode_noMode,uiMode_mainMenu", end["previous_ui_points"]);
				MenuFixture.Frames(1);
				FlurryAnalytics.Instance().loggedEvents.Clear();
				MonoSingletonAuto<PurchaseManager>.Instance.RequestPurchase(new PurchaseManager.IapItem { productId = "gold_small" }, false, (code, text) => { });
				Assert.Null(Sent("iap_action"));
			}
			finally
			{
				MetaConstsManager.metaConsts.eventInhibitMask = mask;
			}
		}
	}
}
