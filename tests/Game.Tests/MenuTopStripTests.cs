/*
 * Tests for the overlay top strip, run against a server fixture that each test creates and
 * disposes. Strip builds the named UI parts the strip looks up and attaches the strip component.
 * Its callback can add a dialog to the same overlays. It then loads the legal and help screens,
 * leaves the menu in no mode and enables the strip. Each test switches modes, steps frames, clicks
 * or presses back, then checks texts, dialog modality, the menu mode and profile values. The
 * profile, the menu mode and the meta constants are process-wide, so anything a test changes in
 * the constants it restores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// The top strip over a screen, its chat badge, its health and rank dialogs, and no mode: the player
/// logged in to the game server stand-in.
/// </summary>
public class MenuTopStripTests : EngineReset, IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for every fact, so each test gets its own server fixture, and
	/// Dispose shuts it down.
	/// </summary>
	readonly MenuFixture.Server server;

	public MenuTopStripTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The overlays with the top strip and its named parts, the legal and help screens in two groups.
	static ModalTopStripDialog Strip(Action<GameObject> fill = null)
	{
		// The prefix before each colon matches a group name passed to LoadGroup below; the
		// overlays must be started before Overlays can hand them out.
		MenuFixture.Start("Common:MenuScene_Overlays", "Options:MenuScene_Legal", "Misc:MenuScene_Options_HelpAndSupport");
		ModalTopStripDialog strip = null;
		MenuFixture.Overlays(overlays =>
		{
			GameObject root = MenuFixture.Find<UIRoot>(overlays, "UIRoot:TopStrip").gameObject;
			// A name with a slash builds nested children; for example "Grid: Chat NIcon/TextBlock"
			// puts a text block under the badge grid that the chat test finds.
			MenuFixture.Build(root, "Image: Health Bar", "TextBlock: Level Index", "Image: Level Bar", "Image: Soft Currency", "Image: Hard Currency",
				"Image: Token Currency", "Image: Trophy Currency", "TextBlock: Soft Currency", "TextBlock: Hard Currency", "TextBlock: Token Currency",
				"TextBlock: Trophy Currency", "Grid: Soft Currency Progress/Value/Border", "Grid: TokensAndTrophies", "Button: Back", "Button: Buy Hard Currency",
				"Button: Chat", "Button: Hard Currency", "Button: Health", "Button: Level", "Button: Soft Currency", "Button: Token Currency",
				"Button: Trophy Currency", "Grid: Chat NIcon/TextBlock");
			foreach (string currency in new[] { "Hard", "Soft", "Token", "Trophy" })
			{
				// The currency buttons get their timeline controllers before the strip component
				// is added, so the controllers already exist when the strip is attached.
				MenuFixture.Find<UIButton>(root, "Button: " + currency + " Currency").gameObject.AddComponent<ZALVATIA.TimelineController>();
			}
			// The strip is added only after all its parts exist, because it finds them by these
			// names under its own root.
			strip = root.AddComponent<ModalTopStripDialog>();
			if (fill != null)
			{
				// The extra dialog is built inside the same overlays callback, after the strip, so
				// the strip's buttons can open it.
				fill(overlays);
			}
		});
		// The legal and help screens need only the buttons built here to be shown as menu modes.
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		MenuFixture.Build(MenuFixture.Root("MenuScene_Options_HelpAndSupport"), "Button: FAQ", "Button: Forum", "Button: IssueReport");
		MenuFixture.LoadGroup("Options");
		MenuFixture.LoadGroup("Misc");
		// The mode is set to no mode before the strip is enabled, so every test starts from the
		// same mode whatever the last test left.
		MenuController.SetMode(MenuModes.noMode);
		ModalTopStripDialog.Enable();
		return strip;
	}

	static string Text(Component strip, string name)
	{
		// Looks the text block up by name under the given component's object, whether that is the
		// strip or a dialog.
		return MenuFixture.Find<UITextBlock>(strip.gameObject, name).Text;
	}

	/// <summary>
	/// The number checks compare the strip's texts with ProfileManager's values after the count-up
	/// has had time to finish.
	/// </summary>
	[Fact]
	public void TopStripShowsTheCurrenciesRankAndHealthAndCountsUpToNewGold()
	{
		ProfileManager pm = ProfileManager.Instance;
		ModalTopStripDialog strip = Strip();
		MenuController.TransitionToMode(MenuModes.legal);
		// The strip counts from what it showed last, in this process, to the player's values.
		MenuFixture.Frames(120);

		Assert.Equal(pm.Cash().ToString(), Text(strip, "TextBlock: Soft Currency"));
		Assert.Equal(pm.Gold().ToString(), Text(strip, "TextBlock: Hard Currency"));
		Assert.Equal(PlayerPromotionData.GetLevel().ToString(), Text(strip, "TextBlock: Level Index"));
		Assert.Equal(MenuMode_Helpers.GetNormalisedHealth(), MenuFixture.Find<UIImage>(strip.gameObject, "Image: Health Bar").FillAmount, 0.001f);

		int gold = pm.Gold();
		// Send returns true on an error, so false means the reward was applied; the assertions
		// below show it adds 40 gold.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:40", d)));
		MenuFixture.Frames(2);
		// Two frames into the count-up the text has not yet reached the new total; 120 more frames
		// let it arrive.
		Assert.NotEqual((gold + 40).ToString(), Text(strip, "TextBlock: Hard Currency"));
		MenuFixture.Frames(120);
		Assert.Equal((gold + 40).ToString(), Text(strip, "TextBlock: Hard Currency"));
	}

	[Fact]
	public void TheChatBadgeShowsWhenTheCartelChatHasChangedSinceTheLastPoll()
	{
		// The badge is the "Grid: Chat NIcon" object; its activeSelf is the signal for unseen
		// chat.
		ModalTopStripDialog strip = Strip();
		GameObject badge = MenuFixture.Find<UIGrid>(strip.gameObject, "Grid: Chat NIcon").gameObject;
		MenuController.TransitionToMode(MenuModes.legal);
		// the first poll learns the empty chat: no badge
		MenuFixture.RunUntil(() => ProfileManager.Instance.cartelChat.chatHash != null);
		MenuFixture.Frames(2);
		Assert.False(badge.activeSelf);

		// another member writes in the cartel's chat (no poll is due for its interval, so none is under way):
		// the next poll brings it
		GameServer.Cartel cartel = server.server.Cartels[(string)ProfileManager.Instance.GetProfile().CartelUID];
		// The line is added to the server's copy of the cartel, so only a poll can make the client
		// see it.
		cartel.Chat.Lines.Add(new GameServer.ChatLine { Message = new MetaChatMessage { InternalID = "T1" }, Texts = new[] { "hello" }, Time = new ServerTime(DateTime.UtcNow) });
		int interval = MetaConstsManager.metaConsts.chatCartelMessagesRefreshInterval;
		// With the refresh interval at zero the next poll is due at once; the finally block puts
		// the shared constant back even if the wait fails.
		MetaConstsManager.metaConsts.chatCartelMessagesRefreshInterval = 0;
		try
		{
			MenuFixture.RunUntil(() => badge.activeSelf);
		}
		finally
		{
			MetaConstsManager.metaConsts.chatCartelMessagesRefreshInterval = interval;
		}
	}

	[Fact]
	public void WithNoDelegateTheBackKeyPressesTheTopStripsBack()
	{
		// Going from legal to help and support gives back a mode to return to.
		Strip();
		MenuController.TransitionToMode(MenuModes.legal);
		MenuController.TransitionToMode(MenuModes.optionsHelpAndSupport);
		MenuFixture.Frames(2);

		MenuFixture.Back();

		// The back key, with no screen delegate, acts as the strip's back button and returns to
		// the previous mode.
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
	}

	[Fact]
	public void NoModeHidesTheStripAndItsBackDoesNothing()
	{
		ModalTopStripDialog strip = Strip();
		MenuController.TransitionToMode(MenuModes.legal);
		// Setting no mode directly, rather than by a transition, hides the strip, so back has no
		// mode to return to.
		MenuController.SetMode(MenuModes.noMode);
		MenuFixture.Frames(2);

		MenuFixture.Back();

		Assert.Equal(MenuModes.noMode, MenuController.GetMode());
	}

	[Fact]
	public void RankButtonOpensTheRankDialogAndTheStripsBackClosesIt()
	{
		ModalLevelDialog level = null;
		ModalTopStripDialog strip = Strip(overlays =>
		{
			GameObject root = MenuFixture.Add<UIRoot>(overlays, "UI").gameObject;
			MenuFixture.Build(root, "Image: Level", "Image:Markings1", "Image: Next Rank Up", "Image: Next Reward", "TextBlock: Level", "TextBlock: Next Level Up",
				"TextBlock: Next Rank Up", "TextBlock: Next Reward", "TextBlock: Rank", "Grid:Markings1");
			level = root.AddComponent<ModalLevelDialog>();
			// The dialog root starts inactive; only the strip's level button shows it.
			root.SetActive(false);
		});
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.Frames(2);

		MenuFixture.Click(MenuFixture.Find<UIButton>(strip.gameObject, "Button: Level"));
		Assert.True(level.Showing());
		int currentLevel = PlayerPromotionData.GetLevel();
		Assert.Equal(currentLevel.ToString(), Text(level, "TextBlock: Level"));
		Assert.Equal(PlayerPromotionData.GetNextPromotionLevel(currentLevel).ToString(), Text(level, "TextBlock: Next Reward"));
		// The strip's back closes the modal dialog first and leaves the menu mode as it was.
		MenuFixture.Click(MenuFixture.Find<UIButton>(strip.gameObject, "Button: Back"));

		Assert.False(level.FindDialogRoot().Modal);
		Assert.Equal(MenuModes.legal, MenuController.GetMode());
	}

	[Fact]
	public void HealthDialogPricesTheRecoveryBuysNothingWithoutTheGoldAndWithItFillsTheHealthForThatPrice()
	{
		ProfileManager pm = ProfileManager.Instance;
		// Back from a death with no health: the longest recovery a new player prices.
		server.Me.Profile.Health = 0;
		// The profile with zero health is fetched again so the client shows the server's value
		// before the dialog opens.
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		ModalHealthDialog health = null;
		ModalTopStripDialog strip = Strip(overlays =>
		{
			GameObject root = MenuFixture.Add<UIRoot>(overlays, "UI").gameObject;
			MenuFixture.Build(root, "Image: Health", "TextBlock: Health", "TextBlock: Level Up Recovery", "TextBlock: Level Up Recovery Prompt",
				"Grid: Recovery/TextBlock: Recovery Time", "Grid: Recovery/Border:BG", "Grid: Recovery/Border:Dark", "Grid:Markings1/Image",
				"Grid: Level Up Recovery Details", "Button: Instant Recovery/TextBlock", "Button: Token Recovery/TextBlock");
			health = root.AddComponent<ModalHealthDialog>();
			root.SetActive(false);
		});
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.Frames(2);

		MenuFixture.Click(MenuFixture.Find<UIButton>(strip.gameObject, "Button: Health"));
		MenuFixture.Frames(2);
		Assert.True(health.Showing());
		UIButton instant = MenuFixture.Find<UIButton>(health.gameObject, "Button: Instant Recovery");
		// The instant recovery price is read from the button's own text, so the test follows
		// whatever the dialog computed.
		int cost = int.Parse(MenuFixture.Find<UITextBlock>(instant.gameObject, "TextBlock").Text);
		Assert.True(cost > 0);
		// A new player has less gold than that: nothing is bought.
		Assert.True(pm.Gold() < cost);
		MenuFixture.Click(instant);
		MenuFixture.Frames(5);
		// A spent-gold value of zero shows no purchase went through; the client's health still
		// matches the server's.
		Assert.Equal(0, MenuMode_Helpers.cachedPurchaseCost_GoldSpent);
		Assert.True(pm.Health() < pm.AttributeHealthRemapValue());
		Assert.Equal(server.Me.Profile.Health, pm.GetProfile().Health);

		// With the gold the health is filled to the dialog's full health, for its price.
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18000:" + cost, d)));
		int gold = pm.Gold();
		// The price is read again so the check uses what the button shows at the second click.
		cost = int.Parse(MenuFixture.Find<UITextBlock>(instant.gameObject, "TextBlock").Text);
		MenuFixture.Click(instant);
		// The profile is fetched after the click so the gold and health assertions see the
		// server's values.
		Assert.False(MenuFixture.Server.Send(pm.RequestProfile));
		Assert.Equal(gold - cost, pm.Gold());
		Assert.Equal(pm.AttributeHealthRemapValue(), pm.GetProfile().Health);
	}

	[Fact]
	public void VIPDialogTicksTheLevelsWithCartelAccessAndOpensOnce()
	{
		ModalVIPDialog vip = null;
		Strip(overlays =>
		{
			GameObject root = MenuFixture.Add<UIRoot>(overlays, "UIVIP").gameObject;
			MenuFixture.Build(root, "Button: BottomBanner");
			// Five perks with five levels each give 25 grids, each holding a level image and a
			// level text.
			foreach (string perk in new[] { "Platinum Mission", "PVP Consumables", "Health Restore", "Free Reshuffles", "VIP Mission" })
			{
				for (int level = 1; level <= 5; level++)
				{
					MenuFixture.Build(root, "Grid: " + perk + "/Image: L" + level, "Grid: " + perk + "/TextBlock: L" + level);
				}
			}
			foreach (string medal in new[] { "Pewter", "Copper", "Silver", "Gold", "Platinum" })
			{
				MenuFixture.Build(root, "Image:" + medal, "TextBlock:" + medal, "Grid:" + medal + "ON");
				MenuFixture.Find<UIGrid>(root, "Grid:" + medal + "ON").gameObject.AddComponent<ZALVATIA.TimelineController>();
			}
			UIGrid bar = MenuFixture.Add<UIGrid>(root, "ValueScaler");
			// The value scaler grid gets two columns to share out.
			bar.ColumnDefinitions = new List<UIGridColumn> { new UIGridColumn(), new UIGridColumn() };
			vip = root.AddComponent<ModalVIPDialog>();
			root.SetActive(false);
		});
		MenuController.TransitionToMode(MenuModes.legal);
		MenuFixture.Frames(2);

		// The first Invoke shows the dialog and returns it; a second Invoke while it is open
		// returns null.
		Assert.Same(vip, ModalVIPDialog.Invoke());
		Assert.Null(ModalVIPDialog.Invoke());
		Assert.True(ModalVIPDialog.isActive());
		// VIP levels 1 and 2 of the data give cartel access; level 1 is the first column.
		GameObject platinum = MenuFixture.Find<UIGrid>(vip.gameObject, "Grid: Platinum Mission").gameObject;
		Assert.Equal("Tick", MenuFixture.Find<UIImage>(platinum, "Image: L1").AtlasSprite);
		Assert.Equal("Tick", MenuFixture.Find<UIImage>(platinum, "Image: L2").AtlasSprite);
		MenuFixture.Back();
		Assert.False(vip.FindDialogRoot().Modal);
	}

	[Fact]
	public void GoldShopShowsItsTiersAndABoughtTierEndsUnpaid()
	{
		// The store agent that the first scene holds, with two gold tiers; the purchase manager reads it at its start.
		UnityEngine.Object.DestroyImmediate(MonoSingletonAuto<PurchaseManager>.Instance.gameObject);
		SmartIAPAgent agent = new GameObject("SmartIAPAgent").AddComponent<SmartIAPAgent>();
		agent.consumableProductSkus = new[] { "gold_small", "gold_large" };
		// The other product lists are set to empty arrays, not left null.
		agent.nonconsumableProductSkus = new string[0];
		agent.subscriptionProductSkus = new string[0];
		agent.samsungSkusMap = new string[0];
		MonoSingletonAuto<PurchaseManager>.Instance.StartReceiptQueues();
		ModalShopDialog shop = null;
		ModalDialog dialog = null;
		ModalTopStripDialog strip = Strip(overlays =>
		{
			GameObject root = MenuFixture.Add<UIRoot>(overlays, "UIRoot:ShopDialog").gameObject;
			foreach (string sku in agent.consumableProductSkus)
			{
				MenuFixture.Build(root, "Button: " + sku + "/TextBlock:GoldAmount", "Button: " + sku + "/TextBlock:CrossedGoldAmount", "Button: " + sku + "/Grid:CrossedPrice");
			}
			shop = root.AddComponent<ModalShopDialog>();
			dialog = MenuFixture.MessageDialog(overlays);
		});
		MenuController.TransitionToMode(MenuModes.legal);
		// Thirty frames give the receipt queue and the strip time to settle before the starting
		// gold is recorded.
		MenuFixture.Frames(30);
		int gold = ProfileManager.Instance.Gold();

		MenuFixture.Click(MenuFixture.Find<UIButton>(strip.gameObject, "Button: Buy Hard Currency"));
		MenuFixture.Frames(5);
		Assert.True(shop.FindDialogRoot().Modal);
		// The large tier's amount text shows 1000.
		Assert.Equal("1000", MenuFixture.Find<UITextBlock>(MenuFixture.Find<UIButton>(shop.gameObject, "Button: gold_large").gameObject, "TextBlock:GoldAmount").Text);
		MenuFixture.Click(MenuFixture.Find<UIButton>(shop.gameObject, "Button: gold_small"));

		// The server pre-validates the tier, then the billing stand-in sells nothing: the purchase
		// fails, the shop closes and no gold is given.
		MenuFixture.RunUntil(() => !shop.FindDialogRoot().Modal);
		Assert.False(dialog.FindDialogRoot().Modal);
		Assert.Equal(gold, ProfileManager.Instance.Gold());
	}
}
