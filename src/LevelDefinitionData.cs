using UnityEngine;
using ZALVATIA;

/// <summary>
/// Data encapsulator class for level definitions
/// </summary>
public sealed class LevelDefinitionData
{
	public string levelType;
    public string levelName;
	public string[] sceneList;

	public string LevelType { get { return this.levelType; } }
	public string LevelName { get { return this.levelName; } }
	public string[] SceneList { get { return this.sceneList; } }
}
