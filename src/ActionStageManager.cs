using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The action stage tables, loaded at boot in two parts (the stages, then the mission
/// locations), with the ambience and music of each mission location.
/// </summary>
public class ActionStageManager : MonoSingletonAuto<ActionStageManager>
{
	class LocationRow : ActionStageLocationInfo
	{
		public string location;
	}

	JsonData stages;
	List<LocationRow> locations = new List<LocationRow>();

	public void LoadData1()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("ActionStages.JSON", (data) =>
		{
			try
			{
				stages = JsonMapper.ToObject(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	public void LoadData2()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("ActionStageLocations.JSON", (data) =>
		{
			try
			{
				locations = JsonMapper.ToObject<List<LocationRow>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	/// <summary>
	/// The sound of a mission location; null when the table does not name it.
	/// </summary>
	public ActionStageLocationInfo LocationInfo(string location)
	{
		return locations.Find(x => x.location == location);
	}
}
