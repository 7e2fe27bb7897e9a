/*
 * Copies the configured animation set, glow settings and threat onto the owner brain once, at
 * initialisation, and then flags itself for removal. The boss glow option sets both glow colours
 * to white.
 */
using UnityEngine;

public class AIAction_SetBrainProperties : AIAction
{
	public bool multipartGlow;

	public bool useBossGlowColors;

	public string animSet = string.Empty;

	public float threat = 1f;

	public override void InitialiseAction()
	{
		ownerBrain.SetAnimController(animSet);
		removeMeFromBrain = true;
		ownerBrain.animSetString = animSet;
		ownerBrain.useMultiPartGlow = multipartGlow;
		ownerBrain.threat = threat;
		if (useBossGlowColors)
		{
			ownerBrain.glowAttackColor = Color.white;
			ownerBrain.glowInactiveColor = Color.white;
			// The female flag comes only from whether the brain's object name contains "PLRF".
			bool isFemale = ownerBrain.name.Contains("PLRF");
			ownerBrain.ownerChar.SetIsFemale(isFemale);
		}
	}

	public override void LateInit()
	{
	}

	public override string ActionName()
	{
		return "AIAction_SetBrainProperties - SHOULD BE REMOVED AFTER PROCESSING";
	}

	public override string ActionTokenName()
	{
		return "brain";
	}
}
