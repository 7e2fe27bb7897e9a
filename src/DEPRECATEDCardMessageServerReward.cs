using UnityEngine;
using OverkillOps;

public class DEPRECATEDCardMessageServerReward 
{
	public DEPRECATEDMetaRewardProfile DEPRECATEDrewardProfile;
}
