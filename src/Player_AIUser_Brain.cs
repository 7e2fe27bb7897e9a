/*
 * Drives an automatically played user brain, keeping the user brain's raycast aiming but picking
 * targets with the Auto weight table. IsAiming is the per-frame entry point: it calls ShouldDuck,
 * which advances the duck, pinned and fireback timers, then checks or reacquires a target and runs
 * the burst and pause timers. Aim timings and duck limits come from the meta constants.
 * UpdateAggression pins aggression at 1, which gives the shortest pause from GetNewFirePauseTimer.
 */
using UnityEngine;

public sealed class Player_AIUser_Brain : Player_User_Brain
{
  #region Constructor
  public Player_AIUser_Brain() : base()
  {
  }
  #endregion

  #region Functions
  public override float aimbehaviourInAccuracy()
  {
    return MetaConstsManager.metaConsts.autoplayInaccuracy;
  }

  public override float aimbehaviourInitialTargetTime()
  {
    return MetaConstsManager.metaConsts.autoplayInitialTargetDelay;
  }

  public override float aimBehaviourPinTime()
  {
    return MetaConstsManager.metaConsts.autoplayPinTime;
  }

  /// <summary>
  /// Ducking is capped. pinnedTimer builds while ducked, and once it passes the pin time the brain
  /// is forced up for the fireback window. A fresh duck lasts a random time between
  /// remainDuckedDurationMin and remainDuckedDurationMax.
  /// </summary>
  public override bool ShouldDuck()
  {
    if ( postPinnedFirebackTimer > 0.0f )
    {
      postPinnedFirebackTimer -= Time.deltaTime;
      return false;
    }

    if ( pinnedTimer > aimBehaviourPinTime() )
    {
      pinnedTimer = 0.0f;
      duckTimer = 0.0f;
      postPinnedFirebackTimer = MetaConstsManager.metaConsts.autoplayPostPinnedFirebackTime;
      return false;
    }

    if ( duckTimer > 0.0f )
    {
      duckTimer -= Time.deltaTime;
      pinnedTimer += Time.deltaTime;
      return true;
    }

    // The duck distance is squared before it goes to the hazard query, e.g. a distance of 4 passes
    // 16.
    float weight = MetaConstsManager.metaConsts.autoplayDuckProjectileDistance * MetaConstsManager.metaConsts.autoplayDuckProjectileDistance;
    if ( MonoSingletonAuto<ProjectileManager>.Instance.CalculateHazardWeight( player.transform.position, weight ) > MetaConstsManager.metaConsts.autoplayDuckThreshold )
    {
      duckTimer = Random.Range( remainDuckedDurationMin, remainDuckedDurationMax );
      pinnedTimer += Time.deltaTime;
      return true;
    }

    // No threat this frame, so the pinned run starts again from zero.
    pinnedTimer = 0.0f;

    return false;
  }

  public void UpdateAggression()
  {
    aggression = 1.0f;
  }

  // Auto firing config
  public static float fireTimer_min = 0.5f;
  public static float fireTimer_max = 2.0f;
  public float fireTimer = 0.0f;
  public static float firePauseTimer_max = 05.0f;
  public static float firePauseTimer_min = 2.0f;
  public float firePauseTimer = 0.0f;
  // Retargeting 
  float retargetTimer = 0.0f;
  float retargetTime = 1.50f;


  /// <summary>
  /// The random factor is zero, so the lerp yields fireTimer_min (0.5). Twice the weapon's
  /// fireReadyTime is added, plus 6 for a Minigun, and the total is floored at 5 s. E.g. 0.5 + 2 ×
  /// 0.4 = 1.3 becomes 5, while a Minigun always gives at least 6.5.
  /// </summary>
  public float GetNewFireTimer()
  {
    float newFireTimerRandomFactor = 0.0f;
    float fireTimer = Mathf.Lerp( fireTimer_min, fireTimer_max, newFireTimerRandomFactor );

    // Add a delay equal to at least the weapon's firereadytime
    if ( player.scriptWeapon[0] )
    {
      float weaponFireReadyTime = player.scriptWeapon[0].fireReadyTime;
      fireTimer += weaponFireReadyTime * 2.0f;

      if ( player.scriptWeapon[0].WeaponDBInstance.animType == "Minigun" )
      {
        fireTimer += 6.0f;
      }
    }

    fireTimer = Mathf.Max( fireTimer, 5.0f );

    return fireTimer;
  }

  public override bool IsAiming()
  {
    if ( player.scriptWeapon[0] && player.scriptWeapon[0].GetCurrentClipAmmo() <= 0 )
    {
      return false;
    }

    if ( ShouldDuck() == true )
    {
      return false;
    }

    if ( TargetedObject != null )
    {
      TargetMarker marker = TargetedObject.GetComponent<TargetMarker>();
      if ( marker )
      {
        TargetMarkerManager.TargetMarkerState state = TargetMarkerManager.GetTargetMarkerState( marker );
        if ( state != TargetMarkerManager.TargetMarkerState.Active )
        {
          targetedObject = null;
        }
      }
      else
      {
        targetedObject = null;
      }
    }

    // If we have no target, then acquire one from the main method
    if ( targetedObject == null )
    {
      Vector3 newTargetPos = Vector3.zero;

      // retargetTimer is reset to retargetTime (1.5 s) on every frame a target is held, so after
      // losing a target the brain waits that long before searching again.
      if ( retargetTimer > 0.0f )
      {
        retargetTimer -= Time.deltaTime;
        return false;
      }

      UpdateAutoTargeting( AutoTargetingMethod.Auto, ref newTargetPos );

      return false;
    }

    // Set Delay for retargetting
    retargetTimer = retargetTime;

    // Just carry on if we are not resting
    if ( fireTimer > 0.0f )
    {
      fireTimer -= Time.deltaTime;
      return true;
    }

    // Higher aggression drains the pause faster. The 0.1 floor means zero aggression still ends
    // it, but only after ten times the nominal time.
    if ( firePauseTimer > 0.0f )
    {
      float aggressiveness = Mathf.Max( aggression, 0.1f );
      firePauseTimer -= Time.deltaTime * aggressiveness;
      return false;
    }

    // Both timers run out together here. The new burst starts next frame, and the new pause runs
    // only after the burst ends.
    firePauseTimer = GetNewFirePauseTimer();
    fireTimer = GetNewFireTimer();

    return false;
  }

  /// <summary>
  /// Lerp clamps aggression to 0..1, mapping 0 to 5 s and 1 to 2 s; e.g. 0.5 gives 3.5 s.
  /// </summary>
  public float GetNewFirePauseTimer()
  {
    // More aggressive - shorter wait, but has a minimum
    float fireTimer = Mathf.Lerp( firePauseTimer_max, firePauseTimer_min, aggression );

    return fireTimer;
  }

  public override AutoTargetingMethod TargetingMethod()
  {
    return AutoTargetingMethod.Auto;
  }
  #endregion
}
