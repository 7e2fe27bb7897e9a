/*
 * Runs a level through a mode machine in which each Mode value is registered with its own logic
 * object. Awake registers the modes and resolves the level's scene group, Start enters boot, and
 * Update and LateUpdate hand each frame to the current mode. EndLevel and QuitGame switch to an
 * exit mode only once, because LevelExiting counts results, gameOver, quit and exit as exiting.
 * RequestEndMission reports the outcome to the server and starts the exit timer; ExitResponseValid
 * turns true when the server answers. SetComplete clears the static level state.
 */
using System;
using UnityEngine;

/// <summary>
/// The mode machine and lifecycle of a level: boot, loading, mission intro, playing, results,
/// game over, quit and exit; pause, exit reasons and the scene group the level belongs to.
/// </summary>
public class LevelController : ResourceController<LevelController>
{
	public enum Mode
	{
		boot,
		loading,
		missionIntro,
		playing,
		results,
		gameOver,
		quit,
		exit,
	}

	public enum LevelExitReason
	{
		none,
		missionComplete,
		missionFail_squadDead,
	}

	/// <summary>Objects that stay disabled while the level loads and are enabled once it is ready.</summary>
	public GameObject[] loadDisabledChildren = new GameObject[0];

	/// <summary>
	/// The current mode is stored as the int value of a Mode.
	/// </summary>
	private LogicControllerBase logicController = new LogicControllerBase();
	private float exitTimer = 0.0f;
	private bool exitRequested = false;
	private bool exitResponseValid = false;

	public static bool LevelRunning { get; private set; }

	public static bool LevelAwake { get; private set; }

	public static SceneGroup AttachedSceneGroup { get; private set; }

	public float ExitTimer
	{
		get { return exitTimer; }
	}

	public bool ExitResponseValid
	{
		get { return exitResponseValid; }
	}

	public override void Awake()
	{
		base.Awake();
		// All modes must be registered here, because Start immediately switches to boot and Unity
		// runs Awake before Start.
		logicController.RegisterLogicMode((int)Mode.boot, new LevelModeBoot());
		logicController.RegisterLogicMode((int)Mode.loading, new LevelModeLoading());
		logicController.RegisterLogicMode((int)Mode.missionIntro, new LevelModeMissionIntro());
		logicController.RegisterLogicMode((int)Mode.playing, new LevelModePlaying());
		logicController.RegisterLogicMode((int)Mode.results, new LevelModeResults());
		logicController.RegisterLogicMode((int)Mode.gameOver, new LevelModeGameOver());
		logicController.RegisterLogicMode((int)Mode.quit, new LevelModeQuit());
		logicController.RegisterLogicMode((int)Mode.exit, new LevelModeExit());

		// LevelRunning stays true until SetComplete. LevelAwake stays false until AwakeLevel is
		// called.
		LevelRunning = true;
		LevelAwake = false;
		// The scene group is null when no level name is set or no valid LevelData instance exists.
		AttachedSceneGroup = (string.IsNullOrEmpty(GameFlowController.LevelToLoad) || !MonoSingleton<LevelData>.ValidInstance(true)) ? null : MonoSingleton<LevelData>.Instance.GetSceneGroup(GameFlowController.LevelToLoad);
	}

	public void Start()
	{
		logicController.SetLogicMode((int)Mode.boot);
	}

	public void Update()
	{
		// The exit timer only advances after RequestEndMission. It counts scaled frame time.
		if (exitRequested)
		{
			exitTimer += Time.deltaTime;
		}
		logicController.UpdateController();
	}

	public void LateUpdate()
	{
		logicController.LateUpdateController();
	}

	public static void SetMode(Mode mode)
	{
		Instance.logicController.SetLogicMode((int)mode);
	}

	public static void AwakeLevel()
	{
		LevelAwake = true;
	}

	public static bool IsLevelPlaying()
	{
		return Instance != null && Instance.logicController.GetLogicMode() == (int)Mode.playing;
	}

	public static bool IsLevelExiting()
	{
		return Instance != null && Instance.LevelExiting();
	}

	public static void PauseGame()
	{
		HUDManager.Show("HUD_Pause", true);
		PauseManager.PauseGame(true);
	}

	public static void UnpauseGame()
	{
		HUDManager.Show("HUD_Pause", false);
		PauseManager.PauseGame(false);
	}

	public static void ShowPauseButton(bool show)
	{
		HUDManager.Show("HUD_PauseButton", show);
	}

	public static void StopGroupSFX()
	{
		Fabric.EventManager.Instance.PostEvent("Group_Sfx", Fabric.EventAction.StopAll);
	}

	public static void EnableChildren(bool enable)
	{
		// Only direct children are toggled, not deeper descendants.
		foreach (Transform child in Instance.transform)
		{
			child.gameObject.SetActive(enable);
		}
	}

	public static void EnableLoadDisabledChildren(bool enable)
	{
		foreach (GameObject child in Instance.loadDisabledChildren)
		{
			if (child != null)
			{
				child.SetActive(enable);
			}
		}
	}

	/// <summary>The level has exited: RunLevel stops waiting on it.</summary>
	public static void SetComplete()
	{
		LevelRunning = false;
		LevelAwake = false;
		AttachedSceneGroup = null;
	}

	public static void EndLevel(LevelExitReason reason)
	{
		// Only the first exit counts. For example, if squadDead is followed by missionComplete,
		// the level stays in gameOver with squadDead as the reason.
		if (Instance.LevelExiting())
		{
			return;
		}
		Instance.SetExitReason(reason);
		// missionComplete leads to results; every other reason, including none, leads to gameOver.
		SetMode(reason == LevelExitReason.missionComplete ? Mode.results : Mode.gameOver);
	}

	public static void QuitGame()
	{
		if (Instance.LevelExiting())
		{
			return;
		}
		Instance.SetExitReason(LevelExitReason.none);
		SetMode(Mode.quit);
	}

	public static void PanicExit()
	{
		// Unlike EndLevel and QuitGame, this method tolerates a missing instance. It sets no exit
		// reason, so MissionManager keeps its previous one.
		if (ValidInstance(false) && !Instance.LevelExiting())
		{
			SetMode(Mode.exit);
		}
	}

	public bool LevelExiting()
	{
		int mode = logicController.GetLogicMode();
		return mode == (int)Mode.results || mode == (int)Mode.gameOver || mode == (int)Mode.quit || mode == (int)Mode.exit;
	}

	/// <summary>
	/// Sends the end of the mission to the server; ExitResponseValid turns true when it answers.
	/// The exit timer counts from here.
	/// </summary>
	public void RequestEndMission()
	{
		// Calling this method again restarts the timer and clears the previous server answer.
		exitRequested = true;
		exitTimer = 0.0f;
		exitResponseValid = false;
		MissionManager missionManager = MonoSingletonAuto<MissionManager>.Instance;
		MissionManager.MissionInstance mission = MissionManager.ActiveMissionInstance;
		if (mission == null)
		{
			// With no active mission nothing is sent, and the exit is marked valid straight away.
			exitResponseValid = true;
			return;
		}
		bool won = missionManager.ExitReason == LevelExitReason.missionComplete;
		missionManager.LocalMissionStats().RecordPlay(mission.missionUID, won);
		// Damage is rounded to the nearest integer, so 12.6 becomes 13.
		int healthLost = Mathf.RoundToInt(missionManager.PlayerDamage);
		// Sent as the enum's int value: none is 0, missionComplete is 1 and missionFail_squadDead
		// is 2.
		int finishReason = (int)missionManager.ExitReason;
		string[] dataValidation = new string[] { mission.missionUID };
		ServerDataManager.ServerResponseDel del = delegate(bool error)
		{
			// The exit is marked valid whether or not the server reported an error.
			exitResponseValid = true;
		};
		if (mission.isPVPMission)
		{
			// For a PvP mission, a win sends 1 and a loss sends 0 alongside the flag.
			MonoSingletonAuto<ProfileManager>.Instance.RequestPvPAttackEnd(won, won ? 1 : 0, healthLost, finishReason, dataValidation, del);
		}
		else
		{
			// Nothing in the level counts a score or cash: the server works out the rewards.
			MonoSingletonAuto<ProfileManager>.Instance.RequestEndStage(won, 0, 0, healthLost, finishReason, dataValidation, del);
		}
	}

	private void SetExitReason(LevelExitReason reason)
	{
		// The reason is written to both MissionManager and TutorialEventManager, so the two always
		// agree after an exit.
		MonoSingletonAuto<MissionManager>.Instance.ExitReason = reason;
		MonoSingletonAuto<TutorialEventManager>.Instance.prevMissionExitReason = reason;
	}
}
