/*
 * Counts a bonus score up from a base value to base times a multiplier and shows it in text slot
 * 3. Every step restarts an alpha fade on the child letter-fade components.
 */
using UnityEngine;

/// <summary>
/// Provides custom updating features for the bonus score hud widget.
/// </summary>
public sealed class HUD_3DBonusScore : HUD_3DMultipleTextBase
{
	private int baseScore=0;
	private int scoreIncrement;
	private int currScore=0;
	private int targetMultiplier = 1;
	
	/// <summary>
	/// The large starting values keep Update from stepping before SetCountUp is called.
	/// </summary>
	private float currTimer = 9999.0f;
	private float startTimer = 9999.0f;

	private float alphaDecay = -1.0f;
	
	public void SetCountUp( int targetMult, int score )
	{
		targetMultiplier = targetMult;
		baseScore = score;
		
		// The first step comes after 0.5 s; later steps come every 0.025 s.
		startTimer = 0.025f;
		currTimer = 0.5f;

		currScore = score;
		
		// For example, multiplier 3 and score 100 gives (300 - 100) / 10 = 20 per step, which is
		// ten steps. The increment is never less than 1.
		scoreIncrement = Mathf.Max(1, (targetMult*score-score)/10);
	}

	public override void Update()
	{
		base.Update();
		
		currTimer-= Time.deltaTime;
		
		if (currTimer<0.0f)
		{
			currTimer+=startTimer;
			
			if (currScore < (targetMultiplier*baseScore))
			{
				currScore+=scoreIncrement;
				
				// clamp score to the target
				currScore = Mathf.Min(currScore, (targetMultiplier*baseScore) );
				
				SetText( 3, string.Format("{0}", currScore), true );
				SetAlphaDecay(2);
			}
		}
		
		if (alphaDecay >= 0)
		{
			SetAlphaDecay(alphaDecay);
		}
	}

	/// <summary>
	/// If no fade components exist yet, the decay is stored and reapplied from Update each frame
	/// until they appear.
	/// </summary>
	public void SetAlphaDecay( float decay )
	{
		HUD_AlphaTextFade[] fades = GetComponentsInChildren<HUD_AlphaTextFade>();
		if (fades.Length > 0)
		{
			foreach( HUD_AlphaTextFade fade in fades )
			{
				fade.LetterFade.a = 1.0f;
				fade.AlphaDecay = decay;
			}
			
			alphaDecay = -1.0f;
		}
		else
		{
			alphaDecay = decay;
		}
	}
}
