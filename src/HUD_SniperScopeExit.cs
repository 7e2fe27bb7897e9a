/*
 * HUD element whose Start, replacing the base Start, subscribes to the release of the child button
 * named ButtonExit. Releasing it asks the main player, if there is one, to leave sniper mode.
 */
using UnityEngine;

public sealed class HUD_SniperScopeExit : HUD_ElementBase 
{

	protected override void Start()
	{
		InitButtons();
	}
	
	public override void Show(bool show)
	{
		base.Show(show);
	}
	
	private void InitButtons()
	{
		HUD_3DPressHandling quitButton = Helper.FindInChildren<HUD_3DPressHandling>(gameObject, "ButtonExit");
		
		quitButton.ResetAllEvents();
		quitButton.onReleaseEvent += OnReleaseExit;
	}
	
	private void OnReleaseExit(HUD_3DPressHandling hudPress)
	{
        Player mainPlayer = EnemyManager.GetMainPlayer();
		if (mainPlayer)
		{
			mainPlayer.RequestExitSniperMode();				
		}
	}
}
