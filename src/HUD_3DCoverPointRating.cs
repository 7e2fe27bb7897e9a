using UnityEngine;

/// <summary>
/// Provides custom features for the cover point rating HUD
/// </summary>
public sealed class HUD_3DCoverPointRating : HUD_3DTextBase
{
	private static HUD_3DCoverPointRating instance = null;
	
	public static HUD_3DCoverPointRating Instance
	{
		get
		{
			if (instance == null)
			{
				// by default we just search in the current active scene, and 
				// set the singleton object to the first one we find.
				HUD_3DCoverPointRating[] objs = Resources.FindObjectsOfTypeAll( typeof( HUD_3DCoverPointRating ) ) as HUD_3DCoverPointRating[];
				foreach( HUD_3DCoverPointRating obj in objs )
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

	public static void SetNormalisedCoverPointScore( float fNScore )
	{
		string ratingBucketMessage = "BAD"; 
		if (fNScore > 0.9f) {
			ratingBucketMessage = "PERFECT";
		} else if (fNScore > 0.75f) {
			ratingBucketMessage = "GOOD";
		} else if (fNScore > 0.50f) {
			ratingBucketMessage = "OK";
		} else if (fNScore > 0.25f) {
			ratingBucketMessage = "BAD";
		}

		Instance.SetText( ratingBucketMessage , true );
	}
}
