/*
 * A plain holder that MissionManager fills from one entry of the missions table. Its accessors
 * hand back those fields. The time methods read startTime and endTime through ServerTime and treat
 * a missing bound as open, so a mission with neither bound is always active.
 */
using System;
using UnityEngine;

/// <summary>
/// One mission as the menus list it: its UID, name, stages, schedule and entry cost.
/// </summary>
public class MissionData
{
	public enum DisplayType
	{
		Normal,
		Cartel,
	}

	public string uid;
	public string name;
	public int selectedStage;
	public ServerTime startTime;
	public ServerTime endTime;
	public DisplayType displayType;
	public int entryRequirementsGoldCost;
	public bool boss;
	public bool swat;
	public string levelName;
	public string description;
	public string difficulty;
	public string location;
	public string stageTypeName;
	public MetaMissionType missionType;
	public float targetValue;
	public float timeLimit;
	public string[] enemyProfile;

	public string UID()
	{
		return uid;
	}

	public string Name()
	{
		return name;
	}

	public int SelectedStage()
	{
		return selectedStage;
	}

	/// <summary>
	/// The stage list is not held here; it is asked of ProfileManager by this mission's uid and
	/// reported through response.
	/// </summary>
	public void EnumerateStages(ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestStagesData(uid, response);
	}

	/// <summary>
	/// A null startTime counts as already started; Active treats a zero or negative result as
	/// started.
	/// </summary>
	public TimeSpan TimeTillStart()
	{
		if (startTime == null)
		{
			return TimeSpan.Zero;
		}
		return startTime.SpanToServer();
	}

	public ServerTime EndTime()
	{
		return endTime;
	}

	public DisplayType GetDisplayType()
	{
		return displayType;
	}

	public int EntryRequirementsGoldCost()
	{
		return entryRequirementsGoldCost;
	}

	public bool Active()
	{
		// Active only once started and while the end is absent or still in the future.
		return TimeTillStart() <= TimeSpan.Zero && (endTime == null || endTime.IsInTheFuture());
	}

	public TimeSpan RemainingTime()
	{
		// With no end time the mission never runs out, so callers get TimeSpan.MaxValue and must
		// not add to it.
		if (endTime == null)
		{
			return TimeSpan.MaxValue;
		}
		return endTime.SpanToServer();
	}

	public bool IsBoss()
	{
		return boss;
	}

	public bool IsSwat()
	{
		return swat;
	}
}
