using System;
using UnityEngine;

/// <summary>
/// The mode machine and lifecycle of a level: loading, mission intro, playing and exit; pause,
/// exit reasons and the scene group the level belongs to.
/// </summary>
public class LevelController : ResourceController<LevelController>
{
	public enum Mode
	{
		loading,
		missionIntro,
		playing,
		exit,
	}

	public enum LevelExitReason
	{
		none,
		missionComplete,
		missionFail_squadDead,
	}

	public static bool LevelRunning { get; private set; }

	public static bool LevelAwake { get; private set; }

	public static SceneGroup AttachedSceneGroup { get; private set; }

	public float ExitTimer
	{
		get { throw new NotImplementedException(); }
	}

	public bool ExitResponseValid
	{
		get { throw new NotImplementedException(); }
	}

	public static void SetMode(Mode mode)
	{
		throw new NotImplementedException();
	}

	public static void AwakeLevel()
	{
		throw new NotImplementedException();
	}

	public static bool IsLevelPlaying()
	{
		throw new NotImplementedException();
	}

	public static bool IsLevelExiting()
	{
		throw new NotImplementedException();
	}

	public static void PauseGame()
	{
		throw new NotImplementedException();
	}

	public static void UnpauseGame()
	{
		throw new NotImplementedException();
	}

	public static void ShowPauseButton(bool show)
	{
		throw new NotImplementedException();
	}

	public static void StopGroupSFX()
	{
		throw new NotImplementedException();
	}

	public static void EnableChildren(bool enable)
	{
		throw new NotImplementedException();
	}

	public static void EnableLoadDisabledChildren(bool enable)
	{
		throw new NotImplementedException();
	}

	public static void SetComplete()
	{
		throw new NotImplementedException();
	}

	public static void EndLevel(LevelExitReason reason)
	{
		throw new NotImplementedException();
	}

	public static void QuitGame()
	{
		throw new NotImplementedException();
	}

	public static void PanicExit()
	{
		throw new NotImplementedException();
	}

	public bool LevelExiting()
	{
		throw new NotImplementedException();
	}

	public void RequestEndMission()
	{
		throw new NotImplementedException();
	}
}
