/*
 * Runs one projectile weapon as a three-mode state machine (Idle, Fire, Reload) that Start
 * registers with the base Weapon logic-mode system. The public Fire* methods check readiness and
 * ammo, set a round count, a target and a miss flag, then enter Fire. Fire_Update spends those
 * rounds against a cooldown, spawns pooled projectiles with spread, plays muzzle flash and sound,
 * and drains the clip. Reload restores the clip from a reserve once its timer runs out. Shot,
 * casing and enemy sounds are started on the first shot and stopped when firing ends, when
 * StopFire runs or when the object is destroyed.
 */
using UnityEngine;

/// <summary>
/// Weapon supplies WeaponDBInstance, ownerType, attackDamageHandler and the logic-mode calls; this
/// class keeps the firing, clip and audio state on top of them.
/// </summary>
public sealed class WeaponProjectile : Weapon {
	public enum FireMode{
		Single,
		Burst,
		Automatic,
		DualWieldSingle,
		DualWieldAutomatic,
	};
	
	public enum DualWieldMode{
		None,			//Normal
		AlternateShots,			//Single fire using left and right but once shot from each is fired they are swaped
		SimultaneousShots,		//Single fire using bot weapons at exactly the same time but with the accuracy penalty
	};
	
	public enum WeaponMode{
		Idle,
		Fire,
		Reload,
		};
	
	public delegate void OnFireHandler( int shotsToFire );
	
	/// <summary>
	/// Event action built from a raw value; it is posted with the shot and casing sound names when
	/// a fire sequence ends.
	/// </summary>
	private const Fabric.EventAction StopShotAudioAction = (Fabric.EventAction)16;
	
	public bool restartShotAnimOnEachShot = true;
	
	public UnityEngine.Transform weaponTipLocator;	//Locator for the projectile launch point
	
	public UnityEngine.Transform leftHandLocator;	 //Locator for where the left hand needs to be
	public UnityEngine.Transform leftHandLocator_Female;  //Locator for where the left hand needs to be for female meta 
	
	public UnityEngine.Vector3 femaleHandOffset = new UnityEngine.Vector3(0, 0, -0.02f);
	
	public UnityEngine.Transform rightHandLocator;	//Locator for where the right hand needs to be
	
	public float damageMultiplier = 1.0f;
	
	public float multiShotMultiplier = 1.0f;
	
	public UnityEngine.LineRenderer laserSight;			//Laser Sight Graphics
	
	/// <summary>
	/// The value is a component offset on a vector whose forward part is 1, so 0.005 tilts a shot
	/// by at most about 0.29 degrees on each axis.
	/// </summary>
	public float randomFireDirection = 0.005f;			//Number in degrees to bias firing angle for this weapon
	
	private UnityEngine.Animation shotAnim;  //the initial recoil animation of the gun
	
	public UnityEngine.GameObject shotAnimObject;
	public UnityEngine.GameObject shotAnimRecoilObject;
	
	public UnityEngine.Transform remoteTransform; 
	
	public bool transitionFire = false; //are we firing this weapon as part of a transition
	
	public bool firstPersonFire = false; //non-line-of-sight first person viewpoint
	
	public bool ammoVisible; 	//set to false to hide the ammo during reload
	
	/// <summary>
	/// Any value above zero replaces the database clip size, unless the base capacity is asked for.
	/// </summary>
	public int overrideClipCapacity = -1;
	
	/// <summary>
	/// Set once an enemy automatic weapon has posted its looping shot sound; EnemyFireReallyEnd
	/// stops that sound and clears the flag.
	/// </summary>
	private bool enemyAudioStarted = false;
	/// <summary>
	/// Set by CreateProjectile when the spawned object carries WeaponThrown; shot stats are then
	/// skipped for that volley.
	/// </summary>
	private bool isThrown = false;
	
	public int alternateSound = -1;
	
	public int weaponIndex = 0;

	/// <summary>
	/// Incremented once per spawned projectile and passed to the damage handler's UpdateConditions.
	/// </summary>
	public int shotnum = 0;
	
	/// <summary>
	/// True only while a player shot sound posted by Audio_OnFire may still be playing, so stop
	/// events are sent only then.
	/// </summary>
	private bool shotSoundActive = false;
	
	public bool forceDisabled = false;
	
	public event OnFireHandler onFireEvent;

	public UnityEngine.Collider rigidBodyCollider;  //We must store a reference to one of the weapon's colliders in the event that it is dropped since the collider is disabled in Start()
	
	public float forceMissChance = 0f;
	
	public bool AutomaticReload;
	
	/// <summary>
	/// Counts down in Reload_Update; while above zero, IsReloading stays true and Reload cannot be
	/// left.
	/// </summary>
	private float reloadTimeout;
	/// <summary>
	/// When true, Fire_Update launches from forcedLaunchPositon instead of a transform; each
	/// PrepareInitialFire overload sets or clears it.
	/// </summary>
	private bool forcedFirePositions;
	private UnityEngine.Vector3 forcedLaunchPositon = UnityEngine.Vector3.zero;
	/// <summary>
	/// Seconds until the next shot may fire. It counts down in Idle and in Fire, can go negative
	/// during Fire to measure frame lag, and gains one fire delay per round fired.
	/// </summary>
	private float fireTimeout;
	/// <summary>
	/// Rounds still owed by the current Fire request; Fire returns to Idle when this reaches
	/// exactly zero.
	/// </summary>
	private int fireRounds;
	/// <summary>
	/// Round count at the start of the request, used for the player burst leeway scaling.
	/// </summary>
	private int fireRoundsStart;
	private UnityEngine.Vector3? fireTarget;
	/// <summary>
	/// Consumed by CreateProjectile, which clears bit 3 of each spawned projectile's layer index
	/// when this is set.
	/// </summary>
	private bool fireForceMiss;
	
	public bool doMuzzleFlash = true;
	private UnityEngine.GameObject muzzleFlashInstance;
	private MuzzleFlashController muzzleFlashController;
	
	private bool playerWeapon;
	/// <summary>
	/// True from Fire_Start until Audio_OnFire posts the first shot sound, so a sequence starts its
	/// sound once.
	/// </summary>
	private bool firstShot;
	
	/// <summary>
	/// For player-owned weapons, Fire waits this many seconds after entering before the first
	/// round; currentFireReadyTime is the accumulating clock and is zeroed on each Fire start and
	/// end.
	/// </summary>
	public float fireReadyTime;
	public float currentFireReadyTime;
	
	private ProjectileSet projectileSet;
	
	/// <summary>
	/// Undefined means no override; GetProjectileType then falls back to the database ammo type.
	/// Reload_End clears it.
	/// </summary>
	private WeaponDatabase.AmmoType projTypeOverride = WeaponDatabase.AmmoType.Undefined;
	public WeaponDatabase.AmmoType prevProjectileType;

	#region Runtime properties and weapon animator override methods
	/// <summary>
	/// Reserve that caps how much Reload_End can add to the clip; in Fire_Update, a reserve of zero
	/// keeps an empty weapon from switching to Reload.
	/// </summary>
	private int ammo = WeaponDatabase.INFINITE_AMMO_CLIP_SIZE;
	/// <summary>
	/// Clip count, read everywhere in this class through valraw() cast to int and written with 0 as
	/// the second argument.
	/// </summary>
	private CA currentClipAmmo = new CA(0f,0f);
	
	// Normal
	public UnityEngine.RuntimeAnimatorController AnimController {
		get {
			// Looks the weapon up again by externalID and parses its animType string
			// case-insensitively into the enum; Enum.Parse throws if the string matches no member.
			// A missing record falls back to the Regular controller.
			WeaponDatabase.WeaponDBItem weaponDBInstance = WeaponDatabase.GetWeaponByID(WeaponDBInstance.externalID);
			if (weaponDBInstance == null) return WeaponResourceHolder.AnimController(WeaponResourceHolder.AnimControllerType.Regular);
			WeaponResourceHolder.AnimControllerType animatorType = (WeaponResourceHolder.AnimControllerType)System.Enum.Parse(typeof(WeaponResourceHolder.AnimControllerType), weaponDBInstance.animType, true);
			return WeaponResourceHolder.AnimController(animatorType);
		}
    }
	
	// Transition
	public UnityEngine.RuntimeAnimatorController AnimControllerStanding {
		get {
			WeaponDatabase.WeaponDBItem weaponDBInstance = WeaponDatabase.GetWeaponByID(WeaponDBInstance.externalID);
			if (weaponDBInstance == null) return WeaponResourceHolder.AnimControllerStanding(WeaponResourceHolder.AnimControllerType.Regular);
			WeaponResourceHolder.AnimControllerType animatorType = (WeaponResourceHolder.AnimControllerType)System.Enum.Parse(typeof(WeaponResourceHolder.AnimControllerType), weaponDBInstance.animType, true);
			return WeaponResourceHolder.AnimControllerStanding(animatorType);
		}
    }
	 
	// Ally
	public UnityEngine.RuntimeAnimatorController AnimControllerAlly {
		get {
			WeaponDatabase.WeaponDBItem weaponDBInstance = WeaponDatabase.GetWeaponByID(WeaponDBInstance.externalID);
			if (weaponDBInstance == null) return WeaponResourceHolder.AnimControllerAlly(WeaponResourceHolder.AnimControllerType.Regular);
			WeaponResourceHolder.AnimControllerType animatorType = (WeaponResourceHolder.AnimControllerType)System.Enum.Parse(typeof(WeaponResourceHolder.AnimControllerType), weaponDBInstance.animType, true);
			return WeaponResourceHolder.AnimControllerAlly(animatorType);
		}
    }
	 
	// Get
	public UnityEngine.RuntimeAnimatorController GetAnimControllerStanding(int weaponID) {
		// Same lookup as AnimControllerStanding, but for any weapon ID instead of this weapon's
		// own.
		WeaponDatabase.WeaponDBItem weaponDBInstance = WeaponDatabase.GetWeaponByID(weaponID);
		if (weaponDBInstance == null) return WeaponResourceHolder.AnimControllerStanding(WeaponResourceHolder.AnimControllerType.Regular);
		WeaponResourceHolder.AnimControllerType animatorType = (WeaponResourceHolder.AnimControllerType)System.Enum.Parse(typeof(WeaponResourceHolder.AnimControllerType), weaponDBInstance.animType, true);
		return WeaponResourceHolder.AnimControllerStanding(animatorType);
	}
	#endregion
	
    public UnityEngine.GameObject ProjectileSetPrefab { 
		get {
			// With no instance, or no database record, the assault-rifle projectile set is used.
			// Otherwise the projectileSet string is parsed into ProjectileSetTypes.
			if(WeaponDBInstance == null)
				return WeaponResourceHolder.ProjectileSetPrefabs( WeaponResourceHolder.ProjectileSetTypes.Set_AR );
			
			WeaponDatabase.WeaponDBItem weaponDBInstance = WeaponDatabase.GetWeaponByID(WeaponDBInstance.externalID);
			if (weaponDBInstance == null) return WeaponResourceHolder.ProjectileSetPrefabs(WeaponResourceHolder.ProjectileSetTypes.Set_AR);
			WeaponResourceHolder.ProjectileSetTypes psetType = (WeaponResourceHolder.ProjectileSetTypes)System.Enum.Parse(typeof(WeaponResourceHolder.ProjectileSetTypes), weaponDBInstance.projectileSet , true);
			return WeaponResourceHolder.ProjectileSetPrefabs( psetType );
		} 
	}
	
	public WeaponDatabase.AmmoType ProjTypeOverride(){ return projTypeOverride; }

    public WeaponDatabase.AmmoType GetProjectileType() {
		// A value of 0 is treated the same as Undefined, so neither can override the ammo type.
		if (projTypeOverride != WeaponDatabase.AmmoType.Undefined && (int)projTypeOverride != 0)
			return projTypeOverride;
		return GetAmmoType();
	}
    
	//Sets the ProjectileType override to the specified ammoType
	public void SetSpecialAmmo(WeaponDatabase.AmmoType newProjectileType) {
		projTypeOverride = newProjectileType;
	}
	
	//Puts up to clipCapacity crates of ammo into the current clip of ammo for this weapon
	public void ReloadWithSpecialAmmo(WeaponDatabase.AmmoType newProjectileType) {
		projTypeOverride = newProjectileType;
		// Fills the clip to capacity at once, with no timer and no draw from the reserve.
		currentClipAmmo = new CA(GetClipCapacity(), 0f);
		// The damage handler is rebuilt only when the type differs from the last one applied, so
		// repeated loads of the same ammo keep the existing handler.
		if (prevProjectileType != projTypeOverride) {
			attackDamageHandler = MonoSingletonAuto<MetaWeaponManager>.Instance.SetupPlayerWeaponDamageHandler(this,projTypeOverride);
			prevProjectileType = projTypeOverride;
		}
	}

	#region Firing Methods

	#region Controlling the rate of fire
	
	public float GetFireTimeOutTime() { return this.fireTimeout; }
	
	//Reset last shot time out
	public void ResetFireTimeOut(float adjuster = 1f) { this.fireTimeout = (1f / this.GetBulletsPerSecond()) * adjuster; }
	
	#endregion

	override protected void Start () {
		base.Start();
		
		//Hack to fix enemies rigidbody weapon colliders blocking bullets
		if(rigidBodyCollider != null)
			rigidBodyCollider.enabled = false;
		
		if(laserSight)
			laserSight.enabled = false;
		if(WeaponDBInstance != null)
			currentClipAmmo = new CA(GetClipCapacity(),0f);
		if(transform.parent != null){
			// A parent on the Player layer marks a player weapon. Any other parent has every
			// renderer beneath it, inactive ones included, moved to the enemy layer. No parent
			// counts as a non-player weapon.
			if(transform.parent.gameObject.layer == LayerMask.NameToLayer("Player")){
				playerWeapon = true;
			}else{
				playerWeapon = false;
				var newLayer = (int)Layers.User_Enemy; //the vanilla "enemy" layer
				
				var childRenderers = transform.parent.GetComponentsInChildren<Renderer>(true);
				foreach(var cr in childRenderers) {
					cr.gameObject.layer = newLayer;
				}
			}
		}else{
			playerWeapon = false;
		}
		// Fire and Reload get change checks: Fire refuses re-entry into Fire, and Reload refuses
		// to change until its timer is zero.
		RegisterLogicMode((int)WeaponMode.Idle, new LogicModeBase.BeginDelegate(Idle_Start), new LogicModeBase.UpdateDelegate(Idle_Update), new LogicModeBase.EndDelegate(Idle_End), null);
		RegisterLogicMode((int)WeaponMode.Fire, new LogicModeBase.BeginDelegate(Fire_Start), new LogicModeBase.UpdateDelegate(Fire_Update), new LogicModeBase.EndDelegate(Fire_End), new LogicModeBase.ChangeDelegate(Fire_CanChange));
		RegisterLogicMode((int)WeaponMode.Reload, new LogicModeBase.BeginDelegate(Reload_Start), new LogicModeBase.UpdateDelegate(Reload_Update), new LogicModeBase.EndDelegate(Reload_End), new LogicModeBase.ChangeDelegate(Reload_CanChange));
		SetLogicMode((int)WeaponMode.Idle);
		
		if(ProjectileSetPrefab != null) 
			projectileSet = ProjectileSetPrefab.GetComponent<ProjectileSet>();
		
		//Store shot animation for recoil
		if(shotAnim == null && shotAnimObject) shotAnim = shotAnimObject.GetComponent<UnityEngine.Animation>();	// If no shot anim specifically assigned, grab the first one
		// Zeroing local position and rotation puts the recoil object on its parent's origin. Every
		// other descendant, however deep, is then made a direct child of it, so the recoil
		// animation moves the whole model.
		if(shotAnimObject != null) {
			shotAnimObject.transform.position = Vector3.zero;
			shotAnimObject.transform.rotation = Quaternion.identity;
			shotAnimObject.transform.localPosition = Vector3.zero;
			shotAnimObject.transform.localRotation = Quaternion.identity;
			
			// Reparent all objects, excluding shotAnim, to shotAnim
			UnityEngine.Transform[] tObjects = gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
			foreach(UnityEngine.Transform t in tObjects) {
				if(t != shotAnimObject.transform && t != transform) {
					t.parent = shotAnimObject.transform;
				}
			}
		}
		
		// A resolved sound value of N above zero selects soundShotAlternate[N-1]. For example, 2
		// picks index 1. Zero or less keeps the default player shot sound.
		alternateSound = -1;
		if( attackDamageHandler != null ) {
			int soundAlt = (int)attackDamageHandler.GetResolvedDamage("sound");
			if( soundAlt > 0 ) alternateSound = soundAlt - 1;
		}
	}
	
	override protected void Update() {
		// Debug option: hides every renderer under the weapon on each frame it is set, before the
		// base update runs.
		if(HUD_DebugOptions.Instance && HUD_DebugOptions.Instance.debugGunFree){
			UnityEngine.Renderer[] renderers = GetComponentsInChildren<UnityEngine.Renderer>(true);
			foreach(UnityEngine.Renderer renderer in renderers){
				renderer.enabled = false;
			}
		}
		base.Update();
	}

	public void PrepareInitialFire() {
		// Clears any forced launch point so later shots come from the tip locator or the remote
		// transform.
		fireTimeout = 0f; forcedFirePositions = false;
	}
	
	public void PrepareInitialFire(Vector3 vFirePos){
		fireTimeout = 0f; forcedFirePositions = true; forcedLaunchPositon = vFirePos;
	}
		
	public void SetFirstPersonFire(UnityEngine.Transform camTrans) {
		// With this flag set, Fire_Update launches from remoteTransform instead of the weapon tip.
		firstPersonFire = true;
		remoteTransform = camTrans;
	}
	
	//Tests if the WeaponFireMode of this weapon is of a certain input type
	public bool CheckFireMode( FireMode checkMode ) {
		if(WeaponDBInstance != null){
			return (WeaponDBInstance.fireType == (int)checkMode) ? true : false;
		}
		return false;
	}
	
	//Checks if this Weapon uses a specifc AmmoType
	public bool CheckAmmoType( WeaponDatabase.AmmoType checkAmmoType ) {
		if(WeaponDBInstance != null){
			return (WeaponDBInstance.ammoType == checkAmmoType) ? true : false;
		}
		return false;
	}
	
	public DualWieldMode GetDualWieldMode(){
		
		// Only the two dual-wield fire types map to a dual mode; every other value, including
		// unknown ones, gives None.
		switch(WeaponDBInstance.fireType){
		case (int)FireMode.DualWieldAutomatic:
			return DualWieldMode.SimultaneousShots;
		case (int)FireMode.DualWieldSingle:
			return DualWieldMode.AlternateShots;
		case (int)FireMode.Automatic:
		case (int)FireMode.Single:
		case (int)FireMode.Burst:
		default:
			return DualWieldMode.None;
		}
	}
	
	public string AudioReload() {
		return WeaponDBInstance.soundShotReload;
	}
	
	public string AudioPlayerShot() {
		// Falls back to the default player shot when no alternate is chosen or the index is past
		// the end of the alternate list.
		if( alternateSound > -1 ) {
			string[] batchAudio = WeaponDBInstance.soundShotAlternate;
			if( batchAudio != null && batchAudio.Length > alternateSound ) {
				return batchAudio[alternateSound];
			}
		}
		
		return WeaponDBInstance.soundShotPlayer;
	}
	
	public string AudioEnemyShot() {
		return WeaponDBInstance.soundShotEnemy;
	}
	
	public string AudioShellCasing() {
		return WeaponDBInstance.soundCasing;
	}
	
	public bool PlayShotAnim() {
		if( shotAnim != null ) {
			// Stopping first rewinds the clip, so every shot restarts the recoil from its first
			// frame; otherwise a recoil already playing is not restarted.
			if( restartShotAnimOnEachShot ){
				shotAnim.Stop();
				shotAnim.Play(PlayMode.StopAll);
			}else{
				shotAnim.Play();
			}
			return true;
		} else {
			return false;
		}
	}
	
	public bool FireMultiple(Vector3? target, int shots) {
		if(!CanFire())
			return false;
		
		// Burst weapons ignore the requested count and use the database burst size. In every case
		// the count is capped at the clip, e.g. 5 requested with 3 in the clip fires 3.
		if( CheckFireMode(FireMode.Burst) ) {
			shots = WeaponDBInstance.burstCount;
		}
		
		fireRounds = Mathf.Min(shots, (int)currentClipAmmo.valraw());
		fireRoundsStart = fireRounds;
		fireTarget = target;
		fireForceMiss = false;
		
		SetLogicMode((int)WeaponMode.Fire);
		
		return true;
	}
	
	public bool FireSingleForceMiss(Vector3? target, bool forceMiss) {
		if(!CanFire())
			return false;
			
		// Fires one round regardless of fire type, and can flag that round as a forced miss.
		fireRounds = Mathf.Min(1, (int)currentClipAmmo.valraw());
		fireRoundsStart = fireRounds;
		fireTarget = target;
		fireForceMiss = forceMiss;
		SetLogicMode((int)WeaponMode.Fire);
		return true;
	}
	
	public bool FireSingle(Vector3? target) {
		if( !CheckFireMode(FireMode.Single) && !CheckFireMode(FireMode.DualWieldSingle) ){ return false; }
		if(!CanFire())
			return false;
		
		// No cap against the clip is needed here, because CanFire has already rejected an empty
		// clip.
		fireRounds = 1;
		fireRoundsStart = fireRounds;
		fireTarget = target;
		fireForceMiss = false;
		SetLogicMode((int)WeaponMode.Fire);
		return true;
	}
	
	public bool FireBurst(Vector3? target) {
		int shots = WeaponDBInstance.burstCount;
		return FireBurst(shots, target);
	}
	
	public bool FireBurst(int amount,Vector3? target ) {
		if( !CheckFireMode(FireMode.Burst) ) 
			return false;
		if(!CanFire()) 
			return false;
		
		fireRounds = Mathf.Min(amount, (int)currentClipAmmo.valraw());
		fireRoundsStart = fireRounds;
		fireTarget = target;
		fireForceMiss = false;
		SetLogicMode((int)WeaponMode.Fire);
		return true;
	}
	
	public bool FireAutomatic(Vector3? target) {
		if( !CheckFireMode(FireMode.Automatic) && !CheckFireMode(FireMode.DualWieldAutomatic) )
			return false;
		if(!CanFire()) 
			return false;
		
		// Owes the whole clip, so automatic fire continues until the clip runs out or StopFire
		// returns the weapon to Idle.
		fireRounds = (int)currentClipAmmo.valraw();
		fireRoundsStart = fireRounds;
		fireTarget = target;
		fireForceMiss = false;
		SetLogicMode((int)WeaponMode.Fire);
		return true;
	}

	public void StopFire(bool forceHideMuzzleFlash = true) {
		// Fire_End runs through this mode change and stops player sounds; the enemy looping sound
		// is stopped separately by EnemyFireReallyEnd.
		if(GetLogicMode() == (int)WeaponMode.Fire)
			SetLogicMode((int)WeaponMode.Idle);
		if( forceHideMuzzleFlash ) ForceHideMuzzleFlash();
		EnemyFireReallyEnd();
	}
	#endregion
	#region Reloading
	public void Reload(float reloadTime = 0.0f) {
		reloadTimeout = reloadTime;
		SetLogicMode((int)WeaponMode.Reload);
	}
	
	public bool IsReloading() {
		// Also true after the mode has changed while the reload timer still runs.
		if(GetLogicMode() == (int)WeaponMode.Reload)
			return true;
		if(reloadTimeout > 0f)
			return true;
		return false;
	}

	#endregion
	public void UpdateTargetPosition(Vector3 target) { fireTarget = target; }

	public bool InReadyState() {
		if(forceDisabled) 
			return false;
		if(fireTimeout > 0f) 
			return false;
		int logicMode = GetLogicMode();
		// A mode of -1, meaning no mode is set, is also accepted as ready.
		if(logicMode != (int)WeaponMode.Idle && logicMode != -1) 
			return false;
		return true;
	}

	public bool CanFire() {
		
		if( !InReadyState() ) 
			return false;
		
		if((int)currentClipAmmo.valraw() == 0) return false;
		
		return true;
	}
	
	public int GetCurrentClipAmmo() {
		return (int)currentClipAmmo.valraw();
	}
	
	public void SetCurrentClipAmmo( int Ammo) {
		currentClipAmmo.Set(Ammo,0f);
	}
	
	public void IncrementClipAmmo(int incrementAmount = 1) {
		// Clamped to between 0 and the clip capacity, so adding beyond a full clip does nothing.
		currentClipAmmo.Set(Mathf.Clamp(currentClipAmmo.valraw() + incrementAmount,0f,GetClipCapacity()),0f);
	}

	public void ForceFullReload() {
		currentClipAmmo.Set(GetClipCapacity(),0f);
	}
	
	public override int GetClipCapacity( bool bBaseCapacity = false, bool flashCard = true ) {
		if( overrideClipCapacity > 0 && !bBaseCapacity ) return overrideClipCapacity;
		
		return base.GetClipCapacity( bBaseCapacity, flashCard );
	}
	
	public void DoMuzzleFlash() {
		
		if( !doMuzzleFlash ) return;
		
		// projectileSet must already be set by Start, and the weapon needs a parent, because the
		// flash copies the parent's layer.
		UnityEngine.GameObject prefab = projectileSet.GetMuzzleFlash(IsCraftWeapon());
		
		// The flash is instantiated only once per weapon. Later shots move, reparent and
		// reactivate that same instance.
		if(!muzzleFlashInstance && prefab != null) {
			UnityEngine.GameObject instance = UnityEngine.Object.Instantiate(prefab);
			if(instance) {
				muzzleFlashInstance = instance;
				muzzleFlashController = instance.GetComponent<MuzzleFlashController>();
				
				UnityEngine.Transform[] instances = instance.GetComponentsInChildren<UnityEngine.Transform>(true);
				int layer = transform.parent.gameObject.layer;
				foreach(UnityEngine.Transform fxGO in instances) {
					fxGO.gameObject.layer = layer;
				}
			}
		}
		if(muzzleFlashInstance) {
			UnityEngine.Transform fireTrans;
			
			if(weaponTipLocator) {
				fireTrans = weaponTipLocator;
			} else { //If we have no locator, us the position of the parent weapon
				fireTrans = transform;
			}
			muzzleFlashInstance.name = prefab.name;
			muzzleFlashInstance.transform.position = fireTrans.position;
			muzzleFlashInstance.transform.rotation = fireTrans.rotation;
			// Parenting under the recoil object makes the flash follow the recoil animation.
			if( shotAnimObject != null) {
				muzzleFlashInstance.transform.parent = shotAnimObject.transform;
			} else {
				muzzleFlashInstance.transform.parent = transform;
			}
			muzzleFlashInstance.SetActive(true);
			if(muzzleFlashController) {
				// Single-shot modes flash for 0.1 seconds, all other modes for 0.15.
				if( CheckFireMode(FireMode.Single) || CheckFireMode(FireMode.DualWieldSingle) ) muzzleFlashController.Flash(0.1f);
				else muzzleFlashController.Flash(0.15f);
			}

			ObjectPoolManager.ObjectPool.InvokeInterface( muzzleFlashInstance, (iface) => {
					iface.PoolObject_Start();
				});
		}
	}
	
	private void ForceHideMuzzleFlash() {
		if(muzzleFlashController) 
			muzzleFlashController.ForceOff();
	}

	#region WeaponState Methods

	private void Idle_Start(int PrevMode) {}
	
	private void Idle_Update() {
		// The cooldown drains only while idle or firing; Reload_Start zeroes it instead.
		fireTimeout = Mathf.Max(0f, fireTimeout - Time.deltaTime);
	}
	
	private void Idle_End(int NextMode) {}
	
	private void Fire_Start(int PrevMode) {
		firstShot = true;
		currentFireReadyTime = 0f;
	}
	
	//The constant firing call
	private void Fire_Update() {
		
		// Two values are built here for the shot-count consistency check at the end of a volley.
		int weaponRand = (int)(Time.time*1000000f)+UnityEngine.Random.Range(1,99999999);
		int weaponTimeNum = (int)(Time.time);
		
		//If we are out of ammo we exit out of firing
		if( currentClipAmmo.valraw() == 0 ) {
			//If this weapon is out of ammo but we have an ammo reserves, then we switch to reloading
			if( ammo == 0 || !AutomaticReload ) {
				SetLogicMode( (int)WeaponMode.Idle );
			} else {
				SetLogicMode( (int)WeaponMode.Reload );
			}
		} else {
			//first test, is the weapon prepared to fire (could be in transition to first-person view)
			currentFireReadyTime += Time.deltaTime;
			// Player owners wait out fireReadyTime first. The cooldown is not advanced during that
			// wait, because the early return comes before it.
			if( this.ownerType == OwnerType.PlayerUI || this.ownerType == OwnerType.PlayerAI || this.ownerType == OwnerType.PlayerHuman ) {
				if( currentFireReadyTime < fireReadyTime ) { return; }
			}
			
			fireTimeout -= Time.deltaTime;
			int projectilesFired = 0;
			
			float fireDelay = 1/this.GetBulletsPerSecond();
			
			if(fireTimeout <= 0f) {
				
				//calculate how many burst rounds we have to fire to catch our fire rate time, and test it this happens to ameliorate any frame lag
					if( this.ownerType == OwnerType.PlayerUI || this.ownerType == OwnerType.PlayerAI || this.ownerType == OwnerType.PlayerHuman ) {
						// Catch-up for frame lag. With a 0.1 second delay and a timeout that has
						// fallen to -0.25, (int)(1 + 2.5) gives 3 rounds, capped by the clip and
						// by the rounds still owed. Other owners always fire one round per step.
						projectilesFired = (int)(1 + (Mathf.Abs(fireTimeout/fireDelay)));
					
						projectilesFired = Mathf.Min( projectilesFired,(int)currentClipAmmo.valraw() );
						projectilesFired = Mathf.Min( projectilesFired,fireRounds);
						
						this.multiShotMultiplier = projectilesFired;
						
						if(!IsCraftWeapon()) {
							//Flash the amplitude of the ability card corresponding to the player usage
							MonoSingletonAuto<MetaAbilityManager>.Instance.FlashCard(abilityCardExternalID);
						}
						
					} else {
						projectilesFired = 1;
					}
					
					//Created a masked weaponRandInstance to test for any mismatch in the rand call
					weaponTimeNum = (projectilesFired * (int)Time.time);
					weaponTimeNum = weaponTimeNum ^ weaponRand;
					
					UnityEngine.Transform fireTrans = this.weaponTipLocator ? this.weaponTipLocator : transform;
					
					UnityEngine.Vector3 finalPosition = UnityEngine.Vector3.zero;
					
					UnityEngine.Quaternion finalQuat = UnityEngine.Quaternion.identity;
					
					finalQuat = fireTrans.rotation;
					
					// Launch point priority: the forced position first, then remoteTransform for
					// transition or first-person fire, then the tip locator or the weapon itself.
					if(!forcedFirePositions && !transitionFire && !firstPersonFire){
						finalPosition = fireTrans.position;
					}else{
						if(forcedFirePositions){
							finalPosition = forcedLaunchPositon;
						}else{
							fireTrans = remoteTransform; //Instead of using the weaponTipLocator we will use the remotePosition set externally
							finalPosition = remoteTransform.position;
						}
					}
					
					// Fire Visuals
					if(fireTarget != null) { 
						// This turns the launch transform itself, the tip locator or remote
						// transform, toward the target, so its rotation and forward are used
						// below.
						fireTrans.LookAt(fireTarget.Value);

						//Player UI debug for projectiles
						if(HUD_DebugOptions.Instance.debugProjectiles){
							for(float x = 0f; x < .5f; x+=.05f){
								UnityEngine.Vector3 traceStartPos = fireTrans.position + (UnityEngine.Vector3.up * x);
								UnityEngine.Debug.DrawLine(traceStartPos,fireTarget.Value + (UnityEngine.Vector3.up * x),UnityEngine.Color.grey);
							}
						}
						
					}
					
					//Player and Projectiles -- lets move forward a little because we are making lots of assumptiuons with the player AI not shooting their own projectiles
					if(this.ownerType == OwnerType.PlayerHuman || this.ownerType == OwnerType.PlayerAI){
						// Human and AI player shots start one unit ahead along the aim direction.
						finalPosition += fireTrans.forward;
					}
					
					UnityEngine.Vector3 primaryBlastPosition = UnityEngine.Vector3.zero;
					
					// Fire Projectiles
					for(int i = 0; i < WeaponDBInstance.blastCount; ++i) {
						float radsPerSegment;
						float normalizedProgress;
						float bias;
						UnityEngine.Vector3 blastPosition;
						
						//Blast Weapon
						if( WeaponDBInstance.blastCount > 1 ) {
							// Pellets are spread on an ellipse around the aim. Example: with
							// blastCount 5 and spread 45, pellet i has progress i/4, radius bias
							// rising from 0 to 1 and angle progress times 2π; the half-height Sin
							// flattens the pattern vertically.
							radsPerSegment = 0f; normalizedProgress = ((float)i) / ( WeaponDBInstance.blastCount - 1);
							bias = Mathf.Lerp(0,WeaponDBInstance.spread/45f,normalizedProgress);
							radsPerSegment = normalizedProgress *2*Mathf.PI;
							blastPosition = new UnityEngine.Vector3( Mathf.Cos( radsPerSegment ),Mathf.Sin( radsPerSegment )/2f,0f ) * bias;
							// The first pellet has no offset and goes straight along the aim.
							// Every later pellet adds its offset to that first direction before
							// being turned into a rotation.
							if(i == 0) blastPosition.Set(0,0,0); //  Make this a First person shot to match the crosshair
							blastPosition = finalQuat * blastPosition;
						
							//I know this last part is not efficient, but we only do it for the first round
							if(i == 0) {
								blastPosition += fireTrans.forward;	// Injecting the target vector and dont stop moving so we dont get stagnant
								primaryBlastPosition = blastPosition;
							} else {
								blastPosition += primaryBlastPosition;
							}
							
							finalQuat = UnityEngine.Quaternion.LookRotation(blastPosition);
							
						} else { //Normal weapon
							
							// Transition fire uses no random spread.
							float randomAdjust = randomFireDirection;
							
							if( this.transitionFire )
							{
								randomAdjust = 0;
							}
							
							//Random Firing
							blastPosition = new UnityEngine.Vector3( UnityEngine.Random.Range(0-randomAdjust,0+randomAdjust),UnityEngine.Random.Range(0-randomAdjust,0+randomAdjust),1f );
							finalQuat = fireTrans.rotation;
							blastPosition = finalQuat * blastPosition;
							finalQuat = UnityEngine.Quaternion.LookRotation( blastPosition );
						}

						// Create the physical projectiles
						if(ownerType != OwnerType.PlayerUI) {
							
							var dmType = GetProjectileType();
							
							if(attackDamageHandler != null) {
								// A resolved ammotype above zero from the damage handler replaces
								// the weapon's projectile type for this shot.
								float newDMType = attackDamageHandler.GetResolvedDamage("ammotype"); 
								if(newDMType > 0) dmType = (WeaponDatabase.AmmoType)newDMType;
							}
							
							UnityEngine.GameObject result = CreateProjectile(finalPosition, finalQuat, i, dmType);
							if(result) {
							
								Projectile resultProjectileComponent = result.GetComponent<Projectile>();
								if(resultProjectileComponent != null) {
									
									resultProjectileComponent.SetupDamageHandler( attackDamageHandler );
									resultProjectileComponent.forcMissChance = forceMissChance;
								}
								// Audio is triggered once per volley, from the first pellet. Only
								// RPG ammo passes the projectile, so enemy sound can attach to it.
								if(i == 0) {
									if(CheckAmmoType(WeaponDatabase.AmmoType.RPG)) {
										Audio_OnFire(result);
									} else {
										Audio_OnFire(null);
									}
								}
								
								// set projectiles to be invisible if in transition mode
								if(this.transitionFire ) {
									
									// Only direct children of the projectile are toggled: hidden
									// during transition fire and shown otherwise, because pooled
									// projectiles keep the state from their last use.
									foreach(UnityEngine.Transform fxGO in result.transform) {
										if(fxGO.gameObject) {
											UnityEngine.Renderer r = fxGO.gameObject.GetComponent<UnityEngine.Renderer>();
											if(r) {
												r.enabled = false;
											}
										}
									}
								}else{
									foreach(UnityEngine.Transform fxGO in result.transform) {
										if(fxGO.gameObject) {
											UnityEngine.Renderer r = fxGO.gameObject.GetComponent<UnityEngine.Renderer>();
											if(r) {
												r.enabled = true;
											}
										}
									}
								}
								Trail[] trails = result.GetComponentsInChildren<Trail>();
								foreach(Trail t in trails) {
									t.enabled = !this.transitionFire;
								}
								if( attackDamageHandler != null ) {
									attackDamageHandler.UpdateConditions(shotnum++);
								}
								
							}
							
						//PlayerUI preview, just play the sound
						} else {
							// UI-owned weapons spawn nothing and only play the sound, once for
							// each pellet in the loop.
							Audio_OnFire(null);
						}
					}
			
					// Projectile Progress
					
					if(onFireEvent != null) {
						// Subscribers receive the number of rounds fired this step, not the pellet
						// count.
						onFireEvent(projectilesFired);
					}
					
					// Register Shot Stats
					if(this.ownerType == OwnerType.PlayerHuman && !this.isThrown) {
						// Stats record rounds and pellets separately, e.g. 2 rounds of a 6-pellet
						// weapon register 2 shots and 12 projectiles.
						WeaponStatManager.RegisterShotFired(this.StatIndex,projectilesFired);
						WeaponStatManager.RegisterProjectilesFired(this.StatIndex,WeaponDBInstance.blastCount * projectilesFired);
					}
			
					// Muzzle Flash
					if(!this.transitionFire) {
						DoMuzzleFlash();
					}
					
					// Ammo usage
					if( isCraftWeapon && this.ownerType == OwnerType.PlayerHuman) {
						// A player craft weapon with a positive InfiniteAmmo stat is refilled
						// after every volley. Otherwise the clip is first cut to capacity and then
						// reduced.
						float hasInfiniteAmmo = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyStat ( 0.0f, "InfiniteAmmo", true, null);
						if( hasInfiniteAmmo > 0.0f ) {
							currentClipAmmo.Set(GetClipCapacity(),0f);
						} else {
							currentClipAmmo.Set(Mathf.Min(GetClipCapacity(),currentClipAmmo.valraw()) - projectilesFired,0f); // Don't allow clip size to exceed its max reserves
						}
					} else {
						currentClipAmmo.Set(currentClipAmmo.valraw() - projectilesFired,0f);
					}
					
					//Transition hack test, you need to do this to properly have the timeout interpolated
					if(this.transitionFire) {
						// Clearing negative debt stops transition fire from catching up with extra
						// rounds on the next step.
						fireTimeout = Mathf.Max(fireTimeout, 0f);
					}
					
					// Example: delay 0.1, 3 rounds, timeout -0.25 leaves 0.05 seconds until the
					// next shot.
					fireTimeout += (fireDelay * projectilesFired );
					
					// This is to help players have a little leeway between burst shots -- this is a hack for iron sight shot to shot response times
					if( playerWeapon && CheckFireMode(FireMode.Burst) && fireRoundsStart > 1) {
						// A player burst of more than one round waits only half the normal gap
						// between its rounds. Once the burst ends, the remaining timeout is
						// multiplied by the burst size, e.g. 3 times, to space whole bursts apart.
						fireTimeout *= 0.5f;
					}
					
					// Check if burst is finished or ammo expended
					fireRounds -= projectilesFired;
					// The test is for exactly zero; each step fires no more than fireRounds, so
					// the count lands on zero.
					if(fireRounds == 0) {
						SetLogicMode((int)WeaponMode.Idle);
						if( playerWeapon && CheckFireMode(FireMode.Burst) && fireRoundsStart > 1) {
							fireTimeout *= fireRoundsStart;
						}
					}
				
				if(projectilesFired * (int)Time.time != (weaponTimeNum ^ weaponRand) )
				{
					
					if( EnemyManager.GetMainPlayer() != null )
					{
						EnemyManager.GetMainPlayer().statShotsFiredMismatches += 1;
					}
					
				}
				
			}
		}
	}
	
	private void Fire_End(int NextMode) {
		// Audio stuff
		if(     CheckFireMode(FireMode.Burst)
			|| CheckFireMode(FireMode.Automatic)
			|| CheckFireMode(FireMode.DualWieldAutomatic) ) {
			if(playerWeapon) {
				//if this is the second gun of a dualwield loadout, and the fireType is Automatic,
				//there is no shotSound other than the reloadSound
				if(weaponIndex == 1 && CheckFireMode(FireMode.DualWieldAutomatic)) {
					
				} else {
					string shotAudio = AudioPlayerShot();
					if(shotAudio != string.Empty && shotSoundActive && gameObject != null) {
						Fabric.EventManager.Instance.PostEvent(shotAudio,StopShotAudioAction,gameObject);
					}
				}
			}
		} else {
			// A non-looping enemy weapon clears its flag here, while an automatic one keeps it
			// until EnemyFireReallyEnd.
			if(!playerWeapon) {
				enemyAudioStarted = false;
			}
		}
		
		if(playerWeapon) {
			string shellCasingAudio = AudioShellCasing();
			if(shellCasingAudio != string.Empty && gameObject != null) {
				Fabric.EventManager.Instance.PostEvent(shellCasingAudio,StopShotAudioAction,gameObject);
			}
		}
		currentFireReadyTime = 0;
		shotSoundActive = false;
	}

	/// <summary>
	/// Does the same player shot-sound stop as Fire_End without leaving the Fire mode. It does not
	/// stop the casing sound.
	/// </summary>
	public void CheckStopFireSounds() {
		if(     CheckFireMode(FireMode.Burst)
			|| CheckFireMode(FireMode.Automatic)
			|| CheckFireMode(FireMode.DualWieldAutomatic) ) {
			if(playerWeapon) {
				//if this is the second gun of a dualwield loadout, and the fireType is Automatic,
				//there is no shotSound other than the reloadSound
				if(weaponIndex == 1 && CheckFireMode(FireMode.DualWieldAutomatic)) {
					
				} else {
					string shotAudio = AudioPlayerShot();
					if(shotAudio != string.Empty && shotSoundActive) {
						Fabric.EventManager.Instance.PostEvent(shotAudio,StopShotAudioAction,gameObject);
					}
				}
			}
		} 
		
		shotSoundActive = false;
	}
	
	/// <summary>
	/// Called from StopFire. It stops the enemy looping shot for burst or automatic weapons, and
	/// only once after a start.
	/// </summary>
	public void EnemyFireReallyEnd() {
		if(enemyAudioStarted) {
			if(     CheckFireMode(FireMode.Burst)
					|| CheckFireMode(FireMode.Automatic)
					|| CheckFireMode(FireMode.DualWieldAutomatic) ) {
				
				string enemyAudio = AudioEnemyShot();
				if(enemyAudio != string.Empty) {
					Fabric.EventManager.Instance.PostEvent(enemyAudio,StopShotAudioAction, gameObject);
				}
			}
			enemyAudioStarted = false;
		}
	}
	
	private void Audio_OnFire(GameObject attachAudioProjectile) {
		// Player weapons play shot and casing sounds once per Fire entry, because Fire_Start
		// resets firstShot.
		if(firstShot) {
			firstShot = false;
			if(playerWeapon) {
				//if this is the second gun of a dualwield loadout, and the fireType is Automatic,
				//there is no shotSound other than the reloadSound
				if(weaponIndex == 1 && CheckFireMode(FireMode.DualWieldAutomatic)) {
					
				} else {
					
					string soundShotPlayer = AudioPlayerShot();
					if(soundShotPlayer != string.Empty) {
						Fabric.EventManager.Instance.PostEvent(soundShotPlayer,gameObject);
						shotSoundActive = true;
					}
					
					string shellCasingAudio = AudioShellCasing();
					if(shellCasingAudio != string.Empty) {
						Fabric.EventManager.Instance.PostEvent(shellCasingAudio,gameObject);
					}
				}
			} else {
				if(!enemyAudioStarted) {
					string enemyShotAudio = AudioEnemyShot();
					if(enemyShotAudio != string.Empty) {
						
						// With an RPG projectile, the enemy sound follows the projectile and is
						// stored as its flight sound.
						if(attachAudioProjectile != null) {
							Fabric.EventManager.Instance.PostEvent(enemyShotAudio,attachAudioProjectile);
							
							Projectile p = attachAudioProjectile.GetComponent<Projectile>();
							if(p != null) { p.audioFlight = enemyShotAudio; }
							
						} else {
							Fabric.EventManager.Instance.PostEvent(enemyShotAudio,gameObject);
						}
						
					}
				}
				// Enemy automatic fire starts its sound once until stopped. Other enemy modes
				// re-arm firstShot so every shot plays.
				if(CheckFireMode(FireMode.Automatic) || CheckFireMode(FireMode.DualWieldAutomatic)) {
					enemyAudioStarted = true;
				} else {
					//reset after every shot
					firstShot = true;
				}
			}
		}
	}
	
	UnityEngine.GameObject  CreateProjectile( UnityEngine.Vector3 position, UnityEngine.Quaternion qRot, int blastIndex, WeaponDatabase.AmmoType projectileType = WeaponDatabase.AmmoType.Normal ) {
		
		UnityEngine.GameObject result = null;
		if(projectileSet != null) {
			UnityEngine.GameObject prefab = projectileSet.GetProjectilePrefab(ownerType,projectileType);
			if(prefab != null) {
				// ownerType is written onto the prefab's SplashDamage before instantiating from
				// the pool.
				SplashDamage damage = prefab.GetComponent<SplashDamage>();
				if(damage != null) {
					damage.ownerType = ownerType;
				}
				
				result = SceneManager.ObjectPools.Instantiate(prefab, position,qRot,null,false);
			}
		}
		if(result) {
			Projectile projectile = result.GetComponent<Projectile>();
			if(projectile) {
				projectile.OnFire(this);
				projectile.blastIndex = blastIndex;
			}
			
			if(this.fireForceMiss)
				result.layer = result.layer & ~(1 << 3);
			
			WeaponThrown thrown = result.GetComponent<WeaponThrown>();
			if(thrown) {
				// With no target, a point 10 units ahead of the weapon is used. It is stored back
				// in fireTarget, so later throws in the same request reuse it.
				if(!this.fireTarget.HasValue) {
					this.fireTarget = position + transform.forward * 10f;
				}
				thrown.SetTargetPos(this.fireTarget.Value);
				thrown.damage = 0f;
				thrown.blastIndex = blastIndex;
				thrown.attackDamageHandler = attackDamageHandler;
				isThrown = true;
			} else {
				isThrown = false;
			}
			
			// A spawned object that is itself a Weapon inherits this weapon's attack source and
			// owner.
			Weapon weapon = result.GetComponent<Weapon>();
			if(weapon) {
				weapon.attackSource = attackSource;
				weapon.ownerType = ownerType;
			}
		}
		return result;
	}
	
	public void OnDestroy() {
		
		if(WeaponDBInstance != null) {
			// Only sequences that can leave a sound playing are stopped, and only while the audio
			// manager still exists.
			if( CheckFireMode(FireMode.Burst) || CheckFireMode(FireMode.Automatic) || CheckFireMode(FireMode.DualWieldAutomatic) || CheckAmmoType(WeaponDatabase.AmmoType.RPG)) {
				if(Fabric.EventManager.IsInitialised()) {
					if(playerWeapon) {
						//kill shot sound in the event that we fish to prevent it from continuing indefinitely
						string shotAudio = AudioPlayerShot();
						if( shotAudio != string.Empty  ) {
							Fabric.EventManager.Instance.PostEvent(shotAudio,Fabric.EventAction.StopSound,gameObject);
						}
						string shellCasingAudio = AudioShellCasing();
						if( shellCasingAudio != string.Empty ) {
							Fabric.EventManager.Instance.PostEvent(shellCasingAudio,Fabric.EventAction.StopSound,gameObject);
						}
					} else {
						string enemyShotAudio = AudioEnemyShot();
						if( enemyShotAudio != string.Empty ) {
							Fabric.EventManager.Instance.PostEvent(enemyShotAudio,Fabric.EventAction.StopSound,gameObject);
						}
					}
				}
			}
		}
	}

	private bool Fire_CanChange(int ToMode) {
		// Registered as Fire's change check: it refuses only a request to enter Fire again, so an
		// active sequence is not restarted.
		return (ToMode != (int)WeaponMode.Fire);
	}
	#endregion
	#region Reload

	private void Reload_Start(int PrevMode) {
		fireTimeout = 0f;
		ammoVisible = false;
	}

	private void Reload_Update() {
		reloadTimeout = Mathf.Max(0f, reloadTimeout - Time.deltaTime);
		if(reloadTimeout == 0f) 
			SetLogicMode((int)WeaponMode.Idle);
	}

	private void Reload_End(int NextMode) {
		// Refill equals the missing rounds capped by the reserve. Example: capacity 30, clip 12
		// and a large reserve adds 18. The special-ammo override also ends here.
		int oldClip = GetClipCapacity() - (int)currentClipAmmo.valraw();
		oldClip = Mathf.Min(oldClip, ammo);
		projTypeOverride = WeaponDatabase.AmmoType.Undefined;
		currentClipAmmo = new CA(currentClipAmmo.valraw() + oldClip,0f);
	}

	private bool Reload_CanChange(int ToMode) {
		// Registered as Reload's change check: the mode can change only once the timer has reached
		// zero.
		return reloadTimeout == 0f;
	}

	#endregion

	public void DropWeapon() {
		
		// Stopping fire first ends the Fire mode and its sounds before the weapon becomes loose.
		StopFire();
		
		SceneManager.AddToPartition(transform, PartitionID.Enemy);
		
		UnityEngine.Rigidbody rb = gameObject.GetComponent<UnityEngine.Rigidbody>();
		if(rb == null){
			rb = gameObject.AddComponent<UnityEngine.Rigidbody>();

			// A new rigidbody with no stored collider gets a capsule 1 unit long along local Z
			// (direction 2) and radius 0.1, which is then kept as the drop collider.
			if(rigidBodyCollider == null){
				//given that we just added one, there are no colliders in our object hierarchy
				//add a simple collider as we will be testing using Physics.CapsuleCast and Physics.RayCast
				UnityEngine.CapsuleCollider weaponCollider = gameObject.AddComponent<UnityEngine.CapsuleCollider>();
				weaponCollider.center = new UnityEngine.Vector3(0f,0f,0.1f);
				weaponCollider.radius = 0.1f;
				weaponCollider.height = 1f;
				weaponCollider.direction = 2;
				rigidBodyCollider = weaponCollider;
			}
		}
		
		if (rb != null) {
			rb.isKinematic = false;
			if(rigidBodyCollider != null){
				rigidBodyCollider.enabled = true;
			}
			//we must be on the enemy layer, especially when flinging enemies weapons
			gameObject.layer = LayerMask.NameToLayer("Enemy");
			UnityEngine.Vector3 force = UnityEngine.Vector3.up * UnityEngine.Random.Range(0.5f, 2);
			force.x = UnityEngine.Random.Range(-transform.right.x, transform.right.x);
			force.z = UnityEngine.Random.Range(-transform.right.z, transform.right.z);
			force += transform.forward * UnityEngine.Random.Range(0.25f, 0f);
			// Force is up 0.5 to 2 plus random sideways components within the weapon's right axis,
			// scaled by 3. Applying it 50 units off the centre of mass in a random direction adds
			// spin. Acceleration mode ignores the mass.
			rb.AddForceAtPosition(force*3f, rb.worldCenterOfMass + UnityEngine.Random.onUnitSphere * 50, UnityEngine.ForceMode.Acceleration);
		}
	}
}
