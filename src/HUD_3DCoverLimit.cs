using UnityEngine;

/// <summary>
/// Provides custom updating features for the cover hud widget.
/// </summary>
public sealed class HUD_3DCoverLimit : HUD_3DProgressBarBase
{
	public float timeOutOfCover;
	public float allowedTimeOutOfCover;
	
	private static HUD_3DCoverLimit instance = null;
	
	public static HUD_3DCoverLimit Instance
	{
		get
		{
			if (instance == null)
			{
				// by default we just search in the current active scene, and 
				// set the singleton object to the first one we find.
				HUD_3DCoverLimit[] objs = Resources.FindObjectsOfTypeAll( typeof( HUD_3DCoverLimit ) ) as HUD_3DCoverLimit[];
				foreach( HUD_3DCoverLimit obj in objs )
				{
					if ( obj.transform.parent != null )
					{
						if (instance != null)
						{
							// we're overwriting an existing instance
						}
						instance = obj;
					}
				}
			}
			
			return instance;
		}
	}
	
	public override void Update()
	{
		if (IsShowing)
		{	
			timeOutOfCover = MissionManager.PlayerTimeOutOfCover;
			allowedTimeOutOfCover = MissionManager.MaxCoverTimeAllowed;

			NormalisedValue = 1.0f - (timeOutOfCover/allowedTimeOutOfCover);
		}
		base.Update();
	}
}
