/*
 * Drives menu screens against a game server started in-process, for a maintainer checking that
 * each screen binds to the data the server holds. The constructor logs the profile in once per
 * test instance, so every test starts with pm logged in and Me() returning the matching server
 * account. A test first seeds server state directly or through Send, then builds bare scene roots
 * with Scene, Element and Prefab, and only then calls Menu, which loads those roots as one scene
 * group and wakes the listed modes. After that it moves through the screens with TransitionToMode,
 * Tap and Type, and uses RunUntil to wait for frames until the server's answers show up in the UI
 * or in the profile.
 */
using System;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using Account = GameServer.Player;

/// <summary>
/// The cartel, chat, invite, property and PVP screens, each opened through the entry point its
/// caller uses, with the scene root and the row prefabs it binds made here, against the game
/// server stand-in started in-process.
/// </summary>
public class ScreensBTests : EngineReset, IDisposable
{
	/// <summary>
	/// Stopped in Dispose, which also puts ServerDataManager.ServerURL back to its default; tests
	/// add players, cartels and plots to it directly to set up what the client will fetch.
	/// </summary>
	readonly Server server;
	readonly ProfileManager pm;

	public ScreensBTests()
	{
		server = MenuFixture.StartServer();

		// The social helper object is made before the log-in starts.
		new GameObject("SocialHelper").AddComponent<ZALVATIAUnitySocialHelper>();
		pm = ProfileManager.Instance;
		pm.ForceRestart();
		// The init coroutine runs on pm itself, and frames are pumped until the status reaches
		// Ended. Only Ended is waited for, so a failed log-in runs to the 20-second limit and
		// fails in the constructor.
		pm.StartCoroutine(pm.WaitForInit());
		RunUntil(() => pm.logInStatus == ProfileManager.LogInStatus.Ended);
	}

	public void Dispose()
	{
		server.Stop();
		ServerDataManager.ServerURL = ServerDataManager.DefaultServerURL;
	}

	/// <summary>
	/// Checks done before every frame, so a condition that is already true runs no frame at all.
	/// Each pass runs one 0.02 s frame and sleeps 1 ms; after 20 s of wall time the assert fails,
	/// and its message lists the exceptions the frames logged.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out " + string.Join("\n", PlayerLoop.LoggedExceptions));
			PlayerLoop.RunFrame(0.02f);
			System.Threading.Thread.Sleep(1);
		}
	}

	/// <summary>
	/// The callback records the server's error flag, and null means not answered yet. Returns true
	/// on an error, which is why callers write Assert.False(Send(...)).
	/// </summary>
	static bool Send(Action<ServerDataManager.ServerResponseDel> request)
	{
		bool? error = null;
		request(delegate(bool err) { error = err; });
		RunUntil(() => error.HasValue);
		return error.Value;
	}

	/// <summary>
	/// The server-side account of the logged-in player, keyed by the UID the client holds; tests
	/// change it to seed state and read it to check what a request did.
	/// </summary>
	Account Me()
	{
		return server.Players[(string)pm.GetUID()];
	}

	[Fact]
	public void CartelList_ViewRefusesAJoinBelowTheEntryLevel_JoinShowsTheCartelWithItsMembers()
	{
		// This player is the one member of both cartels, so after the join the Open cartel lists
		// two members.
		Account other = new Account();
		other.ID = "P-other";
		other.Profile.Name = new MetaUTF8String("Other");
		server.Players[other.ID] = other;
		foreach (string name in new[] { "Open", "Elite" })
		{
			Cartel cartel = new Cartel();
			cartel.Data.InternalID = "K-" + name;
			cartel.Data.Name = new MetaUTF8String(name);
			// Elite asks for level 99, so joining it is refused; Open asks for 0.
			cartel.Data.MinLevel = (name == "Elite") ? 99 : 0;
			cartel.Data.HaloCartel = new ServerTime(DateTime.UtcNow);
			cartel.Members.Add(other.ID);
			server.Cartels[(string)cartel.Data.InternalID] = cartel;
		}
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabCartelInfoPanel = Prefab("Border: Avatar Edge", "Image: Icon", "Image: Avatar Overlay", "Image: Name Icon", "Grid:Info", "Grid:Position",
			"SystemText: Name", "TextBlock: Type", "TextBlock: Members", "TextBlock: Position", "TextBlock: Trophies", "Image:VIP", "Image: Position Icon");
		prefabs.prefabCartelPlayerItem = Prefab("SystemText: Name", "SystemText: Info");
		Menu(prefabs, new[] { MenuController.MenuModes.cartelUtils, MenuController.MenuModes.cartelView, MenuController.MenuModes.cartel },
			Scene(MenuMode_CartelUtils.modeScene, "StackPanel: Cartels", "Button: SearchText", "Button: Search", "Button: Create"),
			Scene(MenuMode_CartelView.modeScene, "TextBlock: Name", "TextBlock: Members", "TextBlock: Access", "TextBlock: Requirement", "Image: Icon", "StackPanel: Members", "Button: Join"),
			Scene(MenuMode_Cartel.modeScene, "TextBlock: Name", "TextBlock: Members", "TextBlock: Access", "Image: Icon", "StackPanel: Members", "Button: Chat", "Button: Edit", "Button: Leave"));

		MenuController.TransitionToMode(MenuController.MenuModes.cartelUtils);
		RunUntil(() => Rows("StackPanel: Cartels").Count == 2);
		// Typing "eli" and searching leaves one row, the Elite cartel, as the view checks below.
		Type("Button: SearchText", "eli");
		Tap("Button: Search");
		RunUntil(() => Rows("StackPanel: Cartels").Count == 1);

		Tap(Rows("StackPanel: Cartels")[0].GetComponent<UIButton>());
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.cartelView);
		Assert.Equal("Elite", Text("TextBlock: Name"));
		Tap("Button: Join");
		// One frame after Join, the player is still not among Elite's members on the server.
		PlayerLoop.RunFrame(0.02f);
		Assert.DoesNotContain(Me().ID, server.Cartels["K-Elite"].Members);

		// The view's other entry point opens it directly by cartel ID.
		MenuMode_CartelView.ShowWithCartel("K-Open");
		RunUntil(() => Text("TextBlock: Name") == "Open");
		Tap("Button: Join");
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.cartel);
		Assert.Equal((MetaID)"K-Open", pm.GetProfile().CartelUID);
		// Two rows: the other player and the player who just joined.
		Assert.Equal(2, Helper.FindInChildren<UIStackPanel>(GameObject.Find(MenuMode_Cartel.modeScene), "StackPanel: Members").Children.Count);
	}

	[Fact]
	public void Chat_SendsTypedMessagesToTheGlobalRoomAndListsThem_ABlankOneIsNotSent()
	{
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabChatMessageItem = Prefab("SystemText: Name", "SystemText: Text");
		Menu(prefabs, new[] { MenuController.MenuModes.chat }, Scene(MenuMode_Chat.modeScene, "StackPanel: Messages", "Button: Global", "Button: Cartel", "Button: MessageText", "Button: Send"));

		// The chat's own entry point; the mode is reached only after some frames.
		MenuMode_Chat.Show();
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.chat);
		foreach (string message in new[] { "hello", "again" })
		{
			Type("Button: MessageText", message);
			Tap("Button: Send");
		}
		RunUntil(() => Rows("StackPanel: Messages").Count == 2);
		// each row shows its sender and the text as typed
		GameObject row = Rows("StackPanel: Messages")[0].gameObject;
		Assert.Equal(new[] { pm.GetName(), "hello" }, new[] { "SystemText: Name", "SystemText: Text" }.Select(x => Helper.FindInChildren<UISystemText>(row, x).Text));
		// A message of spaces only; one frame later the server's room still holds just the two
		// typed lines.
		Type("Button: MessageText", "  ");
		Tap("Button: Send");
		PlayerLoop.RunFrame(0.02f);

		Assert.Equal(2, server.ChatRooms[(string)pm.ChatRoomID].Lines.Count);
	}

	[Fact]
	public void Invite_ShowsTheOwnCode_RedeemsAFriendsCodeOnce()
	{
		// A second account whose invite code the test redeems.
		Account friend = new Account();
		friend.ID = "P-friend";
		friend.Profile.InviteID = "I-friend";
		server.Players[friend.ID] = friend;
		Menu(new UIPrefabContainer(), new[] { MenuController.MenuModes.invite }, Scene(MenuMode_Invite.modeScene, "TextBlock: Code", "Button: Twitter", "Button: Email", "Button: SMS", "Button: RedeemCode", "Button: Redeem"));

		MenuController.TransitionToMode(MenuController.MenuModes.invite);
		Assert.Equal(pm.InviteID(), Text("TextBlock: Code"));
		Type("Button: RedeemCode", "I-friend");
		Tap("Button: Redeem");
		RunUntil(() => pm.GetProfile().InviteUsed);

		// a second code is not sent: the server would answer it with an error
		ServerDataManager.ServerErrorType before = ServerDataManager.Instance.GetErrorType();
		Type("Button: RedeemCode", "I-friend");
		Tap("Button: Redeem");
		// The wait ends when the error type changes or the global frame count passes 200, so it
		// does not hang when no request is sent.
		RunUntil(() => ServerDataManager.Instance.GetErrorType() != before || Time.frameCount > 200);
		Assert.Equal(before, ServerDataManager.Instance.GetErrorType());
	}

	[Fact]
	public void Invite_SendsTheCodeByEmail_AndBySMSOnlyWhereTheComposerIsAvailable()
	{
		Menu(new UIPrefabContainer(), new[] { MenuController.MenuModes.invite }, Scene(MenuMode_Invite.modeScene, "TextBlock: Code", "Button: Twitter", "Button: Email", "Button: SMS", "Button: RedeemCode", "Button: Redeem"));
		GameObject sms = GameObject.Find("Button: SMS");
		// Cleared so the null check below sees only an SMS sent by this test.
		EtceteraAndroid.smsBody = null;

		// no SMS composer on the device: its button is hidden; email carries the code
		MenuController.TransitionToMode(MenuController.MenuModes.invite);
		Assert.False(sms.activeSelf);
		Tap("Button: Email");
		Assert.Equal("Send email subject", EtceteraAndroid.emailSubject);
		// The email body joins the invite ID and the Android app link from the meta constants.
		Assert.Equal("Send message " + pm.InviteID() + " " + MetaConstsManager.metaConsts.inviteAppLink_Android, EtceteraAndroid.emailText);
		Assert.Null(EtceteraAndroid.smsBody);

		// with one, the screen shows the button again and the SMS carries the same text
		EtceteraAndroid.smsComposerAvailable = true;
		// The composer flag is static, so it is set back to false in the finally, even when an
		// assert fails.
		try
		{
			MenuController.TransitionToMode(MenuController.MenuModes.invite);
			Assert.True(sms.activeSelf);
			Tap(sms.GetComponent<UIButton>());
			Assert.Equal(EtceteraAndroid.emailText, EtceteraAndroid.smsBody);
		}
		finally
		{
			EtceteraAndroid.smsComposerAvailable = false;
		}
	}

	[Fact]
	public void PropertyList_ListsTheHeldBlueprintsBuildings_RefusesOneAboveTheMansionLevel_BuildsAnother_DetailsUpgradeTheMansion()
	{
		ServerTime past = new ServerTime(DateTime.UtcNow.AddHours(-1));
		// Plot ID 1 already holds building 30001 with its upgrade finished an hour ago and the
		// reward taken.
		Me().Plots.Add(new MetaPlot { ID = 1, ExternalID = 30001, TimeStartedUpgrade = past, TimeTillUpgrade = past, RewardTaken = true });
		// Plot ID 2 has no building; it is Plots[1] in the asserts below.
		Me().Plots.Add(new MetaPlot { ID = 2, TimeStartedUpgrade = past, TimeTillUpgrade = past });
		Assert.False(Send(pm.RequestPlotGetAll));
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabMapResourcePropertyInfoItem = Prefab("TextBlock: Name", "TextBlock: BuildTime");
		GameObject details = Scene(MenuMode_PropertyDetails.modeScene, "TextBlock: Name", "Button: Upgrade");
		foreach (string grid in new[] { "Grid: Current", "Grid: Upgraded" })
		{
			// Scene adds only top-level elements, so each grid's text blocks are made with Element
			// directly.
			GameObject goGrid = Element(details, grid);
			foreach (string text in new[] { "TextBlock: Level", "TextBlock: StoredCash", "TextBlock: BuildTime" })
			{
				Element(goGrid, text);
			}
		}
		Menu(prefabs, new[] { MenuController.MenuModes.propertyList, MenuController.MenuModes.propertyDetails },
			Scene(MenuMode_PropertyList.modeScene, "TextBlock: State", "StackPanel: Buildings"), details);

		// Only the building of the blueprint held is listed: the cartel mansion, above the mansion's level.
		Assert.False(Send(d => pm.DebugRequestAddReward("blueprintCartelMansion", d)));
		// Opens the list for plot ID 2.
		MenuMode_PropertyList.Show(2);
		Assert.Equal(new[] { CardDefinitionManager.Instance.CardTitleText("blueprintCartelMansion") }, Rows("StackPanel: Buildings").Select(r => Helper.FindInChildren<UITextBlock>(r.gameObject, "TextBlock: Name").Text));
		Tap(Rows("StackPanel: Buildings")[0].GetComponent<UIButton>());
		// After one frame plot ID 2 is still empty, so the mansion was refused.
		PlayerLoop.RunFrame(0.02f);
		Assert.Equal(0, Me().Plots[1].ExternalID);
		Assert.False(Send(d => pm.DebugRequestAddReward("blueprintMobBank", d)));
		MenuMode_PropertyList.Show(2);
		// With the mob bank blueprint also held, the first row now builds on the plot, which then
		// shows 31001.
		Tap(Rows("StackPanel: Buildings")[0].GetComponent<UIButton>());
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		Assert.Equal(31001, Me().Plots[1].ExternalID);

		// Opens the details for plot ID 1 with the current building 30001 and the next one 30002;
		// Upgrade returns to the main menu with the plot at 30002.
		MenuMode_PropertyDetails.ShowForUpgrade(1, CardDefinitionManager.Instance.CardDefinitions<PropertyCardDefinition>()[0], MapPlotBuildings.GetFromExternalID(30001), MapPlotBuildings.GetFromExternalID(30002));
		Tap("Button: Upgrade");
		RunUntil(() => MenuController.GetMode() == MenuController.MenuModes.mainMenu);
		Assert.Equal(30002, PlayerMapManager.GetPlotData(1).ExternalID);
	}

	[Fact]
	public void AssignDefenders_RefusesNone_PlacesTheChosenOnTheStage_AFreeSlotWhileOneIsLeft_BattleLogShowsTheAttacksSinceViewed()
	{
		// Marks the log as viewed an hour ago. Of the entries made 3, 0 and 0 hours ago, two are
		// newer, which is the two rows the battle log shows.
		DateTime viewed = DateTime.UtcNow.AddHours(-1);
		foreach (int hoursAgo in new[] { 3, 0, 0 })
		{
			Me().BattleLog.Add(new MetaPvPBattleLog { TimeStamp = new ServerTime(DateTime.UtcNow.AddHours(-hoursAgo)), RewardDelta = new string[0] });
		}
		// the VIP level with one free defender slot; the heartbeat deals the base's stages and defenders
		Assert.False(Send(d => pm.DebugRequestAddReward("commodityVIPToken:2", d)));
		Assert.False(Send(pm.RequestPvPHeartBeat));
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabPVPAssignDefendersItem = Prefab("TextBlock: Name", "Image: Chosen");
		prefabs.prefabBattleLogPanel = Prefab("TextBlock: Time", "TextBlock: Result", "TextBlock: Rewards");
		Menu(prefabs, new[] { MenuController.MenuModes.pvpAssignDefenders, MenuController.MenuModes.pvpBattleLog },
			Scene(MenuMode_PVPAssignDefenders.modeScene, "TextBlock: Stage", "StackPanel: Defenders", "Button: NextStage", "Button: Assign"),
			Scene(MenuMode_PVPBattleLog.modeScene, "StackPanel: Log"));

		MenuController.TransitionToMode(MenuController.MenuModes.pvpAssignDefenders);
		Assert.Equal("Yard", Text("TextBlock: Stage"));
		// Assign with no defender chosen leaves stage 0's defender slot, Data[1], empty.
		Tap("Button: Assign");
		PlayerLoop.RunFrame(0.02f);
		Assert.Equal(string.Empty, pm.PVPStageCards()[0].Data[1]);
		// Tapping every row chooses them all, and Assign writes their internal IDs comma-joined
		// into Data[1]. The assert expects exactly the first two defender cards.
		foreach (UIElement row in Rows("StackPanel: Defenders"))
		{
			Tap(row.GetComponent<UIButton>());
		}
		Tap("Button: Assign");
		RunUntil(() => pm.PVPStageCards()[0].Data[1].Length > 0);
		MetaCard guard = pm.PVPDefenderCards()[0];
		Assert.Equal((string)guard.InternalID + "," + (string)pm.PVPDefenderCards()[1].InternalID, pm.PVPStageCards()[0].Data[1]);
		Assert.Equal(1, pm.PvPUsedFreeSlots());

		// the guard may go free on the house too, but no free slot is left
		Tap("Button: NextStage");
		Assert.Equal("House", Text("TextBlock: Stage"));
		Tap(Rows("StackPanel: Defenders")[0].GetComponent<UIButton>());
		Tap("Button: Assign");
		// The guard alone goes on the House. The used free slots stay at 1, and the guard is not
		// free there.
		RunUntil(() => pm.PVPStageCards()[1].Data[1] == (string)guard.InternalID);
		Assert.Equal(1, pm.PvPUsedFreeSlots());
		Assert.False(pm.PvPDefenderIsFree(pm.PVPStageCards()[1], guard));

		// Set before the transition, so the log counts only entries after this time.
		MenuMode_PVPBattleLog.viewFrom = new ServerTime(viewed);
		MenuController.TransitionToMode(MenuController.MenuModes.pvpBattleLog);
		Assert.Equal(2, Rows("StackPanel: Log").Count);
	}

	[Fact]
	public void UpgradeDefences_ListsTheStages_UpgradesOneToItsNextLevel_NoneBeyondTheLast()
	{
		Assert.False(Send(pm.RequestPvPHeartBeat));
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabPVPUpgradeDefencesItem = Prefab("TextBlock: Name", "Button: Upgrade");
		Menu(prefabs, new[] { MenuController.MenuModes.pvpUpgradeDefences }, Scene(MenuMode_PVPUpgradeDefences.modeScene, "StackPanel: Defences"));

		// Looks the row's Upgrade button up anew on each call, through the stack panel's current
		// children.
		Func<int, UIButton> upgrade = row => Helper.FindInChildren<UIButton>(Rows("StackPanel: Defences")[row].gameObject, "Button: Upgrade");
		MenuController.TransitionToMode(MenuController.MenuModes.pvpUpgradeDefences);
		Assert.Equal(new[] { "Yard", "House" }, Rows("StackPanel: Defences").Select(x => Helper.FindInChildren<UITextBlock>(x.gameObject, "TextBlock: Name").Text));
		Assert.Equal(new[] { true, false }, new[] { upgrade(0).gameObject.activeSelf, upgrade(1).gameObject.activeSelf });
		Tap(upgrade(0));
		// The first stage's name becomes "Yard 2" and its Upgrade button hides, and the server
		// card's external ID is 40001.
		RunUntil(() => Helper.FindInChildren<UITextBlock>(Rows("StackPanel: Defences")[0].gameObject, "TextBlock: Name").Text == "Yard 2");
		Assert.False(upgrade(0).gameObject.activeSelf);
		Assert.Equal(40001, Me().Cards.Single(x => (string)x.InternalID == (string)pm.PVPStageCards()[0].InternalID).ExternalID);
	}

	// An object of the scene: its name's prefix tells its UI component; a button holds the
	// SystemText its XUIButton shows.
	static GameObject Element(GameObject parent, string name)
	{
		// A null parent makes a root object. A name with none of the listed prefixes gets no UI
		// component, as with the scene roots named after their mode scenes.
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		if (name.StartsWith("Button"))
		{
			go.AddComponent<UIButton>();
			Element(go, "SystemText");
		}
		else if (name.StartsWith("TextBlock")) go.AddComponent<UITextBlock>();
		else if (name.StartsWith("SystemText")) go.AddComponent<UISystemText>();
		else if (name.StartsWith("Image")) go.AddComponent<UIImage>();
		else if (name.StartsWith("StackPanel")) go.AddComponent<UIStackPanel>();
		else if (name.StartsWith("Grid")) go.AddComponent<UIGrid>();
		else if (name.StartsWith("Border")) go.AddComponent<UIBorder>();
		else if (name.StartsWith("UIRoot")) go.AddComponent<UIRoot>();
		return go;
	}

	// A row prefab: a button holding the named elements.
	static GameObject Prefab(params string[] elements)
	{
		// The row is itself a button, so tests tap it through GetComponent<UIButton>.
		GameObject go = Element(null, "Button: Row");
		foreach (string element in elements)
		{
			Element(go, element);
		}
		return go;
	}

	// A scene root with its named elements.
	static GameObject Scene(string name, params string[] elements)
	{
		// Every element goes straight under the root; names are not split into nested paths.
		GameObject root = Element(null, name);
		foreach (string element in elements)
		{
			Element(root, element);
		}
		return root;
	}

	/// <summary>
	/// The menu as the start scene holds it: the cameras, the controller with its prefabs and a
	/// scene group of the given scene roots. The group is loaded, which registers the screens, and
	/// the screens are woken, as the menu does when it loads a group.
	/// </summary>
	static void Menu(UIPrefabContainer prefabs, MenuController.MenuModes[] modes, params GameObject[] scenes)
	{
		// The cameras sit under World, and the input manager is a separate root object.
		GameObject world = new GameObject("World");
		new GameObject("Main UI Camera", typeof(Camera)).transform.parent = world.transform;
		new GameObject("SkyboxCamera", typeof(Camera)).transform.parent = world.transform;
		new GameObject("Input", typeof(NGUIInputManager));
		GameObject menu = new GameObject("Menu");
		menu.transform.parent = world.transform;
		menu.AddComponent<MenuControllerAssets>().uiPrefabs = prefabs;
		menu.GetComponent<MenuControllerAssets>().uiAtlases = new UIAtlases();
		menu.AddComponent<MenuControllerScenes>();
		GameObject group = new GameObject("Group", typeof(SceneGroup));
		group.transform.parent = menu.transform;
		group.GetComponent<SceneGroup>().groupID = "Screens";
		// The group's scene list is the given roots' names plus MenuScene_Overlays. An overlays
		// root holding only the wait UIRoot is made for it.
		group.GetComponent<SceneGroup>().CreateSceneList(scenes.Select(x => x.name).Concat(new[] { "MenuScene_Overlays" }).ToArray());
		Scene("MenuScene_Overlays", "UIRoot:Wait");
		// The controller is added after its assets, scenes and group exist under Menu, and one
		// frame runs before the load starts.
		MenuController controller = menu.AddComponent<MenuController>();
		PlayerLoop.RunFrame(0.02f);

		bool loaded = false;
		controller.StartCoroutine(Loaded(controller.LoadScenesAndModes("Screens"), () => loaded = true));
		RunUntil(() => loaded);
		MenuController.BindCommonUIElements();
		// Only the listed modes are woken, after the common UI elements are bound.
		foreach (MenuController.MenuModes mode in modes)
		{
			controller.RawLogicMode(mode).Awake(controller);
		}
	}

	/// <summary>
	/// Yields the nested load routine and then calls done, so the caller can wait on a flag with
	/// RunUntil.
	/// </summary>
	static System.Collections.IEnumerator Loaded(System.Collections.IEnumerator load, Action done)
	{
		yield return load;
		done();
	}

	static void Tap(string name)
	{
		Tap(GameObject.Find(name).GetComponent<UIButton>());
	}

	static void Tap(UIButton button)
	{
		// Reads the private onReleaseEvent delegate and calls it with the button, so the release
		// handler runs without a touch. If no handler is bound, the field is null and the call
		// throws a NullReferenceException.
		Action<UIControl> release = (Action<UIControl>)typeof(UIControl).GetField("onReleaseEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button);
		release(button);
	}

	static void Type(string buttonName, string text)
	{
		// Finds the button by name and hands it to MenuFixture.Type with the text.
		MenuFixture.Type(GameObject.Find(buttonName).GetComponent<UIButton>(), text);
	}

	static System.Collections.Generic.List<UIElement> Rows(string stackPanel)
	{
		// Returns the panel's own Children list, not a copy.
		return GameObject.Find(stackPanel).GetComponent<UIStackPanel>().Children;
	}

	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UITextBlock>().Text;
	}
}
