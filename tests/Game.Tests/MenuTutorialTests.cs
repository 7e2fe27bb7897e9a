using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using MenuModes = MenuController.MenuModes;

/// <summary>The tutorial dialogs and the tutorial arrows and gating, for a new player on the server stand-in.</summary>
public class MenuTutorialTests : EngineReset, IDisposable
{
	readonly MenuFixture.Server server;

	public MenuTutorialTests()
	{
		server = new MenuFixture.Server();
	}

	public void Dispose()
	{
		server.Dispose();
	}

	// The overlays' tutorial dialog with the parts it binds.
	static TutorialDialog Dialog()
	{
		TutorialDialog dialog = null;
		MenuFixture.Overlays(overlays => dialog = MenuFixture.TutorialDialog(overlays));
		return dialog;
	}

	[Fact]
	public void TutorialStepsOpenTheDialogAndTheTapLeadsToTheNextStep()
	{
		MenuController menu = MenuFixture.Start("Common:MenuScene_Overlays");
		TutorialDialog dialog = Dialog();
		UIButton tap = MenuFixture.Find<UIButton>(dialog.gameObject, "Button:Dialog");

		TutorialDialog.DoFirstCardShuffle_JobBoostersIntro();
		Assert.Equal(UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoostersIntro, UITutorialArrowHelpers.tutorialType);
		Assert.True(TutorialDialog.IsActive());
		MenuFixture.Frames(70);
		MenuFixture.Click(tap);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.FirstCardShuffle_PickBoosters, UITutorialArrowHelpers.tutorialType);
		MenuFixture.Frames(40);
		Assert.False(TutorialDialog.IsActive());

		// The first job's intro ends by opening the bottom strip.
		TutorialDialog.DoSelectHomeState_SelectJobIntro();
		MenuFixture.Frames(70);
		Assert.False(menu.uiCommonElements.uiElement_bottomStrip.gameObject.activeSelf);
		MenuFixture.Click(tap);
		Assert.Equal(UITutorialArrowHelpers.TutorialType.SelectHomeState_SelectJob, UITutorialArrowHelpers.tutorialType);
		Assert.True(menu.uiCommonElements.uiElement_bottomStrip.gameObject.activeSelf);
	}

	[Fact]
	public void ASelectionDialogAnswersOnceYesOrNo()
	{
		MenuFixture.Start("Common:MenuScene_Overlays");
		TutorialDialog dialog = Dialog();
		List<string> answers = new List<string>();

		TutorialDialog.OpenTutorialSelectionDialog("TUTORIALDIALOG_Test", () => answers.Add("yes"), () => answers.Add("no"), null);
		MenuFixture.Frames(70);
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button:Yes"));
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button:No"));

		Assert.Equal(new[] { "yes" }, answers);
	}

	[Fact]
	public void TheNameStepSendsTheTypedName_ABlankOneIsRefused()
	{
		MenuFixture.Start("Common:MenuScene_Overlays");
		TutorialDialog dialog = Dialog();
		UIButton field = MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Text");
		UIButton action = MenuFixture.Find<UIButton>(dialog.gameObject, "Button: Action");
		string before = server.Me.Profile.Name.text;

		Assert.True(TutorialDialog.DoSelectHomeState());
		MenuFixture.Frames(70);
		MenuFixture.Click(MenuFixture.Find<UIButton>(dialog.gameObject, "Button:Dialog"));
		MenuFixture.Type(field, "  ");
		MenuFixture.Click(action);
		MenuFixture.Frames(10);
		Assert.Equal(before, server.Me.Profile.Name.text);

		// the field opens again after the first edit ended
		MenuFixture.Type(field, "Alice");
		Assert.Equal("Alice", field.GetComponentInChildren<UISystemText>().Text);
		MenuFixture.Click(action);
		MenuFixture.RunUntil(() => server.Me.Profile.Name.text == "Alice");
	}

	[Fact]
	public void TheWardrobeTutorialTakesItsTurnAfterTheWeaponTutorialsJob_ItsDialogOpensInTheStartingClothes()
	{
		MenuFixture.Start("Common:MenuScene_Overlays");
		Dialog();
		TutorialEventManager tutorials = MonoSingletonAuto<TutorialEventManager>.Instance;

		// A player past the first jobs' tutorials and the weapon's, before the job that the weapon tutorial leads to.
		foreach (string done in new[] { "selectHomeState", "dailyLogin", "afterMission2", "upgradeWeapon" })
		{
			tutorials.Consume(done);
		}
		TutorialDialog.doneCollectDayZero = true; // the day-zero reward, shown at an earlier visit
		Assert.False(MenuFixture.Server.Send(d => ProfileManager.Instance.DebugRequestAddReward("commodityProgression:3", d)));
		Assert.False(tutorials.IsActive("customizeCharacter"));

		// That job won: the main menu gives the wardrobe tutorial its turn, its dialog opens and the tutorial stays to do.
		Assert.False(MenuFixture.Server.Send(d => ProfileManager.Instance.DebugRequestAddReward("commodityProgression:1", d)));
		Assert.False(UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuModes.mainMenu));
		MenuFixture.Frames(70);
		Assert.True(TutorialDialog.IsActive());
		Assert.Equal(UITutorialArrowHelpers.TutorialType.CustomizeCharacter_Intro, UITutorialArrowHelpers.tutorialType);
		Assert.True(tutorials.IsActive("customizeCharacter"));
	}

	[Fact]
	public void ArrowGoesWithTheScreenAndTheTutorialPointsAtTheJobs()
	{
		MenuController menu = MenuFixture.Start();
		UIButton jobs = new GameObject("Button: Job List").AddComponent<UIButton>();
		TutorialEventManager tutorials = MonoSingletonAuto<TutorialEventManager>.Instance;

		// A new player's first tutorial points the bottom strip at the job list, at its first job, the one after the first-play mission.
		Assert.True(tutorials.IsActive("selectHomeState"));
		Assert.Equal(MenuModes.jobListV2, UITutorialArrowHelpers.GetFocusOn_BottomStripMode());
		Assert.Equal("mission02", UITutorialArrowHelpers.GetFocusOn_Jobs_Play());
		UITutorialArrow.Track(jobs, UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Relative, 10);
		Assert.True(UITutorialArrow.IsActive());
		MenuController.SetMode(MenuModes.noMode);
		Assert.False(UITutorialArrow.IsActive());

		// Done, with the weapon and wardrobe tutorials that come next: the status goes to the server and the strip points at nothing.
		tutorials.Consume("selectHomeState");
		tutorials.Consume("upgradeWeapon");
		tutorials.Consume("customizeCharacter");
		MenuFixture.RunUntil(() => server.Me.ClientData != null && server.Me.ClientData.Length > 0);
		Assert.False(tutorials.IsActive("selectHomeState"));
		Assert.Equal(MenuModes.noMode, UITutorialArrowHelpers.GetFocusOn_BottomStripMode());
		Assert.Null(UITutorialArrowHelpers.GetFocusOn_Jobs_Play());
	}

	[Fact]
	public void WhileTheTutorialLeadsIntoACartelTheCartelViewPointsTheArrowAtJoin()
	{
		MenuFixture.Start("Common:MenuScene_Overlays", "Cartel:" + MenuMode_CartelView.modeScene);
		MenuFixture.Overlays();
		GameObject view = MenuFixture.Root(MenuMode_CartelView.modeScene);
		MenuFixture.Build(view, "TextBlock: Name", "TextBlock: Members", "TextBlock: Access", "TextBlock: Requirement", "Image: Icon", "Button: Join");
		MenuFixture.Add<UIStackPanel>(view, "StackPanel: Members");
		UIPrefabContainer prefabs = new UIPrefabContainer();
		prefabs.prefabCartelPlayerItem = new GameObject("Member", typeof(UIGrid));
		MenuFixture.Build(prefabs.prefabCartelPlayerItem, "SystemText: Info");
		new GameObject("Assets", typeof(MenuControllerAssets)).GetComponent<MenuControllerAssets>().uiPrefabs = prefabs;
		MenuFixture.LoadGroup("Cartel");
		FieldInfo tracked = typeof(UITutorialArrow).GetField("uiElementToTrack", BindingFlags.NonPublic | BindingFlags.Static);

		MenuMode_CartelView.ShowWithCartel(ProfileManager.Instance.GetProfile().CartelUID);
		MenuFixture.RunUntil(() => MenuController.GetMode() == MenuModes.cartelView);
		Assert.False(UITutorialArrow.IsActive());
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.CartelMansionBuilt_Join;
		MenuFixture.Frames(1);
		Assert.Same(MenuFixture.Find<UIButton>(view, "Button: Join"), tracked.GetValue(null));
	}
}
