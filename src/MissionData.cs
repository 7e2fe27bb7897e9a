using System;
using UnityEngine;

/// <summary>
/// One mission as the menus list it: its UID, name, stages, schedule and entry cost.
/// </summary>
public class MissionData
{
	public enum DisplayType
	{
		Cartel,
	}

	public string UID()
	{
		throw new NotImplementedException();
	}

	public string Name()
	{
		throw new NotImplementedException();
	}

	public int SelectedStage()
	{
		throw new NotImplementedException();
	}

	public void EnumerateStages(ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public TimeSpan TimeTillStart()
	{
		throw new NotImplementedException();
	}

	public ServerTime EndTime()
	{
		throw new NotImplementedException();
	}

	public DisplayType GetDisplayType()
	{
		throw new NotImplementedException();
	}

	public int EntryRequirementsGoldCost()
	{
		throw new NotImplementedException();
	}

	public bool Active()
	{
		throw new NotImplementedException();
	}

	public TimeSpan RemainingTime()
	{
		throw new NotImplementedException();
	}

	public bool IsBoss()
	{
		throw new NotImplementedException();
	}

	public bool IsSwat()
	{
		throw new NotImplementedException();
	}
}
