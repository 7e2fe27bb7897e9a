/*
 * A 3D text element whose kill lookup returns zero and whose Update does nothing.
 */
using UnityEngine;

public sealed class HUD_3DPVPKills : HUD_3DTextBase
{
	private int displayedKills = -1;

	public static int GetCurrentPVPKills()
	{
		return 0;
	}

	private static ActionSceneCounter counter = null;

	public override void Update()
	{
	}
}
