/*
 * Front-end brain that always reports aiming and returns a forced UI hit from raycasts without
 * casting any ray.
 */
using UnityEngine;

public sealed class Player_UI_Brain : Player_AI_Brain
{
  #region Constructor
  public Player_UI_Brain() : base()
  {
  }
  #endregion

  #region Functions
  public override Player_Brain_Base.BrainType GetBrainType()
  {
    return Player_Brain_Base.BrainType.bt_player_frontend;
  }

  public override int DoAimRaycasts( ref RaycastHit hit, bool initialAim = false )
  {
    return (int)RayCastResult.UI_ForceHitOK;
  }

  public override bool IsAiming()
  {
    return true;
  }
  #endregion
}
