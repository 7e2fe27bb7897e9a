using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Projectile : MonoBehaviour, IPauseable, IPoolRecycleable
{
	public float					speed = 1.0f;
	public float					lifetime = 5.0f;
	public float					gravity = 0;
	public bool						raycast = true;
	public int						blastIndex;
	public float					postDeathLifetime = 0.5f;
	public bool						canBeShot = false;
	public float					accelerateTime = 0;
	private float					currentAcceleration = 1.0f;
	public List<GameObject>	        turnOffOnImpact = new List<GameObject>();
	public string					audioFlight = string.Empty;
	public GameObject				hitEffectPlayer;	
	public GameObject				hitEffectEnvironment;
	public GameObject				hitEffectCar;
	public GameObject				hitEffectDeath;
	public GameObject				hitExplosiveSplash;
	public GameObject				hitEffectPlayerNoDamage;	// an impact that hit an enemy but without damaging

	private bool					playerFirstFrame = false;

	void IPoolRecycleable.PoolObject_Warmup()
	{
	}

	void Awake()
	{
	}

	public Weapon.OwnerType			ownerType = Weapon.OwnerType.PlayerHuman;
	public Weapon.AttackSource 		attackSource = Weapon.AttackSource.Player_Primary;

	public WeaponDatabase.AmmoType	projectileType = WeaponDatabase.AmmoType.Normal;
	public int						ownerTypeMask;				// Uses OwnerTypeAllowanceFlags - gives us an extra way to decide whether the weapon is allowed to damage something

	public DamageHandler 			attackDamageHandler { get; set; } 	// Inherited
	public int						weaponSkillIndex;

	protected Vector3               previousPosition = Vector3.zero;

	//! Health can be added to a projectile, to make it able to knock projectiles down
	public float					weaponHealth;
	public float					damageInflicted = 0;

	//! Homing missiles - make projectiles do a homing run
	public bool						dramaticHoming = false;
	private float					homingTime = 0;
	public float					homingTurnOffTime = 1.0f;				// Time before homing kicks in
	public float					homingTurnRate = 90;					// Degrees per second
	public float					forcMissChance = 0.0f;					// If its >0, then missile will miss due to force
	private static float			launchAngle=0.0f;
	[HideInInspector]
	public int						raycastHitLayers = -1;
	[HideInInspector]
	public int						raycastBlockLayers = ~(1 << 18);

	// Determined from the weapon datablock
	private float 					deathTimeOut = 0.0f;						// when live, it will be 0, when dead it will be the amount of time it's been dead
	private float					life;
	private int						weaponStatIndex;
	private WeaponDatabase.WeaponInstance	weaponDBInstance;	// To replace weapon stat index
	private int 					weaponCardID;

	public int WeaponStatIndex { get { return weaponStatIndex; } }

	public WeaponDatabase.WeaponInstance WeaponDBInstance
    {	get	{ return weaponDBInstance;}	}

	public int WeaponCardID
    {	get	{ return weaponCardID;}	}

	protected virtual void Start()
	{
		previousPosition = transform.position;

		life = lifetime;
		deathTimeOut = 0.0f;

		if (ownerType == Weapon.OwnerType.PlayerHuman)
		{
			playerFirstFrame = true;		
		}

		if (canBeShot && gameObject.GetComponent<TargetMarker>() == null)
		{
			TargetMarker marker = gameObject.AddComponent<TargetMarker>();
			if (marker)
			{
				marker.targetType = TargetMarker.TargetType.Projectile;
				marker.targetName = "Owner Projectile " + name;
			}
		}

		currentAcceleration = (accelerateTime>0)?0:1.0f;	// If acceleration is set, then it will start slowly

		// Make sure that the objects are enabled, if they were flagged to turn off upon impact. Just to make sure.
		foreach (GameObject a in turnOffOnImpact)
		{	// Render parts
			foreach (MeshRenderer mre in a.GetComponentsInChildren<MeshRenderer>())
			{	// Disable beam
				mre.enabled = true;
			}
		}

		SetupHomingMissiles();
	}

	private void SetupHomingMissiles()
	{
		if (dramaticHoming)
		{	// Dramatic projectiles launch up and to the side
			launchAngle = launchAngle + Random.Range(45.0f,270.0f);
			float launchAngleRadians = (launchAngle%360) * Mathf.Deg2Rad;
			Vector3 localOffset = new Vector3(Mathf.Cos(launchAngleRadians), Mathf.Sin(launchAngleRadians), -3);
			localOffset.y = -Mathf.Abs(localOffset.y);
			localOffset = transform.TransformDirection(localOffset);

			Vector3	point = transform.position - localOffset;
			transform.LookAt(point);
			Debug.DrawLine(transform.position, point,Color.white);
		}

		homingTime = 0.0f;
	}

	public void SetupDamageHandler(DamageHandler newDamageHandler)
	{
		attackDamageHandler = newDamageHandler;

		// Hack here. Parse the string and figure out the projectile health
		string parseString = "projectilehealth=";
		if (attackDamageHandler != null && attackDamageHandler.damageString.ToLower().Contains(parseString))
		{
			string[] tokens = attackDamageHandler.damageString.ToLower().Split(' ');
			foreach (string token in tokens)
			{
				if (token.Contains(parseString))
				{
					int parsedHealth = int.Parse(token.Substring(parseString.Length));
					weaponHealth = parsedHealth;
					damageInflicted = 0;
				}
			}
		}
	}

	public void PoolObject_Start()
    {
        this.Start();
    }

    public void PoolObject_OnDestroy()
    {
        MonoSingletonAuto<ProjectileManager>.Instance.RemoveProjectile(this);
    }

	//------------------------------------------------------------------------------
	public void OnPause(bool doPause)
	{	// Disable this script
		this.enabled = !doPause;
	}

	//-----------------------------------------------------------------------
	public void AssignWeaponDBStats(WeaponProjectile weapon)
	{
		life = weapon.GetBulletLifetime();
		lifetime = life;
		speed = weapon.GetBulletSpeed();
		projectileType = weapon.GetProjectileType();
	}

	//-----------------------------------------------------------------------
	public static WeaponDatabase.AmmoType ProjectileFromFloat(float fProjectileTypeFloat)
	{	// Wouldn't need to exist to call PPR functions that take floats - but there's commonality in the code, and this
		// means I can pass an var float and not have to cast it.
		return (WeaponDatabase.AmmoType)((int)fProjectileTypeFloat);
	}
	
	//---------------------------------------------------------------------------------------------
	private bool PreProcessHits(ref RaycastHit[] hits)
	{
		bool handledArmor = false;
		List<RaycastHit> eliminatedHits = new List<RaycastHit>();

		CharController character = null;
		int currentBestHit = -1;
		int characterSelectWeight = -1;
		int index = 0;

		foreach (RaycastHit hit in hits)
		{
			Collider c = hit.collider;
			bool addHitToEliminatedHits = true;

			if (c!=null)
			{
				// case: armor
				CharacterBoneCollider part = c.transform.GetComponent<CharacterBoneCollider>();
				if (part)
				{
					handledArmor = true;
					addHitToEliminatedHits = false;

					// Pick this controller to be used in the raycast
					if (character != part.GetCharController())
					{	// This is the first bit of armor on an entirely new character to be hit...
						if (currentBestHit >= 0)
						{	// Keep the most suitable armor of the previous character
							eliminatedHits.Add(hits[currentBestHit]);
						}
						currentBestHit = index;
						character = part.GetCharController();
						characterSelectWeight = part.GetRaycastSelectWeight();
					}
					else if ( part.GetRaycastSelectWeight() > characterSelectWeight)
					{	// The bit of armour is more exposed than an any previous, Make this armor the viable one
						characterSelectWeight = part.GetRaycastSelectWeight();
						currentBestHit = index;
					}
				}
				else
				{	// Not an armor part, so set the character to NULL
					character = null;
				}
			}

			if (currentBestHit >= 0 && addHitToEliminatedHits)
			{	// This collider isn't armor, so use the previous character's most suitable piece of armor...
				eliminatedHits.Add(hits[currentBestHit]);
				currentBestHit = -1;
			}
			if (addHitToEliminatedHits)
			{	// This hit doesn't relate to character armor, so we'll just use it in the raycast
				eliminatedHits.Add(hit);
			}

			// Iterate
			++index;
		}

		// Add the last remaining armor to any eliminated hits ( so there will always be an armor part )
		if (currentBestHit >= 0)
        {
        	eliminatedHits.Add(hits[currentBestHit]);
        	currentBestHit = -1;
        }

		// Return our results - can't return an array without new'ing one up.. so we need to convert back
		hits = eliminatedHits.ToArray();

		return handledArmor;	// Indicate whether we handled anything...
	}
	
	private bool RaycastUpdate(int rcBlockLayers = ~(1 << 18), int rcHitLayers = -1, float scaleVelocity = 1.0f)
	{
		if (rcHitLayers == -1) rcHitLayers = raycastHitLayers;

		if (forcMissChance > UnityEngine.Random.Range(0.0f, 1.0f))
		{	// Remove a couple of the layers
			rcHitLayers &= ~((1 << 8) | (1 << 9));
		}

		bool hitOccured = false;

		raycastBlockLayers = rcBlockLayers;	// Store for remote scripts - of potential debugging value only
		bool renderProjectileRays = false;	// For layout scene integrity checks - NOT FOR CHECK-IN

		if (accelerateTime > 0)
		{
			currentAcceleration = currentAcceleration + (Time.deltaTime / accelerateTime);
			currentAcceleration = Mathf.Clamp(currentAcceleration, 0f, 1f);
		}
		else
		{
			currentAcceleration = 1.0f;
		}

		// Raycast out the projectile to see if it hits anything before moving
		if (raycast)
		{	// Raycast out the projectile to see if it hits anything before moving
			float deltaTime = Time.deltaTime;

			if (renderProjectileRays)
			{	// FOR LAYOUT TIME ONLY
				deltaTime = Mathf.Max(1.0f/30.0f, deltaTime);   // Make lines appear longer
			}

			float moveBy = speed * currentAcceleration * deltaTime;//distancePerFrame;
			RaycastHit[] hits;
        	Vector3 rayCast = transform.position;

			if (scaleVelocity < 0)
			{
				rayCast = rayCast + (transform.forward * scaleVelocity);
				scaleVelocity = -scaleVelocity;
				moveBy = 1.5f;
			}
        	hits = Physics.RaycastAll(rayCast, transform.forward, moveBy, rcHitLayers);

			if (hits.Length <= 0 && renderProjectileRays)
			{
				if (scaleVelocity < 0)
					Debug.DrawLine(rayCast, rayCast + transform.forward * scaleVelocity * moveBy, Color.yellow);
				else
					Debug.DrawLine(rayCast, rayCast + transform.forward * scaleVelocity * moveBy, Color.blue);
			}

			if (hits.Length > 0)
	        {	// Projectile hits stuff		
				System.Array.Sort(hits, (RaycastHit x, RaycastHit y)=> x.distance.CompareTo(y.distance) );
				// Pre-process: clean up character armor raycasts.
				bool handledArmor = false;
				if (hits.Length > 1)
				{
					handledArmor = PreProcessHits(ref hits);
				}

	        	foreach (RaycastHit hit in hits)
	        	{
		        	if (hit.collider as CharacterController != null && !handledArmor)
		        	{
						continue;	// Drop through to the bottom and subsequent ray tests
		        	}
		        	else
		        	{	// Enviroment Hit - or Character Hit while handling armor hits
		        		Collider c = hit.collider;
						GameObject hitGo = hit.collider.gameObject;
						if (hitGo)
						{
							if (hitGo == gameObject)
							{
								continue;	// We raycast out from our own position, this is a hack to avoid issues.
							}

		            		HitInfo hitInfo = CreateExplosionHitInfo();
							if (hitInfo !=null)
							{
								hitInfo.hitPoint = hit.point;
								hitInfo.hitNormal = hit.normal;
								hitInfo.receivingCollider = hit.collider;

								if (weaponDBInstance.ammoType != WeaponDatabase.AmmoType.RPG)
								{
							        // Only send the hitpoint is there was an impact
									c.SendMessage("Hit", hitInfo, SendMessageOptions.DontRequireReceiver);
							    }
							    else
								{	// This call happens so that the collsion can be recorded independent of damage application
							    	hitInfo.ignoreHit = false;		// HACK ALERT!
								}

		            			if (hitInfo.ignoreHit == false)
		            			{	// Check to see if this bullet should pass through this object
									int receivingObjectLayer = 1 << hitGo.layer;

                                    if ((receivingObjectLayer & raycastBlockLayers) != 0)
        						    {	// Reset position to the hit position and blow up
        						        transform.position = hit.point;
                                   	    Impact(hitInfo);
                                   	    hitOccured = true;

                                   	    break;
                                	}
                                	else
                                    {                           // Effects and such
                                        Impact(hitInfo);
                                    }
                                }
					        	else
					        	{	// Bullet passes straight through
					        	}
		        			}
				        	else
				        	{	// Object has no hit info for some reason or another
				        	}
						}
	        		}
	            }
			}
        }

		// Nope, didn't hit
		return hitOccured;
	}

	//-----------------------------------------------------------------------
	protected HitInfo CreateExplosionHitInfo()
	{
		HitInfo hitInfo = new HitInfo();

		if (hitInfo != null )
		{
			hitInfo.attackingObject = this;
			hitInfo.ignoreHit = false;
			hitInfo.attackSource = attackSource;
			hitInfo.ownerTypeMask = ownerTypeMask;
			hitInfo.weaponSkillIndex = weaponSkillIndex;
			hitInfo.weaponType = weaponDBInstance.type;
			hitInfo.ownerWeaponID = weaponDBInstance.externalID;
			hitInfo.attackDamageHandler = attackDamageHandler;
			if (attackDamageHandler!=null)
			{
				hitInfo.SetDamage(attackDamageHandler.GetBaseDamage());				
			}
			else
			{
				hitInfo.SetDamage(weaponDBInstance.bulletAttack);
			}
		}

		return hitInfo;
	}

	//----------------------------------------------------------------------------
	private void ForceHitDestroy()
	{
		HitInfo hItem = new HitInfo();
		hItem.attackSource = Weapon.AttackSource.Crew_Slot0;
		hItem.hitPoint = transform.position;

		deathTimeOut = 0.0f;
		Hit(hItem);
	}

	//-----------------------------------------------------------------------
	public void Hit(HitInfo hitinfo)
	{   // A projectile outside the attack source was hit... ownerType ...
		if (hitinfo.attackSource != attackSource && deathTimeOut <= 0.0f)
		{
		    // Don't blow up if we already have
			damageInflicted += hitinfo.GetHitDamage();
			Debug.Log("PROJECTILE HIT "+damageInflicted + " vs "+ weaponHealth);

			if (damageInflicted > weaponHealth)
			{
			    HitInfo newInfo = CreateExplosionHitInfo();
				newInfo.hitPoint = hitinfo.hitPoint;

				Impact(newInfo);
				deathTimeOut = Time.deltaTime;
			}
		}
	}

	//-----------------------------------------------------------------------
	protected virtual void Update() 
	{
		bool hitOccured = false;

		if (playerFirstFrame)
		{	// To hit the first enemy it hits - used for cinematic events really, should be an option and not a static setting								
			hitOccured |= RaycastUpdate(0, 1 << 9, -1.5f);
			playerFirstFrame = false;
		}

		// If the player is near a cover point, don't let their shots go off...
		if (MonoSingletonAuto<CoverPointManager>.Instance.SelectingNextCoverPoint())
        {
            if (canBeShot)
            {
                this.ForceHitDestroy();        // Hack - This should only take out a bomb/rocket/etc.
                this.life = -1.0f;
            }
            else
            {
                this.life = -1.0f;
            }
        }

		if (deathTimeOut <= 0.0f)
		{	// The projectile is active, so we can hit stuff
			if (hitOccured == false) {
				hitOccured = RaycastUpdate();
			}

			float timeUsed = Time.deltaTime;
			bool renderProjectileRays = false;
			if (renderProjectileRays)
			{	// FOR LAYOUT TIME ONLY
				timeUsed = Mathf.Max(1.0f/30.0f, timeUsed);   // Make lines appear longer
			}

			// Projectile doesn't hit anything, just move forward.
			if (hitOccured == false)
			{
				Vector3 heading = transform.forward * speed * currentAcceleration * timeUsed;
				heading.y+=gravity * timeUsed;

				transform.rotation = Quaternion.LookRotation(heading);
				transform.position += heading;
			}

			life = Mathf.Max(0, life - Time.deltaTime);
		}
		else
		{
			if (deathTimeOut >= postDeathLifetime)
            {
				SceneManager.ObjectPools.Destroy(gameObject);
            }

			deathTimeOut += Time.deltaTime;
		}

		if (life <= 0.0f)
        {
			SceneManager.ObjectPools.Destroy(gameObject);
        }
			
		if (dramaticHoming && deathTimeOut ==0.0f)
		{
			HomeToTarget();			
		}
	}

	//---------------------------------------------------------------
	private void HomeToTarget()
	{
		homingTime += Time.deltaTime;
		if (homingTime < homingTurnOffTime)
		{	// Don't adjust yet
			return;
		}

		// Crude homing system - incorporate turning circles later?		
		float turnAmount = homingTurnRate * Time.deltaTime;
		Quaternion wantRotation = Quaternion.LookRotation(EnemyManager.GetMainPlayer().transform.position - transform.position);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, wantRotation, turnAmount);
	}

	//-----------------------------------------------------------------------
	protected virtual void Impact(HitInfo hitInfo)
	{
	    AIAlertManager.AlertLevels alertLevel = AIAlertManager.AlertLevels.Weapon_ShotHit_Environment;
        GameObject newSpawnedObject = null;

		WeaponStatManager.RegisterShotHit(WeaponStatIndex, hitInfo);

	    // Indicate Position
		if (hitInfo.receivingCollider && hitInfo.receivingCollider.gameObject 
		 && hitInfo.receivingCollider.gameObject.GetComponent<ShieldController>())
		{
    		newSpawnedObject = SceneManager.ObjectPools.Instantiate(hitEffectCar, hitInfo.hitPoint, Quaternion.identity, null, false);
        }
		else
		{
			int getLayer = -1;
			if (hitInfo.receivingCollider && hitInfo.receivingCollider.gameObject)
			{
				getLayer = hitInfo.receivingCollider.gameObject.layer;
			}

			GameObject prefab = null;
			switch (getLayer)
			{
			case 8:
			case 9:
				if (hitInfo.hitKill && hitEffectDeath)
				{
					prefab = hitEffectDeath;
				}
				else if (hitInfo.GetHitDamage() > 0)
				{
					prefab = hitEffectPlayer;
				}
				else
				{
					prefab = hitEffectPlayerNoDamage;
				}
				alertLevel = AIAlertManager.AlertLevels.Weapon_ShotHit_Character;
				break;
			case 12:
				prefab = hitEffectCar;
				break;
			default:
				prefab = hitEffectEnvironment;
				break;
			}

			if (prefab!=null)
			{
				SplashDamage splashDamage = prefab.GetComponent<SplashDamage>();
				if(splashDamage != null)
				{
					splashDamage.ownerType = ownerType;
				}		

        		newSpawnedObject = SceneManager.ObjectPools.Instantiate(prefab, hitInfo.hitPoint, Quaternion.identity, null, false);
			}
		}

		MonoSingleton<AIAlertManager>.Instance.CreateNewAlerter("ProjectileHit", hitInfo.hitPoint, AIAlerter.AlertType.ALL, 10, 0.0001f, (int)alertLevel);

		if (newSpawnedObject)
		{	// Position and create the flash/splat thing
			newSpawnedObject.transform.position = hitInfo.hitPoint;
			newSpawnedObject.transform.LookAt(hitInfo.hitPoint + hitInfo.hitNormal, Vector3.up);
			SceneManager.AddToPartition(newSpawnedObject.transform, PartitionID.VFX);

			SplashDamage splashDamage = newSpawnedObject.GetComponent<SplashDamage>();
			if (splashDamage)
			{
				splashDamage.attackSource = hitInfo.attackSource;
				splashDamage.weaponSourceType = hitInfo.weaponType;
				splashDamage.SetSplashDamage(hitInfo.GetHitDamage());
				splashDamage.ownerWeaponID = hitInfo.ownerWeaponID;
				splashDamage.attackHandler = hitInfo.attackDamageHandler;
			}
		}

		// Explosives create a new effect
		if (hitExplosiveSplash)
		{
    		newSpawnedObject = SceneManager.ObjectPools.Instantiate(hitExplosiveSplash, hitInfo.hitPoint, Quaternion.identity, null, false);
		    if (newSpawnedObject)
		    {
				SplashDamage splashDamage = newSpawnedObject.GetComponent<SplashDamage>();
				if (splashDamage)
				{
					splashDamage.SetSplashDamage(hitInfo.GetHitDamage());
					splashDamage.attackSource = hitInfo.attackSource;
					splashDamage.weaponSourceType = hitInfo.weaponType;
					splashDamage.ownerWeaponID = hitInfo.ownerWeaponID;
					splashDamage.ownerType = ownerType;
					splashDamage.attackHandler = hitInfo.attackDamageHandler;
				}
				SceneManager.AddToPartition(newSpawnedObject.transform, PartitionID.VFX);
			}
		}

		// Turn off the various parts of the projectile - IF ANY, THAT IS :)
		foreach (GameObject a in turnOffOnImpact)
		{	// Render parts
			foreach (MeshRenderer mre in a.GetComponentsInChildren<MeshRenderer>())
			{	// Disable beam
				mre.enabled = false;
			}
		}

		// Stop the sound for this projectile
        if (audioFlight != string.Empty )
        {
	        	Fabric.EventManager.Instance.PostEvent(audioFlight, Fabric.EventAction.StopSound, this.gameObject);
	        	audioFlight = string.Empty;
        }
			
		deathTimeOut += Time.deltaTime;
	}

	//-----------------------------------------------------------------------
	// Called by ProjectileWeapon to set up the projectile
	public void OnFire(WeaponProjectile firedWeapon)
	{
		BindWeapon(firedWeapon);
		SetupCollisionLayers();
		MonoSingletonAuto<ProjectileManager>.Instance.AddProjectile(this);
	}

	//-------------------------------------------------------------------------
	private void SetupCollisionLayers()
	{
		// Build the hit layers - and account for projectiles that are owned by AI/Player
		switch (ownerType)
		{
		case Weapon.OwnerType.Enemy:
			raycastHitLayers = 0x7FFFBDFF;
			break;
		case Weapon.OwnerType.PlayerHuman:
		case Weapon.OwnerType.PlayerAI:
			raycastHitLayers = 0x7FFFBEFF;
			break;
		default:
			break;
		}
	}

	//-------------------------------------------------------------------------
	private void BindWeapon(WeaponProjectile firedWeapon)
	{
		// Setup from the weapon
		weaponStatIndex = firedWeapon.StatIndex;

		weaponDBInstance = firedWeapon.WeaponDBInstance;
		weaponCardID = 0;

		ownerType = firedWeapon.ownerType;
		ownerTypeMask = firedWeapon.ownerTypeMask;
		attackSource = firedWeapon.attackSource;
		weaponSkillIndex = 0;

		AssignWeaponDBStats(firedWeapon);		
	}
	
	public void GetEmbeddedPoolObjects(List<PoolObject> outPoolObjects)
    {
        GetPoolObject(hitEffectPlayer, outPoolObjects);
        GetPoolObject(hitEffectPlayerNoDamage, outPoolObjects);
        GetPoolObject(hitEffectEnvironment, outPoolObjects);
        GetPoolObject(hitEffectCar, outPoolObjects);
        GetPoolObject(hitEffectDeath, outPoolObjects);
        GetPoolObject(hitExplosiveSplash, outPoolObjects);
    }

    private void GetPoolObject(GameObject prefab, List<PoolObject> outPoolObjects)
    {
        if (prefab)
        {
            PoolObject poolObject = (prefab.GetComponent<PoolObject>());
            if (poolObject)
            {
                outPoolObjects.Add(poolObject);
            }
        }
    }
}
