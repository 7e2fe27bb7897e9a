/*
 * Declares an AI player brain type that adds nothing to its base.
 */
using UnityEngine;

public class Player_AIAlly_Brain : Player_AI_Brain
{
  #region Constructor
  public Player_AIAlly_Brain() : base()
  {
  }
  #endregion
}
