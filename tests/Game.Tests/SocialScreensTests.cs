using System;
using System.Linq;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>
/// A cartel created and its details edited, and a friend's code refused: the screens
/// reached as the player reaches them, their fields typed on the device's keyboard, the player
/// logged in to the game server stand-in.
/// </summary>
public class SocialScreensTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;
	readonly ProfileManager pm;

	public SocialScreensTests()
	{
		server = new MenuFixture.Server();
		pm = ProfileManager.Instance;
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The menu with the overlays' message dialog and the given scenes, built beforehand, loaded as
	// one group, and the member row that the cartel screens make.
	static ModalDialog Screens(params GameObject[] scenes)
	{
		MenuControllerAssets assets = new GameObject("MenuControllerAssets").AddComponent<MenuControllerAssets>();
		assets.uiPrefabs = new UIPrefabContainer { prefabCartelPlayerItem = MenuFixture.Add<UIGrid>(MenuFixture.Root("Prefabs"), "Player Item").gameObject };
		MenuFixture.Build(assets.uiPrefabs.prefabCartelPlayerItem, "SystemText: Name", "SystemText: Info");
		MenuFixture.Start("Common:MenuScene_Overlays", "Screens:" + string.Join(",", scenes.Select(x => x.name)));
		ModalDialog dialog = null;
		MenuFixture.Overlays(o => dialog = MenuFixture.MessageDialog(o));
		MenuFixture.LoadGroup("Screens");
		return dialog;
	}

	static UIButton Button(GameObject scene, string name)
	{
		return MenuFixture.Find<UIButton>(scene, name);
	}

	[Fact]
	public void ACartelIsCreatedUnderTheTypedNameAndMottoForItsCash_WithoutTheCashNothingIsSent()
	{
		Assert.False(MenuFixture.Server.Send(pm.RequestLeaveCartel));
		GameObject config = MenuFixture.Root(MenuMode_CartelConfig.modeScene);
		MenuFixture.Build(config, "Image: Icon", "Button: Name/SystemText", "Button: Motto/SystemText", "Button: NextIcon", "Button: Confirm");
		GameObject cartel = MenuFixture.Root(MenuMode_Cartel.modeScene);
		MenuFixture.Build(cartel, "TextBlock: Name", "TextBlock: Members", "TextBlock: Access", "Image: Icon", "Button: Chat", "Button: Edit", "Button: Leave");
		UIStackPanel members = MenuFixture.Add<UIStackPanel>(cartel, "StackPanel: Members");
		Screens(config, cartel);

		MenuController.TransitionToMode(MenuModes.cartelConfig);
		MenuFixture.Type(Button(config, "Button: Name"), "Mob");
		MenuFixture.Type(Button(config, "Button: Motto"), "We rule");
		// Too little cash: the purchase stops there, nothing is sent and the game goes on.
		MenuFixture.Click(Button(config, "Button: Confirm"));
		MenuFixture.Frames(10);
		Assert.Empty(server.server.Cartels);
		Assert.False(GameFlowController.ForceRestart);
		Assert.Equal(MenuModes.cartelConfig, MenuController.GetMode());

		int cost = MetaConstsManager.metaConsts.cartelCostToCreate;
		Assert.False(MenuFixture.Server.Send(d => pm.DebugRequestAddReward("18001:" + cost, d)));
		int cash = pm.Cash();
		MenuFixture.Click(Button(config, "Button: Confirm"));
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.cartel);
		Assert.Equal(cash - cost, pm.Cash());
		Assert.Equal("Mob", MenuFixture.Find<UITextBlock>(cartel, "TextBlock: Name").Text);
		Assert.Equal(pm.GetName(), Helper.FindInChildren<UISystemText>(members.Children[0].gameObject, "SystemText: Name").Text);

		// The edit screen starts with the motto sent.
		MenuFixture.Click(Button(cartel, "Button: Edit"));
		Assert.Equal("We rule", Button(config, "Button: Motto").GetComponentInChildren<UISystemText>().Text);
	}

	[Fact]
	public void AnUnknownCodeShowsTheScreensInvalidDialog()
	{
		GameObject invite = MenuFixture.Root(MenuMode_Invite.modeScene);
		MenuFixture.Build(invite, "TextBlock: Code", "Button: Twitter", "Button: Email", "Button: SMS", "Button: RedeemCode/SystemText", "Button: Redeem");
		ModalDialog dialog = Screens(invite);

		MenuController.TransitionToMode(MenuModes.invite);
		MenuFixture.Type(Button(invite, "Button: RedeemCode"), "I-none");
		MenuFixture.Click(Button(invite, "Button: Redeem"));
		MenuFixture.RunUntil(() => dialog.FindDialogRoot().Modal);
		Assert.Equal(TextManager.Msg("INVITE_Redeem_Invalid_Desc"), MenuFixture.Find<UITextBlock>(dialog.gameObject, "TextBlock:Prompt").Text);
		Assert.False(pm.GetProfile().InviteUsed);
		Assert.False(GameFlowController.ForceRestart);
	}
}
