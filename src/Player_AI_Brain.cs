/*
 * Marks a player brain as AI-driven by reporting the AI brain type; all behaviour comes from the
 * base.
 */
using UnityEngine;

public class Player_AI_Brain : Player_Brain_Base
{
  #region Constructor
  public Player_AI_Brain() : base()
  {
  }
  #endregion

  #region Virtual Functions
  public override BrainType GetBrainType()
  {
    return BrainType.bt_player_ai;
  }
  #endregion
}
