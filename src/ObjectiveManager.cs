/*
 * Queues the objectives data file with ServerDataManager and keeps its parsed JSON tree.
 */
using System;
using LitJson;

/// <summary>
/// The objectives table, loaded at boot.
/// </summary>
public class ObjectiveManager : MonoSingletonAuto<ObjectiveManager>
{
	JsonData objectives;

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("Objectives.JSON", (data) =>
		{
			try
			{
				objectives = JsonMapper.ToObject(data);
			}
			catch (Exception)
			{
				// False marks this file as failed, and objectives keeps its earlier value.
				return false;
			}
			return true;
		});
	}
}
