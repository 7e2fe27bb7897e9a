/*
 * State machine over int mode ids. Each id is bound to a LogicModeBase, either a subclass object
 * or one built from delegates. ChangeLogicMode (and SetLogicMode) first asks the current mode's
 * change delegate, which may refuse; ForceLogicMode switches without asking. A switch ends the
 * current mode and begins the new one. CurrentMode is -1 until the first switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogicControllerBase
{
	private Dictionary<int, LogicModeBase> logicModes = new Dictionary<int, LogicModeBase>();
	private int currentMode = -1;
	private float modeStartTime = 0.0f;

	public int CurrentMode
	{
		get { return currentMode; }
	}

	public void RegisterLogicMode(int modeID, LogicModeBase logicMode)
	{
		logicMode.ModeID = modeID;
		logicModes[modeID] = logicMode;
	}

	public void RegisterLogicMode(int modeID, LogicModeBase.BeginDelegate begin, LogicModeBase.UpdateDelegate update, LogicModeBase.EndDelegate end, LogicModeBase.ChangeDelegate change = null)
	{
		LogicModeBase logicMode = new LogicModeBase();
		logicMode.beginDelegate = begin;
		logicMode.updateDelegate = update;
		logicMode.endDelegate = end;
		logicMode.changeDelegate = change;
		RegisterLogicMode(modeID, logicMode);
	}

	public void DeRegisterLogicMode(int modeID)
	{
		logicModes.Remove(modeID);
	}

	public int GetLogicMode()
	{
		return currentMode;
	}

	public LogicModeBase RawLogicMode()
	{
		return RawLogicMode(currentMode);
	}

	public LogicModeBase RawLogicMode(int modeID)
	{
		LogicModeBase logicMode;
		logicModes.TryGetValue(modeID, out logicMode);
		return logicMode;
	}

	public LogicModeBase RawLogicMode(Type modeType)
	{
		foreach (LogicModeBase logicMode in logicModes.Values)
		{
			if (logicMode.GetType() == modeType)
			{
				return logicMode;
			}
		}
		return null;
	}

	public void SetLogicMode(int modeID)
	{
		ChangeLogicMode(modeID);
	}

	public bool ChangeLogicMode(int modeID)
	{
		LogicModeBase current = RawLogicMode();
		if (current != null)
		{
			current.NextModeID = modeID;
			if (current.changeDelegate != null && !current.changeDelegate(modeID))
			{
				return false;
			}
		}
		ForceLogicMode(modeID);
		return true;
	}

	public void ForceLogicMode(int modeID)
	{
		ForceLogicMode_Alias(modeID, currentMode);
	}

	/// <summary>
	/// Switches to modeID and tells the new mode that it came from prevModeID.
	/// </summary>
	public void ForceLogicMode_Alias(int modeID, int prevModeID)
	{
		LogicModeBase current = RawLogicMode();
		if (current != null)
		{
			current.NextModeID = modeID;
			if (current.endDelegate != null)
			{
				current.endDelegate(modeID);
			}
		}

		currentMode = modeID;
		modeStartTime = Time.time;

		LogicModeBase next = RawLogicMode();
		if (next != null)
		{
			next.PreviousModeID = prevModeID;
			if (next.beginDelegate != null)
			{
				next.beginDelegate(prevModeID);
			}
		}
	}

	public void ResetLogicMode()
	{
		ForceLogicMode(currentMode);
	}

	public bool LogicModeTimeElapsed(float seconds)
	{
		return Time.time - modeStartTime >= seconds;
	}

	public void UpdateController()
	{
		LogicModeBase current = RawLogicMode();
		if (current != null && current.updateDelegate != null)
		{
			current.updateDelegate();
		}
	}

	public void LateUpdateController()
	{
		LogicModeBase current = RawLogicMode();
		if (current != null && current.lateUpdateDelegate != null)
		{
			current.lateUpdateDelegate();
		}
	}

	public void Shutdown()
	{
		foreach (LogicModeBase logicMode in new List<LogicModeBase>(logicModes.Values))
		{
			if (logicMode.shutdownDelegate != null)
			{
				logicMode.shutdownDelegate();
			}
		}
	}
}
