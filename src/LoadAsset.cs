/*
 * Inspector-driven trigger for Fabric asset loading: setting loadAsset or unloadAsset makes the
 * next Update issue that call once and clear the flag.
 */
using UnityEngine;


public sealed class LoadAsset : MonoBehaviour {
	
	public string asset;
	public string targetComponent;
	
	public bool loadAsset = false;
	public bool unloadAsset = false;
	
	void Start()
	{
		
	}
	
	void Update (){
		
		if (loadAsset == true)
		{
			Fabric.FabricManager.Instance.LoadAsset(asset, targetComponent);
			loadAsset = false;
		}
		
		if (unloadAsset == true)
		{
			// Unload names the asset as targetComponent, an underscore, then asset; for example
			// Music and Level1 give Music_Level1.
			Fabric.FabricManager.Instance.UnloadAsset(targetComponent + "_" + asset, false);	
			unloadAsset = false;
		}
	}
}
