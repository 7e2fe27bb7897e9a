/*
 * Holds a single reward profile reference and has no behavior.
 */
using UnityEngine;

public class DEPRECATEDCardMessageServerReward 
{
	public DEPRECATEDMetaRewardProfile DEPRECATEDrewardProfile;
}
