using System;

/// <summary>
/// The action stage tables, loaded at boot in two parts, with the ambience and music of each
/// mission location.
/// </summary>
public class ActionStageManager : MonoSingletonAuto<ActionStageManager>
{
	public void LoadData1()
	{
		throw new NotImplementedException();
	}

	public void LoadData2()
	{
		throw new NotImplementedException();
	}

	public ActionStageLocationInfo LocationInfo(string location)
	{
		throw new NotImplementedException();
	}
}
