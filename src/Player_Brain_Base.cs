/*
 * Supplies the default player brain hooks and the target scoring shared by the subclasses, which
 * override aiming, raycasts and ducking. UpdateAutoTargeting walks every registered target marker
 * and scores each by screen distance to the aim point, horizontal offset, world distance, per-type
 * weights and enemy threat. It stores the highest positive scorer in targetedObject.
 * AutoTargetingMethod selects one of two weight tables and one of two distance-weight settings.
 * The duck timers held here are advanced by an overriding ShouldDuck.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-type scoring factors. typeWeight multiplies the score, so zero excludes the type.
/// fingerProximityMin is the largest allowed aim distance as a fraction of the screen diagonal.
/// fingerProximityWeight multiplies the score, and horizontalWidthCheck scales the screen width
/// used for the horizontal factor.
/// </summary>
public class TargetMarkerWeights
{
  public float typeWeight = 1f;
  public float fingerProximityMin;
  public float fingerProximityWeight = 1f;
  public float horizontalWidthCheck = 1f;

  // Constructor
  public TargetMarkerWeights(float _typeWeight = 1f, float _fingerProximityMin = 1f, float _fingerProximityWeight = 1f, float _horizontalWidthCheck = 1f)
  {
    typeWeight = _typeWeight;
    fingerProximityMin = _fingerProximityMin;
    fingerProximityWeight = _fingerProximityWeight;
    horizontalWidthCheck = _horizontalWidthCheck;
  }
}

/// <summary>
/// Multiplies the distance bonus of every candidate scored with these properties.
/// </summary>
public class TargetingProperties
{
  public float distanceWeight = 1f;

  public TargetingProperties(float _distanceWeight = 1f)
  {
    distanceWeight = _distanceWeight;
  }
}

public class Player_Brain_Base
{
  #region Enums
  // Brain Type Enum
  public enum BrainType
  {
    bt_base,
    bt_player_human,
    bt_player_ai,
    bt_player_ai_ally,
    bt_player_frontend,
  }

  public enum AutoTargetingMethod
  {
    Manual = 0,
    Auto = 1,
  }

  // RayCast Result Enum
  public enum RayCastResult
  {
    HitEnemy,
    HitCar,
    NoHit,
    Failed_TooClose,
    UI_ForceHitOK,
  }
  #endregion

  #region Constructor
  public Player_Brain_Base()
  {
  }
  #endregion

  #region Virtual Functions
  public virtual float aimbehaviourInAccuracy()
  {
    return 0.0f;
  }

  public virtual float aimbehaviourInitialTargetTime()
  {
    return 0.0f;
  }

  public virtual float aimBehaviourPinTime()
  {
    return 0.0f;
  }

  /// <summary>
  /// The default never ducks and clears any running duck time.
  /// </summary>
  public virtual bool ShouldDuck()
  {
    duckTimer = 0.0f;
    return false;
  }

  public virtual void Initialise(Player playerOwner)
  {
    player = playerOwner;
  }
  #endregion

  #region Functions
  public GameObject TargetedObject
  {
    get
    {
      return targetedObject;
    }
  }

  public virtual BrainType GetBrainType()
  {
    return BrainType.bt_base;
  }

  public virtual bool IsAiming()
  {
    return false;
  }

  public virtual bool IsTransitionAiming()
  {
    return IsAiming();
  }

  /// <summary>
  /// Returns a RayCastResult cast to int; the base reports no hit.
  /// </summary>
  public virtual int DoAimRaycasts( ref RaycastHit hit, bool initialAim = false )
  {
    return (int)RayCastResult.NoHit;
  }

  public virtual bool CheckForMouseInReloadArea()
  {
    return false;
  }

  public virtual bool CheckForReloadPressed()
  {
    return false;
  }

  public virtual void UpdateBrain()
  {
    UpdateAggression();
  }

  public virtual void UpdateAggression()
  {
  }

  #region AutoTargeting
  /// <summary>
  /// Any value outside the two enum members falls through to the manual tables.
  /// </summary>
  public virtual bool UpdateAutoTargeting( AutoTargetingMethod targetingMethod, ref Vector3 newTargetPos )
  {
    switch ( targetingMethod )
    {
    case AutoTargetingMethod.Auto:
      {
        return UpdateAutoTargeting( ref targetWeights_AutoFiring, ref autoTargetProperties, ref newTargetPos );
      }
    case AutoTargetingMethod.Manual:
      {
        return UpdateAutoTargeting( ref targetWeights_ManualFiring, ref manualTargetProperties, ref newTargetPos );
      }
    }

    // Default to Manual
    return UpdateAutoTargeting( ref targetWeights_ManualFiring, ref manualTargetProperties, ref newTargetPos );
  }

  /// <summary>
  /// The old target is cleared first, so a false return leaves targetedObject null. On success this
  /// also sets targetType and writes the marker's own position, not the head position used for
  /// scoring, to newTargetPos.
  /// </summary>
  public virtual bool UpdateAutoTargeting( ref Dictionary<TargetMarker.TargetType, TargetMarkerWeights> targetWeights, ref TargetingProperties targetingProperties, ref Vector3 newTargetPos )
  {
    // Clear out our old target
    targetedObject = null;

    // Retrieve target marker list
    HashSet<TargetMarker> potentialTargetMarkers = TargetMarkerManager.GetTargetMarkerList(TargetMarker.TargetType.ALL);
    // Holds the best score so far, not a distance. Starting below zero lets any positive score
    // win, and the strict comparison keeps the first of equal scores in the set's iteration order.
    float closestDistanceSq = -1.0f;
    Vector3 hitPosition = Vector3.zero;

    float distanceDelta = distanceMax - distanceMin;
    float invDistanceDelta = 1.0f / distanceDelta;

    float screenWidth = Screen.width;
    float screenHeight = Screen.height;

    // The diagonal normalises aim distances, e.g. on a 1920×1080 screen (diagonal about 2203) 220
    // pixels becomes about 0.1.
    float screenDiagLen = Mathf.Sqrt( screenWidth * screenWidth + screenHeight * screenHeight );
    float invScreenDiagLen = 1.0f / screenDiagLen;

    GameObject bestTarget = null;
    TargetMarker.TargetType bestTargetType = TargetMarker.TargetType.NONE;

    Vector3 forwardPlayDir = player.transform.forward;
    forwardPlayDir.y = 0.0f;
    forwardPlayDir.Normalize();

    Camera mainCamera = Camera.main;
    Vector3 playerCharPos = player.transform.position;
    float distanceToAim = 1.0f;

    Vector3 fingerPos = player.GetAdjustedAimPosition();

    TargetMarker bestTargetMarker = null;

    // Check for being in the bottom bar aim area - only relevant on mobile but we do it in the editor for testing purposes
    bInBottomRowAiming = true;
    MonoSingletonAuto<TargetMarkerManager>.Instance.PlayerTargetRecalculated = true;

    foreach( TargetMarker tm in potentialTargetMarkers )
    {
      if ( tm )
      {
        float horizontalWidth = Screen.width;
        if ( targetWeights.ContainsKey( tm.targetType ) )
        {
          horizontalWidth *= targetWeights[ tm.targetType ].horizontalWidthCheck;
        }

        if ( tm.damageLevelEnvironmentType == true )
        {
          continue;
        }

        Vector3 tmPosition = tm.GetPosition();

        CharController enemyController = tm.GetEnemyController();

        float actualTargetValue = 1.0f;
        float fingerProximityAmount = 0.0f;
        float positionHorizontalAmount = 0.0f;

        Vector3 tmScreenPos = tm.vScreenPos;

        float threatWeighting = 1.0f;

        if ( enemyController )
        {
          if ( enemyController.GetHead() != null )
          {
            tmPosition = enemyController.GetHeadPos(); 
            // A head-bearing enemy is scored at its head. One that cannot be hit scores zero and
            // so can never be chosen.
            actualTargetValue = (enemyController.CanBeHit(false)) ? (1.0f) : (0.0f);

            tmScreenPos = mainCamera.WorldToScreenPoint( tmPosition );
          }

          AIBrain brain = enemyController.GetComponent<AIBrain>();
          if ( brain != null )
          {
            // Enemies on screen for less than the initial target time are skipped. Otherwise their
            // threat value multiplies the score.
            if ( brain.onScreenTime < aimbehaviourInitialTargetTime() )
            {
              continue;
            }

            threatWeighting = brain.threat;
          }

        }

        // The horizontal factor is 1 when the marker is directly in line with the aim point and
        // falls to 0 at horizontalWidth away. Markers beyond either screen edge get 0.
        positionHorizontalAmount = Mathf.Abs(Mathf.Abs( tmScreenPos.x - fingerPos.x ) / horizontalWidth);
        positionHorizontalAmount = 1.0f - Mathf.Clamp(positionHorizontalAmount, 0.0f, 1.0f);

        if ( tmScreenPos.x < 0.0f || tmScreenPos.x > Screen.width )
        {
          positionHorizontalAmount = 0.0f;
        }

        fingerProximityAmount = ( tmScreenPos - fingerPos ).magnitude * invScreenDiagLen;
        if ( targetWeights.ContainsKey( tm.targetType ) )
        {
          // For the manual Enemy entry (0.075), the 220-pixel example at 0.1 is rejected outright,
          // while the auto Enemy entry (1.0) keeps it.
          if ( fingerProximityAmount > targetWeights[ tm.targetType ].fingerProximityMin )
          {
            continue;
          }
          else
          {
            actualTargetValue *= targetWeights[ tm.targetType ].fingerProximityWeight;
          }
        }

        /* Finger Proximity Weighted Value: To pick up on the 'snap' feel required for buttons etc */
        fingerProximityAmount = Mathf.Abs(1.0f - fingerProximityAmount);
        // The line above turns distance into closeness, so 0.1 becomes a 0.9 multiplier;
        // distanceToAim stays at 1.
        actualTargetValue *= fingerProximityAmount * distanceToAim;

        // A zero horizontal factor is skipped, not applied, so it never zeroes the score by
        // itself.
        if ( positionHorizontalAmount > 0.0f )
        {
          actualTargetValue *= positionHorizontalAmount;
        }

        // Distance Weighting - closer distances get a bonus
        Vector3 distVec = tmPosition - playerCharPos;
        float distVecMag = distVec.magnitude;

        float distAI = distVecMag;
        distAI -= distanceMin;
        distAI *= invDistanceDelta;
        distAI = Mathf.Clamp01( distAI );
        // Maps world distance to a bonus from 2 down to 1: 2 at or below distanceMin (2.5), 1 at
        // or beyond distanceMax (20). E.g. 11.25 units gives 8.75 / 17.5 = 0.5, so 1.5.
        distAI = 1.0f + ( 1.0f - distAI );

        // Markers without a character controller that are nearer than distanceMin are excluded.
        if ( ( enemyController == null ) && ( distVecMag < distanceMin ) )
        {
          distAI = 0;
        }

        distAI *= targetingProperties.distanceWeight;
        actualTargetValue *= distAI;


        if ( targetWeights.ContainsKey( tm.targetType ) )
        {
          actualTargetValue *= targetWeights[ tm.targetType ].typeWeight;
        }

        // so AI deals with threat better
        actualTargetValue *= threatWeighting;


        // Only positive scores qualify, so a zero typeWeight, an unhittable enemy or zero threat
        // removes the candidate.
        if ( ( actualTargetValue > closestDistanceSq ) && (actualTargetValue > 0.0f) )
        {
          closestDistanceSq = actualTargetValue;
          bestTarget = tm.gameObject;

          bestTargetType = tm.targetType;

          hitPosition = tm.GetPosition();

          bestTargetMarker = tm;
        }
      }
    }

    // Did we find a target of importance?
    if ( bestTarget )
    {
      targetedObject = bestTarget;
      targetType = bestTargetType;
      newTargetPos = hitPosition;

      return true;
    }

    return false;
  }
  #endregion
  #endregion

  #region Data
  public Player player;

  // Target Type Weights
  Dictionary<TargetMarker.TargetType, TargetMarkerWeights> targetWeights_AutoFiring = new Dictionary<TargetMarker.TargetType, TargetMarkerWeights>()
    {
    { TargetMarker.TargetType.NONE            , new TargetMarkerWeights()},
    { TargetMarker.TargetType.Enemy           , new TargetMarkerWeights( 10.0f, 1.00f, 1.0f) },
    { TargetMarker.TargetType.Environment     , new TargetMarkerWeights( 0.0f ) },
    { TargetMarker.TargetType.Player          , new TargetMarkerWeights( 0.0f) },
    { TargetMarker.TargetType.Projectile      , new TargetMarkerWeights( 0.0f ) },
    { TargetMarker.TargetType.Civilian        , new TargetMarkerWeights( 0.0f) },
    { TargetMarker.TargetType.FORCETARGETTEST , new TargetMarkerWeights( 200.0f) }
  };

  /// <summary>
  /// The auto table above allows enemies anywhere on screen (minimum 1.0) and scores Environment,
  /// Projectile, Player and Civilian at zero. This manual table accepts only markers close to the
  /// aim point and gives projectiles a 1000 proximity weight. Its explicit entries pass
  /// horizontalWidthCheck 0, which makes the horizontal width zero.
  /// </summary>
  Dictionary<TargetMarker.TargetType, TargetMarkerWeights> targetWeights_ManualFiring = new Dictionary<TargetMarker.TargetType, TargetMarkerWeights>()
    {
    { TargetMarker.TargetType.NONE            , new TargetMarkerWeights()},
    { TargetMarker.TargetType.Enemy           , new TargetMarkerWeights( 10.0f, 0.075f, 1.0f, 0.0f) },
    { TargetMarker.TargetType.Environment     , new TargetMarkerWeights( 1.0f, 0.200f, 5.0f, 0.0f) },
    { TargetMarker.TargetType.Player          , new TargetMarkerWeights( 0.0f) },
    { TargetMarker.TargetType.Projectile      , new TargetMarkerWeights( 5.0f, 0.100f, 1000.0f, 0.0f )  },
    { TargetMarker.TargetType.Civilian        , new TargetMarkerWeights( 0.0f) },
    { TargetMarker.TargetType.FORCETARGETTEST , new TargetMarkerWeights( 200.0f) }
  };

  // Distance Weights
  TargetingProperties autoTargetProperties = new TargetingProperties(1.0f);
  /// <summary>
  /// Distance multipliers paired with the tables: 1 for auto, 2 for manual.
  /// </summary>
  TargetingProperties manualTargetProperties = new TargetingProperties(2.0f);

  public float aggression = 0.5f;
  public float minimumAggression = 0.0f;
  [System.NonSerialized] public bool bInBottomRowAiming = false;
  [System.NonSerialized] public float horizontalHitCheck = 1.0f;
  [System.NonSerialized] public bool useHorizontalAutoAim = true;
  /// <summary>
  /// Bound the distance bonus range; they must differ for the inverse span in UpdateAutoTargeting
  /// to be finite.
  /// </summary>
  [System.NonSerialized] public float distanceMin = 2.5f;
  [System.NonSerialized] public float distanceMax = 20.0f;
  public float remainDuckedDurationMin = 0.5f;
  public float remainDuckedDurationMax = 1.5f;

  /// <summary>
  /// Duck state advanced by ShouldDuck overrides: remaining duck time, time spent ducked in the
  /// current run, and remaining forced fireback time.
  /// </summary>
  public float duckTimer = 0.0f;
  public float pinnedTimer = 0.0f;
  public float postPinnedFirebackTimer = 0.0f;

  /// <summary>
  /// Current target, written by UpdateAutoTargeting and cleared by subclasses when it is no longer
  /// valid.
  /// </summary>
  protected GameObject targetedObject;
  protected TargetMarker.TargetType targetType;

  #endregion
}
