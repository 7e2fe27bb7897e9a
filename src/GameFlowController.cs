using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The object that runs the game flow (GameFlow's coroutines) stage by stage, and keeps the
/// restart flags, the inactivity time-out and the server boot time.
/// </summary>
public class GameFlowController : MonoSingleton<GameFlowController>
{
	public enum InactivityTimeOutResult
	{
		noRestart,
		notifyRestart
	}

	public Camera bootCamera;
	public bool enableInactivityTimeOut;

	private Dictionary<string, int> flowStageCounts = new Dictionary<string, int>();

	public static bool ForceRestart { get; set; }
	public static bool NotifyRestart { get; set; }
	public static bool PendingRestart { get; set; }
	public static string LevelToLoad { get; set; }
	public static bool LoadingServerData { get; private set; }
	public static float ServerBootTime { get; private set; }

	/// <summary>
	/// Runs routine as the flow stage named stageName, counting how often each stage has started.
	/// </summary>
	public Coroutine StartFlowStage(IEnumerator routine, string stageName)
	{
		int count;
		flowStageCounts.TryGetValue(stageName, out count);
		flowStageCounts[stageName] = count + 1;
		return StartCoroutine(routine);
	}

	public int FlowStageCount(string stageName)
	{
		int count;
		flowStageCounts.TryGetValue(stageName, out count);
		return count;
	}

	public void OnGameShellRestart()
	{
		throw new NotImplementedException();
	}

	public IEnumerator LoadCommonComponents()
	{
		throw new NotImplementedException();
	}

	public void AwakeChartboost()
	{
		throw new NotImplementedException();
	}

	public static void OnBeginLoadServerData()
	{
		throw new NotImplementedException();
	}

	public static void UpdateServerBootTime()
	{
		throw new NotImplementedException();
	}

	public static void InitInactivityTimeOut()
	{
		throw new NotImplementedException();
	}

	public static void ResetInactivityTimeOut()
	{
		throw new NotImplementedException();
	}

	public static InactivityTimeOutResult TestInactivityTimeOut(int timeOutSeconds)
	{
		throw new NotImplementedException();
	}
}
