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

	private static float serverBootStartTime;
	private static float lastActivityTime;

	void Awake()
	{
		Core.Init();
	}

	void Start()
	{
		StartCoroutine(GameFlow.GameShell());
	}

	/// <summary>
	/// A restart that the server-error dialog left pending is carried out as ServerErrorHandler's restart,
	/// unless one is already under way.
	/// </summary>
	void Update()
	{
		if (PendingRestart)
		{
			PendingRestart = false;
			if (!ForceRestart)
			{
				ServerErrorHandler.SilentRestart();
			}
		}
	}

	/// <summary>
	/// Called by GameShell before each boot: clears the restart flags and brings back the boot
	/// camera, which the boot hides once the global scenes load.
	/// </summary>
	public void OnGameShellRestart()
	{
		ForceRestart = false;
		NotifyRestart = false;
		PendingRestart = false;
		LoadingServerData = false;
		ServerBootTime = 0.0f;
		if (bootCamera != null)
		{
			bootCamera.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Loads the scene of components shared by every level (its AnimatorReferences registers them
	/// with EnemyManager); the server data is in by then.
	/// </summary>
	public IEnumerator LoadCommonComponents()
	{
		LoadingServerData = false;
		yield return StartCoroutine(SceneHelper.LoadSceneAdditive("CommonComponents"));
		yield return Core.WaitForEndOfFrame;
	}

	/// <summary>
	/// Chartboost needs waking on its own; no Chartboost plugin ships with this build, so there is
	/// nothing to wake and its ads are never available.
	/// </summary>
	public void AwakeChartboost()
	{
	}

	public static void OnBeginLoadServerData()
	{
		LoadingServerData = true;
		serverBootStartTime = Time.realtimeSinceStartup;
		ServerBootTime = 0.0f;
	}

	public static void UpdateServerBootTime()
	{
		ServerBootTime = Time.realtimeSinceStartup - serverBootStartTime;
	}

	public static void InitInactivityTimeOut()
	{
		NotifyRestart = false;
		ResetInactivityTimeOut();
	}

	public static void ResetInactivityTimeOut()
	{
		lastActivityTime = Time.unscaledTime;
	}

	/// <summary>
	/// Touch or mouse input counts as activity; without any for timeOutSeconds (and with the
	/// time-out enabled) the restart is notified.
	/// </summary>
	public static InactivityTimeOutResult TestInactivityTimeOut(int timeOutSeconds)
	{
		if (!MonoSingleton<GameFlowController>.ValidInstance(true) || !Instance.enableInactivityTimeOut || timeOutSeconds <= 0)
		{
			return InactivityTimeOutResult.noRestart;
		}

		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			ResetInactivityTimeOut();
			return InactivityTimeOutResult.noRestart;
		}

		if (Time.unscaledTime - lastActivityTime < timeOutSeconds)
		{
			return InactivityTimeOutResult.noRestart;
		}

		NotifyRestart = true;
		return InactivityTimeOutResult.notifyRestart;
	}
}
