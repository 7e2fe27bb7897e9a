/*
 * Empty mode that AIAction.InitialiseAction registers as Inactive, so that state does nothing.
 */
using UnityEngine;

public class ALM_Inactive : LogicMode {
		
	public ALM_Inactive()
	{
	}

	public override void Begin( int prevMode )
	{

	}
	
	public override void Update()
	{
	}
	
	public override void End( int nextMode )
	{
	}
}
