/*
 * Runs the game's start-up pieces frame by frame at a fixed 1/30 second. One test activates the
 * start object and checks the core singletons and shell restart it brings up. Another checks when
 * the inactivity time-out fires. The third loads the global scene group into its partition and
 * times a fade transition.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start object, the inactivity time-out, the global scenes.</summary>
public class StartTests : EngineReset
{
	/// <summary>
	/// One frame is 1/30 s, so 30 frames make a second for the time-based checks.
	/// </summary>
	const float Frame = 1.0f / 30.0f;

	static GameObject MakeStartObject(out GameObject bootCamera)
	{
		// What the first scene holds: DebugGlobal, and GameFlowController with its boot camera.
		MenuFixture.FirstSceneDebugGlobal();
		GameObject start = new GameObject("GameFlowController");
		// Kept inactive until the test has set it up, so GameFlowController only starts once the
		// boot camera is assigned and the test activates it.
		start.SetActive(false);
		bootCamera = new GameObject("Boot Camera", typeof(Camera));
		bootCamera.transform.parent = start.transform;
		start.AddComponent<GameFlowController>().bootCamera = bootCamera.GetComponent<Camera>();
		return start;
	}

	[Fact]
	public void StartObjectInitialisesCoreSingletonsAndRunsTheShell()
	{
		GameObject bootCamera;
		GameObject start = MakeStartObject(out bootCamera);
		// Turning the camera off and setting ForceRestart first lets the test see the restart undo
		// both.
		bootCamera.SetActive(false);
		GameFlowController.ForceRestart = true;

		start.SetActive(true);
		PlayerLoop.RunFrame(Frame);

		GameObject root = SingletonGlobals.SingletonRoot();
		string[] names = root.transform.Cast<Transform>().Select(t => t.name).ToArray();
		Assert.Contains(names, n => n.EndsWith(" DeviceSettings"));
		Assert.Contains(names, n => n.EndsWith(" TimeManager"));
		Assert.Contains(names, n => n.EndsWith(" AssetManager"));
		Assert.Contains(names, n => n.EndsWith(" CameraManager"));
		Assert.Contains(names, n => n.EndsWith(" SceneManager"));
		// At least 30 singletons, not an exact count.
		Assert.True(names.Length >= 30);
		Assert.Equal(60, Application.targetFrameRate);
		// GameShell passed the expansion-file wait and restarted the shell: flags cleared, boot camera back on.
		Assert.False(GameFlowController.ForceRestart);
		Assert.True(bootCamera.activeSelf);
	}

	[Fact]
	public void InactivityTimeOutNotifiesOnlyAfterTheTimeWithoutInput()
	{
		GameObject bootCamera;
		GameObject start = MakeStartObject(out bootCamera);
		start.SetActive(true);
		GameFlowController.InitInactivityTimeOut();
		for (int i = 0; i < 45; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		// A touch after 45 frames (1.5 s) resets the inactivity clock.
		Input.SetTouches(new Touch());
		PlayerLoop.RunFrame(Frame);
		Assert.Equal(GameFlowController.InactivityTimeOutResult.noRestart, GameFlowController.TestInactivityTimeOut(2));
		Input.SetTouches();
		// Another 45 frames is 1.5 s, still under the 2 s limit.
		for (int i = 0; i < 45; i++)
		{
			PlayerLoop.RunFrame(Frame);
			Assert.Equal(GameFlowController.InactivityTimeOutResult.noRestart, GameFlowController.TestInactivityTimeOut(2));
		}
		// 16 more frames bring the idle time to 61 frames, about 2.03 s, past the limit.
		for (int i = 0; i < 16; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		Assert.Equal(GameFlowController.InactivityTimeOutResult.notifyRestart, GameFlowController.TestInactivityTimeOut(2));
		Assert.True(GameFlowController.NotifyRestart);
	}

	[Fact]
	public void GlobalScenesLoadIntoTheirPartitionAndStartTheTransitions()
	{
		// The "Global Scenes" object that the first scene holds, with its group of one scene.
		GameObject source = new GameObject("Global Scenes", typeof(SceneGroup));
		source.GetComponent<SceneGroup>().CreateSceneList(new[] { "GlobalUI" });
		MonoSingletonAuto<SceneManager>.Instance.StartCoroutine(GlobalSceneData.LoadGlobalScenes());
		// Five frames are enough here for the one-scene group to load.
		for (int i = 0; i < 5; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}

		Assert.True(GlobalSceneData.GlobalScenesReady);
		Assert.Equal("GlobalUI", Application.loadedLevelName);
		Assert.Same(GlobalSceneData.GlobalScenes, SceneManager.FindInPartition(PartitionID.SceneGroups, "Global Scenes"));
		Assert.True(GlobalSceneData.GlobalScenes.GetComponent<SceneGroup>().Loaded);

		TransitionManager.StartTransitionOutAndHold(TransitionManager.Type.fade);
		PlayerLoop.RunFrame(Frame);
		Assert.False(TransitionManager.TransitionComplete());
		// Fifteen more frames, 16 in all (about 0.53 s), complete the fade out.
		for (int i = 0; i < 15; i++)
		{
			PlayerLoop.RunFrame(Frame);
		}
		Assert.True(TransitionManager.TransitionComplete());
		TransitionManager.StartTransitionIn(TransitionManager.Type.fade);
		// Stopping at once marks the fade in complete without waiting any frames.
		TransitionManager.ForceStopTransition();
		Assert.True(TransitionManager.TransitionComplete());
	}
}
