/*
 * Shows localized cover-point text and points an arrow and its shadow by a Z rotation. As an
 * IPauseable, it hides its whole GameObject while the game is paused.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Provides custom features for the cover point highlight HUD
/// </summary>
public sealed class HUD_3DCoverPointHighlight : HUD_3DTextBase, IPauseable
{
	public GameObject ArrowGO;
	public GameObject ShadowGO;
	
	public List<Transform> uprightList = new List<Transform>();

	// called when the game is paused or resumed
   	public void OnPause(bool doPause)
   	{
    	// Deactivating the object also stops its Update until the game resumes.
    	gameObject.SetActive(!doPause);
	}
	
	/// <summary>
	/// A positive count is put into the "&lt;COUNT&gt;" placeholder of the kill-count message. Zero
	/// or a negative count shows the boss message instead.
	/// </summary>
	public void SetCoverPointTargetKills( int targetKills )
	{
		if (targetKills > 0)
		{
			StringBuilder str = new StringBuilder(TextManager.Msg("HUD_CoverPointKillCount"));
			str.Replace("<COUNT>",targetKills.ToString());
			SetText( str.ToString(), true );
		}
		else
		{
			SetText( TextManager.Msg("HUD_CoverPointKillCount_Boss"), true );
		}
	}

	/// <summary>
	/// The argument is a message key, not display text.
	/// </summary>
	public void SetCoverPointHighlightText( string coverPointText )
	{
		SetText( TextManager.Msg(coverPointText), true );
	}
	
	//UPRIGHTING
	private void UpdateUprightTransforms()
	{
		if (transform && transform.parent)
		{
			if (uprightList.Count > 0)
			{
				Quaternion parentWorldRot = uprightList[0].transform.parent.rotation;
	
				foreach( Transform up in uprightList )
				{
					Quaternion uprightRotation = Quaternion.Inverse( parentWorldRot );
					up.transform.localRotation = uprightRotation;
				}
			}
		}
	}

	public override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// The arrow and the shadow get the same local Z rotation in degrees, so they stay aligned.
	/// Either object may be missing.
	/// </summary>
	public void SetArrowRotation(float rot)
	{
		if (ArrowGO != null)
		{
			Vector3 euler = new Vector3(0.0f, 0.0f, rot);		
			ArrowGO.transform.localRotation = Quaternion.Euler(euler);		
		}
		
		if (ShadowGO != null)
		{
			Vector3 euler = new Vector3(0.0f, 0.0f, rot);		
			ShadowGO.transform.localRotation = Quaternion.Euler(euler);
		}
	}
}
