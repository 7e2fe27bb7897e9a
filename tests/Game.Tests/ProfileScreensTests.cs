using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// C16/C17 attributes, C19/C20 own and another player's profile, C21 leaderboards, D4 beat the bank
/// and D5 the offer dialog: each reached from the menu as the program reaches it, the player logged
/// in to the game server stand-in.
/// </summary>
public class ProfileScreensTests : EngineReset, IDisposable
{
	static readonly string[] Attributes = { "Armour", "Attack", "Business", "Health", "Recovery" };

	readonly MenuFixture.Server server;
	readonly ProfileManager pm;

	public ProfileScreensTests()
	{
		server = new MenuFixture.Server();
		pm = ProfileManager.Instance;
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The menu with the overlays (a top strip with its back button, the message dialog and what fill
	// adds), the legal screen to come from and the given scenes, built beforehand, loaded as one group.
	static GameObject Screens(Action<GameObject> fill, params string[] scenes)
	{
		MenuFixture.Build(MenuFixture.Root("MenuScene_Legal"), "Button: TermsOfService", "Button: PrivacyPolicy");
		MenuFixture.Start("Common:MenuScene_Overlays", "Screens:MenuScene_Legal," + string.Join(",", scenes));
		GameObject overlays = null;
		MenuFixture.Overlays(o =>
		{
			overlays = o;
			GameObject strip = MenuFixture.Find<UIRoot>(o, "UIRoot:TopStrip").gameObject;
			MenuFixture.Build(strip, "Image: Health Bar", "TextBlock: Level Index", "Image: Level Bar", "Grid: Soft Currency Progress/Value/Border",
				"Grid: TokensAndTrophies", "Grid: Chat NIcon", "Button: Back", "Button: Buy Hard Currency", "Button: Chat", "Button: Health", "Button: Level");
			foreach (string currency in new[] { "Soft", "Hard", "Token", "Trophy" })
			{
				MenuFixture.Build(strip, "Image: " + currency + " Currency", "TextBlock: " + currency + " Currency", "Button: " + currency + " Currency");
			}
			strip.AddComponent<ModalTopStripDialog>();
			MenuFixture.MessageDialog(o);
			if (fill != null)
			{
				fill(o);
			}
		});
		MenuFixture.LoadGroup("Screens");
		MenuController.SetMode(MenuModes.noMode);
		ModalTopStripDialog.Enable();
		MenuController.TransitionToMode(MenuModes.legal);
		return overlays;
	}

	static string Text(GameObject root, string name)
	{
		return MenuFixture.Find<UITextBlock>(root, name).Text;
	}

	[Fact]
	public void C16_AttributesTakeNoMorePointsThanAreFreeAndTheBackSendsEachDelta()
	{
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward(GameServer.Server.AttributeAny + ":2", d)));
		GameObject scene = MenuFixture.Root(MenuMode_Attributes.modeScene);
		MenuFixture.Build(scene, "Grid: Root", "TextBlock: Skill Points", "TextBlock:NumPoints", "Image: Next Milestone", "TextBlock: Next Milestone",
			"Milestone Card 0/Button", "Milestone Card 1/Button", "Milestone Card 2/Button");
		foreach (string attribute in Attributes)
		{
			MenuFixture.Build(scene, "Grid: " + attribute + "/TextBlock: Value", "Grid: " + attribute + "/TextBlock: Use", "Grid: " + attribute + "/Button: Use 1");
		}
		Screens(null, MenuMode_Attributes.modeScene);
		int armour = pm.AttributeArmourValue();
		int business = pm.AttributeBusinessValue();

		MenuMode_Attributes.ShowFromProfile();
		Assert.Equal(MenuModes.attributes, MenuController.GetMode());
		Assert.Equal("2", Text(scene, "TextBlock:NumPoints"));
		Func<string, GameObject> grid = attribute => MenuFixture.Find<UIGrid>(scene, "Grid: " + attribute).gameObject;
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Armour"), "Button: Use 1"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Attack"), "Button: Use 1"));
		// No point left: a third is not taken.
		MenuFixture.Click(MenuFixture.Find<UIButton>(grid("Business"), "Button: Use 1"));
		Assert.Equal("0", Text(scene, "TextBlock:NumPoints"));
		Assert.Equal((armour + pm.GetAttributeIncrement(ProfileManager.Attribute.Armour)).ToString(), Text(grid("Armour"), "TextBlock: Value"));
		Assert.Equal(business.ToString(), Text(grid("Business"), "TextBlock: Value"));
		Assert.Equal(0, pm.AttributeArmour());

		// The back sends one request per attribute raised, then goes back.
		MenuFixture.Back();
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.legal);
		Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { pm.AttributeArmour(), pm.AttributeAttack(), pm.AttributeBusiness(), pm.AttributeAny() });
	}
}
