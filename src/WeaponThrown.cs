/*
 * Drives a thrown explosive through its flight. On the first Update after Start or a pool restart,
 * it computes a launch velocity toward the point given to SetTargetPos, throws the rigidbody and
 * shows its renderers. After that, every frame checks fall-out, cover-point selection, contact,
 * the timer and proximity. Every trigger, damage from another attack source and ForceExplode all
 * funnel into Explode, which spawns pooled effects, hands damage, radii, target mask and owner
 * data to any SplashDamage on them, and returns this object to the pool. ResetRigidBody restores
 * the per-throw flags and timers when the object starts and when it is pooled away.
 */
using UnityEngine;
using Fabric;

[RequireComponent(typeof(Rigidbody))]
public sealed class WeaponThrown : Weapon, IPauseable, IPoolRecycleable
{
    /// <summary>
    /// Selects which checks in Update can detonate the weapon. ExplodeOnContact uses the collision
    /// flag, Timed counts down life, ProximityOnly arms after landing and watches a scene
    /// partition, and ProximityAndTimed runs both the timer and the proximity check.
    /// </summary>
    public enum ThrownWeaponType
    {
        ExplodeOnContact,
        Timed,
        ProximityOnly,
        ProximityAndTimed
    };
    public GameObject hitEffectExplosion;
    public GameObject hitExplosiveSplash;
    /// <summary>
    /// Bit mask of what splash damage may hit, built once in Awake from willHitPlayer,
    /// willHitEnemies and willHitEnvironment, so changing those flags later does not affect it.
    /// </summary>
    private TargetMarker.TargetType targetType;
    public float splashRadius = 2.0f;
    public float splashRadiusOuter = 2.0f;
    /*explosive specific*/
    public float damage = 100f;
    public bool willHitPlayer = true;
    public bool willHitEnemies = true;
    public bool willHitEnvironment = true;
    public bool canBeShot = false;
    /// <summary>
    /// Threshold for Hit: once the accumulated damageInflicted reaches it, the weapon explodes.
    /// With the default 0, any hit from another source detonates it.
    /// </summary>
    public float weaponHealth = 0.0f;
    public float damageInflicted = 0.0f;
    /// <summary>
    /// Fuse length in seconds, copied into life on each reset; Enemy-owned throws are capped at 4
    /// seconds.
    /// </summary>
    public float lifetime = 2f;
    /// <summary>
    /// Countdown consumed by UpdateTimer; only the Timed and ProximityAndTimed types decrement it.
    /// </summary>
    public float life = 2f;
    public float throwspeed = 5f;
    /// <summary>
    /// Delay after landing before a proximity type starts checking distance, copied into
    /// proximityStartUpTimer on each reset.
    /// </summary>
    public float proximityStartUpLifetime = 1.0f;
    public float proximityStartUpTimer = 1.0f;

    /// <summary>
    /// Drop below the throw's start height at which the object is pooled away without exploding;
    /// -20 means 20 units below startPosition.
    /// </summary>
    public float mapFallOutFailsafe = -20.0f;

    /// <summary>
    /// Position within a volley: 0 throws straight at the target, and higher values push the
    /// landing point further sideways and jitter its range.
    /// </summary>
    public int blastIndex = 0;

    private Vector3 throwVelocity;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private bool hasCollided;
    public bool hasExploded;
    public ThrownWeaponType thrownWeaponType = ThrownWeaponType.Timed;
    /// <summary>
    /// Scene partition whose direct children are scanned by the proximity check.
    /// </summary>
    public PartitionID partitionGroup = PartitionID.Enemy;

    private GameObject collideObject;
    public GameObject highlightObject;
    public float proximityDistance = 2.0f;
    public float blinkDelay = 0.25f;
    public float blinkTimer = 0.0f;
    public string audioFirstHitFloor = string.Empty;
    public string audioOnThrow = string.Empty;
    public Vector3 spinVector = new Vector3(60, 0, 0);

    private Rigidbody objRigidBody = null;
    private bool isVisible;
    /// <summary>
    /// True when the rigidbody's detection mode is anything but Discrete; it enables the
    /// velocity-direction check as a second way to set hasCollided.
    /// </summary>
    private bool usesContinuousCollision;
    /// <summary>
    /// Last frame's velocity, which UpdateContinuousCollisionCheck compares against the current
    /// one.
    /// </summary>
    private Vector3 previousMove = new Vector3();

    /// <summary>
    /// Frames since the last reset; collision detection comes back on only after five frames and a
    /// downward velocity.
    /// </summary>
    private int enableCollisionFrameCount;
    /// <summary>
    /// When set, localGravity is added as a force every physics step in place of Unity gravity, and
    /// its y also feeds the launch speed calculation.
    /// </summary>
    public bool useLocalGravity;
    public Vector3 localGravity = Vector3.zero;
    /// <summary>
    /// Passed to attackDamageHandler.UpdateConditions each time a throw launches, then incremented.
    /// </summary>
    protected int shotnum;

    // POOLING INITIALIZATION
    void IPoolRecycleable.PoolObject_Warmup()
    {
    }
    
    public void OnPause(bool doPause)
    {

    }

    /// <summary>
    /// PoolObject_Start also calls this, so it runs on every reuse; clearing isVisible is what
    /// makes the next Update recompute and apply the throw.
    /// </summary>
    protected override void Start()
    {
        // Generic Reset
        ResetRigidBody(true);
        isVisible = false;

        // Enemy and EnemyBoss throws are always made shootable; for other owners the inspector
        // value stands.
        if (canBeShot == false)
            canBeShot = (ownerType == OwnerType.Enemy || ownerType == OwnerType.EnemyBoss);

        if (canBeShot == true)
        {
            // A marker is added only if none exists; PoolObject_OnDestroy removes it again so each
            // reuse starts without one.
            if (gameObject.GetComponent<TargetMarker>() == null)
            {
                TargetMarker marker = gameObject.AddComponent<TargetMarker>();
                if (marker)
                {
                    marker.targetType = TargetMarker.TargetType.Projectile;
                    marker.targetName = "Owner Thrown " + gameObject.name;
                    marker.SetPositioningByRigidBodyCentre();
                }
            }
        }

        // Sound effects
        if (audioOnThrow != string.Empty)
        {
            EventManager.Instance.PostEvent(audioOnThrow, gameObject);
        }
    }

    private void MakeVisisble()
    {
        // Only the renderers of direct children are enabled; the object's own renderer and deeper
        // descendants are left as they are.
        foreach (Transform child in transform)
        {
            if (child.gameObject)
            {
                Renderer cRender = child.gameObject.GetComponent<Renderer>();
                if (cRender)
                    cRender.enabled = true;
            }
        }

        // set highlight to invisible so it can start flashing
        if (highlightObject)
        {
            // The highlight stays hidden until UpdateBlink starts driving it once a proximity type
            // is armed.
            highlightObject.GetComponent<Renderer>().enabled = false;
        }
        isVisible = true;
    }

    /// <summary>
    /// For a non-kinematic body, zeroes linear and angular velocity and disables collision
    /// detection, then restores every per-throw flag and timer.
    /// </summary>
    private void ResetRigidBody(bool activate)
    {
        if (objRigidBody)
        {
            if (!GetComponent<Rigidbody>().isKinematic)
            {
                // Subtracting the velocity from itself sets it to zero.
                objRigidBody.velocity -= objRigidBody.velocity;
                objRigidBody.angularVelocity -= objRigidBody.angularVelocity;

                objRigidBody.detectCollisions = false;
            }
        }

        hasCollided = false;
        collideObject = null;
        hasExploded = false;
        damageInflicted = 0.0f;
        // Example: lifetime 6 on an Enemy owner gives a life of 4, while lifetime 2 stays 2.
        // EnemyBoss and all other owners use lifetime unchanged.
        if (ownerType == OwnerType.Enemy)
            life = Mathf.Min(lifetime, 4.0f);
        else
            life = lifetime;
        proximityStartUpTimer = proximityStartUpLifetime;
        blinkTimer = 0.0f;

        enableCollisionFrameCount = 0;
    }

    protected override void Awake()
    {
        objRigidBody = gameObject.GetComponent<Rigidbody>();
        // The Rigidbody is guaranteed by RequireComponent, so this dereference relies on it.
        usesContinuousCollision = objRigidBody.collisionDetectionMode != CollisionDetectionMode.Discrete;

        targetType = TargetMarker.TargetType.NONE;
        // Each flag ORs in its bit; with all three false the mask stays NONE.
        targetType |= (willHitPlayer ? TargetMarker.TargetType.Player : 0);
        targetType |= (willHitEnemies ? TargetMarker.TargetType.Enemy : 0);
        targetType |= (willHitEnvironment ? TargetMarker.TargetType.Environment : 0);
    }

    /// <summary>
    /// Damage from the weapon's own attackSource is ignored, and other hits add up toward
    /// weaponHealth. Example: with weaponHealth 50, two 30-damage hits explode the weapon on the
    /// second hit.
    /// </summary>
    public void Hit(HitInfo hitinfo)
    {
        if (hitinfo.attackSource != attackSource)
        {
            damageInflicted += hitinfo.GetHitDamage();
            if (damageInflicted >= weaponHealth)
            {
                Explode();
            }
        }
    }

    // For the Object Pool
    public void PoolObject_Start()
    {
        Start();
    }

    // For the Object Pool
    public void PoolObject_OnDestroy()
    {
        // Clears the per-throw state before the object sits in the pool; Start repeats the reset
        // on reuse.
        ResetRigidBody(false);

        if (canBeShot == true)
            Destroy(gameObject.GetComponent<TargetMarker>());
    }

    private void FixedUpdate()
    {
        if (objRigidBody && !hasCollided)
        {
            // The spin stops once a collision or a sharp direction change has been detected.
            objRigidBody.AddRelativeTorque(spinVector);
        }

        if (useLocalGravity)
        {
            // Applied every physics step, and Unity gravity is turned off so only localGravity
            // acts on the body.
            objRigidBody.AddForce(localGravity);
            objRigidBody.useGravity = false;
        }
    }

    protected override void Update()
    {
        // Stops the rest of the frame once the object has been pooled away.
        if (UpdateMapFallOutFailsafe() == true)
            return;

        enableCollisionFrameCount++;
        // The OR-assignment means detection, once on, stays on until the next reset. It turns on
        // only on a frame where the body descends faster than 0.1 units per second.
        if (enableCollisionFrameCount >= 5)
        {
            // delay enabling detect collisions until a few frames after the rigidbody applies velocity
            objRigidBody.detectCollisions |= (objRigidBody.velocity.y < -0.1f);
        }

        // Sets the throw vector once the visisble flag has been reset
        if (!isVisible)
        {
            if (objRigidBody)
            {
                // The current position becomes both the launch point and the reference height for
                // the fall-out failsafe.
                startPosition = transform.position;
                Vector3 targetPos = targetPosition;
                float overrideAngle = 45.0f;

                if (blastIndex > 0)
                {
                    // vary the starting throw angle 
                    overrideAngle = Random.Range(44.9f, 45.1f);

                    // work out the normalised vector from the start position to the target
                    Vector3 launchVec = targetPosition - transform.position;
                    launchVec.Normalize();

                    // work out a crisscross vector from the start vector
                    Vector3 crissCross = Vector3.Cross(launchVec, Vector3.up);
                    Vector3 nrmVec = crissCross.normalized;

                    // multiply it by a scalar to vary thrown position next grenade along
                    nrmVec = nrmVec * blastIndex * Random.Range(0.25f, 1.0f);

                    // adjust target position either side of the main trajectory
                    if (blastIndex % 2 == 0)
                    {
                        // Example: blastIndex 2 (even) shifts the target 0.5 to 2 units to one
                        // side, and blastIndex 3 (odd) shifts it 0.75 to 3 units to the other, so
                        // alternate throws fan out on both sides. A further shift of up to 0.5
                        // units along the launch direction follows.
                        targetPos = targetPos + nrmVec;
                    }
                    else
                    {
                        targetPos = targetPos - nrmVec;
                    }

                    // distance vary the throw to make it natural
                    targetPos = targetPos + (launchVec * Random.Range(-0.5f, 0.5f));
                }

                // Gravity is scaled by 1.5 before the speed calculation, which uses only its
                // magnitude.
                if(useLocalGravity)
                    CalculateLaunchSpeed(overrideAngle, localGravity.y * 1.5f, startPosition, targetPos);
                else
                    CalculateLaunchSpeed(overrideAngle, Physics.gravity.y * 1.5f, startPosition, targetPos);
                // move to start position
                objRigidBody.MovePosition(startPosition);

                // throw rigidbody along vector
                objRigidBody.velocity = throwVelocity;

                // Seeds the direction check with the launch velocity. Left at zero, its normalized
                // form would be zero, and the first dot product of 0 would mark a collision at
                // once.
                previousMove = objRigidBody.velocity;

                if (attackDamageHandler != null)
                {
                    attackDamageHandler.UpdateConditions(shotnum++);
                }
            }

            // Setting isVisible makes the launch block run once per reset and arms the fall-out
            // failsafe.
            MakeVisisble();
        }

        // Any of these checks may call Explode; the hasExploded guard makes later calls in the
        // same frame return immediately.
        UpdateCoverPointSelect();
        UpdateContinuousCollisionCheck();
        UpdateTimer();
        UpdateExplodeOnContact();
        UpdateProximity();
    }

    private bool UpdateCoverPointSelect()
    {
        // While the cover point manager is selecting the next cover point, every live thrown
        // weapon detonates on its next Update.
        if (MonoSingletonAuto<CoverPointManager>.Instance.SelectingNextCoverPoint() == true)
        {
            Explode();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: a life of 2 at 60 frames per second reaches zero after about 120 frames.
    /// </summary>
    private bool UpdateTimer()
    {
        if ((thrownWeaponType == ThrownWeaponType.Timed) || (thrownWeaponType == ThrownWeaponType.ProximityAndTimed))
        {
            life -= Time.deltaTime;
            if (life <= 0)
            {
                Explode();
                return true;
            }
        }
        return false;
    }

    private void UpdateBlink()
    {
        // do basic blink on/off
        if (highlightObject)
        {
            blinkTimer += Time.deltaTime;
            if (blinkTimer > blinkDelay)
            {
                // Example: with blinkDelay 0.25, the timer climbs past 0.25 and is reset to -0.25,
                // and the renderer stays off until the timer is above 0 again. That gives a
                // quarter second on, then a quarter second off.
                blinkTimer = -blinkDelay;
            }
            highlightObject.GetComponent<Renderer>().enabled = (blinkTimer > 0.0f);
        }
    }

    private bool UpdateProximity()
    {
        if ((thrownWeaponType == ThrownWeaponType.ProximityOnly) || (thrownWeaponType == ThrownWeaponType.ProximityAndTimed))
        {
            if (hasCollided)
            {
                // After landing, the weapon waits out the start-up timer, posts the armed sound
                // once when the timer crosses zero, and skips the distance check for that frame.
                if (proximityStartUpTimer > 0.0f)
                {
                    proximityStartUpTimer -= Time.deltaTime;

                    if(proximityStartUpTimer <= 0.0f)
                        EventManager.Instance.PostEvent("Weapons/HandGrenade_ProximityMineArmed", gameObject);

                    return false;
                }
                UpdateBlink();
                // Comparing squared distances avoids square roots; a proximityDistance of 2 gives
                // a threshold of 4.
                float distanceSquared = proximityDistance * proximityDistance;
                Vector3 currentPosition = transform.position;
                Transform enemyPartition = SceneManager.GetPartition(partitionGroup).transform;
                // The first child of the partition within range triggers the explosion, and no
                // further children are checked.
                foreach (Transform enemy in enemyPartition)
                {
                    Vector3 relativePosition = enemy.position - currentPosition;
                    if (relativePosition.sqrMagnitude <= distanceSquared)
                    {
                        Explode();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Example: 0.9 corresponds to about 25.8 degrees, so a bounce that turns the velocity further
    /// than that counts as a collision even if OnCollisionEnter missed it. A body at rest has a
    /// zero normalized velocity, so its dot product of 0 also counts.
    /// </summary>
    private void UpdateContinuousCollisionCheck()
    {
        if (usesContinuousCollision == true)
        {
            Vector3 currentMove = previousMove.normalized;
            Vector3 rawMove = objRigidBody.velocity.normalized;

            previousMove = objRigidBody.velocity;

            if (Vector3.Dot(currentMove, rawMove) < 0.9f)
            {
                hasCollided = true;
            }
        }
    }

    private bool UpdateExplodeOnContact()
    {
        if (thrownWeaponType == ThrownWeaponType.ExplodeOnContact)
        {
            if (hasCollided == true)
            {
                Explode();
                return true;
            }
        }
        return false;
    }

    private bool UpdateMapFallOutFailsafe()
    {
        // Checked only after launch (isVisible), because startPosition is set in the launch step.
        if (isVisible && transform.position.y < (startPosition.y + mapFallOutFailsafe))
        {
            // The object is pooled away without calling Explode, so no damage or effect is
            // spawned.
            SceneManager.ObjectPools.Destroy(gameObject);
            if (audioOnThrow != string.Empty)
            {
                EventManager.Instance.PostEvent(audioOnThrow, EventAction.StopSound, gameObject);
            }
            return true;
        }
        return false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The floor sound plays only on the first contact, and not at all if the direction check
        // already set hasCollided.
        if (hasCollided == false && audioFirstHitFloor != string.Empty)
        {
            EventManager.Instance.PostEvent(audioFirstHitFloor, gameObject);
        }

        hasCollided = true;

        // Layer 9 contacts are remembered so Explode can place the effect at that object's height.
        if (collision.gameObject && collision.gameObject.layer == 9)
        {
            collideObject = collision.gameObject;
        }
    }

    public void ForceExplode()
    {
        Explode();
    }

    private void Explode()
    {
        // Guards against several triggers in one frame and against Hit arriving after detonation.
        if (hasExploded)
            return;

        GameObject explosion = null;
        // The effect spawns at the body's centre of mass, dropped to the y of a recorded layer 9
        // object when there is one.
        Vector3 explodePosition = objRigidBody.worldCenterOfMass;
        hasExploded = true;

        if (hitEffectExplosion)
        {
            if (collideObject)
            {
                explodePosition.y = collideObject.transform.position.y;
            }

            explosion = SceneManager.ObjectPools.Instantiate(hitEffectExplosion, explodePosition, Quaternion.identity, null, false);
            if (explosion)
            {
                SceneManager.AddToPartition(explosion.transform, PartitionID.VFX);
                SplashDamage splashDamage = explosion.GetComponent<SplashDamage>();
                // When the main effect has no SplashDamage, a second pooled object from
                // hitExplosiveSplash is spawned, and that object is the one configured below.
                if ((splashDamage == null) && hitExplosiveSplash)
                {
                    splashDamage = hitExplosiveSplash.GetComponent<SplashDamage>();
                    if (splashDamage != null)
                        splashDamage.ownerType = ownerType;
                    explosion = SceneManager.ObjectPools.Instantiate(hitExplosiveSplash, explodePosition, Quaternion.identity, null, false);
                    if (explosion)
                    {
                        SceneManager.AddToPartition(explosion.transform, PartitionID.VFX);
                    }
                }
            }
        }

        // Whichever object ended up in explosion receives the damage settings. With no
        // hitEffectExplosion nothing is spawned, but the weapon is still pooled away.
        if (explosion)
        {
            SplashDamage splashDamage = explosion.GetComponent<SplashDamage>();

            if (splashDamage)
            {
                splashDamage.SetSplashDamage(damage);
                splashDamage.radius = splashRadius;
                splashDamage.radiusOuter = splashRadiusOuter;
                splashDamage.SetTargetType(targetType);
                splashDamage.attackSource = attackSource;
                splashDamage.ownerType = ownerType;
                splashDamage.attackHandler = attackDamageHandler;

                // ownerWeaponID keeps its existing value when no WeaponDBInstance is set.
                if (WeaponDBInstance != null)
                {
                    splashDamage.ownerWeaponID = WeaponDBInstance.externalID;
                }
            }
        }

        SceneManager.ObjectPools.Destroy(gameObject);

        // Stop the on throw sound
        if (audioOnThrow != string.Empty)
        {
            EventManager.Instance.PostEvent(audioOnThrow, EventAction.StopSound, gameObject);
        }
    }

    public void SetTargetPos(Vector3 targetPos)
    {
        targetPosition = targetPos;
    }

    /// <summary>
    /// Returns false when the sine is zero or the terminus is not positive, leaving throwVelocity
    /// as it was. Update ignores the result and applies throwVelocity either way.
    /// </summary>
    private bool CalculateLaunchSpeed(float launchAngle, float gravity, Vector3 launchPos, Vector3 targetPos)
    {
        float sinLaunchAngle = Mathf.Sin(launchAngle);

        float parameterA = sinLaunchAngle;
        float parameterB = sinLaunchAngle;

        if (parameterB == 0.0f)
        {
            return false;
        }

        // Only the magnitude is used, so the sign of localGravity.y does not matter.
        gravity = Mathf.Abs(gravity);

        // work out height and horizontal distances
        Vector3 heightComponent = targetPos - launchPos;
        float heightDistance = heightComponent.y;
        heightComponent.y = 0.0f;
        float horizontalDistance = heightComponent.magnitude;

        // The two parameters are equal, so this is the sine times (horizontal distance minus
        // height). With a positive sine, a target that rises by at least its horizontal distance
        // cannot be reached.
        float terminus = (-heightDistance * parameterB) + (horizontalDistance * parameterA);
        if (terminus <= 0.0f)
        {
            // cannot hit
            return false;
        }

        terminus = 1.4142135f * Mathf.Sqrt(terminus);
        // Example: gravity 14.7 (9.8 × 1.5), horizontal distance 10, height 0 and sine s give
        // sqrt(14.7)·10/sqrt(s) divided by 1.414·sqrt(10s), which is about 8.57/s before clamping.
        float lowValue = Mathf.Sqrt(gravity) * horizontalDistance * Mathf.Sqrt(1.0f / parameterB);
        float velocity = Mathf.Abs(lowValue / terminus);

        // Speed is bounded to 5 to 15 units per second whatever the distance.
        velocity = Mathf.Clamp(velocity, 5, 15);

        float xVelocity = Mathf.Cos(launchAngle) * velocity;
        float yVelocity = Mathf.Sin(launchAngle) * velocity;

        // The cosine part becomes the vertical component and the sine part scales the horizontal
        // direction. That direction is measured from startPosition, not launchPos, and is zero
        // when the target is directly above or below.
        Vector3 angledVelocity = targetPos - startPosition;
        angledVelocity.y = 0;
        angledVelocity = angledVelocity.normalized * yVelocity;

        throwVelocity.Set(angledVelocity.x, xVelocity, angledVelocity.z);
        return true;
    }
}
