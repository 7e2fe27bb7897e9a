using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

/// <summary>
/// Singleton for level data management.
/// </summary>
public sealed class LevelData : MonoSingleton<LevelData>
{
    /// <summary>
    /// List of level definitions, one per level (scene group).
	/// They define level types, level names, and scene lists
    /// </summary>
    private List<LevelDefinitionData> levelDefinitionData;

	/// <summary>
	/// Getter accessor that loads level definitions if not already loaded, else just return the list. 
	/// </summary>
	private List<LevelDefinitionData> LevelDefinitions
    {
        get
        {
            if (levelDefinitionData == null)
            {
                string levelJson = (Resources.Load("LevelDefinitionsJSON") as TextAsset).text;
                levelDefinitionData = ZalleLix.ToObject<List<LevelDefinitionData>>(levelJson, ZalleLix.JsonLib.FastJson);
            }
            return levelDefinitionData;
        }
    }

    /// <summary>
    /// Gets the scene group by finding it in the singleton partition or creating one if it doesn't already exist
    /// </summary>
    /// <param name="levelName"> Level name </param>
    /// <returns>scene group singleton of level name</returns>
    public SceneGroup GetSceneGroup(string levelName)
    {
        GameObject groupObject = SceneManager.FindInPartition(PartitionID.SceneGroups, levelName);

        //Return the groups singleton object if found
		if (groupObject != null)
			return groupObject.GetComponent<SceneGroup>();

        // Otherwise create it (and all the scene objects inside).
        return CreateSceneGroup(levelName);
    }

    /// <summary>
    /// Creates the scene group that contains all the level scenes and adds the object to the scene groups list
    /// </summary>
    /// <param name="levelName">Level name</param>
    /// <returns></returns>
    private SceneGroup CreateSceneGroup(string levelName)
    {
        var itr_levelDefs = LevelDefinitions;
        foreach (LevelDefinitionData aDef in itr_levelDefs)
        {
            if (aDef.LevelName == levelName)
            {
                GameObject sg = new GameObject(levelName, typeof(SceneGroup));
                sg.SetActive(false);
                SceneManager.AddToPartition(sg, PartitionID.SceneGroups);
                
                SceneGroup sceneGroup = sg.GetComponent<SceneGroup>();
                sceneGroup.CreateSceneList(aDef.SceneList);

                return sceneGroup;
            }
        }
        return null;
    }

    /// <summary>
    /// Not Used
    /// </summary>
    private void BuildLevelData()
    {

    }
};
