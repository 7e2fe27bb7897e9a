using System;

/// <summary>
/// The objectives table, loaded at boot.
/// </summary>
public class ObjectiveManager : MonoSingletonAuto<ObjectiveManager>
{
	public void LoadData()
	{
		throw new NotImplementedException();
	}
}
