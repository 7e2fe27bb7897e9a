/*
 * Runs an enemy's grenade throw, either by launching its grenade weapon's projectile or by
 * throwing a pooled object taken from its spawn node's interact object. A per-frame timer fires
 * the animator's grenade trigger. The throw animation then raises a THROW_OBJECT event, and
 * OnAnimEvent_AIBrainHandler either releases the held object or fires the projectile. While the
 * object is held, its physics are off and BrainUpdate pins it to the right-hand prop bone. Once
 * the pool reclaims the object, the held-object references are cleared.
 */
using UnityEngine;
using System;

public class AIAction_Grenade : AIAction_Fire
{
    public static int animID_GrenadeTrigger = Animator.StringToHash("GrenadeTrigger");
    public static int animID_TauntPostThrow = Animator.StringToHash("TauntPostThrow");
    public static int animID_GotThrowObject = Animator.StringToHash("GotThrowObject");
    public static int animState_AttackThrow = Animator.StringToHash("Base Layer.Throw");

    /// <summary>
    /// Pooled instance of the spawn node's interact object; it is non-null only while this enemy
    /// holds or has just thrown it.
    /// </summary>
    private GameObject throwObj = null;
    private Transform throwObjTrackTransform = null;
    /// <summary>
    /// These three component references are cached lazily by ThrownObjectSetUpPhysics from
    /// whichever throwObj was current at the time.
    /// </summary>
    private WeaponThrown thrownWeapon;
    private Rigidbody thrownWeaponRB;
    private PoolObject thrownWeaponPool;
    /// <summary>
    /// Once set, this stays true, so OnAnimEvent_AIBrainHandler never falls back to firing the
    /// grenade projectile for this enemy, even after the object has been thrown.
    /// </summary>
    private bool hasInteractObject = false;
    public bool isPVP = false;

    public float throwDelay = 2f;
    /// <summary>
    /// Starts at 1.5 against the default delay of 2, so the first throw needs only about 0.5 s of
    /// accumulated frame time.
    /// </summary>
    private float timerCount = 1.5f;
	
    public override void InitialiseAction()
    {
        base.InitialiseAction();

        enemyController = ownerBrain.GetComponent<EnemyBaseController>();

        InitUnsetAlertResponse(0);

        initialWeaponReload = false;

		// One throw per location unless Message_LocationReached raises the count.
		shootCount = 1;
    }

    bool InAttack()
    {
        // Compares layer 0's full-path state hash, so it is true only while the Throw state itself
        // is playing, not during the transition into it.
        return ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_AttackThrow;
    }


    public override void PostWeaponAdd()
    {
        if (ownerBrain.spawnNode)
        {
            
            var enemyNode = ownerBrain.spawnNode as EnemyBrainSpawn;
            // Takes the interact-object path only when no object is already held.
            if (enemyNode && enemyNode.interactObject != null && throwObj == null)
            {
                hasInteractObject = true;
                if( enemyController.grenadeWeapon != null)
                {
                    // Moves the normal grenade weapon 100 units up and disables its capsule
                    // collider so it stays out of play while the interact object is used.
                    enemyController.grenadeWeapon.position += Vector3.up * 100;
                    var collider = enemyController.grenadeWeapon.GetComponent<CapsuleCollider>();
                    if( collider != null )
                    {
                        collider.enabled = false;
                    }
                }
                if( enemyController.grenadeWeaponProjectile )
                {
                    // Keeps the projectile's clip effectively full, so it is never out of ammo.
                    enemyController.grenadeWeaponProjectile.SetCurrentClipAmmo(99999);
                }

                throwObjTrackTransform = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.transform, "R_Hand_Prop");

                if (throwObjTrackTransform)
                {
                    throwObj = SceneManager.ObjectPools.Instantiate(enemyNode.interactObject, throwObjTrackTransform.position, throwObjTrackTransform.rotation);
                    if (throwObj != null)
                    {
                        ThrownObjectSetUpPhysics(false);

                        ownerBrain.ownerAnim.SetBool(animID_GotThrowObject, true);
                        // The next BrainUpdate snaps it to the hand bone, because
                        // TrackThrownObject moves it whenever thrownWeapon is disabled.
                        throwObj.transform.localPosition = new Vector3(0, 1000, 0); // hide around corner lol

                        var pj = throwObj.GetComponent<WeaponProjectile>();
                        if( pj != null && enemyController.grenadeWeaponProjectile != null)
                        {
                            pj.attackDamageHandler = enemyController.grenadeWeaponProjectile.attackDamageHandler;
                            thrownWeapon.attackDamageHandler = enemyController.grenadeWeaponProjectile.attackDamageHandler;

                            // Reads an optional "projectilehealth=N" token from the damage string.
                            // For example, "dmg=10 projectilehealth=50" is lowercased and split on
                            // spaces, the token "projectilehealth=50" has its first 17 characters
                            // removed, and weaponHealth becomes 50. If the token appears twice,
                            // the later one wins, and int.Parse throws when the text after '=' is
                            // not an integer.
                            string ph = "projectilehealth=";
                            var damageText = enemyController.grenadeWeaponProjectile.attackDamageHandler.damageString;
                            if( damageText.ToLower().Contains(ph) )
                            {
                                var param = damageText.ToLower().Split(' ');
                                foreach( var p in param )
                                {
                                    if (p.Contains(ph))
                                    {
                                        int projectileHealth = int.Parse(p.Substring(ph.Length));
                                        thrownWeapon.weaponHealth = projectileHealth;
                                    }
                                }
                            }
                        }


                    }
                }
            }
        }
    }

    void SetThrowDelay()
    {
        // The delay shrinks as aggression rises: aggression 1 gives 0.5 to 1.25 s, and aggression
        // 0 gives 1.25 to 2 s.
        throwDelay = 0.5f + Mathf.Lerp(0.75f, 0, aggression) + UnityEngine.Random.Range(0, 0.75f);
    }

	protected override void InitialiseOnAggression(float normalisedAggression)
	{
        // we need to have the real aggression number, so get it again
        aggression = enemyController.aggression;
        // With aggression clamped to 0.1, the delay is 0.5 + 0.45 plus a random 0 to 0.5, so 0.95
        // to 1.45 s; at aggression 1 it is 0.5 to 1.0 s.
        aggression = Mathf.Clamp(aggression, 0.1f, 1f);

        aggInitialFireDelay = 0.5f + Mathf.Lerp(0.5f, 0, aggression) + UnityEngine.Random.Range(0, 0.5f);
	}

    public override void LateInit()
    {
        if (forceFace)
        {
            var player = EnemyManager.GetMainPlayer();
            float dotResult = 0;
            if (player)
            {
                ownerBrain.ownerChar.RotateTowardsDest(1f, player.transform.position, out dotResult);
            }
        }

        enemyController.canUseGrenades = true;

        // Sets the post-throw taunt flag with a 95% chance.
        if( UnityEngine.Random.Range(0f, 1f) < 0.95f )
            ownerBrain.ownerAnim.SetBool(animID_TauntPostThrow, true);
       }

    public override string ActionName()
    {
        return "AIAction_Grenade";
    }

    public override string ActionTokenName()
    {
        return "grenade";
    }

    protected override int GetFireWeight()
    {
        return (int)ActionWeights.FIRE;
    }

	public override void Message_LocationReached(bool lastNode)
	{
        if (isPVP)
        {
            // In PVP the throw count is made effectively unlimited; otherwise at least one throw
            // is guaranteed at each reached location.
            shootCount = 99999;
        } else
        {
            if (shootCount <= 0)
            {
                shootCount = 1;
            }
        }
    }

    bool ShouldThrowGrenade()
    {
        // Returns true only on the single frame when timerCount crosses throwDelay. After that the
        // timer stops advancing until ResetThrowTimer or BrainAwakeUpdate sets it back to 0.
        if (shotsFired < shootCount)
        {
            if (timerCount < throwDelay)
            {
                timerCount += Time.deltaTime;
                return (timerCount > throwDelay);
            }
        }
        return false;
    }

    public void ResetThrowTimer()
    {
        timerCount = 0f;
    }

	public override void BrainAwakeUpdate()
	{
        if( ShouldThrowGrenade() )
        {
            ownerBrain.ownerAnim.SetTrigger(animID_GrenadeTrigger);
            // Restarts the countdown straight away, so the next throw waits a full throwDelay even
            // before the animation event arrives.
            timerCount = 0f;
        }


        // just in case... sometimes he uses grenades immediately due to the weapons firing during the throw animation
        if (InAttack())
        {
            ownerBrain.ActivateFireWarning();
        }
	}

    public override void BrainUpdate()
    {
        TrackThrownObject();
    }

    void ThrowObject()
    {
        // Refills the PVP projectile clip so later throws still have ammo.
        if(isPVP && enemyController.grenadeWeaponProjectile)
        {
            enemyController.grenadeWeaponProjectile.SetCurrentClipAmmo(99999);
        }

        ResetThrowTimer();
        if (throwObj == null) return;
        // Turning physics on also enables WeaponThrown, which stops TrackThrownObject from pinning
        // the object to the hand, so it flies free.
        ThrownObjectSetUpPhysics(true);
    }

    void ThrownObjectSetUpPhysics(bool bTurnOn)
    {
        // Precondition: throwObj is non-null. When bTurnOn is false the object is held kinematic
        // with no gravity and WeaponThrown is disabled; when true, all three are reversed.
        if (thrownWeapon == null)
        {
            thrownWeapon = throwObj.GetComponent<WeaponThrown>();
        }
        if (thrownWeaponRB == null)
        {
            thrownWeaponRB = throwObj.GetComponent<Rigidbody>();
        }
        if(thrownWeaponPool == null )
        {
            thrownWeaponPool = throwObj.GetComponent<PoolObject>();
        }
        
        thrownWeapon.enabled = bTurnOn;
        thrownWeaponRB.isKinematic = !bTurnOn;
        thrownWeaponRB.useGravity = bTurnOn;

    }

    void TrackThrownObject()
    {
        if (throwObj != null && throwObjTrackTransform != null)
        {
            // A disabled WeaponThrown means the object is still in the hand.
            if( !thrownWeapon.enabled)
            {
                throwObj.transform.position = throwObjTrackTransform.position;
                throwObj.transform.rotation = throwObjTrackTransform.rotation;

                if (ownerBrain.isDead())
                {
                    // If the owner dies while still holding the object, it explodes in place.
                    thrownWeapon.ForceExplode();
                }
            }

        }

        if (thrownWeaponPool != null)
        {
            // IsAvailable means the pool has reclaimed the object. Clearing the references here
            // lets PostWeaponAdd pick up a fresh one and tells the animator the hand is empty.
            if (thrownWeaponPool.IsAvailable && throwObj != null)
            {
                this.throwObj = null;
                this.throwObjTrackTransform = null;
                this.thrownWeaponPool = null;

                ownerBrain.ownerAnim.SetBool(animID_GotThrowObject, false);
            }
        }
    }

    public override void OnAnimEvent_AIBrainHandler(int i)
    {
        switch (i)
        {
            case (int)AIBrainManager.AnimEvent.THROW_OBJECT:
                if (throwObj != null)
                {
                    ThrowObject();
                } else
                {

                    // Fallback throw for enemies without an interact object. It fires one
                    // projectile at the brain's fire position, refills the clip to 100, counts the
                    // shot against shootCount and restarts the timer.
                    if (enemyController.grenadeWeapon != null && enemyController.grenadeWeaponProjectile != null && !hasInteractObject )
                    {
                        var target = AIBrainManager.vPlayerPos_Base + UnityEngine.Random.onUnitSphere;
                        enemyController.grenadeWeaponProjectile.FireSingle(ownerBrain.vFireAtPos);
                        enemyController.grenadeWeaponProjectile.SetCurrentClipAmmo(100);
                        shotsFired++;
                        ResetThrowTimer();
                    }
                }
                break;
            default:
                break;
        }
    }
}
