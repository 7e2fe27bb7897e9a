/*
 * Drives an enemy character's burst fire, aiming, targeting and removal on top of CharController.
 * Each Update acquires the main player as target and kills the enemy if its spawn platform is
 * deactivated. It also runs the removal check that notifies the spawn node and tears down weapons,
 * props and brain. UpdateAimFire loops through wait, burst, wait: aimDelay counts down, a burst
 * adds shots to shotsToFire, UpdateFireDeterminisitic fires each time fireDelay runs out, and
 * weapon 0's fire event subtracts the shots actually fired. Instances can be pooled, so
 * PoolObject_Start resets age for reuse.
 */
using UnityEngine;


public class EnemyBaseController : CharController, IItem, IPoolRecycleable
{	
	public bool canUseGrenades;
    public float aggression { get; set; }
    public float accuracy { get; set; }       // 0 % to 100 %
	protected GameObject target;
	protected Vector3 aimAtPosition ;
	protected float aimDelay;

	/// <summary>
	/// Aim pitch and left/right angles at the start and end of a burst; UpdateFireAimDirection
	/// interpolates between them over burstTotalTime using burstTime.
	/// </summary>
	protected float burstStartPitch, burstEndPitch;
	protected float burstStartRot, burstEndRot;
	protected float burstTotalTime;
	protected float burstTime;
	
	/// <summary>
	/// Shots left in the current burst. StartFireDeterminisitic raises it, WeaponFiredCallback
	/// lowers it when weapon 0 fires, and StopFireDeterminisitic sets it to zero. Zero or below
	/// means the burst is finished.
	/// </summary>
	public int shotsToFire;
	protected bool isFemale;

	/// <summary>
	/// Animator parameter hashes are computed once for all instances, so the per-frame SetFloat
	/// calls avoid string lookups.
	/// </summary>
	protected static int deadID = Animator.StringToHash("Dead");
	protected static int deathID = Animator.StringToHash("Death");
	private static int aimPitchID 	= Animator.StringToHash("AimPitch");
	private static int aimLRID 		= Animator.StringToHash("AimLR");

	
	public void SetFemale()
	{
		isFemale = true;
	}

	protected float fadeOutTime;

	public	Transform	grenadeWeapon; 
	public	bool		grenadeWeaponIsThrown;
	public	string		damageReceiveString;

	public 	WeaponProjectile		grenadeWeaponProjectile { get; set; }
	
	protected float fireDelay;
	protected	EnemyBaseSpawn		enemySpawnNode;
	
	public EnemyBaseController()
	: base()
	{
		// Defaults are aggression 0.5, which gives 0.2 s between bursts and 3 to 6 shots a burst,
		// and accuracy 50.
		aggression = 0.5f;
		accuracy = 50;
	}
	
	void IPoolRecycleable.PoolObject_Warmup()
	{
	}

	public void PoolObject_Start()
	{
	    // Pooled enemies are reused, so the age timer advanced in Update must restart on each
	    // spawn.
	    age = 0;
	}

    public virtual void PoolObject_OnDestroy()
    { 
    }

	private void OnDestroy()
	{
		target = null;
		grenadeWeaponProjectile = null;
		grenadeWeapon = null;
	}
	
	//----------------------------------------------------------------------------
	public override bool IsDead()
	{
		// Without a health component the enemy never counts as dead.
		if(healthComponent)
		{
			return healthComponent.IsDead ();
		}
		return false;
	}
	
	//----------------------------------------------------------------------------
	public override bool CanBeHit(bool Explosion)
	{
		// The Explosion flag does not change the result. An enemy can be hit only while its health
		// component exists, reports it was recently alive, and is not dead.
		if(healthComponent && healthComponent.WasRecentlyAlive() && (!IsDead()) )
			return true;
		
		return false;
	}
	
	public override bool IsFemale()
	{
		return isFemale;
	}
	
	public override void SetSpawnNode(CharBaseSpawn spawn)
	{
		// The cast yields null when the node is not an EnemyBaseSpawn, and UpdateRemovalCheck then
		// skips the spawn notification.
		enemySpawnNode = spawn as EnemyBaseSpawn;
		base.SetSpawnNode(spawn);
	}
	
	
    public bool CanUseGrenades()
    {
        return canUseGrenades;
    }

    public virtual void SetupSecondaryWeapon( EnemyCard enemyCard )
    {
    }

    public virtual void PostWeaponSetup()
    {
        // Only weapon 0 reports shots back to shotsToFire. Each call adds another subscription, so
        // this should run once per weapon setup.
        if ( weaponProjectile != null && 
            weaponProjectile[0] != null )
        {
            weaponProjectile[0].onFireEvent += WeaponFiredCallback;
        }
    }

    public void SetAnimOverride( EnemyManager.AnimOverride animOverride )
    {
        // Only MeleeTwoHanded swaps the controller, and only when the Animator already has one;
        // any other value leaves the animator untouched.
        Animator anim = this.gameObject.GetComponent<Animator>();
        if ( anim != null && 
             anim.runtimeAnimatorController != null )
        {
            switch ( animOverride )
            {
                case EnemyManager.AnimOverride.MeleeTwoHanded:
                   anim.runtimeAnimatorController = AIBrainManager.Instance.aiAnimControllers[ "ENEMY_MELEE_2HANDED" ]; 
                   break;
            }
        }
    }

	public override void GetScore(HitInfo hitInfo)
	{
		// Enemies of this type give no score reward; a civilian only adds the Civilian bonus flag.
		hitInfo.scoreReward = 0;
		hitInfo.hitBonus = HitBonus.None;
		
		if ( aiBrain != null &&
			aiBrain.isCivilian() )
		{
			hitInfo.hitBonus |= HitBonus.Civilian;
		}
	}

    //=====================================================================
    // Unity callbacks
    //=====================================================================
    protected override void Start()
    {
        base.Start();
        // The main player becomes the target if one exists; Update keeps retrying while target is
        // null.
        if (EnemyManager.GetMainPlayer())
        {
            target = EnemyManager.GetMainPlayer().gameObject;
        }

        // An object whose name contains CIV gets no target marker and a green glow instead of red.
        if (!this.name.Contains("CIV"))
        {
            // add the target marker
            TargetMarker marker = TargetMarker.AddTargetMarker(this);
            if (marker)
            {
                marker.targetName = "Owner EnemyBase " + name;
                marker.targetType = TargetMarker.TargetType.Enemy;
            }
            this.SetGlowColour(Color.red);
        }
        else
        {
            // Civilian colour
            this.SetGlowColour(new Color(0.3f, 0.6f, 0.3f, 1.0f));
        }
    }

    public float age;

    protected override void Update()
    {
        age += Time.deltaTime;
        // is the platform we are standing on active?
        if ( spawnNode && spawnNode.gameObject.activeInHierarchy == false && !this.IsDead() )
        {
            // When the spawn node is deactivated, a living enemy is killed with a 99999 explosion
            // hit flagged noXP. The hit goes through the normal Hit path, so death handling still
            // runs.
            HitInfo hitInfo = new HitInfo();
            hitInfo.SetDamage( 99999 );
            hitInfo.damageType = HitInfo.DamageType.Explosion;
            hitInfo.noXP = true;
            Hit( hitInfo );
        }

        // Re-acquires the player on every frame until one exists, which covers enemies that start
        // before the player.
        if ( target == null )
        {
            if ( EnemyManager.GetMainPlayer() )
                target = EnemyManager.GetMainPlayer().gameObject;
        }

        // The removal check runs before base.Update; DestroyEnemyAndWeapons inside it returns the
        // object to its pool or destroys it.
        UpdateRemovalCheck();
        base.Update();
    }
	
	private void UpdateRemovalCheck()
	{
		if(IsFlaggedForRemoval())
		{
			// Get rid of the dude
			if ( specialTarget )
			{
				// the target dude died
				MissionManager.ClearScoreMultiplier();
                Fabric.EventManager.Instance.PostEvent("Hud/Kill_Multiplier_Lost", this.gameObject);
            }


			// The spawn node is told first, so it clears its references and restarts its respawn
			// timer before the enemy is torn down.
			if(this.enemySpawnNode)
			{
				enemySpawnNode.OnSpawnedEnemyDestroyed();
			}
			
			// The flag is cleared before teardown, so a pooled instance does not start its next
			// life already flagged.
			ClearFlaggedForRemoval();
			DestroyEnemyAndWeapons();
		}
	}

    protected virtual void FixedUpdate()
    {
	

        
    }

    protected void WeaponFiredCallback(int numberShotsFired)
    {
        // Subscribed to weapon 0's fire event in PostWeaponSetup. This is the only place shots are
        // taken off the burst, since UpdateFireDeterminisitic never decrements shotsToFire itself.
        shotsToFire -= numberShotsFired;
    }
	
    //=====================================================================
    // Non-unity
    //=====================================================================
    public virtual void UpdateAimFire(Vector3? vForceTargetPos)
    {	
	    // Fires any pending shots first, then advances the burst cycle. Trace with aggression 0.5:
	    // aimDelay counts down in fixed steps, and once it drops below 0 StartFireDeterminisitic
	    // adds shots. While shots remain, both branches are skipped. When shotsToFire reaches 0,
	    // aimDelay becomes Lerp(0.3, 0.1, 0.5) = 0.2 s and the weapons are stopped, so the next
	    // burst starts about 0.2 s later.
	    UpdateFireDeterminisitic(vForceTargetPos);

        if( aimDelay >= 0 )
        {
            // we are first counting down a delay for the enemy to wait before firing the first burst
            aimDelay -= Time.fixedDeltaTime;
            if( aimDelay < 0 )
            {
                StartFireDeterminisitic();
            }
        }
	    else if( FinishedFireDeterministic() )
	    {
	        // we are waiting a delay for the enemy to wait before firing next burst
	        // set a delay between bursts (shorten this if enemy aggression is up)
            aimDelay = Mathf.Lerp( 0.3f, 0.1f, aggression );
	    }
	    
	    // Runs on every call while no shots remain, including through the whole wait, so the
	    // weapons stay stopped between bursts.
	    if( FinishedFireDeterministic() )
	    {
	        StopFireDeterminisitic();
	    }
    }

    public void ReloadWeaponsForcedInstant()
    {
        // Unlike ReloadWeapons, this leaves aimDelay unchanged.
        for (int weaponIndex = 0; weaponIndex < weaponProjectile.Length; weaponIndex++)
        {
            if (weaponProjectile[weaponIndex] != null)
            {
                weaponProjectile[weaponIndex].ForceFullReload();
            }
        }
    }

    public void ReloadWeapons(float initialAimDelay = 0.0f)
	{
        for (int weaponIndex = 0; weaponIndex < weaponProjectile.Length; weaponIndex++)
        {
            if (weaponProjectile[weaponIndex] != null)
            {
                weaponProjectile[weaponIndex].Reload(0.0f);
            }
        }

	    // With the default 0, UpdateAimFire starts a burst on its next call, because 0 passes the
	    // >= 0 check and drops below 0 after one step.
	    aimDelay = initialAimDelay;
	}
	
	//----------------------------------------------------------------------------
	protected void DoUntargettedBurstFire(int shots) 
	{
		DoFire(shots, null);
	}
	
	//----------------------------------------------------------------------------
	protected void UpdateFireAimDirection(bool doAimLR)
	{
        // Interpolates the aim from the burst's start angles to its end angles by elapsed burst
        // time, clamped to [0, burstTotalTime]. A zero burstTotalTime skips the block, so it is
        // never divided by. Example: start pitch 10, end pitch 20, total 2 s and burstTime 0.5
        // give (20*0.5 + 10*1.5)/2 = 12.5.
        if (target != null && weaponProjectile[0] != null && burstTotalTime > 0)
		{
			float t = burstTime;
			if(t <= 0) 
			{
				t = 0;
			}
			else if(t > burstTotalTime)
			{
				t = burstTotalTime;
			}
			
			float pitch = ((burstEndPitch * t) + (burstStartPitch * (burstTotalTime - t))) / burstTotalTime;
			anim.SetFloat(aimPitchID, pitch);
		
			if(doAimLR)
			{
				float lr = ((burstEndRot * t) + (burstStartRot * (burstTotalTime - t))) / burstTotalTime;
				// The left/right value is written to the animator negated.
				anim.SetFloat(aimLRID, -lr);
			}
		}
		
	}
	
    public virtual int GetNumBurstShots()
	{
		// Only a positive burstCountAI overrides the random count. Otherwise the int Random.Range
		// excludes its max: aggression 0.5 gives Range(2, 6) = 2..5, plus 1 = 3..6 shots, and
		// aggression 0 gives Range(0, 1) = 0, plus 1 = 1 shot. Max keeps the count at least 1.
		if ( burstCountAI > 0 )
			return burstCountAI;

	    return Mathf.Max( 
                            Random.Range(
                                (int)( aggression * 5.0f ),          // min
                                (int)( aggression * 10.0f ) + 1 ) + 1,   // max
                            1 );
	}

    //=====================================================================
    // Determinstic fire-control functions
    //=====================================================================
    public int burstCountAI = -1;		// [0...-] = override burst count from EDITOR

    public virtual void StartFireDeterminisitic()
	{
        // Adds to shotsToFire rather than replacing it, so shots left from an unfinished burst
        // carry over.
        shotsToFire += GetNumBurstShots();

        SetFireDelay();	// set for first shot
	}

    public void StartFireDeterminisitic(float startFireDelay, int burstCount = -1)
    {
        // Sets the first-shot delay only when weapon 0 exists. A positive burstCount replaces the
        // shot count; otherwise a random burst is added, as in the parameterless overload.
        if (weaponProjectile[0])
        {
            fireDelay = startFireDelay;
        }

        if (burstCount > 0)
            shotsToFire = burstCount;
        else
            shotsToFire += GetNumBurstShots();
    }

    public void SetForcedFireDelay(int weaponIndex = 0, float delay = 0.0f)
    {
        if (weaponProjectile[0])
        {
            fireDelay = delay;
        }
    }

    protected virtual void SetFireDelay(int weaponIndex = 0)
	{
        if ( weaponProjectile[0] )
        {
		    // Scales the weapon's shot interval by a random factor. At 10 bullets per second the
		    // delay lies between 0.1 s and 0.125 s. The delay is always based on weapon 0.
		    fireDelay = Random.Range(1, 1.25f) / weaponProjectile[0].WeaponDBInstance.bulletsPerSecond; 
        }
        else
        {
            fireDelay = 0;
        }
	}

    public virtual void StopFireDeterminisitic()
    {
        // Stops every weapon and zeroes shotsToFire, so FinishedFireDeterministic treats the burst
        // as over.
        if (weaponProjectile != null)
        {
            for (int weaponIndex = 0; weaponIndex < weaponProjectile.Length; weaponIndex++)
            {
                if (weaponProjectile[weaponIndex])
                {
                    weaponProjectile[weaponIndex].StopFire();
                    weaponProjectile[weaponIndex].EnemyFireReallyEnd();
                }

            }
        }

        shotsToFire = 0;
    }
	
    protected bool FinishedFireDeterministic()
    {
	    return shotsToFire <= 0;
    }
	
    public virtual void UpdateFireDeterminisitic(Vector3? vForceTargetPos)
	{
        if (weaponProjectile == null)
        {
            return;
        }

        // fireDelay counts down only while shots are pending; the 0.001 tolerance lets a delay
        // that has reached roughly zero fire on this frame.
        if (shotsToFire > 0)
		{
		    fireDelay -= Time.deltaTime;
            if (fireDelay > 0.001f)
                return;

		    bool fired = false;
            // Every weapon that can fire takes a shot at the same moment. A shot happens only when
            // the target carries a CharController, and it aims at vForceTargetPos when one is
            // given, otherwise at the target's head.
            for( int weaponIndex = 0; weaponIndex < weaponProjectile.Length; weaponIndex++)
            {
                if (weaponProjectile[weaponIndex] && weaponProjectile[weaponIndex].CanFire())
                {
                    if (target)
                    {
                        CharController charCon = target.gameObject.GetComponent<CharController>();
                        if ( charCon )
                        {
                            Vector3 firePosition = Vector3.zero;
                            if( vForceTargetPos.HasValue == true )
                            {
                                firePosition = vForceTargetPos.Value;
                            }
                            else
                            {
                                firePosition = charCon.GetHeadPos();
                            }
							
                            // enemies will miss a certain percentage of the time
                            if ( EnemyManager.Instance.TimeToHitPlayer( accuracy ) )
                            {
                                // TimeToHitPlayer decides from accuracy which branch this shot
                                // takes; FireSingleForceMiss receives false on this hit branch and
                                // true on the miss branch.
                                fired = weaponProjectile[weaponIndex].FireSingleForceMiss( firePosition, false );
                            }
                            else
                            {
                                // Miss enemy
                                // better score more accurately, 25 = max missing radius of action scene
                                float missFactor = accuracy >= 1.0f ? ((100.0f / accuracy) - 1.0f) * 0.25f : 25.0f;
                                // The miss offset grows as accuracy falls: accuracy 50 gives
                                // ((100/50) - 1) * 0.25 = 0.25, accuracy 20 gives 1.0, and
                                // accuracy below 1 uses 25. The vertical offset is always at least
                                // 0.1 upward, so misses land above the aim point.
                                firePosition += new Vector3( Random.Range(-missFactor, missFactor), Random.Range(0.1f,missFactor+0.1f), Random.Range(-missFactor, missFactor) );
                                fired = weaponProjectile[weaponIndex].FireSingleForceMiss( firePosition, true );
                            }

                            // Remembers the last aim point, whether the shot hits or misses.
                            aimAtPosition = firePosition;
                        }
                    }

                    // Reset after each weapon that could fire, even without a target, so
                    // untargeted turns still wait a full interval.
                    SetFireDelay(weaponIndex);	// new shot delay
                }
            }

            // WeaponFiredCallback lowers shotsToFire during the fire calls above, so this catches
            // the shot that ended the burst and tells each weapon the enemy's firing is over.
            if (fired && shotsToFire <= 0)
            {
                for (int weaponIndex = 0; weaponIndex < weaponProjectile.Length; weaponIndex++)
                {
                    if (weaponProjectile[weaponIndex])
                    {
                        weaponProjectile[weaponIndex].EnemyFireReallyEnd();
                    }
                }
            }
		}

	}

    public void DestroyItem()
    {
        
    }

	public void SignalActionSceneOnDeath()
	{
		// A civilian's death never reports completion; other deaths report it only when the
		// spawner was set in its Awake to report each kill.
		if( aiBrain != null && aiBrain.isCivilian() )
		{
			return;
		}
		
		if( spawnNode )
		{
			EnemyBaseSpawn spawner = spawnNode as EnemyBaseSpawn;
			if( spawner && spawner.GetSendCompletionForEachKill())
			{
				ActionElement.OnElementComplete( spawnNode.gameObject );
			}
		}
	}

	protected bool FaceTarget(float t)
	{
		if(target)
		{
			// t is clamped only from above; a value up to 1 turns that fraction of the remaining
			// yaw.
			if(t > 1) 
			{
				t = 1;
			}
			
			Vector3 face = target.transform.position - transform.position;			
			float a2 = Mathf.Atan2(face.x, face.z) * Mathf.Rad2Deg;
			float a1 = a2 - transform.eulerAngles.y;
			// Wraps the yaw difference into [-180, 180] so the enemy turns the short way. Example:
			// a target heading of -170 against a current eulerAngles.y of 170 gives -340, which
			// wraps to 20, a 20 degree turn at t = 1.
			if (a1 > 180)
			{
				a1 -= 360;
			}
			else if (a1 < -180)
			{
				a1 += 360;
			}
			transform.Rotate(0, a1 * t, 0);
			return true;
		}
		return false;
	}
	
    public void SetRender( bool b )
    {
        // hide all the renderers - this is to make sure the enemy can still be killed
        // but has no visual representation
        Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            if (rend.name.Contains("Default_Body")) // allow the defualt body mesh to be visbile
                continue;
            rend.enabled = b;
        }

        if (this.weapon != null)
        {
            for( int j = 0 ; j < this.weapon.Length; ++j )
            {
                // Weapon renderers are all toggled, with no Default_Body exception.
                if( this.weapon[ j ] != null )
                {
                    renderers = this.weapon[ j ].GetComponentsInChildren<Renderer>();
                    foreach (Renderer rend in renderers)
                    {
                        rend.enabled = b;
                    }
                }
            }
        }

        // if false, remove the health bar
        if ( healthComponent && b == false )
        {
            // The health bar is cleared only when hiding; showing the enemy again does not restore
            // it here.
            healthComponent.ClearHealthBar();
        }
    }

    /// <summary>
    /// Hooks for subclasses; the base versions return their input unchanged.
    /// </summary>
    public virtual int CheckForWeaponOverride(int weaponID)
    {
        return weaponID;
    }

     public virtual int GetSecondaryWeaponID(int secondaryWeaponID)
     {
         return secondaryWeaponID;
     }

    public void DestroyGrenadeWeapon()
    {
        if( this.grenadeWeapon != null )
        {
            GameObject.Destroy( this.grenadeWeapon.gameObject );
            // Both references are nulled after the destroy, so later calls do nothing.
            this.grenadeWeapon = null;
            this.grenadeWeaponProjectile = null;
        }
    }

    private void DestroyBrain()
    {
        if (this.aiBrain)
        {
            GameObject.Destroy(this.aiBrain);
        }
    }

	public void DestroyEnemyAndWeapons()
	{
		Animator anim = GetComponent<Animator>();
		if(anim)
		{
			// intermittent crash with deleted mesh here
			// notes say to use InterruptMatchTarget
			anim.InterruptMatchTarget(false);
		}
		
		// Teardown order: interrupt animator target matching, destroy weapons, grenade, props and
		// brain, remove HUD icons, then move the body away and release it.
		DestroyWeapon();
		DestroyGrenadeWeapon();
		DestroyProps();
        DestroyBrain();

        if ( this.healthComponent != null )
        {
            healthComponent.DestroyHudIcons();
        }
		
		// Move the enemy away temporarily until it can be destroyed next frame.
		// This is because booby traps are coded to treat a cleared bone as an
		// exploding object. This means that the enemy's health component
		// sends a kill message to its owner and crashes the game.
		// Let managers decide when to kill something, not the other way round.
		this.transform.position = new Vector3(-10000, -10000, -10000);
		// When the pool does not take the object (returns false), it is destroyed directly.
		if (!SceneManager.ObjectPools.Destroy( this.gameObject ) )
		{
		    GameObject.Destroy( this.gameObject );
		}
		// The enemy manager is told of the death in both cases.
		EnemyManager.EnemyHasDied();
	}
	
	
}
