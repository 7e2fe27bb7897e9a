/*
 * Implements the human player's brain. Aiming follows the primary mouse button or touch, and
 * aggression eases toward the current firing state. DoAimRaycasts turns the aim point into a world
 * aim position and a RayCastResult by firing a spread of rays. When no enemy is struck, it snaps
 * to the best target scored by UpdateAutoTargeting, then rejects aim points behind or too close to
 * the player. TargetingMethod chooses the weight table for that fallback and is the hook
 * subclasses override.
 */
using UnityEngine;

public class Player_User_Brain : Player_Brain_Base
{
  #region Data
  /// <summary>
  /// Screen-space ray offsets: centre first, then right, left, up and down, scaled by the spread in
  /// DoAimRaycasts.
  /// </summary>
  Vector3[] raySprayOffsets = null;
  [System.NonSerialized] public Vector2 forceAimMousePos = new Vector2();
  #endregion

  #region Constructor
  public Player_User_Brain() : base()
  {
    raySprayOffsets = new Vector3[5];

    raySprayOffsets[0] = new Vector3( 0.0f, 0.0f, 0.0f );
    raySprayOffsets[1] = new Vector3( 1.0f, 0.0f, 0.0f );
    raySprayOffsets[2] = new Vector3( -1.0f, 0.0f, 0.0f );
    raySprayOffsets[3] = new Vector3( 0.0f, 1.0f, 0.0f );
    raySprayOffsets[4] = new Vector3( 0.0f, -1.0f, 0.0f );
  }
  #endregion

  #region Functions
  public override BrainType GetBrainType()
  {
    return BrainType.bt_player_human;
  }

  public override void UpdateBrain()
  {
    UpdateAggression();
  }

  /// <summary>
  /// Target aggression is 1 while attacking with ammo, 0.5 while attacking on an empty clip, 0 when
  /// idle, and unchanged while reloading. Each call moves 10% of the way, e.g. 0.5 toward 1 gives
  /// 0.55.
  /// </summary>
  public override void UpdateAggression()
  {
    float newAggr = aggression;

    if ( player.IsAttacking() )
    {
      if ( player.scriptWeapon[0].GetCurrentClipAmmo() > 0 )
      {
        newAggr = 1.0f;
      }
      else
      {
        newAggr = 0.5f;
      }
    }
    else if ( !player.IsReloading() )
    {
      // Reduce conttinually when not firing but not when reloading
      newAggr = 0.0f; 
    }

    aggression = Mathf.Lerp( aggression, newAggr, 0.1f );
  }

  public override bool IsAiming()
  {
    // Special case for UI
    if ( player.logicController.GetLogicMode() == ModeLogic_Base.LogicMode.lm_ui )
    {
      return true;
    }

    // A fresh press starts the release timer before the held-button check below.
    if ( Input.GetMouseButtonDown( 0 ) )
    {
      player.InitReleaseTimer();
    }

    return ( Input.GetMouseButton( 0 ) && ( !HUD_3DPressHandling.mouseOverButton() ) && ( !HUD_PressHandlingSimple.mouseOverButton() ) );
  }

  public override int DoAimRaycasts( ref RaycastHit hit, bool initialAim = false )
  {
    // Calculate raycast position based on touch position or mouse
    Vector3 aimPos = player.GetAdjustedAimPosition();

    // Special case for UI
    bool isUIMode = player.logicController.GetLogicMode() == ModeLogic_Base.LogicMode.lm_ui;
    // In UI mode every aim except the initial one comes from the screen centre.
    if ( isUIMode && !initialAim )
    {
      aimPos.x = Screen.width / 2;
      aimPos.y = Screen.height / 2;
    }

    // Debug Forcing
    if ( !HUD_DebugOptions.Instance.IsShowing && HUD_DebugOptions.Instance.forceAimMode )
    {
      if ( Input.GetMouseButton( 1 ) )
      {
        forceAimMousePos = (Vector2)player.GetAdjustedAimPosition();
      }
      aimPos = forceAimMousePos;
    }

    bInBottomRowAiming = true;

    // Starting position for each ray
    Vector3 rayStartPos = player.blendFromCoverFirePoint.transform.position;

    int raysToShoot = 5;
    int bestScore = (int)RayCastResult.NoHit;
    // Spread in pixels, e.g. a 1000-pixel-wide screen with a setting of 0.02 puts the side rays 20
    // pixels out.
    float raySpread = Screen.width * HUD_DebugOptions.Instance.aimRaycastSpread;

    Vector3 hitPosSimple = Vector3.zero;

    // Shoot the ray
    int collisionLayersViablePlayTargets = ~( 1 << 8 );
    // The mask hits every layer except 8 and 18.
    collisionLayersViablePlayTargets &= ~( 1 << 18 );

    for ( int i = 0; i < raysToShoot; i++ )
    {
      Ray ray = Camera.main.ScreenPointToRay( aimPos + raySprayOffsets[i] * raySpread );

      /* Special case for holding flag parkour */
      float playerRayDistance = ray.origin.y - player.transform.position.y;
      // If the ray starts below the player's feet, its origin is moved forward along the ray by
      // the length covering that height gap plus one unit. Anything before that point is skipped.
      if ( playerRayDistance < 0.0f )
      {
        float length = Mathf.Abs(playerRayDistance / ray.direction.y);
        length += 1.0f;

        ray.origin = ray.origin + ray.direction * length;
      }

      // The centre ray sets a default aim 50 units out, which is replaced by its hit point when it
      // hits.
      if ( i == 0 )
      {
        player.aimPositionRaycastHit = ray.origin + ray.direction * 50.0f;
        player.aimPosRaw = player.aimPositionRaycastHit;
        hitPosSimple = player.aimPositionRaycastHit;
      }

      Color col = Color.black;

      // hit enemy somewhere
      if ( Physics.Raycast( ray.origin, ray.direction, out hit, float.PositiveInfinity, collisionLayersViablePlayTargets ) )
      {
        if ( i == 0 )
        {
          hitPosSimple = hit.point;
          player.aimPositionRaycastHit = hit.point;
        }

        // An enemy hit from any ray wins and ends the loop. Car or destroyable surfaces count only
        // while nothing better has been found.
        if ( hit.collider.gameObject.layer == (int)Layers.User_Enemy )
        {
          player.aimPositionRaycastHit = hit.point;
          bestScore = (int)RayCastResult.HitEnemy;
          col = Color.red;
        }
        else if ( bestScore == (int)RayCastResult.NoHit )
        {
          if ( ( hit.collider.gameObject.layer == (int)Layers.User_CarSurface ) || ( hit.collider.gameObject.layer == (int)Layers.User_DestroySurface ) )
          {
            player.aimPositionRaycastHit = hit.point;
            bestScore = (int)RayCastResult.HitCar;
            col = Color.blue;
          }
          else
          {
            col = Color.yellow;
          }
        }
      }

      if ( bestScore == (int)RayCastResult.HitEnemy )
      {
        break;
      }
    }

    // Get current weapon
    bool isGrenade = player.scriptWeapon[0].WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade;

    // If we haven't hit something, and are bottom bar aiming, perform additional raycasts using some magnetism
    bool bottomBarHit = ( ( bestScore == (int)RayCastResult.NoHit ) || ( bestScore == (int)RayCastResult.HitCar ) );
    // bInBottomRowAiming was set true just above, so both branches leave bottomBarHit true exactly
    // when no enemy was struck.
    if ( HUD_DebugOptions.Instance.strictBottomRowAiming )
    {
      bottomBarHit &= bInBottomRowAiming;
      bottomBarHit |= ( bestScore == (int)RayCastResult.NoHit );
    }
    else
    {
      bottomBarHit |= bInBottomRowAiming && ( bestScore != (int)RayCastResult.HitEnemy ) ;
    }

    // Grenades skip target snapping and aim at the centre ray's point.
    if ( isGrenade )
    {
      bottomBarHit = false;
      player.aimPositionRaycastHit = hitPosSimple;
    }

    if ( bottomBarHit )
    {
      // If we're firing a grenade we want to lock onto civilians and players too, as otherwise we can bomb them out of the way
      TargetMarker.TargetType tmType = TargetMarker.TargetType.Player;
      if ( isGrenade )
      {
        tmType |= TargetMarker.TargetType.Enemy | TargetMarker.TargetType.Civilian;
      }

      Vector3 newTargetPos = Vector3.zero;
      // Snapping uses TargetingMethod, so the AI user subclass scores with the auto table.
      bool autoTargetHit = UpdateAutoTargeting( TargetingMethod(), ref newTargetPos );

      if ( targetedObject )
      {
        Vector3 timmyPos = newTargetPos;
        Vector3 timmyHeadPos = timmyPos;

        CharController targetCharController = targetedObject.GetComponent<CharController>();
        // A CharController target is upgraded to HitEnemy. Only one with a head gets a
        // body-to-head span; otherwise both ends are the marker position from targeting.
        if ( targetCharController != null )
        {
          if ( targetCharController.GetHead() != null )
          {
            timmyHeadPos = targetCharController.GetHeadPos();
            timmyPos = targetCharController.transform.position;
          }

          bestScore = (int)RayCastResult.HitEnemy;
        }


        if ( isGrenade )
        {
          player.aimPositionRaycastHit = timmyPos;
        }
        else
        {
          /* Aim at a random point between the body and the head, close to the head */
          float randomHeadShootJitter = Random.Range( 0.8f, 1.0f );
          player.aimPositionRaycastHit = Vector3.Lerp( timmyPos, timmyHeadPos, randomHeadShootJitter );
        }
      }
    }

    // See if aim pos is in an illegal area
    Vector3 forwardAim = player.aimPositionRaycastHit - rayStartPos;
    forwardAim.y = 0.0f;
    Vector3 playerForward = player.transform.forward;
    playerForward.y = 0.0f;
    playerForward.Normalize();
    // Rejects aims behind the player, within 1 unit horizontally, or within 3 units and less than
    // 0.1 above the player's feet. E.g. 2 units ahead at floor level fails, while 2 ahead and 1.5
    // up keeps its score.
    if ( Vector3.Dot( playerForward, forwardAim ) < 0.0f )
    {
      bestScore = (int)RayCastResult.Failed_TooClose;
    }
    else
    {
      if ( forwardAim.sqrMagnitude < 1.0f )
      {
        bestScore = (int)RayCastResult.Failed_TooClose;
      }
      else if ( forwardAim.sqrMagnitude < 3.0f * 3.0f )
      {
        if ( player.aimPositionRaycastHit.y - player.transform.position.y < 0.1f )
        {
          bestScore = (int)RayCastResult.Failed_TooClose;
        }
      }
    }

    return bestScore;
  }

  /// <summary>
  /// Manual by default; the AI user brain returns Auto.
  /// </summary>
  public virtual AutoTargetingMethod TargetingMethod()
  {
    return AutoTargetingMethod.Manual;
  }
  #endregion
}
