using UnityEngine;

public sealed class HUD_HealthBarMainPlayer : HUD_3DProgressBarBase
{
	//boilerplate for finding the instance
	static HUD_HealthBarMainPlayer instance;
	public static HUD_HealthBarMainPlayer Instance
	{
		get
		{
			if (instance == null)
			{
				HUD_HealthBarMainPlayer[] objs = Resources.FindObjectsOfTypeAll(typeof(HUD_HealthBarMainPlayer)) as HUD_HealthBarMainPlayer[];
				
				foreach (HUD_HealthBarMainPlayer newObs in objs)
				{
					if (newObs.transform.parent != null)
					{
						instance = newObs;
					}
				}
			}
			return instance;
		}
	}

	//if you need to check if the instance exists w/o calling it,
	//since the getter searches for instances!
	public static bool ValidInstance()
	{
		return (instance != null);
	}

	public static float NormalisedHealth
	{
		get
		{
			return Instance.NormalisedValue;
		}
		
		set
		{
			Instance.NormalisedValue = value;
		}
	}
	
	public static void ForceHealthBarUpdate(float fNorm)
	{
		Instance.minimumNormalisedValueForNonZero = 0.0f;
		Instance.ForceNormalisedValue(fNorm);
	}
}
