/*
 * Runs one player character: it builds the character model, colliders, damage handling and
 * weapons, then drives them through a mode state machine on logicController. Awake reads the body
 * type and sizes the two-slot scriptWeapon array. Start registers the mode handlers, creates the
 * skin and weapon, and enters LevelIntro. Modes then usually go LevelIntro, LevelStart,
 * LevelEnterCover, Idle, Transition, Aiming or AimingSniper, back through Transition, and on to
 * Idle or ReloadingWeapon. Update runs the active brain and frame bookkeeping, and LateUpdate
 * pushes ammo to the animator, steps the logic controller and turns the body toward the aim point.
 * The handlers share state such as targetState, reloadRequest, firstShotFromCover,
 * aimPositionRaycastHit and dualWieldWeaponToFire.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

//Code for player character
public class Player : CharController
{
	/// <summary>
	/// Each value is used as an int mode id with logicController. RegisterLogicModes gives handlers
	/// to every value except None and Mauled, and Hit still treats Mauled as a mode in which damage
	/// counts.
	/// </summary>
	public enum PlayerMode
	{
		None,
		Idle,
		Transition,
		Aiming,
		Moving,
		Hit,
		Dead,
		EnterCover,
		LevelEnterCover,
		LevelStart,
		SelectingNextCover,
		ReloadWaitForSwipe,
		ReloadingWeapon,
		Mauled,
		LevelComplete,
		ThrowGrenade,
		LevelIntro,
		AimingSniper
	};
	
	/// <summary>
	/// Passed to UpdateAiming as an int. AimOnly (0) stops the weapons, and 1 to 3 fire.
	/// AimTransition (2) and AimAndFireSniper (3) also fire from blendFromCoverFirePoint instead of
	/// the gun itself.
	/// </summary>
	public enum AimingMode
	{
		AimOnly,
		AimAndFire,
		AimTransition,
		AimAndFireSniper,
	};
	
	/// <summary>
	/// The per-frame reading of a touch in the sniper update methods; each one maps Exit, Fire and
	/// Aiming onto leaving the scope, firing or aiming only.
	/// </summary>
	public enum SniperPressPos
	{
		None,
		Fire,
		Aiming,
		Exit,
	};
	
	public bool showDebugInfo = false;
	
	/// <summary>
	/// Sphere on the root object, filled in by CreatePlayer. It is enabled only in first-person
	/// cover, and Update moves its centre to the main camera every frame.
	/// </summary>
	public SphereCollider 			collider_1stPerson = null;
	/// <summary>
	/// The body capsule and head sphere that CreatePlayer adds. StartCoverPointSequence enables
	/// them only when the cover is not first-person.
	/// </summary>
	public List<Collider>			collider_3rdPerson = new List<Collider>();
	public Profile.DEPRECATEDCrewSlots	profileCrewSlot;
	
	/// <summary>
	/// playerBrain_Active points at one of these two brains. SetAutoFire, SetPlayerSelectActive and
	/// CheckForAutoplayManualTakeover swap between them.
	/// </summary>
	public Player_AIUser_Brain		playerBrain_UserAutomated = new Player_AIUser_Brain();
	public Player_User_Brain		playerBrain_User = new Player_User_Brain();
	
	/// <summary>
	/// The mode Transition_Update switches to once the animator stops blending. Transition_Start
	/// picks it from the previous mode. UpdateAiming compares it with 3, which is PlayerMode.Aiming
	/// (None=0, Idle=1, Transition=2, Aiming=3).
	/// </summary>
	private int targetState;
	/// <summary>
	/// Stage marker for EnterCover_Update. It is -1 until the START state is seen, then the START
	/// hash, then the hash of the entry clip that followed.
	/// </summary>
	private int stateStartAnim;
	
	/// <summary>
	/// Update calls UpdateBrain on this every frame while the level plays, and the aiming code
	/// calls it without a null check. It must be set before the level starts.
	/// </summary>
	public Player_Brain_Base		playerBrain_Active;
	
	/// <summary>
	/// Frenzy mode. It changes only through SetAutoFire, and it decides which brain
	/// CheckForAutoplayManualTakeover may switch to.
	/// </summary>
	private bool autoFireEnabled = false;
	public bool disableRenderAtStart = true;
	
	public Transform initialCoverPoint;
	public CoverPoint currentCoverPoint;
	public CoverPoint activateNextCoverPoint = null;			// This is used to delay the removal of an action scene prefab for the current cover point
	/// <summary>
	/// Target pose of the current cover, written by StartCoverPointSequence. UpdateStanceShift
	/// eases the transform toward it every frame.
	/// </summary>
	private Vector3 coverPointPosition = Vector3.zero;
	private Quaternion coverPointRotation = Quaternion.identity;
	private Vector3 coverPointSceneCentre = Vector3.zero;
	public bool usingRightHandCover { get; private set; }
	public bool usingStandingCover { get; private set; }
	public bool noCover { get; private set; }
	/// <summary>
	/// When true, EnterCover_Update never moves to Idle, so the player stays in the cover-entry
	/// mode.
	/// </summary>
	public bool inactiveAtCover { get; private set; }
	public bool view1stPersonCover = false;
	
	public RuntimeAnimatorController forceInitialAnimController;
	
	public Camera 			deathCameraDefault;
	
	/// <summary>
	/// Seconds counted in Aiming since Aiming_Start or the last InitReleaseTimer call. In sniper
	/// stationary mode it counts the time without a centre press instead.
	/// </summary>
	private float			aimReleaseTimer = 0f;
	private float			aimInterpSpeed = 0.4f;
	
	private float			aimCurrent_Facing;
	private float			aimCurrent_Pitch;
	
	/// <summary>
	/// The result code from the brain's DoAimRaycasts. A value of 3 drops aiming to AimOnly and
	/// blocks the body-facing adjustment. For players that are not selected, 2 does the same.
	/// </summary>
	protected int 			RaycastToTargetSuccess;
	/// <summary>
	/// Copied from HUDManager in Start. When true, GetAdjustedAimPosition raises the touch point
	/// above the finger.
	/// </summary>
	private bool			aimAboveOn;

	public ScopeCamera 		scopeCameraController;
	/// <summary>
	/// World point passed to every Fire call and to UpdateTargetPosition. UpdateAiming zeroes it
	/// before each brain raycast, and the scope camera is seeded from it.
	/// </summary>
	[System.NonSerialized]
	public Vector3 aimPositionRaycastHit = Vector3.zero;
	
	[System.NonSerialized]
	public Vector3 aimPosRaw;

	/// <summary>
	/// Set when a shot sequence starts (a transition from Idle or reload, sniper entry, or a
	/// grenade release), and cleared by WeaponFiredCallback. While it is set, UpdateAiming keeps
	/// running even if the brain reports it is not aiming.
	/// </summary>
	protected bool firstShotFromCover;
	/// <summary>
	/// Makes the dry-fire click post once per empty trigger hold. It is cleared after a shot fires
	/// or when Aiming_Update sees the aim released.
	/// </summary>
	private bool playedDryFire;
	/// <summary>
	/// Index (0 or 1) of the gun whose turn it is in AlternateShots dual wield. WeaponFiredCallback
	/// flips it after each shot, and RedistributeDualWieldAmmo gives this gun the larger half.
	/// </summary>
	private int dualWieldWeaponToFire;
	/// <summary>
	/// Multiplies the left-hand IK weight. OnAnimatorIK sets it to 0 in ThrowGrenade mode and to 1
	/// otherwise.
	/// </summary>
	private float grenadeThrowIKWeightMult = 1f;

	/// <summary>
	/// Time left before the next bullet goes in during a reload. ReloadingWeapon_Start seeds it
	/// with one bullet's time.
	/// </summary>
	protected CA reloadTimer = new CA(0f, 0f);
	protected string reloadSoundStarted = string.Empty;
	/// <summary>
	/// Multiplier on the reload time step. ReloadingWeapon_Start sets it to 1 for the selected
	/// player, and HandleManualReloadSpeedUp raises it to at most 2.
	/// </summary>
	private CA reloadSpeedUp =  new CA(0f, 0f);
	
	public WeaponProjectile[] scriptWeapon;
	public GameObject blendFromCoverFirePoint;
	
	/// <summary>
	/// True once a swipe attempt was released too early. After that, HandleManualReloadSpeedUp only
	/// counts repeated taps.
	/// </summary>
	private bool messedUpReloadSwipe;
	private Vector3 reloadMouseDownPosition;
	private float reloadMouseDownTime;
	

	// This is all the info to calculate if a manual reload request is needed
	private bool reloadRequest;
	/// <summary>
	/// Set by DoAmmoSwap. It makes the next ReloadingWeapon_End skip the special-ammo reload once.
	/// </summary>
	private bool specialReloadRequest;
	
	/// <summary>
	/// Once set, the sniper update waits for the scope to zoom out, then returns to Transition.
	/// </summary>
	private bool sniperExitMode = false;
	
	/// <summary>
	/// Regeneration starts after more than 4 seconds with no registered hit, and only while
	/// replenishHealthRate is above zero. SetupPlayerHealth resets the rate to 0.
	/// </summary>
	private float timeSinceLastHit = 0f;
	private float replenishHealthRate = 0f;
	
	/// <summary>
	/// When above zero, CreateWeapon and CreateAttachWeapon build this weapon instead of the
	/// profile's weapon. SwitchToWeapon writes it on every switch.
	/// </summary>
	public WeaponDatabase.WeaponID weaponForcedID = WeaponDatabase.WeaponID.None;
	public int weaponForcedIDInt = 0;
	/// <summary>
	/// weaponMainFireID keeps the main gun while an alternate weapon is in use, and
	/// weaponAlternateFireID marks that an alternate weapon is active. ReloadingWeapon_Start and
	/// EnterCover_Start check it.
	/// </summary>
	private WeaponDatabase.WeaponID weaponMainFireID = WeaponDatabase.WeaponID.None;
	private WeaponDatabase.WeaponID weaponAlternateFireID = WeaponDatabase.WeaponID.None;

	/// <summary>
	/// Left foot position recorded in EnterCover_End. ClampFoot shifts the body horizontally to
	/// keep the foot there.
	/// </summary>
	protected Vector3 ikFootPlantPosition;
	
	/// <summary>
	/// Marks the user-controlled player. Start sets it when the object's name contains "Main", and
	/// it gates the HUD, stats, sounds and reload swipes.
	/// </summary>
	public bool playerSelectActivated;
	/// <summary>
	/// Seconds before fire-from-idle is allowed. It is 0.5 after selection and 1 after leaving
	/// sniper mode for the next cover, and Update counts it down.
	/// </summary>
	[System.NonSerialized]
	public float newPlayerSelectedFireDelay = 0.0f;
	
	protected Transform				objAnimator;
	protected Rigidbody				objRigidBody;
	
	public bool useDebug = false;
	GameObject dbgObjPointAt;
	
	bool playerEnabled = false;
	
	public CoverPointPositioner coverPointPositioner;

	public bool clampedFoot = true;
	private float FACING_EXTENTS = 35.0f;
	private float TILT_EXTENTS = 25.0f;
	
	public bool doWeaponToTargetFacing = true;
	public bool ikHandLink = true;
	
	/// <summary>
	/// Multiplied into each weapon's damageMultiplier in UpdateAiming. UpdateHealthBar sets it back
	/// to 1 for the selected player.
	/// </summary>
	private float healthBasedAttackBoost = 1f;
	
	/// <summary>
	/// Records the first press after entering cover. From then on EnterCover_Update aims on every
	/// frame until the mode ends.
	/// </summary>
	private bool enterCoverMousePressed = false;
	
	// Stats
	public int statMainWeaponClipSize;
	/// <summary>
	/// Counters reset in Start and updated by the reload, switch and fire code. Nothing in this
	/// class reads them back.
	/// </summary>
	public int statTotalReloads;
	public int statManualReloads;
	public int statFastReloads;
	public int statReloadBulletsAdded;
	public int statShotSequencesStarted;
	public int statSwitchWeaponCount;
	public float statMainWeaponReloadTime;
	public float statMainWeaponReloadTimeModAbility;
	public bool statReloadTimeModifiedAbility;
	public float statMainWeaponReloadTimeModAll;
	public bool statReloadTimeModifiedAll;
	public float statShotsFiredMismatches;
	public int shots_fired_manual;
	public int shots_fired_frenzy_auto;
	public int shots_fired_frenzy_manual;
	/// <summary>
	/// Integer percentage of all shots that the automated brain fired in frenzy, recomputed on
	/// every shot.
	/// </summary>
	public int shots_fired_frenzy_auto_perc;
	public int frenzy_mode_toggle_count;
	/// <summary>
	/// A fraction between 0 and 1, not a percentage. For example, 3 seconds in frenzy and 9 seconds
	/// out give 3 / 12 = 0.25.
	/// </summary>
	public float frenzy_mode_time_perc;
	private float frenzyModeTimeActive;
	private float frenzyModeTimeInactive;
	/// <summary>
	/// While true, Update checks each frame whether the clip has dropped below full so the reload
	/// hint can be shown once.
	/// </summary>
	private bool toolTipWeaponReloadCheck;
	
	public string assetOverride = string.Empty;
	public float accuracyStat = 1f;
	public float maximumAccuracyOffset = 1f;
	
	// Animator Variables
	public static int START = Animator.StringToHash("Base Layer.START");
	/// <summary>
	/// Full-path state hashes, compared with currentBaseState.nameHash. The state names must match
	/// the states in every controller the player switches to.
	/// </summary>
	public static int Idle = Animator.StringToHash("Base Layer.IdleL/R");
	public static int Reload = Animator.StringToHash("Base Layer.ReloadL/R");
	public static int ReloadEnter = Animator.StringToHash("Base Layer.ReloadEnter");
	public static int ReloadLoop = Animator.StringToHash("Base Layer.ReloadLoop");
	public static int ReloadExit = Animator.StringToHash("Base Layer.ReloadExit");
	public static int Flinch = Animator.StringToHash("Base Layer.FlinchL/R");
	public static int Enter1 = Animator.StringToHash("Base Layer.EnterCover");
	public static int Enter2 = Animator.StringToHash("Base Layer.EnterCover_Slide");
	public static int Enter3 = Animator.StringToHash("Base Layer.EnterCover_Long");
	public static int Enter4 = Animator.StringToHash("Base Layer.EnterCover_Long_B");
	public static int EnterCS1 = Animator.StringToHash("Base Layer.ENTER_CS1");
	public static int EnterCS2 = Animator.StringToHash("Base Layer.ENTER_CS2");
	public static int EnterCS3 = Animator.StringToHash("Base Layer.ENTER_CS3");
	public static int IntroCS1 = Animator.StringToHash("Base Layer.INTRO_CS1");
	public static int IntroCS2 = Animator.StringToHash("Base Layer.INTRO_CS2");
	public static int IntroCS3 = Animator.StringToHash("Base Layer.INTRO_CS3");
	public static int ExitCS1 = Animator.StringToHash("Base Layer.EXIT_CS1");
	public static int ExitCS2 = Animator.StringToHash("Base Layer.EXIT_CS2");
	public static int ExitCS3 = Animator.StringToHash("Base Layer.EXIT_CS3");
	
	public static int ThrowGrenade = Animator.StringToHash("Base Layer.ThrowGrenade");
	public static int deathStanding = Animator.StringToHash("Base Layer.DEATH_St");
		
	public static int mauled = Animator.StringToHash("Base Layer.Mauled");
	
	/// <summary>
	/// Animator parameter hashes. The parameters must exist in each assigned controller for the Set
	/// and Get calls to work on them.
	/// </summary>
	protected static int animVAR_ResetAnimState = Animator.StringToHash("ResetAnimState");
	protected static int animVAR_MagazineAmmoCount = Animator.StringToHash("MagazineAmmoCount");
	protected static int animVAR_RightHandCover = Animator.StringToHash("RightHandCover");
	protected static int animVAR_NearMiss = Animator.StringToHash("NearMiss");
	protected static int animVAR_AimDirection = Animator.StringToHash("AimDirection");
	protected static int animVAR_AimPitch = Animator.StringToHash("AimPitch");
	protected static int animVAR_ExtendedIdleCount = Animator.StringToHash("ExtendedIdleCount");
	protected static int animVAR_ExtendedIdleTimer = Animator.StringToHash("ExtendedIdleTimer");
	protected static int animVAR_CoverStand = Animator.StringToHash("CoverStand");
	protected static int animVAR_AnimPlayDeath = Animator.StringToHash("AnimPlayDeath");
	protected static int animVAR_AnimPlayReload = Animator.StringToHash("AnimPlayReload");
	protected static int animVAR_IntroAnim = Animator.StringToHash("IntroAnim");
	protected static int animVAR_IsActivePlayer = Animator.StringToHash("IsActivePlayer");
	protected static int animVAR_Curve_IKLeftHand = Animator.StringToHash("Curve_IKLeftHand");
	protected static int animVAR_Curve_IKRightHand = Animator.StringToHash("Curve_IKRightHand");
	protected static int animVAR_Curve_AnimEvent = Animator.StringToHash("AnimEventCurve");
	protected static int animVAR_StartMaul = Animator.StringToHash("StartMaul");
	protected static int animVAR_EndMaul = Animator.StringToHash("EndMaul");
	protected static int animVAR_ThrowGrenadeTrigger = Animator.StringToHash("ThrowGrenadeTrigger");
	protected static int animVAR_Sprint = Animator.StringToHash("Sprint");
	protected static int animVAR_SwitchStanceTrigger = Animator.StringToHash("SwitchStance");
	protected static int animVAR_WeaponType = Animator.StringToHash("WeaponType");
	
	
	/// <summary>
	/// SetPlayerSelectActive(true) sets mainPlayerStatic, and deselecting does not clear it.
	/// Transition_Update aims only for this instance, and LevelIntro_Start uses it to choose the
	/// starting cover.
	/// </summary>
	public static Player mainPlayerStatic = null;
	public static Player allyPlayerStatic = null;
	
	public int GetDualWieldWeaponToFire()
	{
		return dualWieldWeaponToFire;
	}
		
	public int FrontEndDisplayIndex { get; set; }
	/// <summary>
	/// Returns false here, so Start shows the player and creates the skin and weapon. An override
	/// that returns true skips those steps.
	/// </summary>
	public virtual bool FrontEndCharacter()
	{
		return false;
	}
	
	public bool isTargettedByDog{ get; set; }
	
	public bool PlayerEnabled
	{
		get
		{
			return playerEnabled;
		}
	}
	/// <summary>
	/// True only after CreatePlayer found a prefab. HandleManualReloadRequest uses it before
	/// counting a manual reload.
	/// </summary>
	public override bool IsActive()
	{
		return playerEnabled;
	}
	public bool DisableAiming { get; set; }

	public string BodyKey { get { return bodyKey; } }
	/// <summary>
	/// Clears the swipe start, so a press made before pausing cannot count as a reload swipe.
	/// HandleManualReloadSpeedUp then waits for a fresh press.
	/// </summary>
	public override void OnPause( bool doPause )
	{
		reloadMouseDownPosition = Vector3.zero;
		reloadMouseDownTime = 0f;
		
		base.OnPause( doPause );
	}
	
	/// <summary>
	/// Default body type. Awake overwrites it from the profile's body card, and it selects the
	/// prefab in GetPlayerPrefab and the model shown through PlayerManager.
	/// </summary>
	string bodyKey = "BlackMale";
	
	// Load Player Data from Profile Manager...
	protected virtual void Awake()
	{
		// Awake runs before Start, so bodyKey and the two weapon slots are ready when Start shows
		// the player and builds the character.
		MetaCard bodyMetaCard = ProfileManager.Instance.FindCard( ProfileManager.Instance.GetBody() );
		CharacterCardDefinition charCard = CardDefinitionManager.Instance.CardDefinitionFromExternalID(bodyMetaCard.externalID) as CharacterCardDefinition;
		bodyKey = charCard.bodyType;
		
		InitialiseWeaponVariables();
	}
	
	/// <summary>
	/// Called every Update. The personal crown shows while its halo time is still in the future,
	/// and the cartel crown needs a valid cartel UID, loaded cartel data and a future cartel halo.
	/// </summary>
	protected virtual void MaintainCrowns()
	{
		bool isPlayerCrown = ProfileManager.Instance.GetProfile().HaloPersonal.IsInTheFuture();
		bool isCartelCrown = ProfileManager.Instance.GetProfile().CartelUID.Valid() && ProfileManager.Instance.CartelData != null && ProfileManager.Instance.CartelData.HaloCartel.IsInTheFuture();
		
		DoMaintainCrowns( isPlayerCrown, isCartelCrown);
	}
	
	private void InitialiseWeaponVariables()
	{
		// Replaces the array when it is missing or has fewer than two entries, so slots 0 and 1
		// can be indexed afterwards. Each call adds a new fire-point child 1.6 units above the
		// origin, which AimTransition fire uses as the remote fire transform.
		if( scriptWeapon == null || scriptWeapon.Length < 2 )
		{
			scriptWeapon = new WeaponProjectile[NUMBER_OF_WEAPONS];
		}
		blendFromCoverFirePoint = new GameObject();
		blendFromCoverFirePoint.name = "BlendFromCoverFirePoint";
		blendFromCoverFirePoint.transform.parent = transform;
		blendFromCoverFirePoint.transform.localPosition = new Vector3( 0f, 1.6f, 0f );
		blendFromCoverFirePoint.transform.rotation = new Quaternion( 0, 0, 0, 1 );
	}
	
	/// <summary>
	/// Clears the alternate marker and switches back to the remembered main gun without an ability
	/// card. Passing false leaves the animator controller as it is.
	/// </summary>
	private void SwitchBackToDefaultWeapon( bool switchAnimation = true )
	{
		weaponAlternateFireID = WeaponDatabase.WeaponID.None;
		SwitchToWeapon( (int)weaponMainFireID, 0, switchAnimation );
	}
	
	/// <summary>
	/// Records the main gun from slot 0 the first time an alternate is requested. A weaponID of 0
	/// returns to that gun; any other ID switches and reloads. The ammo reset then applies to
	/// whatever slot 0 holds. A forceAmmo of -1 keeps the clip, while 5, for example, sets both the
	/// clip and overrideClipCapacity to 5.
	/// </summary>
	public void SwitchToAlternateWeapon( int weaponID, int forceAmmo = -1, bool isAbilityWeapon = false, int abilityCardID = 0)
	{
		if( weaponMainFireID == WeaponDatabase.WeaponID.None )
		{
			weaponMainFireID = (WeaponDatabase.WeaponID)scriptWeapon[0].WeaponDBInstance.externalID;
		}
		
		weaponAlternateFireID = (WeaponDatabase.WeaponID)weaponID;
		
		if( weaponID == 0 )
		{
			SwitchBackToDefaultWeapon();
		}
		else
		{
			SwitchToWeapon( weaponID, abilityCardID );
			scriptWeapon[0].Reload();
			statTotalReloads++;
		}
		{	// Ammo Reset
			scriptWeapon[0].SetIsCraftWeapon( isAbilityWeapon, abilityCardID );
			if( forceAmmo != -1 )
			{
				scriptWeapon[0].SetCurrentClipAmmo( forceAmmo );
				scriptWeapon[0].overrideClipCapacity = forceAmmo;
			}
		}
	}
	
	/// <summary>
	/// weaponForcedID is written before the same-weapon early return, so a later CreateWeapon
	/// builds this ID even when nothing visibly changed. Otherwise every child WeaponProjectile is
	/// stopped and hidden. The one whose externalID matches becomes slot 0 with its renderers
	/// enabled, and if none matches, a new weapon is built. Only slot 0 is reassigned here.
	/// </summary>
	private void SwitchToWeapon( int WeaponID, int abilityCardID = 0 , bool switchAnimation = true)
	{
		HUDManager.Hide("HUD_SpeechBubbleWeaponSwitch");
		statSwitchWeaponCount++;
		weaponForcedID = (WeaponDatabase.WeaponID)WeaponID;
		
		if(WeaponID == scriptWeapon[0].WeaponDBInstance.externalID)
		{
			return;
		}

		WeaponProjectile[] allWeapons = gameObject.GetComponentsInChildren<WeaponProjectile>(true);
		bool bCreateWeapon = true;
		
		foreach(WeaponProjectile weapon in allWeapons)
		{
			weapon.CheckStopFireSounds();
			weapon.gameObject.SetActive(false);
		}
		
		foreach(WeaponProjectile weapon in allWeapons)
		{
			if(weapon.WeaponDBInstance.externalID == WeaponID)
			{
				scriptWeapon[0] = weapon;
				weapon.gameObject.SetActive(true);
				Renderer[] weapon_compenents = weapon.gameObject.GetComponentsInChildren<Renderer>(true);
				foreach( Renderer weapon_com in weapon_compenents )
				{
					weapon_com.enabled = true;
				}
				bCreateWeapon = false;
				reloadRequest = false;
			}
		}
		
		if(bCreateWeapon)
		{
			CreateWeapon( abilityCardID );
		}
		
		if( switchAnimation )
		{
			// The animator controller is replaced only when SetupRuntimeAnimController finds one
			// for this weapon. This also updates the WeaponType float.
			RuntimeAnimatorController newAnimController = SetupRuntimeAnimController(WeaponID);
			if( newAnimController != null )
			{
				anim.runtimeAnimatorController = newAnimController;
			}
		}
	}
	
	/// <summary>
	/// Uses the profile weapon unless weaponForcedID is above zero. Slot 1 is created only for
	/// dual-wield IDs, and CreateAttachWeapon picks the same ID again by the same rule.
	/// </summary>
	protected virtual void CreateWeapon( int abilityCardID = 0 )
	{
		int weaponID = MonoSingletonAuto<ProfileManager>.Instance.PlayerWeaponID( );
		
		if( weaponForcedID > 0 )
		{
			weaponID = (int)weaponForcedID;
		}
		
		CreateAttachWeapon(0, abilityCardID);
		
		if( WeaponDatabase.IsDualWield( weaponID ) )
		{
			CreateAttachWeapon(1, abilityCardID);
		}
	}
	
	/// <summary>
	/// Crew slot 0 gives PlayerMain and every other slot gives PlayerSub. SetWeapon and
	/// SetPlayerSelectActive can later overwrite the weapon's ownerType.
	/// </summary>
	protected virtual Weapon.OwnerType GetWeaponOwnerType()
	{
		return (profileCrewSlot == 0) ? Weapon.OwnerType.PlayerMain : Weapon.OwnerType.PlayerSub;
	}
	
	/// <summary>
	/// Builds a weapon instance for the chosen ID and asks WeaponManager for its object. If none
	/// comes back, the package is bound onto the existing weapon[0] object instead. The object then
	/// gets a damage handler, is attached to the slot, and gets the player's layer.
	/// </summary>
	private void CreateAttachWeapon(int weaponSlot, int abilityCardID)
	{
		Weapon.OwnerType ownerType = GetWeaponOwnerType();
		GameObject instWeapon = null;
		
		int weaponID = MonoSingletonAuto<ProfileManager>.Instance.PlayerWeaponID( );
		if( weaponForcedID > 0 )
		{
			weaponID = (int)weaponForcedID;
		}
		
		WeaponDatabase.WeaponInstance instance = WeaponDatabase.CreateWeaponInstance( weaponID );
		instWeapon = MonoSingletonAuto<WeaponManager>.Instance.CreateWeapon(instance, ownerType, GetCharacterTypeMask());
		
		if (!instWeapon)
		{
			instWeapon = weapon[0].gameObject;
			MonoSingletonAuto<WeaponManager>.Instance.BindWeaponPackage(instWeapon, instance, ownerType, GetCharacterTypeMask());
		}
		
		if (instWeapon)
		{
			WeaponProjectile scriptW = instWeapon.GetComponent<WeaponProjectile>();
			
			// Setup attack damage handler.
			if (scriptW)
			{
				// With no forced weapon, or a forced ID from 1100 to 1199, the standard player
				// damage handler is used. Every other forced ID builds its attacker string here.
				if ( weaponForcedID == 0 || ((int)weaponForcedID >= 1100 && (int)weaponForcedID <= 1199))
				{
					scriptW.attackDamageHandler = MonoSingletonAuto<MetaWeaponManager>.Instance.SetupPlayerWeaponDamageHandler(scriptW, WeaponDatabase.AmmoType.Normal);
				}
				else
				{
					string damageType = "BASE";
					string attribute = string.Empty;
					// Any of these ammo types changes the damage key to EXPLOSIVE and adds the
					// explosive attribute at the end.
					if (scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.RPG
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.TNT
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.GrenadeFrag
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.ClusterGrenade
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.GrenadeLaunched
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.Mine
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.Pipebomb
						|| scriptW.WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.Molotov )
					
					{
						damageType = "EXPLOSIVE";
						attribute = " explosive_ON";
					}
					
					// A positive mastery boost scales the damage by (boost + 100) / 100. For
					// example, 200 base damage with a 25 percent boost gives 250.
					MetaCard card = ProfileManager.Instance.FindCard( abilityCardID );
					float baseDamage = instance.bulletAttack;
					if( card != null )
					{
						int masteryBoostPercentage = MonoSingletonAuto<MetaAbilityManager>.Instance.GetMasteryBoost( card );
						if( masteryBoostPercentage > 0 )
						{
							baseDamage *= (masteryBoostPercentage + 100.0f)/100.0f;
						}
					}
					
					baseDamage *= MonoSingletonAuto<MetaWeaponManager>.Instance.GetAbilityWeaponDamageMultiplier();
					
					// Damage is split across blastCount and truncated to an int. For example, 250
					// over 4 gives "BASE=62", or "EXPLOSIVE=62" for explosive ammo.
					string attDamage = damageType + "=" + (int)(baseDamage/instance.blastCount);
					
					// A positive flat bonus is appended as, for example, " EXPLOSIVE#+3", before
					// the explosive attribute and any ability modifiers.
					float extraDamage = MonoSingletonAuto<ProfileManager>.Instance.AttributeAttackRemapValue( );
					if( extraDamage > 0 )
					{
						attDamage = attDamage + " " + damageType + "#+" + extraDamage;
					}
					
					attDamage += attribute;
					
					DamageHandler dh = new DamageHandler();
					// The handler is attached now but parsed only at the end, after the ability
					// manager and the card modifiers have finished editing the string.
					scriptW.attackDamageHandler = dh;
					attDamage = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyPlayerDamageString(attDamage, scriptW); 

					if( abilityCardID > 0 )	// We have an ability card, but what if it comes with a weapon based modifier
					{
						AbilityCardDefinition abilityCard = CardDefinitionManager.Instance.CardDefinitionFromExternalID( abilityCardID ) as AbilityCardDefinition;
						if( abilityCard != null && abilityCard.modifyStatA != null )
						{
							// Appends the amount only where the stat name is "AbilityWeapon" and
							// the amount array has a non-empty entry at the same index. Shorter
							// amount arrays are skipped, not indexed out of range.
							for( int index = 0; index < abilityCard.modifyStatA.Length; index++ )
							{
								if( abilityCard.modifyStatA[index] == "AbilityWeapon" && abilityCard.modifyAmountA.Length > index && abilityCard.modifyAmountA[index] != string.Empty )
								{
									attDamage = attDamage + " " + abilityCard.modifyAmountA[index];
								}
							}
						}
					}
					
					scriptW.prevProjectileType = WeaponDatabase.AmmoType.Normal;
					
					dh.ParseAttacker(attDamage, scriptW.WeaponDBInstance );
					dh.ParseConditionStrings();
				}
			}
			
			// SetWeapon fills the scriptWeapon slot and hooks the fire callbacks. SetLayers then
			// moves the whole weapon hierarchy onto the player's layer.
			SetWeapon( instWeapon.transform, weaponSlot );

			SetLayers(instWeapon);
			
			bool newShowWeapon = true;
			
			// Activates every mesh renderer's object, including ones that were inactive, so the
			// new weapon starts visible.
			MeshRenderer[] weapon_components = instWeapon.GetComponentsInChildren<MeshRenderer>(true);
			foreach(MeshRenderer weapon_com in weapon_components)
			{
				weapon_com.gameObject.SetActive(newShowWeapon);
			}
		}
		
	}
	
	/// <summary>
	/// Toggles the renderers of both slots and the muzzle flash together. Empty slots are skipped.
	/// </summary>
	private void ShowWeapon(bool state)
	{
		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				Renderer[] weapon_components = scriptWeapon[i].gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer weapon_com in weapon_components)
				{
					weapon_com.enabled = state;
				}
				scriptWeapon[i].doMuzzleFlash = state;
			}
		}
	}
	
	/// <summary>
	/// Stops every filled slot. Callers use it whenever aiming ends or is blocked.
	/// </summary>
	private void StopWeaponsFiring()
	{
		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				scriptWeapon[i].StopFire(true);
			}
		}
	}
	
	public virtual bool IsAlly()
	{
		return false;
	}
	
	/// <summary>
	/// Copies this object's layer to the given root and every descendant, including inactive ones.
	/// </summary>
	void SetLayers(GameObject root)
	{
		Transform[] components = root.GetComponentsInChildren<Transform>(true);
		
		int newLayer = gameObject.layer;
		
		foreach(Transform component in components)
		{
			component.gameObject.layer = newLayer;
		}
	}
	
	public virtual GameObject GetPlayerPrefab()
	{
		return MonoSingletonAuto<PlayerManager>.Instance.PlayerPrefab( bodyKey );
	}
	
	/// <summary>
	/// Returns false and deactivates the object when no prefab exists for the body; otherwise
	/// builds the craft character under this object. A single receiver DamageHandler is shared by
	/// the body, head and root colliders, so damage from any of them goes into one health pipeline.
	/// </summary>
	protected virtual bool CreatePlayer()
	{
		GameObject objModel = GetPlayerPrefab();
		if (objModel == null)
		{
			gameObject.SetActive(false);
			playerEnabled = false;
			return false;
		}
		
		playerEnabled = true;
		// This call will create a craft character that is a child of this object as well as set the base animation states...
		MetaCard bodyCard = ProfileManager.Instance.FindCard( ProfileManager.Instance.GetBody() );
		CharacterCardDefinition charCard = CardDefinitionManager.Instance.CardDefinitionFromExternalID(bodyCard.externalID) as CharacterCardDefinition;
		string craftBodyType = MonoSingletonAuto<PlayerManager>.Instance.ValidateBodyType(charCard.bodyType);
		 
		GameObject instPlayer = MonoSingletonAuto<PlayerManager>.Instance.CreateCraftCharacterObject(CraftCharacterContext.Player, gameObject, objModel, craftBodyType, true);
		
		SkinnedMeshRenderer[] meshes = instPlayer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (Renderer mesh in meshes)
		{
			// Adjust Render states to target mobile
			mesh.useLightProbes = false;
			// Skinned meshes without a SetRenderQueue get one, with queue 1000 for each material
			// and 2000 for the one named hair shader. Null materials are skipped and keep 0 in the
			// queue array.
			if(!mesh.gameObject.GetComponent<SetRenderQueue>())
			{
				mesh.gameObject.AddComponent<SetRenderQueue>();
				int meshMaterialCount = mesh.sharedMaterials.Length;
				SetRenderQueue rq = mesh.gameObject.GetComponent<SetRenderQueue>();
				rq.queue = 1000;
				rq.queues = new int[ meshMaterialCount ];
				for( int queueIndex = 0; queueIndex < meshMaterialCount; queueIndex++ )
				{
					if( mesh.sharedMaterials[queueIndex] == null )
					{
						continue;
					}
					
					if( mesh.sharedMaterials[queueIndex].shader.name != "ZALVATIA/Character/CharacterHairTemp2" )
					{
						rq.queues[queueIndex] = 1000;
					}
					else
					{
						rq.queues[queueIndex] = 2000;
					}
				}
			}
		}
		
		// Setup a shadow for mobile
		CreateShadow(Helper.FindInChildren(gameObject, "shadowplane"));
		
		GameObject objPart = Helper.FindInChildren(gameObject, "Root");
		
		// With armour bypass X above zero the receiver string becomes, for example, "BASE#-5
		// armour_ON bypassarm=5 player_ON", which replaces the base value. Otherwise it is
		// "BASE%%100 soft_ON player_ON".
		float extraHealthMultiplier = MonoSingletonAuto<ProfileManager>.Instance.AttributeArmourRemapValue( );
		string incomingDamageString = "BASE%%100";
		DamageHandler dh = new DamageHandler();
		float bypassArmourMagnitude = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyStat( extraHealthMultiplier, "PlayerArmour", true, dh, null );
		if(bypassArmourMagnitude > 0 )
		{
			incomingDamageString = "BASE#-" + bypassArmourMagnitude + " armour_ON bypassarm=" + bypassArmourMagnitude;
		}
		else
		{
			incomingDamageString = incomingDamageString + " " + "soft_ON";
		}
		
		incomingDamageString += " player_ON";
		
		dh.ParseReceiver( incomingDamageString ); 
		
		// The body capsule goes on "Root". Only this carrier sets damageHandlerRef, so without a
		// Root object that reference is not set here.
		if (objPart)
		{
			CapsuleCollider objCollider = objPart.GetComponent<CapsuleCollider>();
			if (!objCollider)
			{
				objCollider = objPart.AddComponent<CapsuleCollider>();
			}
			
			if (objCollider)
			{
				objCollider.center = new Vector3(0, -0.25f, 0);
				objCollider.radius = 0.25f;
				objCollider.height = 1.5f;

				objPart.layer = (int)Layers.User_Player;
				objCollider.gameObject.layer = (int)Layers.User_Player;

				DamageHandlerCarrier carrier = objPart.AddComponent<DamageHandlerCarrier>();
				carrier.damageHandler = dh;
				objPart.AddComponent<CharacterBoneCollider>();
				
				this.collider_3rdPerson.Add(objCollider);

				this.damageHandlerRef = carrier.damageHandler;
			}
		}
		
		// The head sphere shares the same handler and is also switched off in first-person cover.
		GameObject objHead = Helper.FindInChildren(gameObject, "Head");
		if (objHead)
		{
			SphereCollider objCollider = objHead.GetComponent<SphereCollider>();
			if (!objCollider)
			{
				objCollider = objHead.AddComponent<SphereCollider>();
			}
			
			if (objCollider)
			{
				objCollider.radius = 0.2f;
			
				objHead.layer = (int)Layers.User_Player;
				objCollider.gameObject.layer = (int)Layers.User_Player;
			
				objHead.AddComponent<CharacterBoneCollider>();
				
				DamageHandlerCarrier carrier = objHead.AddComponent<DamageHandlerCarrier>();
				carrier.damageHandler = dh;
				
				this.collider_3rdPerson.Add(objCollider);
			}
		}
		
		// The root sphere becomes collider_1stPerson. Update moves it to the camera, so hits in
		// first-person cover land on the view point.
		SphereCollider main_sphere_collider = gameObject.GetComponent<SphereCollider>();
		if (!main_sphere_collider)
		{
			main_sphere_collider = gameObject.AddComponent<SphereCollider>();
		}
		
		if (main_sphere_collider)
		{
			main_sphere_collider.radius = 0.4f;
			
			main_sphere_collider.gameObject.layer = (int)Layers.User_Player;
			main_sphere_collider.gameObject.AddComponent<CharacterBoneCollider>();
			
			DamageHandlerCarrier carrier = main_sphere_collider.gameObject.AddComponent<DamageHandlerCarrier>();
			carrier.damageHandler = dh;
			
			this.collider_1stPerson = main_sphere_collider;
		}
		
		
		// Finds the animator child by the name of the created instance, so that name must be
		// unique among the direct children.
		objAnimator = transform.Find(instPlayer.name);
		
		objRigidBody = gameObject.GetComponent<Rigidbody>();
		
		foreach (Transform it in instPlayer.GetComponentsInChildren<Transform>(true))
		{
			it.gameObject.layer = gameObject.layer;
		}
		
		GetHead();
		
		// Looks for a scope camera only when a main camera exists and none is assigned. A non-null
		// scopeCameraController is what later sends aiming into sniper mode.
		if ((null != Camera.main) && (scopeCameraController == null))
		{
			scopeCameraController = transform.GetComponentInChildren<ScopeCamera>();
		}
		
		return true;
	}
	
	public void OnDestroy()
	{
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		// The brains are initialised before SetPlayerSelectActive picks one. Weapons do not exist
		// yet, so its weapon loop sees only empty slots; SetWeapon sets the owner type later, once
		// the weapons are built.
		base.Start();
		playerBrain_User.Initialise( this );
		playerBrain_UserAutomated.Initialise( this );

		playerSelectActivated = name.Contains("Main");
		SetPlayerSelectActive(playerSelectActivated);
		useDebug = false;
		dbgObjPointAt = GameObject.Find("PointAtMe");
		
		RegisterLogicModes();
		
		aimCurrent_Facing = 0.0f;
		aimCurrent_Pitch = 0.0f;
		
		stateStartAnim = -1;
		
		// Show ourselve
		if (!FrontEndCharacter())
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer( bodyKey, !disableRenderAtStart );
			ShowWeapon(!disableRenderAtStart);
			SetCrownVisibility(!disableRenderAtStart);
		}
		
		newPlayerSelectedFireDelay = 0;
		
		// Adds a target marker forced into the active list, naming this player as owner.
		TargetMarker targ_marker = gameObject.AddComponent<TargetMarker>();
		if (targ_marker)
		{
			targ_marker.targetType = TargetMarker.TargetType.Player;
			targ_marker.targetName = "Owner Player " + this.name;
			targ_marker.forceIntoActiveList = true;
		}

		// The CharacterController stays disabled until EnterCover_Update sees the entry animation
		// start.
		CharacterController controller = GetComponent<CharacterController>();
		if(controller)
		{
			controller.enabled = false;
		}
		
		
		if (!FrontEndCharacter())
		{
			CreateSkinAndWeapon();
		}
		
		statMainWeaponClipSize = 0;
		statTotalReloads = 0;
		statManualReloads = 0;
		statFastReloads = 0;
		statReloadBulletsAdded = 0;
		statShotSequencesStarted = 0;
		statSwitchWeaponCount = 0;
		statMainWeaponReloadTime = 0f;
		statMainWeaponReloadTimeModAbility = 0f;
		statMainWeaponReloadTimeModAll = 0f;
		statReloadTimeModifiedAbility = false;
		statReloadTimeModifiedAll = false;
		statShotsFiredMismatches = 0f;
		shots_fired_manual = 0;
		shots_fired_frenzy_auto = 0;
		shots_fired_frenzy_manual = 0;
		shots_fired_frenzy_auto_perc = 0;
		frenzy_mode_toggle_count = 0;
		frenzy_mode_time_perc = 0f;
		frenzyModeTimeActive = 0f;
		frenzyModeTimeInactive = 0f;
		toolTipWeaponReloadCheck = false;
		
		aimAboveOn = HUDManager.instance.aimAboveOn;
	}
	
	/// <summary>
	/// Each handler set is tied to a mode id. EnterCover and LevelEnterCover share handlers, and so
	/// do SelectingNextCover and LevelComplete. Registration has to happen before the first
	/// SetLogicMode, which puts the player into LevelIntro.
	/// </summary>
	protected virtual void RegisterLogicModes()
	{
		{
			logicController.RegisterLogicMode((int)PlayerMode.Transition, Transition_Start, Transition_Update, Transition_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.Aiming, Aiming_Start, Aiming_Update, Aiming_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.AimingSniper, AimingSniper_Start, AimingSniper_Update, AimingSniper_End, null);

			logicController.RegisterLogicMode((int)PlayerMode.ReloadingWeapon, ReloadingWeapon_Start, ReloadingWeapon_Update, ReloadingWeapon_End, null);

			logicController.RegisterLogicMode((int)PlayerMode.ThrowGrenade, ThrowGrenade_Start, ThrowGrenade_Update, ThrowGrenade_End, null);
			
			// Level Start/end
			logicController.RegisterLogicMode((int)PlayerMode.EnterCover, EnterCover_Start, EnterCover_Update, EnterCover_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.LevelEnterCover, EnterCover_Start, EnterCover_Update, EnterCover_End, null);
			
			logicController.RegisterLogicMode((int)PlayerMode.LevelIntro, LevelIntro_Start, LevelIntro_Update, LevelIntro_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.LevelStart, LevelStart_Start, LevelStart_Update, LevelStart_End, null);

			logicController.RegisterLogicMode((int)PlayerMode.SelectingNextCover, SelectingNextCover_Start, SelectingNextCover_Update, SelectingNextCover_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.LevelComplete, SelectingNextCover_Start, SelectingNextCover_Update, SelectingNextCover_End, null);
			
			logicController.RegisterLogicMode((int)PlayerMode.Hit, Hit_Start, Hit_Update, Hit_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.Dead, Dead_Start, Dead_Update, Dead_End, null);

			logicController.RegisterLogicMode((int)PlayerMode.Idle, Idle_Start, Idle_Update, Idle_End, null);
			logicController.RegisterLogicMode((int)PlayerMode.Moving, Moving_Start, Moving_Update, Moving_End, null);
		}

		targetState = 0;
		logicController.SetLogicMode((int)PlayerMode.LevelIntro);
	}
	
	/// <summary>
	/// Called from LevelStart_Start. It sets full health from the profile's base health and
	/// attribute multiplier, forces the health bar to update, and turns regeneration off.
	/// </summary>
	public void SetupPlayerHealth()
	{
		if( healthComponent )
		{
			float extraHealthMultiplier = MonoSingletonAuto<ProfileManager>.Instance.AttributeHealthRemapValue( );
			float baseHealth = MonoSingletonAuto<ProfileManager>.Instance.Health( );
			healthComponent.MakeDynamic(3);
			healthComponent.SetFullHealth(baseHealth, extraHealthMultiplier);
			UpdateHealthBar( true );
		}
		replenishHealthRate = 0f;
	}
	
	/// <summary>
	/// Runs only from Idle_Update. After 4 seconds without a registered hit it heals MaxHealth ×
	/// rate per second; for example, 100 max health at a rate of 0.05 heals 5 per second.
	/// </summary>
	private void CheckHealthReplenishSkill()
	{
		if( replenishHealthRate > 0f )
		{
			timeSinceLastHit += Time.deltaTime;
			if( timeSinceLastHit > 4.0f )
			{
				float maxHealth = healthComponent.MaxHealth;
				healthComponent.IncrementHealth( maxHealth * replenishHealthRate * Time.deltaTime );
			}
		}
	}
	
	/// <summary>
	/// Returns the camera position in first-person cover and the head position otherwise. It
	/// returns the zero vector when neither is available.
	/// </summary>
	public Vector3 GetTargetPos()
	{
		Vector3 result = Vector3.zero;
		
		if( view1stPersonCover )
		{
			if( (Camera.main != null) && (Camera.main.transform != null) )
			{
				result = Camera.main.transform.position;
			}
		}
		else
		{
			if (GetHead())
			{
				result = GetHead().position;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Deals five times the current health as damage, then forces Dead mode, whatever health state
	/// the damage leaves.
	/// </summary>
	public void KillMe()
	{
		healthComponent.SetDamage(healthComponent.health * 5);
		logicController.SetLogicMode((int)PlayerMode.Dead);
	}
	
	/// <summary>
	/// Refuses hits only once the player is dead. The explosion flag does not change the answer.
	/// </summary>
	public override bool CanBeHit(bool Explosion)
	{
		if (IsDead())
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Counts a manual reload only when the player is active and idle with a clip below full. The
	/// request itself is always raised, and Idle_Update acts on it.
	/// </summary>
	public virtual void HandleManualReloadRequest()
	{
		if( IsActive() && logicController.GetLogicMode() == (int)PlayerMode.Idle && scriptWeapon[0].GetCurrentClipAmmo() < scriptWeapon[0].GetClipCapacity(false, true) )
		{
			statManualReloads++;
		}
		
		HUDManager.Hide("HUD_SpeechBubbleReload");
		reloadRequest = true;
	}
	
	void ResetPlayer()
	{
		anim.SetBool(animVAR_ResetAnimState, true);
		logicController.SetLogicMode((int)PlayerMode.Idle);
		if (healthComponent)
		{
			healthComponent.Reset();
		}
	}
	
	/// <summary>
	/// Returns -1 when there is no health component, so callers can tell that case apart from zero
	/// health.
	/// </summary>
	public float GetCurrentPlayerHealth()
	{
		if (healthComponent)
		{
			return healthComponent.health;
		}
		
		return -1;
	}
	
	public float GetMaxPlayerHealth()
	{
		if (healthComponent)
		{
			return healthComponent.MaxHealth;
		}
		
		return -1;
	}
	
	public void SetMinimumAggression( float val )
	{
		if( playerBrain_Active != null )
		{
			playerBrain_Active.minimumAggression = Mathf.Clamp(val, 0.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Always returns false, so Dead_Start ends the level when the selected player dies.
	/// </summary>
	public bool SelectDifferentPlayer()
	{
		return false;
	}
	
	public bool IsAttacking()
	{
		return ((logicController.GetLogicMode() == (int)PlayerMode.Aiming) || (logicController.GetLogicMode() == (int)PlayerMode.Transition) || (logicController.GetLogicMode() == (int)PlayerMode.AimingSniper));
	}
	public bool IsReloading()
	{
		return (logicController.GetLogicMode() == (int)PlayerMode.ReloadingWeapon);
	}
	
	public bool IsInDeadMode()
	{
		return (logicController.GetLogicMode() == (int)PlayerMode.Dead);
	}
	
	/// <summary>
	/// Dead if health is at or below zero, or if the mode is already Dead, even when health
	/// remains.
	/// </summary>
	public override bool IsDead()
	{
		if ((healthComponent) && (healthComponent.health <= 0))
		{
			return true;
		}
		
		if (logicController.GetLogicMode() == (int)PlayerMode.Dead)
			return true;
		
		return false;
	}
	
	
	/// <summary>
	/// Parses the weapon's animType text into the controller enum, ignoring case. WeaponType is set
	/// to 2 when the current slot 0 weapon is a thrown grenade, 1 for rifles and 0 otherwise.
	/// Standing cover uses the standing variant of the controller.
	/// </summary>
	private RuntimeAnimatorController SetupRuntimeAnimController(int WeaponIndex)
	{
		RuntimeAnimatorController controller = null;
		
		WeaponResourceHolder.AnimControllerType animControllerEnum = 
			(WeaponResourceHolder.AnimControllerType)System.Enum.Parse( typeof(WeaponResourceHolder.AnimControllerType), WeaponDatabase.GetWeaponByID(WeaponIndex).animType, true);
		
		if(    scriptWeapon[0].WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade )
		{
			anim.SetFloat(animVAR_WeaponType, 2);
		}
		else if( animControllerEnum == WeaponResourceHolder.AnimControllerType.Rifle )
		{
			anim.SetFloat(animVAR_WeaponType, 1);
		}
		else
		{
			anim.SetFloat(animVAR_WeaponType, 0);
		}
		
		controller = WeaponResourceHolder.AnimController(animControllerEnum);
		
		if( usingStandingCover )
		{
			controller = WeaponResourceHolder.AnimControllerStanding(animControllerEnum);
		}

		
		return controller;
	}
	
	
	/// <summary>
	/// Survival raids force standing, no-cover play at every cover point.
	/// </summary>
	private bool ForceNoCover()
	{
		return MonoSingletonAuto<MissionManager>.Instance.CurrentMissionType == MetaMissionType.CartelRaidSurvival;
	}
	
	/// <summary>
	/// Copies the cover settings into the player's fields, sets collider and model visibility, and
	/// then, for a new cover, picks the animator controller and snaps or eases the pose. For a new
	/// cover with an animation type of 0 or more, it ends by entering LevelEnterCover.
	/// </summary>
	public virtual void StartCoverPointSequence( PlayerCoverPointInitialisation playerCoverInit, bool newCoverPoint )
	{
		if( ForceNoCover() )
		{
			playerCoverInit.standingCover = true;
			playerCoverInit.noCover = true;
		}
		
		coverPointSceneCentre = playerCoverInit.vSceneCentre;
		usingStandingCover = playerCoverInit.standingCover;
		view1stPersonCover = playerCoverInit.view1stPerson;
		noCover = playerCoverInit.noCover;
		inactiveAtCover = playerCoverInit.inactivePlayer;
		
		bool bJumpToPositionNextFrame = false;
		
		usingRightHandCover = playerCoverInit.rightHandCover;
		coverPointPosition = playerCoverInit.position;
		coverPointRotation = playerCoverInit.rotation;
		
		foreach( Collider obj in collider_3rdPerson )
		{
			obj.enabled = !view1stPersonCover;
		}
		
		// Exactly one collider set is active: the camera sphere in first-person cover, the body
		// and head otherwise.
		collider_1stPerson.enabled = view1stPersonCover;

		// Make sure the model isn't on show...
		// Not while entering the level's cover, so the player isn't seen before getting behind it.
		if( logicController.GetLogicMode() != (int)PlayerMode.LevelEnterCover )
		{
			// The model is hidden in first-person cover, or on a new animated cover when
			// disableRenderAtStart is true. EnterCover_Update shows it again once the entry clip
			// starts.
			if( view1stPersonCover || ((disableRenderAtStart) && (newCoverPoint) && (playerCoverInit.coverAnimType >= 0)) )
			{
				MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, false);
				ShowWeapon(false);
				SetCrownVisibility(false);
			}
			else
			{
				MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, true);
				ShowWeapon(true);
				SetCrownVisibility(true);
			}
		}
		
		// A dead player keeps the new visibility and cover values, but nothing below runs.
		if( IsDead() )
		{
			return;
		}
		
		// For fixing shadows on the cover point
		if( playerCoverInit.disablePlayerShadows )
		{
			// Turns shadow casting off on every renderer under the player.
			Renderer[] rens = GetComponentsInChildren<Renderer>();
			foreach( Renderer ren in rens )
			{
				ren.castShadows = false;
			}
		}
		
		// The controller is chosen for the main gun even while an alternate weapon is in slot 0.
		int weaponMainFireGun = scriptWeapon[0].WeaponDBInstance.externalID;
		if( weaponMainFireID != WeaponDatabase.WeaponID.None )
		{
			weaponMainFireGun = (int)weaponMainFireID;
		}
		
		if( newCoverPoint )
		{
			RuntimeAnimatorController newAnimController = SetupRuntimeAnimController(weaponMainFireGun);
			bool bSnapPlayerTransform = false;
			
			// An explicit controller on the cover, or any controller with an animation type of 0
			// or more, snaps the transform to the cover pose.
			if( playerCoverInit.animController != null )
			{
				newAnimController = playerCoverInit.animController;
				bSnapPlayerTransform = true;
			}
			
			if( (newAnimController != null) && (playerCoverInit.coverAnimType >= 0) )
			{
				anim.runtimeAnimatorController = newAnimController;
				bSnapPlayerTransform = true;
			}
			
			if( bSnapPlayerTransform )
			{
				transform.position = playerCoverInit.position;
				transform.rotation = playerCoverInit.rotation;
			}
			else
			{
				// Only the yaw difference can trigger the jump, because distanceAPos is 0. For
				// example, yaw 350 against 5 gives a DeltaAngle of 15, which is above 10.
				float	anglePrevY = Mathf.Abs( Mathf.DeltaAngle( transform.rotation.eulerAngles.y, playerCoverInit.rotation.eulerAngles.y ) );
				float	distanceAPos = 0;
				
				if( (anglePrevY > 10.0f) || (distanceAPos > 0.1f) )
				{
					bJumpToPositionNextFrame = true;
				}
			}
		}
		
		// Forces the player, weapon and crown visible. Holding LeftShift pauses the editor on that
		// frame.
		if(playerCoverInit.bForceFirstFrameRender)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, true);
			ShowWeapon(true);
			SetCrownVisibility(true);
			
			if(Input.GetKey( KeyCode.LeftShift ) )
			{
				Debug.Break();
			}
		}

		if(playerCoverInit.forceToDefaultWeapon)
		{
			SwitchBackToDefaultWeapon(false);
		}
		
		// Static cover parents the player to the level; moving cover leaves the parent to
		// MovingCoverReparent.
		if( !MissionManager.ActiveCoverPoint.movingCover && transform.parent != MonoSingleton<LevelController>.Instance.transform )
		{
			transform.parent = MonoSingleton<LevelController>.Instance.transform;
		}
		
		if ((playerCoverInit.coverAnimType >= 0) && newCoverPoint)
		{
			// Places the player through the rigidbody when there is one, and writes the transform
			// directly otherwise.
			if (objRigidBody)
			{
				objRigidBody.position = playerCoverInit.position;
				objRigidBody.rotation = playerCoverInit.rotation;
			}
			else
			{
				transform.position = playerCoverInit.position;
				transform.rotation = playerCoverInit.rotation;
			}
		}
		else if( !playerCoverInit.standingCover && bJumpToPositionNextFrame && (currentBaseState.nameHash == Idle) )
		{
			// Sitting cover that turned more than 10 degrees while idle plays the stance switch
			// instead of snapping.
			anim.SetTrigger( animVAR_SwitchStanceTrigger );
		}
		
		if (playerCoverInit.coverAnimType >= 0)
		{
			if (playerCoverInit.rightHandCover)
			{
				anim.SetFloat(animVAR_RightHandCover, 1);
			}
			else
			{
				anim.SetFloat(animVAR_RightHandCover, 0);
			}
			if (newCoverPoint)
			{
				// Female characters use different cover start anims
				int extendedIdlesCount = playerCoverInit.coverAnimType;
				// Female characters use coverAnimTypeFemale when it is above zero; otherwise both
				// use coverAnimType.
				bool isFemale = IsFemale();
				if( isFemale )
				{
					if( playerCoverInit.coverAnimTypeFemale > 0 )
					{
						extendedIdlesCount = playerCoverInit.coverAnimTypeFemale;
					}
				}
				
				anim.SetInteger(animVAR_IntroAnim, extendedIdlesCount);
				anim.SetBool(animVAR_ResetAnimState, true);
				// If already in LevelEnterCover on static cover, the mode is reset so the entry
				// sequence starts over. Moving cover keeps the current run.
				if (logicController.GetLogicMode() == (int)PlayerMode.LevelEnterCover)
				{
					if (!playerCoverInit.movingCover)
					{
						logicController.ResetLogicMode();
					}
				}
				else
				{
					logicController.SetLogicMode((int)PlayerMode.LevelEnterCover);
				}
			}
		}
	}
	
	public virtual void StartSelectingNextCoverPoint()
	{
		logicController.SetLogicMode((int)Player.PlayerMode.SelectingNextCover);
	}
	
	/// <summary>
	/// With delayEndOfCoverpoint, the old action scene is parked in activateNextCoverPoint and
	/// Update deactivates it next frame; otherwise it is switched off at once.
	/// </summary>
	public virtual void SetNewCover(CoverPoint cover)
	{
		// Only disable the current cover action scene if there's no delay, otherwise wait till we've left the current cover
		if( (currentCoverPoint != null) && (currentCoverPoint.actionScene != null) )
		{
			if( currentCoverPoint.delayEndOfCoverpoint )
			{
				activateNextCoverPoint = currentCoverPoint;
			}
			else
			{
				currentCoverPoint.actionScene.gameObject.SetActive(false);
			}
		}
		currentCoverPoint = cover;
	}
	
	bool InitialiseAnim()
	{
		// Called from Update while anim is null. It always returns true, so the later anim null
		// checks are what guard a player with no Animator.
		anim = GetComponentInChildren<Animator>();
		
		if (anim)
		{
			if (forceInitialAnimController != null)
			{
				anim.runtimeAnimatorController = forceInitialAnimController;
			}
			if (anim.runtimeAnimatorController)
			{
				anim.SetInteger(animVAR_IntroAnim, -1);
				anim.SetBool(animVAR_IsActivePlayer, false);
			}
			
			// AlwaysAnimate keeps the animator running while the model is hidden at level start.
			// Root motion is off because position comes from cover points.
			anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			anim.applyRootMotion = false;
		}
		
		int maleFemaleMask = GetCharacterTypeMask();
		// Female characters get each weapon moved to its femaleHandOffset and their weapon masks
		// refreshed.
		if( IsFemale() )
		{
			for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
			{
				if (weapon.Length > i && weapon[i] != null && scriptWeapon[i] != null)
				{
					// Reset the weapons local so it matches up...
					weapon[i].localPosition = scriptWeapon[i].femaleHandOffset;
					scriptWeapon[i].ownerTypeMask = maleFemaleMask;
				}
			}
		}
		
		IKProxy ikProxy = GetComponentInChildren<IKProxy>();
		if (ikProxy)
		{
			// These events are subscribed on each call. Update calls this only while anim is still
			// null.
			ikProxy.onAnimatorIKEvent += this.OnAnimatorIK_Player;
			ikProxy.onEvent_ThrowGrenade += Event_ThrowGrenade;
			ikProxy.onEvent_PlaySound += AnimEventPlaySound;
		}
		
		return true;
	}

	/// <summary>
	/// Destroys both weapon objects, moves to the next weapon ID, rebuilds it, and applies that
	/// weapon's own controller.
	/// </summary>
	void DebugWeaponSwitch()
	{
		if (weapon[0])
		{
			GameObject.Destroy(weapon[0].gameObject);
			weapon[0] = null;
		}
		
		if (weapon.Length > 1)
		{
			if (weapon[1])
			{
				GameObject.Destroy(weapon[1].gameObject);
				weapon[1] = null;
			}
		}
		
		weaponForcedIDInt++;
		weaponForcedID = (WeaponDatabase.WeaponID)weaponForcedIDInt;
		CreateWeapon();
		
		if (scriptWeapon[0])
		{
			anim.runtimeAnimatorController = scriptWeapon[0].AnimController;
		}
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		// Deactivates the action scene that SetNewCover put off, one frame after the cover
		// changed.
		if( activateNextCoverPoint != null )
		{
			activateNextCoverPoint.actionScene.gameObject.SetActive(false);
			activateNextCoverPoint = null;
		}
		
		if (anim == null)
		{
			if (InitialiseAnim() == false)										// Don't go any further until the anims have been loaded...
			{
				return;
			}
		}
		
		if( anim )
		{
			// The base-layer state infos are read every frame, and the mode handlers compare their
			// nameHash values.
			currentBaseState = anim.GetCurrentAnimatorStateInfo(0);		// Set Animator Objects
			nextBaseState = anim.GetNextAnimatorStateInfo(0);
		}
		
		UpdateHealthBar();
		
		if( playerSelectActivated )
		{
			MissionManager.UpdatePlayerTime();
		}
		
		if (newPlayerSelectedFireDelay > 0.0f)
		{
			newPlayerSelectedFireDelay -= Time.deltaTime;								// Used to create a delay when running and gunning and picking new player
		}
		
		// The brain runs and frenzy time is counted only while the level is playing.
		if ( LevelController.IsLevelPlaying() )
		{
			playerBrain_Active.UpdateBrain();

			if ( autoFireEnabled )
			{
				frenzyModeTimeActive += Time.deltaTime;
			}
			else
			{
				frenzyModeTimeInactive += Time.deltaTime;
			}
			frenzy_mode_time_perc = frenzyModeTimeActive / (frenzyModeTimeActive + frenzyModeTimeInactive);

			
			if( toolTipWeaponReloadCheck )
			{
				CheckForToolTipDisplay_Reload();
			}
		}
		
		if( collider_1stPerson )
		{
			// Keeps the first-person collider at the main camera, expressed in this object's local
			// space.
			collider_1stPerson.center = transform.InverseTransformPoint( Camera.main.transform.position );
		}

		// Cover easing is skipped during LevelIntro so the zeroed start pose is kept.
		if( (logicController.GetLogicMode() != (int)(PlayerMode.LevelIntro)) && (anim != null) )
		{
			UpdateStanceShift();
		}
		
		
		MaintainCrowns();
		CheckForAutoplayManualTakeover();
	}
	
	/// <summary>
	/// In frenzy, holding a press that is not over a HUD button gives control to the user brain.
	/// Releasing hands it back to the automated brain. Outside frenzy it does nothing.
	/// </summary>
	private void CheckForAutoplayManualTakeover()
	{
		if( autoFireEnabled )						// Being in auto fire mode means we can have the standard brain or the user brain, must switch between them after this switch...
		{
			if( Input.GetMouseButton( 0 ) )			// If you press the fire button, override the user
			{
				
				if( !(HUD_3DPressHandling.mouseOverButton()) && !(HUD_PressHandlingSimple.mouseOverButton()) )
				{
					playerBrain_Active = playerBrain_User;
				}
			}
			else
			{
				if( playerBrain_Active == playerBrain_User )	// This can only be the case in autoFire mode because there is a lockdown for overriden brians.
				{
					playerBrain_Active = playerBrain_UserAutomated;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves 15 percent of the remaining gap each frame, so the speed depends on frame rate. A 1 m
	/// gap shrinks to 0.85 m after one frame and to about 0.44 m after five.
	/// </summary>
	private void UpdateStanceShift()
	{
		anim.SetFloat(animVAR_RightHandCover, usingRightHandCover ? 1 : 0);
		float lerpInterp = 0.15f;
		
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		
		pos = Vector3.Lerp( pos, coverPointPosition, lerpInterp );
		rot = Quaternion.Slerp( rot, coverPointRotation, lerpInterp );
		
		transform.position = pos;
		transform.rotation = rot;
	}
	
	// ClampFoot - This is used to lock the player to their position when doing IK stuff with the foot (throwing grenade)
	protected void ClampFoot()
	{
		// Skipped when the debug option is off and in right-hand standing cover. Only the
		// horizontal offset is applied, so the body never moves vertically.
		if (clampedFoot && HUD_DebugOptions.Instance.useFootClamping && !(usingRightHandCover && usingStandingCover) )
		{
			Transform foot = transformLeftFoot;
			
			if (foot)
			{
				Vector3 refPos = ikFootPlantPosition - foot.position;
				refPos.y = 0f;
				
				transform.position = transform.position + refPos;
			}
		}
	}

	public const int NUMBER_OF_WEAPONS = 2;
	public const int MAIN_WEAPON = 0;
	public const int DUAL_WIELD_WEAPON = 1;

	/// <summary>
	/// Mode handlers run through UpdateController after the ammo count reaches the animator. The
	/// body-facing adjustment comes last, so it uses this frame's aim point.
	/// </summary>
	public virtual void LateUpdate()
	{
		UpdateAnimVariables();

		logicController.UpdateController();

		if (doWeaponToTargetFacing)
		{
			UpdateWeaponToTargetFacing();
		}
	}
	
	/// <summary>
	/// For dual wield, the animator ammo count adds both guns. The HUD gets that total against slot
	/// 0's unmodified capacity. When the projectile type is Normal, the HUD shows the weapon's
	/// database ammo type instead.
	/// </summary>
	protected void UpdateAnimVariables()
	{
		if (scriptWeapon == null)
		{
			return;
		}
		
		if (scriptWeapon[0])
		{
			int ammo_count = scriptWeapon[0].GetCurrentClipAmmo();
			int clip_capacity = scriptWeapon[0].GetClipCapacity(false, false);
			if ((int)scriptWeapon[0].GetDualWieldMode() != (int)WeaponProjectile.DualWieldMode.None && scriptWeapon[1])
			{
				ammo_count += scriptWeapon[1].GetCurrentClipAmmo();
				clip_capacity += scriptWeapon[1].GetClipCapacity(false, false);
			}
			
			if (anim != null && anim.runtimeAnimatorController != null)
			{
				anim.SetInteger(animVAR_MagazineAmmoCount, ammo_count);
			}

			string gameObjectHUD = string.Empty;
			bool isHudNeeded = false;
			
			// The selected player drives the in-level ammo HUD and a front-end brain drives the
			// menu one. Other players update no HUD.
			if (this.playerSelectActivated)
			{
				gameObjectHUD = "HUD_AmmoReloadButtons";
				isHudNeeded = true;
			}
			else if( playerBrain_Active.GetBrainType() == Player_Brain_Base.BrainType.bt_player_frontend )
			{
				gameObjectHUD = "HUD_AmmoAndReloadUI";
				isHudNeeded = true;
			}
			
			if (isHudNeeded)
			{
				GameObject ammoObjHUD = HUDManager.GetHUDElementObject( gameObjectHUD );
				if (ammoObjHUD)
				{
					HUD_3DAmmoAndReload[] hudAmmoReloads = ammoObjHUD.GetComponentsInChildren<HUD_3DAmmoAndReload>();
					foreach (HUD_3DAmmoAndReload hudAmmoReload in hudAmmoReloads)
					{
						int clipSize = scriptWeapon[0].GetClipCapacity(true, false); // gets unmodified capacity
						hudAmmoReload.SetAmmoValues(ammo_count, clipSize);
						
						WeaponDatabase.AmmoType ammoType = scriptWeapon[0].GetProjectileType();
						if ( ammoType == WeaponDatabase.AmmoType.Normal && scriptWeapon[0].WeaponDBInstance != null )
						{
							ammoType = scriptWeapon[0].WeaponDBInstance.ammoType;
						}
						
						hudAmmoReload.SetAmmoType( ammoType );
					}
				}
			}
		}

		if (anim != null && anim.runtimeAnimatorController != null)
		{
			anim.SetBool(animVAR_IsActivePlayer, playerSelectActivated);
		}
	}
	
	
	/// <summary>
	/// Only the selected player's bar is updated. The value is clamped to the range 0 to 0.99999,
	/// and ForceUpdate pushes it at once instead of assigning the property.
	/// </summary>
	private void UpdateHealthBar( bool ForceUpdate = false )
	{
		if( playerSelectActivated )
		{
			if( HUD_HealthBarMainPlayer.Instance )
			{
				float healthPercent = healthComponent.NormalisedHealth( );

				if( healthPercent < 0 )
				{
					healthPercent = 0f;
				}

				healthPercent = Mathf.Min( healthPercent, 0.99999f );	// Fix as HUD_Bar Start() Calls GetMaximum() which returns 1 at the start of the game.
				if( ForceUpdate )
				{
					HUD_HealthBarMainPlayer.ForceHealthBarUpdate( healthPercent );
				}
				else
				{
					HUD_HealthBarMainPlayer.NormalisedHealth = healthPercent;
				}
			}
			healthBasedAttackBoost = 1f;
		}
	}
	
	public void OnAnimatorIK_Player(int layerIndex)
	{
		
	}
	
	/// <summary>
	/// Returns the left-hand IK influence as 1 minus the animator curve; for example, a curve of
	/// 0.3 gives 0.7. Grenades return 0.
	/// </summary>
	public virtual float GetAnimatorCurveInfluence()
	{
		if( scriptWeapon[0].WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade )
		{
			return 0f;
		}
		else
		{
			return (1.0f - anim.GetFloat(animVAR_Curve_IKLeftHand));
		}
	}
	
	public virtual float GetAnimatorCurveInfluence_RightHand()
	{
		if( scriptWeapon[0].WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade )
		{
			return 0f;
		}
		else
		{
			return (1.0f - anim.GetFloat(animVAR_Curve_IKRightHand));
		}
	}
	
	/// <summary>
	/// On layer 1 it pins the left hand to the weapon's hand locator, using the female locator when
	/// one exists. When singleGunMode is true (two hands) only slot 1 does this. Layer 0 only
	/// updates grenadeThrowIKWeightMult, so throwing a grenade releases the hand.
	/// </summary>
	public void OnAnimatorIK(int layerIndex)
	{
		if (weapon == null || weapon.Length<=0 || weapon[0]==null || scriptWeapon[0]==null || anim == null)
		{
			return;
		}
		
		if(!ikHandLink)
		{
			return;
		}
		
		int maxHands = 1;
		if ( scriptWeapon[0].GetDualWieldMode() != WeaponProjectile.DualWieldMode.None )
		{
			maxHands = 2;
		}
		
		
		bool singleGunMode = maxHands > 1;
		float percent = GetAnimatorCurveInfluence();
		float percent2 = GetAnimatorCurveInfluence_RightHand();
		
		bool isFemale = IsFemale();
		
		if( layerIndex == 0 )
		{
			float desiredInfluence = (logicController.GetLogicMode() == (int)PlayerMode.ThrowGrenade) ? 0.0f : 1.0f;
			// A lerp factor of 1.0 returns desiredInfluence directly.
			grenadeThrowIKWeightMult = Mathf.Lerp( grenadeThrowIKWeightMult, desiredInfluence, 1.0f );
		}
		
		for (int i = 0; i < maxHands; i++)
		{
			if (scriptWeapon[i])
			{
				bool singleGunMode_FireByUsingBothGuns = (layerIndex == 1);
				
				if( singleGunMode )
				{
					singleGunMode_FireByUsingBothGuns = ((layerIndex == 1) && (i == 1));
				}
				
				if( singleGunMode_FireByUsingBothGuns )
				{
					Vector3 ikOffset = Vector3.zero;
					Transform handLocator = scriptWeapon[i].leftHandLocator;
					if( isFemale && (scriptWeapon[i].leftHandLocator_Female != null) )
					{
						handLocator = scriptWeapon[i].leftHandLocator_Female;
					}
					
					if( handLocator != null )
					{
						if( HUD_DebugOptions.Instance.ikPropBoneOffset )
						{
							anim.SetIKPosition(AvatarIKGoal.LeftHand, handLocator.position + ikOffset);
						}
						else
						{
							anim.SetIKPosition(AvatarIKGoal.LeftHand, handLocator.position);
						}
						anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, percent * grenadeThrowIKWeightMult);
					}
				}
			}
		}
	}
	void DebugApplyHit()
	{
		HitInfo hitinfo = new HitInfo();
		hitinfo.SetDamage( 25f );
		hitinfo.damageType = HitInfo.DamageType.Melee;
		Hit( hitinfo );
	}

	/// <summary>
	/// Hits are dropped without a receiver handler or while the next cover is being chosen. Damage
	/// counts while aiming, mauled, in sniper mode or without cover, and also for melee on a living
	/// player and for any explosion. Other hits are marked ignoreHit and play a near miss when
	/// idle.
	/// </summary>
	public override void Hit(HitInfo hitinfo)
	{
		if( hitinfo.receiverDamageHandler == null )
		{
			return;
		}
		
		if( MonoSingletonAuto<CoverPointManager>.Instance.SelectingNextCoverPoint() )
		{
			return;
		}
		
		int logicMode = logicController.GetLogicMode();

		bool bRegisterHit = false;
		bRegisterHit = bRegisterHit || (logicController.GetLogicMode() == (int)PlayerMode.Aiming);
		bRegisterHit = bRegisterHit || (logicController.GetLogicMode() == (int)PlayerMode.Mauled);
		bRegisterHit = bRegisterHit || (logicController.GetLogicMode() == (int)PlayerMode.AimingSniper);
		bRegisterHit = bRegisterHit || ((view1stPersonCover) && (logicMode == (int)PlayerMode.Aiming) );
		bRegisterHit = bRegisterHit ||  (noCover);
		
		if( hitinfo.damageType == HitInfo.DamageType.Melee )
		{
			if( !healthComponent.IsDead() )
			{
				bRegisterHit = true;
			}
		}

		if( !bRegisterHit && hitinfo.damageType == HitInfo.DamageType.Explosion )
		{
			bRegisterHit = true;
		}
		
		if( bRegisterHit )
		{
			// Resets the regeneration delay on every registered hit, even one that CanBeHit later
			// refuses.
			timeSinceLastHit = 0f;
			if (IsFemale())
			{
				Fabric.EventManager.Instance.PostEvent("NSV/Player_Takehit_Female", gameObject);
			}
			else
			{
				Fabric.EventManager.Instance.PostEvent("NSV/Player_Takehit", gameObject);
			}
			
			if (CanBeHit(hitinfo.damageType == HitInfo.DamageType.Explosion))
			{
				float damageDealt = ApplyHitDamage(hitinfo);
				
				if( (damageDealt > 0.0f) && playerSelectActivated )
				{
					HUDManager.Show("HUD_HitEffect", true, true);
				}
				
				if (hitinfo.damageType == HitInfo.DamageType.Melee && logicController.GetLogicMode() == (int)PlayerMode.Idle)
				{
					anim.SetBool(animVAR_NearMiss, true);
				}
		
				// Only user-controlled brains report damage to the mission.
				if( (playerBrain_Active == playerBrain_User) || (playerBrain_Active == playerBrain_UserAutomated) )
				{
					MonoSingletonAuto<MissionManager>.Instance.RegisterPlayerDamage(damageDealt);
				}
				
			}
			
			// Dead mode is entered here once health runs out; camera hit feedback still plays
			// afterwards.
			if ( healthComponent.IsDead() )
			{
				logicController.SetLogicMode((int)Player.PlayerMode.Dead);
			}
			CameraManager.TakeHit( hitinfo );
			
		}
		else
		{
			hitinfo.ignoreHit = true;
			if (logicController.GetLogicMode() == (int)PlayerMode.Idle)
			{
				anim.SetBool(animVAR_NearMiss, true);
				Fabric.EventManager.Instance.PostEvent("Wpn_GEN/Bullet_FlyBy", gameObject);
			}
		}
	}
	
	public override void OnDeath( HitInfo hitinfo )
	{
		UpdateHealthBar( true );
	}
	
	/// <summary>
	/// The halving uses integer division before RoundToInt. The gun that fires next gets the larger
	/// half; for example, 7 rounds gives it 4 and the other gun 3.
	/// </summary>
	private void RedistributeDualWieldAmmo()
	{
		if( scriptWeapon[0] && scriptWeapon[1] )
		{
			int totalAmmo = scriptWeapon[0].GetCurrentClipAmmo() + scriptWeapon[1].GetCurrentClipAmmo();
			int halfAmmo = Mathf.RoundToInt( totalAmmo / 2 );
			int remainder = totalAmmo - halfAmmo;
			
			scriptWeapon[ dualWieldWeaponToFire ].SetCurrentClipAmmo( Mathf.Max( halfAmmo, remainder ) );
			scriptWeapon[ (dualWieldWeaponToFire+1) % 2 ].SetCurrentClipAmmo( Mathf.Min( halfAmmo, remainder ) );
		}
	}

	/// <summary>
	/// Aiming is blocked while a camera proxy is active or DisableAiming is set. First-person cover
	/// forces mode 3. During Transition, aiming goes ahead only when the target mode is Aiming.
	/// With the button held, the brain raycasts. Then each gun, starting with the one whose turn it
	/// is, gets its fire transform, fires if ready, or plays one dry click.
	/// </summary>
	protected void UpdateAiming(int AimMode)
	{
		if( ZALVATIA.CameraProxy.GlobalProxyListSize( ) > 0 )
		{
			StopWeaponsFiring();
			return;
		}
		
		if( DisableAiming )
		{
			StopWeaponsFiring();
			
			return;
		}
		
		
		if (view1stPersonCover)
		{
			AimMode = 3;
		}
		
		int logicMode = logicController.GetLogicMode();
		int t_state = targetState;
		
		if (logicMode == (int)PlayerMode.Transition && t_state!=3)
		{
			return;
		}
		
		if (scriptWeapon[0] == null)
		{
			return;
		}
		
		if( playerSelectActivated )
		{
			MissionManager.UpdatePlayerTimeOutOfCover();
		}
		
		{
			Vector3 weaponPos = weapon[0].transform.position;

			if ((logicMode == (int)PlayerMode.Transition))
			{
				weaponPos = transform.position + Vector3.up*1.6f;
			}
			
            {
				if(Input.GetMouseButton(0))
				{
					RaycastHit	raycastResultDummy = new RaycastHit();
					
					// During a grenade throw the aim point was set beforehand, so codes 2 and 3
					// are turned into 1 to stop the mode dropping to AimOnly.
					if(logicController.GetLogicMode() == (int)PlayerMode.ThrowGrenade)
					{
						// The position of the aim at point needs to have been provided.
						if( (RaycastToTargetSuccess == 3) || (RaycastToTargetSuccess == 2) )
						{
							RaycastToTargetSuccess = 1;
						}
					}
					else
					{
						aimPositionRaycastHit.Set( 0, 0, 0);
						RaycastToTargetSuccess = playerBrain_Active.DoAimRaycasts( ref raycastResultDummy, false );
					}
					
					
					// Selected players keep firing on code 2 and stop only on 3; other players
					// stop on either.
					if( !playerSelectActivated )
					{
						if( (RaycastToTargetSuccess == 3) || (RaycastToTargetSuccess == 2) )
						{
							AimMode = 0;
						}
					}
					else
					{
						if( RaycastToTargetSuccess == 3 )
						{
							AimMode = 0;
						}
					}
				}
				
				bool isReadyToFire = scriptWeapon[0].InReadyState();
				
				if ( scriptWeapon[0].GetDualWieldMode() != WeaponProjectile.DualWieldMode.None && scriptWeapon[1] )
				{
					isReadyToFire &= scriptWeapon[1].InReadyState();
					
					// Spread the ammo between the two lazor guns...
					if (isReadyToFire)
					{
						// Ammo is evened out between the two guns only when both are ready, then
						// the gun whose turn it is must be able to fire.
						RedistributeDualWieldAmmo();
						isReadyToFire &= scriptWeapon[ dualWieldWeaponToFire ].CanFire( );
					}
				}

				// Stops and leaves unless the brain is aiming or the first shot from cover is
				// still owed.
				if ( !playerBrain_Active.IsAiming() && !firstShotFromCover )
				{
					StopWeaponsFiring();
					return;
				}

				if ( AimMode == 0)
				{
					StopWeaponsFiring();
				}
				
				if ( AimMode == 1 || AimMode == 2 || AimMode == 3 )
				{
					for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
					{
						// Loop through the guns, assign to fire based on dual wield mode...
						int checkIndex = (dualWieldWeaponToFire + i) % NUMBER_OF_WEAPONS;
						
						// Loop order starts at dualWieldWeaponToFire; for example, a value of 1
						// visits slot 1 and then slot 0.
						if ( scriptWeapon[ checkIndex ] )
						{
							scriptWeapon[ checkIndex ].damageMultiplier = 1f * healthBasedAttackBoost;
							
							if ( AimMode == 2 || AimMode == 3 )
							{
								scriptWeapon[ checkIndex ].remoteTransform = blendFromCoverFirePoint.transform;
								scriptWeapon[ checkIndex ].transitionFire = true;
							}
							else
							{
								scriptWeapon[ checkIndex ].remoteTransform = null;
								scriptWeapon[ checkIndex ].transitionFire = false;
							}

							if ( isReadyToFire )
							{
								if ( scriptWeapon[ checkIndex ].CheckFireMode(WeaponProjectile.FireMode.Automatic) ||
									scriptWeapon[ checkIndex ].CheckFireMode(WeaponProjectile.FireMode.DualWieldAutomatic) )
								{
									scriptWeapon[ checkIndex ].FireAutomatic( aimPositionRaycastHit );
								}
								else if ( scriptWeapon[ checkIndex ].CheckFireMode(WeaponProjectile.FireMode.Burst) )
								{
									scriptWeapon[ checkIndex ].FireBurst( aimPositionRaycastHit );
								}
								else if ( checkIndex == dualWieldWeaponToFire || scriptWeapon[ 0 ].GetDualWieldMode() != WeaponProjectile.DualWieldMode.AlternateShots )
								{
									scriptWeapon[ checkIndex ].FireSingle( aimPositionRaycastHit );
								}
								
								playedDryFire = false;
							}
							else if ( !playedDryFire && scriptWeapon[ checkIndex ].GetCurrentClipAmmo() <= 0 )
							{
								
								Fabric.EventManager.Instance.PostEvent("Wpn_GEN/Dry_Fire", scriptWeapon[ checkIndex ].gameObject);
								playedDryFire = true;
							}
							
							scriptWeapon[ checkIndex ].UpdateTargetPosition( aimPositionRaycastHit );
						}
					}
				}
				else
				{
					// An aim-only frame marks the click as played, so no dry fire sounds until a
					// fire frame resets it.
					playedDryFire = true;
				}
			}
		}
	}
	
	/// <summary>
	/// The adjustment runs only with the debug gun-adjust option on, in Aiming mode, with the brain
	/// aiming and a raycast code other than 3.
	/// </summary>
	protected void UpdateWeaponToTargetFacing()
	{
		if (scriptWeapon[0] == null)
		{
			return;
		}
		
		if ((HUD_DebugOptions.Instance == null) || (!HUD_DebugOptions.Instance.useGunAdjust) )
		{
			return;
		}
		
		bool aimingTowardsTarget = playerBrain_Active.IsAiming();
		bool brainTypeIsAiming = (logicController.GetLogicMode() == (int)PlayerMode.Aiming);
		bool successfulAiming = (RaycastToTargetSuccess != 3);
		bool doTheAdjustment = ( aimingTowardsTarget && brainTypeIsAiming && successfulAiming );
		
		if( !doTheAdjustment )
		{
			return;
		}
		
		{
			DoAimAdjust( aimPositionRaycastHit, scriptWeapon[0].transform );
		}
	}
	
	/// <summary>
	/// Projects the weapon's forward to the target distance and takes the error to the target. It
	/// aims the look target along the head's forward, shifted by half that error. The look-at
	/// weights turn the body only (head and eyes are 0), with a clamp of 0.5.
	/// </summary>
	void DoAimAdjust( Vector3 targetPos, Transform weaponTrans )
	{
		if (headBone == null)
		{
			return;
		}
		
		float radius = 0.5f;
		
		Vector3 debugPos = targetPos;
		
		Debug.DrawLine( debugPos - Vector3.left * 10, debugPos + Vector3.left * 10, Color.green);
		Debug.DrawLine( debugPos - Vector3.forward * 10, debugPos + Vector3.forward * 10, Color.green);
		Debug.DrawLine( debugPos - Vector3.up * 10, debugPos + Vector3.up * 10, Color.green);
		
		Vector3 weaponForward_Pt = (targetPos - weaponTrans.position);
		float weaponForward_length = weaponForward_Pt.magnitude;
		
		Vector3 wep_pt1 = weaponTrans.position + weaponTrans.forward * (weaponForward_length);
		
		Vector3 player_point_err = debugPos - wep_pt1;
		
		Vector3 newLookTarget = weaponTrans.position + headBone.forward * (weaponForward_length);
		newLookTarget = Vector3.Lerp( newLookTarget, newLookTarget + player_point_err, radius );
		
		anim.SetLookAtPosition( newLookTarget );
		anim.SetLookAtWeight( 1.0f, 1.0f, 0.0f, 0.0f, 0.5f );
	}
	
	
	
	/// <summary>
	/// The base class attaches slot 0 or slot 1, and the WeaponProjectile is read back from
	/// weapon[weaponIndex]. Each call adds another fire-event subscription. The owner becomes
	/// PlayerHuman only when a user brain is active at that moment.
	/// </summary>
	private void SetWeapon(Transform weaponToAttach, int weaponIndex)
	{
		if( scriptWeapon == null || scriptWeapon.Length < 2 )
		{
			InitialiseWeaponVariables();
		}
		
		if (weaponIndex >= scriptWeapon.Length)
		{
			return;
		}
		
		if (weaponIndex == 0)
		{
			base.SetWeapon(weaponToAttach);
		}
		else
		{
			base.SetWeapon2(weaponToAttach);
		}
		
		
		scriptWeapon[weaponIndex] = weapon[weaponIndex].GetComponent<WeaponProjectile>();
		
		if (scriptWeapon[weaponIndex])
		{
			if (weaponIndex == MAIN_WEAPON)
			{
				scriptWeapon[weaponIndex].onFireEvent += WeaponFiredCallbackPrimary;
			}
			else
			{
				scriptWeapon[weaponIndex].onFireEvent += WeaponFiredCallbackSecondary;
			}
			
			scriptWeapon[weaponIndex].attackSource = PlayerAttackSource();
			
			
			if(( playerBrain_Active == playerBrain_User ) ||  ( playerBrain_Active == playerBrain_UserAutomated ) )
			{
				scriptWeapon[weaponIndex].ownerType = Weapon.OwnerType.PlayerHuman;
			}
			
			scriptWeapon[weaponIndex].ownerTypeMask = GetCharacterTypeMask();
		}
	}
	
	
	/// <summary>
	/// Crew slot 0 maps to Crew_Slot0, the two later slots to their own sources, and anything else
	/// to Unknown.
	/// </summary>
	public Weapon.AttackSource PlayerAttackSource()
	{
		if( profileCrewSlot == 0 )
		{
			return Weapon.AttackSource.Crew_Slot0;
		}
		else if( profileCrewSlot == Profile.DEPRECATEDCrewSlots.DEPRECATEDcrewSlot1 )
		{
			return Weapon.AttackSource.Crew_Slot1;
		}
		else if( profileCrewSlot == Profile.DEPRECATEDCrewSlots.DEPRECATEDcrewSlot2 )
		{
			return Weapon.AttackSource.Crew_Slot2;
		}
		
		return Weapon.AttackSource.Unknown;
	}
	
	public static void EnemyDamageCallback(float DamageToApply)
	{
	}
	
	/// <summary>
	/// Acts only on a change of value. It counts toggles, swaps the brain, and gives both guns the
	/// automated brain's inaccuracy as forceMissChance; leaving frenzy sets that back to 0.
	/// </summary>
	public void SetAutoFire( bool autoFire )
	{
		if( autoFireEnabled != autoFire )
		{
			HUDManager.Hide("HUD_SpeechBubbleFrenzy");
			
			frenzy_mode_toggle_count ++;
			HUDManager.Show("HUD_FrenzyBorder", autoFire, false );
			if( autoFire )
			{
				HUDManager.Show("HUD_TextPrompt_Frenzy", true, true );
			}
			autoFireEnabled = autoFire;
			
			Debug.Log( "SetAutoFire " + autoFire);
			
			
			float inFinalForceMissRate = 0f;
			
			if( autoFireEnabled )
			{
				playerBrain_Active = playerBrain_UserAutomated;
				inFinalForceMissRate = playerBrain_Active.aimbehaviourInAccuracy();
			}
			else
			{
				playerBrain_Active = playerBrain_User;
			}
			
			for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
			{
				if (scriptWeapon[i])
				{
					scriptWeapon[i].forceMissChance = inFinalForceMissRate;
				}
			}
		}
	}

	
	/// <summary>
	/// Deselecting only clears the flag and sets the fire delay; mainPlayerStatic and the brain
	/// stay as they were. Selecting picks the automated brain under debug autoplay and the user
	/// brain otherwise.
	/// </summary>
	public virtual void SetPlayerSelectActive(bool bSetIsActive)
	{
		newPlayerSelectedFireDelay = 0.5f;
		playerSelectActivated = bSetIsActive;

		if (playerSelectActivated)
		{
			if (HUD_DebugOptions.Instance && HUD_DebugOptions.Instance.autoPlay)
			{
				playerBrain_Active = playerBrain_UserAutomated;
			}
			else
			{
				playerBrain_Active = playerBrain_User;
			}

			for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
			{
				if (scriptWeapon[i])
				{
					// if set to active, we don't want to damage the players
					scriptWeapon[i].ownerType = Weapon.OwnerType.PlayerHuman;
					scriptWeapon[i].ownerTypeMask = GetCharacterTypeMask();
				}
			}

			mainPlayerStatic = this;
		}
	}
	
	/// <summary>
	/// Combines Crew with MainPlayer or SideKick, Male or Female, and Dead when dead. A missing
	/// animator counts as male, and otherwise male means the animator object's name contains
	/// "PLRM". The result is also cached in CharMask.
	/// </summary>
	public override int GetCharacterTypeMask()
	{
		CType mask = CType.Crew;
		if( playerSelectActivated )
		{
			mask |= CType.MainPlayer;
		}
		else
		{
			mask |= CType.SideKick;
		}

		bool isMale = true;
		if (anim)
		{
			isMale = anim.name.Contains("PLRM");
		}
		
		if( isMale )
		{
			mask |= CType.Male;
		}
		else
		{
			mask |= CType.Female;
		}
		
		if( IsDead() )
		{
			mask |= CType.Dead;
		}
		
		this.CharMask = (int)mask;
		
		return (int)mask;
	}

	public void SetLevelComplete()
	{
		if( !IsDead() )
		{
			logicController.SetLogicMode((int)Player.PlayerMode.LevelComplete);
		}
		
	}
	
	/// <summary>
	/// Grenades keep their state on entering Idle; other weapons are stopped.
	/// </summary>
	protected void Idle_Start(int PrevMode)
	{
		anim.SetInteger( animVAR_ExtendedIdleCount, 0 );
		
		if( scriptWeapon[0].WeaponDBInstance.type != WeaponDatabase.WeaponType.ThrownGrenade )
		{
			StopWeaponsFiring();
		}
	}
	
	/// <summary>
	/// Does nothing while the active cover hides the player HUD. When the brain aims, the raycast
	/// code is not 3 and the selection delay has run out, a grenade throws if off timeout, loaded
	/// and not already throwing; any other weapon seeds the scope look point and starts Transition.
	/// The return value is whether the brain is aiming.
	/// </summary>
	private bool CheckForFireFromIdle()
	{
		if( MissionManager.ActiveCoverPoint != null )
		{
			if( !MissionManager.ActiveCoverPoint.showPlayerHUDs )
			{
				return false;
			}
		}

		bool aimingTowardsTarget = playerBrain_Active.IsAiming();
		
		if (aimingTowardsTarget)
		{
			RaycastHit	raycastResultDummy = new RaycastHit();
			
			
			int raycastResult = playerBrain_Active.DoAimRaycasts( ref raycastResultDummy, true ) ;
			
			if ((raycastResult != 3) && (newPlayerSelectedFireDelay <= 0))
			{
				if( scriptWeapon[0].WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade )
				{
					if( (scriptWeapon[0].GetFireTimeOutTime() <= 0.0f) && (scriptWeapon[0].GetCurrentClipAmmo() > 0) && (currentBaseState.nameHash != ThrowGrenade) )
					{
						logicController.SetLogicMode((int)PlayerMode.ThrowGrenade);
					}
				}
				else
				{
					if( scopeCameraController != null )
					{
						scopeCameraController.vInitialWorldLookAtPosition = aimPositionRaycastHit;
					}
					logicController.SetLogicMode((int)PlayerMode.Transition);
				}
			}
		}
		return aimingTowardsTarget;
	}
	
	/// <summary>
	/// On PVP stages, a counter that needs zero completions is completed once, so the cover's
	/// action scene can still finish.
	/// </summary>
	private void FailsafePVPProgressionCheck()
	{
		if( MonoSingletonAuto<PVPManager>.Instance.IsPVPStage(MissionManager.ActiveMissionInstance.missionUID) )
		{
			ActionSceneCounter counter = currentCoverPoint.actionScene.GetComponentInChildren<ActionSceneCounter>();
			if( counter != null && counter.numCompletionsRequired == 0 )
			{
				counter.OnChildElementComplete();
			}			
		}
	}
	
	/// <summary>
	/// Clears the one-shot animator flags, acts on a pending reload when the clip is below full,
	/// and checks for firing. It then keeps the extended-idle timer and counter, runs regeneration,
	/// and centres the player on moving cover.
	/// </summary>
	protected void Idle_Update()
	{
		anim.SetBool(animVAR_ResetAnimState, false);
		anim.SetBool(animVAR_NearMiss, false);
		
		// A request made with a full clip stays set and is acted on once the clip drops below
		// full.
		if (reloadRequest)
		{
			if (scriptWeapon[0].GetCurrentClipAmmo() < scriptWeapon[0].GetClipCapacity(false, false) )
			{
				logicController.SetLogicMode((int)PlayerMode.ReloadingWeapon);
				return;
			}
		}
		
		
		// Check to see if we want to fire
		CheckForFireFromIdle();

		float extendedTimeIdle = anim.GetFloat("ExtendedIdleTimer");
		
		// The timer grows while in Idle or Flinch. Leaving those states with time on it bumps the
		// extended-idle count and zeroes the timer.
		if (currentBaseState.nameHash == Idle || currentBaseState.nameHash == Flinch)
		{
			if( playerSelectActivated )
			{
				MissionManager.UpdatePlayerTimeInIdle();
			}
			
			extendedTimeIdle = extendedTimeIdle + Time.deltaTime;
		}
		else if (extendedTimeIdle > 0)
		{
			int currentAnimCount = anim.GetInteger(animVAR_ExtendedIdleCount);
			
			anim.SetInteger(animVAR_ExtendedIdleCount, currentAnimCount+1 );
			
			extendedTimeIdle = 0.0f;

		}
		anim.SetFloat(animVAR_ExtendedIdleTimer, extendedTimeIdle);

		// Handle Regeneration Skill Card
		CheckHealthReplenishSkill();
		
		if( MissionManager.ActiveCoverPoint && MissionManager.ActiveCoverPoint.movingCover )
		{
			CheckZeroPosition( false );
		}
	}
	
	/// <summary>
	/// Force snaps the local pose and the animator to zero. Otherwise the position decays by 1 −
	/// 4·dt per call: about 0.933 at 60 fps, and straight to zero once a frame reaches 0.25 s.
	/// </summary>
	protected void CheckZeroPosition( bool force = false )
	{
		if( force )
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			
			if( anim )
			{
				anim.transform.localPosition = Vector3.zero;
				anim.transform.localRotation = Quaternion.identity;
			}
		}
		else
		{
			Vector3 newPos = transform.localPosition;
			float normalisingFactor = 1f - Time.deltaTime * 4f;
			if( normalisingFactor < 0 )
			{
				normalisingFactor = 0f;
			}
			newPos.x *= normalisingFactor;
			newPos.y *= normalisingFactor;
			newPos.z *= normalisingFactor;
			transform.localPosition = newPos;
		}
	}
	
	protected void Idle_End(int NextMode)
	{
		
		anim.SetInteger(animVAR_ExtendedIdleCount, 0);
		anim.SetFloat(animVAR_ExtendedIdleTimer, 0f);
		
	}
	
	/// <summary>
	/// From Idle or a reload, the player stands up, the target becomes sniper aiming when a scope
	/// camera exists and Aiming otherwise, and the first shot from cover is marked. From either
	/// aiming mode, the player crouches and the target becomes a reload when the clip is empty,
	/// Idle otherwise. Other previous modes keep the old target.
	/// </summary>
	protected void Transition_Start(int PrevMode)
	{
		bool bSniperScopeMode = (scopeCameraController != null);
		
		switch (PrevMode)
		{
			case (int)PlayerMode.Idle:
			case (int)PlayerMode.ReloadingWeapon:
			{
				anim.SetBool(animVAR_CoverStand, true);
				if(bSniperScopeMode)
				{
					targetState = (int)PlayerMode.AimingSniper;
				}
				else
				{
					targetState = (int)PlayerMode.Aiming;
				}
				
				statShotSequencesStarted ++;
				
				if( scriptWeapon[0] )
				{
					firstShotFromCover = true;
				}
				break;
			}
			case (int)PlayerMode.Aiming:
			case (int)PlayerMode.AimingSniper:
			{
				anim.SetBool(animVAR_CoverStand, false);
				if ((scriptWeapon[0]) && scriptWeapon[0].GetCurrentClipAmmo() <= 0)
				{
					HUDManager.Hide("HUD_TextPrompt_Reload");
					targetState = (int)PlayerMode.ReloadingWeapon;
				}
				else
				{
					targetState = (int)PlayerMode.Idle;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Waits while base layer 0 is mid-transition; only the main player keeps aiming during the
	/// blend. If no blend is running, the switch happens on the first update.
	/// </summary>
	protected void Transition_Update()
	{
		if (anim.IsInTransition(0))
		{
			
			if(Player.mainPlayerStatic == this)
			{
				bool aimingTowardsTarget = playerBrain_Active.IsAiming();
				
				if (aimingTowardsTarget)
				{
					UpdateAiming((int)Player.AimingMode.AimTransition);
				}
			}
		}
		else
		{
			logicController.SetLogicMode(targetState);
		}
	}
	
	protected void Transition_End(int NextMode)
	{
		if(NextMode == (int)PlayerMode.SelectingNextCover)
		{
			StopWeaponsFiring();			// Fix for not stopping firing animation.
		}
	}

	/// <summary>
	/// Releasing over a HUD button does not reset the timer.
	/// </summary>
	public void InitReleaseTimer()
	{
		if( !(HUD_3DPressHandling.mouseOverButton()) && !(HUD_PressHandlingSimple.mouseOverButton()) )
		{
			aimReleaseTimer = 0f;
		}
	}
	
	/// <summary>
	/// Fires straight away on entry. The muzzle flash is forced only when this is not the opening
	/// shot from cover.
	/// </summary>
	protected void Aiming_Start(int PrevMode)
	{
		aimReleaseTimer = 0f;
		
		reloadRequest = false;
		
		UpdateAiming((int)AimingMode.AimAndFire);
		
		if (!firstShotFromCover && scriptWeapon[0])
		{
			scriptWeapon[0].DoMuzzleFlash();
		}
	}
	
	/// <summary>
	/// Prompts a reload and stops firing on an empty clip. When aim is released, it waits
	/// tapPressCoverDelay milliseconds (250 means 0.25 s), counted from Aiming_Start or the last
	/// InitReleaseTimer, before going back through Transition. An empty clip goes back at once.
	/// </summary>
	protected void Aiming_Update()
	{
		if (scriptWeapon[0] == null)
		{
			return;
		}
		
		{
			if ( scriptWeapon[0].GetCurrentClipAmmo() <= 0 && playerSelectActivated)
			{
				HUDManager.Show("HUD_TextPrompt_Reload", true, false );
				StopWeaponsFiring();
			}
		}
		
		
		bool aimingTowardsTarget = playerBrain_Active.IsAiming();
		
		
		aimReleaseTimer += Time.deltaTime;
		
		if(!aimingTowardsTarget )
		{
			StopWeaponsFiring();
			playedDryFire = false;
			
			if( aimReleaseTimer >= HUD_DebugOptions.Instance.tapPressCoverDelay / 1000f || scriptWeapon[0].GetCurrentClipAmmo() <= 0 )
			{
				logicController.SetLogicMode((int)PlayerMode.Transition);
			}
		}
		else
		{
			UpdateAiming((int)AimingMode.AimAndFire);
		}
	}
	
	protected void Aiming_End(int NextMode)
	{
		if (scriptWeapon[0] == null)
		{
			return;
		}
		
		StopWeaponsFiring();
		
		anim.SetBool(animVAR_CoverStand, false);
	}
	
	/// <summary>
	/// Cancels a pending manual reload and marks the next reload's end to skip the special-ammo
	/// step.
	/// </summary>
	public override void DoAmmoSwap()
	{
		reloadRequest = false;
		specialReloadRequest = true;
	}
	
	/// <summary>
	/// Drops an alternate weapon back to the main gun first. The reload sound, speed-up and swipe
	/// state apply only to the selected player. The per-bullet time is reload time over clip
	/// capacity; for example, 2.4 s over 30 gives 0.08 s.
	/// </summary>
	protected void ReloadingWeapon_Start(int PrevMode)
	{
		statTotalReloads ++;
		
		specialReloadRequest = false;
		reloadRequest = false;

		scriptWeapon[0].ammoVisible = false;
		
		if( weaponAlternateFireID != WeaponDatabase.WeaponID.None )
		{
			SwitchBackToDefaultWeapon();
		}
		
		if ( playerSelectActivated )
		{
			HUDManager.Hide("HUD_TextPrompt_Reload");
			
			if( scriptWeapon[0] )
			{
				reloadSoundStarted = scriptWeapon[0].AudioReload();

				if( reloadSoundStarted != string.Empty )
				{
					Fabric.EventManager.Instance.PostEvent(reloadSoundStarted, gameObject);
				}
				
			}
			
			reloadSpeedUp = new CA( 1f, 0f );
		
			messedUpReloadSwipe = false;
			reloadMouseDownPosition = Vector3.zero;
			reloadMouseDownTime = 0f;
		}

		anim.SetBool(animVAR_AnimPlayReload, true);
		
		// initial reload timer...
		if( scriptWeapon[0] )
		{
			reloadTimer = new CA( scriptWeapon[0].GetReloadTime( ) / scriptWeapon[0].GetClipCapacity( false, true ), 0f);

			// Mission Monkey Stat Ticking
			statMainWeaponReloadTime = scriptWeapon[0].GetReloadTime();
			statMainWeaponReloadTimeModAbility = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyStat( statMainWeaponReloadTime, "PlayerReload", true, null, null );
			
			// Stores how much abilities shortened the reload, and how far the total differs from
			// the database reload time, each with a 0.001 s tolerance.
			statMainWeaponReloadTimeModAbility = statMainWeaponReloadTime - statMainWeaponReloadTimeModAbility;
			statReloadTimeModifiedAbility = Mathf.Abs( statMainWeaponReloadTimeModAbility ) > 0.001f;

			statMainWeaponReloadTimeModAll = statMainWeaponReloadTime - scriptWeapon[0].WeaponDBInstance.reloadTime;
			statReloadTimeModifiedAll = Mathf.Abs( statMainWeaponReloadTimeModAll ) > 0.001f;
		}
	}
	
	/// <summary>
	/// Before any release, a press is recorded. A drag of more than a quarter of the screen width
	/// while held sets the speed to 2 and returns true; on a 1080-wide screen that is 270 pixels.
	/// Releasing early switches to tap mode, where each tap adds (2 − 1) / 10 = 0.1, so about ten
	/// taps from 1 reach the limit of 2.
	/// </summary>
	private bool HandleManualReloadSpeedUp( )
	{
		float slowestPacePossible = 2;		// If the swipe version returns this number - your reload speed is double
		float perfectAmount = 10f;
		
		if( !messedUpReloadSwipe )
		{
			if( reloadMouseDownTime == 0 )
			{
				if( Input.GetMouseButtonDown(0) )
				{
					reloadMouseDownTime = Time.time;
					reloadMouseDownPosition = Input.mousePosition;
				}
			}
			else
			{
				// Check for Mouse Up Events
				if(!Input.GetMouseButton(0) )
				{
					messedUpReloadSwipe = true;
				}
				else
				{
					// Do the swipe check.
					Vector3 distance = Input.mousePosition - reloadMouseDownPosition;
					// Both axes are divided by the screen width, so vertical drags are measured in
					// width units too.
					distance /= Screen.width;
					float gestureVelocity = distance.magnitude;
					
					// Arbitrary Swipe Confirmation here...
					if( gestureVelocity > 0.25f )
					{
						if( reloadSpeedUp.valraw( ) < 2f )
						{
							statFastReloads ++;
						}
						reloadSpeedUp.Set( 2, 0 );
						return true;
					}
				}
			}
		}
		else
		{
			if ( Input.GetMouseButtonDown(0))
			{
				if( reloadSpeedUp.valraw( ) < slowestPacePossible )
				{
					reloadSpeedUp.Set( reloadSpeedUp.valraw( ) + ( ( slowestPacePossible  - 1 ) / perfectAmount), 0 );
					
					if( reloadSpeedUp.valraw( ) >= slowestPacePossible )
					{
						return true;
					}
					else
					{
						reloadSpeedUp.Set( Mathf.Clamp(reloadSpeedUp.valraw( ),1,slowestPacePossible), 0 );
					}
				}
			}
		}
		
		return false;
	}
	
	private void SetFastReloadHUD( bool bFastReload )
	{
		GameObject ammoObjHUD = HUDManager.GetHUDElementObject( "HUD_AmmoReloadButtons" );
		if (ammoObjHUD != null)
		{
			HUD_3DAmmoAndReload[] hudAmmoReloads = ammoObjHUD.GetComponentsInChildren<HUD_3DAmmoAndReload>();
			foreach (HUD_3DAmmoAndReload hudAmmoReload in hudAmmoReloads)
			{
				hudAmmoReload.SetReloadSpedUp( bFastReload );
			}
		}
	}
	
	/// <summary>
	/// The timer drops by the scaled frame time. Whole bullets equal to |timer / clipRate| are
	/// added to both guns, then paid back. For example, at 0.08 s per bullet and 0.02 s frames, the
	/// timer goes 0.06, 0.04 and down to about −0.08, adds one bullet and returns to about zero.
	/// </summary>
	private void UpdateAmmoReload()
	{
		float deltaTime = Time.deltaTime * Mathf.Max( reloadSpeedUp.valraw( ), 1f );
		
		reloadTimer.Set( reloadTimer.valraw( ) - deltaTime, 0);

		int clipSize = scriptWeapon[0].GetClipCapacity( false, true );
		statMainWeaponClipSize = clipSize;
		
		float clipRate = scriptWeapon[0].GetReloadTime( ) / clipSize;

		int difference = 0;

		// A rate of zero or less fills the whole clip in one step.
		if( clipRate > 0 )
		{
			// Weird modification to avoid floating point error.
			difference = (int)Mathf.Abs( reloadTimer.valraw( ) / clipRate );
		}
		else
		{
			difference = clipSize;
		}

		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				scriptWeapon[i].IncrementClipAmmo( difference );
				statReloadBulletsAdded += difference;
			}
		}
		
		reloadTimer.Set( reloadTimer.valraw( ) + clipRate * difference, 0 );

		// The reload animation stops as soon as slot 0 is full.
		if ( scriptWeapon[0].GetCurrentClipAmmo( ) == clipSize )
		{
			anim.SetBool( animVAR_AnimPlayReload, false );
		}
	}
	
	/// <summary>
	/// The speed-up and the ammo display update first. Infinite clips end the reload at once. A
	/// full clip requests Idle, but the reload step below still runs in this same call.
	/// </summary>
	protected void ReloadingWeapon_Update()
	{
		if( HandleManualReloadSpeedUp( ) )
		{
			SetFastReloadHUD( true );
		}
		
	
		if (currentBaseState.nameHash == ReloadLoop)
		{
			scriptWeapon[0].ammoVisible = true;
		}
		
		int clipSize = scriptWeapon[0].GetClipCapacity( false, true );
		
		// Means we are playing with free ammo (i.e. testing)
		if( clipSize >= WeaponDatabase.INFINITE_AMMO_CLIP_SIZE )
		{
			logicController.SetLogicMode((int)PlayerMode.Idle);
			return;
		}
		
		if( scriptWeapon[0].GetCurrentClipAmmo() == scriptWeapon[0].GetClipCapacity( false, true ) )
		{
			logicController.SetLogicMode((int)PlayerMode.Idle);
		}
		
		
		UpdateAmmoReload();
		
		
		if( MissionManager.ActiveCoverPoint && MissionManager.ActiveCoverPoint.movingCover )
		{
			CheckZeroPosition( false );
		}
	}
	
	/// <summary>
	/// Stops the reload sound and the fast-reload HUD on any exit, even an interrupted one. After
	/// an ammo swap or with an infinite clip, nothing more happens. Otherwise both guns reload with
	/// whatever ammo type the ability manager maps Normal to.
	/// </summary>
	protected void ReloadingWeapon_End(int NextMode)
	{
		anim.SetBool(animVAR_AnimPlayReload, false);

		if( reloadSoundStarted != string.Empty )
		{
			Fabric.EventManager.Instance.PostEvent(reloadSoundStarted, Fabric.EventAction.StopSound, gameObject );
			reloadSoundStarted = string.Empty;
		}

		if( playerSelectActivated )
		{
			SetFastReloadHUD( false );
		}
		
		if( specialReloadRequest )
		{
			specialReloadRequest = false;
			return;
		}
		
		WeaponDatabase.AmmoType newReloadType = WeaponDatabase.AmmoType.Normal;
		
		if( scriptWeapon[0].GetClipCapacity( false, true ) >= WeaponDatabase.INFINITE_AMMO_CLIP_SIZE )
		{
			return;
		}
		
		// Assign any bonus ammo effects to the ammo type...
		newReloadType = (WeaponDatabase.AmmoType)(int)MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyStat( (int)newReloadType, "ReloadType", true, null, null );
		
		// set the new ammo type and reload the player with this...
		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				scriptWeapon[i].ReloadWithSpecialAmmo( newReloadType );
			}
		}
		
	}
	
	/// <summary>
	/// Triggers the throw animation and the throw sounds. firstShotFromCover is cleared here and
	/// set again when the release event fires.
	/// </summary>
	protected void ThrowGrenade_Start(int PrevMode)
	{
		reloadRequest = false;
		
		anim.SetTrigger(animVAR_ThrowGrenadeTrigger);
		firstShotFromCover = false;
		
		if (scriptWeapon[0].WeaponDBInstance.ammoType == WeaponDatabase.AmmoType.Molotov)
		{
			Fabric.EventManager.Instance.PostEvent("Weapons/HandGrenade_ThrowFoley_Molotov", gameObject);
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent("Weapons/HandGrenade_ThrowFoley", gameObject);
		}
		
		if (IsFemale())
		{
			Fabric.EventManager.Instance.PostEvent("NSV/Player_ThrowGrenade_Female", gameObject);
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent("NSV/Player_ThrowGrenade_Male", gameObject);
		}
		
	}
	
	protected void ThrowGrenade_Update()
	{
	}
	
	/// <summary>
	/// Animation event for the grenade release. When RightHandCover is above 0.5 the throw comes
	/// from the left palm. firstShotFromCover is set so UpdateAiming does not bail out, the grenade
	/// is prepared from the palm and fired in transition mode, and the player returns to Idle.
	/// </summary>
	public void Event_ThrowGrenade(int i)
	{
		firstShotFromCover = true;
		
		Vector3 firePoint = Vector3.zero;
		bool isLeft = (anim.GetFloat(animVAR_RightHandCover) > 0.5f);
		
		if (isLeft)
		{
			Transform throwBone = SearchHierarchyForBone(transform, "L_Palm");
			firePoint = throwBone.position;
		}
		else
		{
			Transform throwBone = SearchHierarchyForBone(transform, "R_Palm");
			firePoint = throwBone.position;
		}
		
		WeaponProjectile scriptW = scriptWeapon[0];
		if ( scriptW.WeaponDBInstance.type == WeaponDatabase.WeaponType.ThrownGrenade  )
		{
			scriptW.PrepareInitialFire( );
			
			scriptW.PrepareInitialFire( firePoint );
			UpdateAiming( (int)AimingMode.AimTransition );
		}
		
		logicController.SetLogicMode((int)PlayerMode.Idle);
	}
	
	protected void ThrowGrenade_End(int NextMode)
	{
	}
	
	protected void Moving_Start(int PrevMode)
	{
	}
	
	protected void Moving_Update()
	{
		
	}
	
	protected void Moving_End(int NextMode)
	{
		
	}
	
	protected void Hit_Start(int PrevMode)
	{
		
	}
	
	protected void Hit_Update()
	{
		
	}
	
	protected void Hit_End(int NextMode)
	{
		
	}
	
	/// <summary>
	/// Hides the model when rendering starts off. The main player takes its starting cover from the
	/// manager, and that cover's camera is activated. Moving cover reparents and zeroes the pose.
	/// </summary>
	protected void LevelIntro_Start(int PrevMode)
	{
		if (disableRenderAtStart)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, false);
			ShowWeapon(false);
			SetCrownVisibility(false);
		}
		
		if (mainPlayerStatic == this)
		{
			initialCoverPoint = MonoSingletonAuto<CoverPointManager>.Instance.InitialCoverPoint().transform;
		}
		
		if (initialCoverPoint)
		{
			CoverPoint coverPoint = initialCoverPoint.GetComponent<CoverPoint>();
			if( coverPoint != null )
			{
				MonoSingletonAuto<CoverPointManager>.Instance.ActivateCoverPointCamera( coverPoint );
				
				if( coverPoint.movingCover )
				{
					MovingCoverReparent( coverPoint );
					CheckZeroPosition( true );
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the model hidden every frame and moves to LevelStart once the level is awake; moving
	/// cover stays zeroed meanwhile.
	/// </summary>
	protected void LevelIntro_Update()
	{
		if (disableRenderAtStart)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, false);
			ShowWeapon(false);
			SetCrownVisibility(false);
		}
		
		if (LevelController.LevelAwake)
		{
			logicController.SetLogicMode((int)PlayerMode.LevelStart);
		}
		
		if( initialCoverPoint )
		{
			CoverPoint coverPoint = initialCoverPoint.GetComponent<CoverPoint>();
			if( (coverPoint != null) && (coverPoint.movingCover) )
			{
				CheckZeroPosition( true );
			}
		}
	}
	
	protected void LevelIntro_End(int NextMode)
	{
		
	}
	
	/// <summary>
	/// Sets up health, fills both clips, and records the reload-time stats before entering any
	/// cover.
	/// </summary>
	protected void LevelStart_Start(int PrevMode)
	{
		SetupPlayerHealth();

		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				scriptWeapon[i].Reload( );
			}
		}
		
		
		// Calculate the reload time of weapons for stat display sake.
		if( scriptWeapon[0] != null )
		{
			statMainWeaponReloadTime = scriptWeapon[0].GetReloadTime();
			statMainWeaponReloadTimeModAbility = MonoSingletonAuto<MetaAbilityManager>.Instance.ModifyStat( statMainWeaponReloadTime, "PlayerReload", true, null, null );
			
			statMainWeaponReloadTimeModAbility = statMainWeaponReloadTime - statMainWeaponReloadTimeModAbility;
			
			statReloadTimeModifiedAbility = Mathf.Abs( statMainWeaponReloadTimeModAbility ) > 0.001f;
			
			statMainWeaponReloadTimeModAll = statMainWeaponReloadTime - scriptWeapon[0].WeaponDBInstance.reloadTime;
			statReloadTimeModifiedAll = Mathf.Abs( statMainWeaponReloadTimeModAll ) > 0.001f;
		}

		reloadRequest = false;
		
		if (disableRenderAtStart)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, false);
			ShowWeapon(false);
			SetCrownVisibility(false);
		}
	}
	
	/// <summary>
	/// The selected player activates the starting cover. Every player then goes to LevelEnterCover;
	/// without a starting cover the mode stays here.
	/// </summary>
	protected void LevelStart_Update()
	{
		if( initialCoverPoint )
		{
			CoverPoint coverPoint = initialCoverPoint.GetComponent<CoverPoint>();
			if( coverPoint != null )
			{
				if( playerSelectActivated )
				{
					MonoSingletonAuto<CoverPointManager>.Instance.ActivateCoverPoint( coverPoint );
				}

				logicController.SetLogicMode((int)PlayerMode.LevelEnterCover);
			}
		}
	}
	
	protected void LevelStart_End(int NextMode)
	{
		
	}
	
	/// <summary>
	/// HUDs are set up only on the first cover after LevelStart that is not an end-of-level cover.
	/// The entry stage is reset, and guns with normal or undefined ammo are reloaded unless an
	/// alternate weapon is active.
	/// </summary>
	protected void EnterCover_Start(int PrevMode)
	{
		StopWeaponsFiring();
		if ( playerSelectActivated )
		{
			DisableAiming = false;
			
			enterCoverMousePressed = false;
			
			if( PrevMode == (int)PlayerMode.LevelStart && MissionManager.ActiveCoverPoint.endOfLevelCoverPoint == false)
			{
				if (playerSelectActivated)
				{
					InitialiseHUDs();
				}
				if( !MissionManager.ActiveCoverPoint.showPlayerHUDs )
				{
					HUDManager.instance.HideActiveHUDs();
				}
			}
		}
		
		clampedFoot = false;
		stateStartAnim = -1;
		
		
		// Unlock the gun
		for (int i = 0; i < NUMBER_OF_WEAPONS; i++)
		{
			if (scriptWeapon[i])
			{
				if( scriptWeapon[i].ProjTypeOverride() == WeaponDatabase.AmmoType.Normal 
		    		 || scriptWeapon[i].ProjTypeOverride() == WeaponDatabase.AmmoType.Undefined )
				{
					if( weaponAlternateFireID == WeaponDatabase.WeaponID.None )
					{
						scriptWeapon[i].Reload();
						reloadRequest = false;
						
						statTotalReloads ++;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// After 0.1 s, and not at an end-of-level cover, a press arms aiming, and from then on the
	/// selected active player aims in transition mode, except with grenades or a scope. The three
	/// stages wait for START, then for an entry, intro, exit or idle clip (showing the model and
	/// enabling the controller), then end when the event curve passes 1 or the clip changes.
	/// </summary>
	protected void EnterCover_Update()
	{
		if (!MissionManager.ActiveCoverPoint.endOfLevelCoverPoint && logicController.LogicModeTimeElapsed(0.1f))
		{
			// Check to see if we want to fire
			if (enterCoverMousePressed)
			{
				if( playerSelectActivated && !inactiveAtCover )
				{
					bool bSniperScopeMode = (scopeCameraController != null);
					
					if( (scriptWeapon[0].WeaponDBInstance.type != WeaponDatabase.WeaponType.ThrownGrenade) && !bSniperScopeMode )
					{
						UpdateAiming( (int)AimingMode.AimTransition );
					}
				}
			}
			else
			{
				if (Input.GetMouseButtonDown(0))
				{
					enterCoverMousePressed = true;
				}
			}
		}
		
		if (stateStartAnim == -1)									// START
		{
			if (currentBaseState.nameHash == START)
			{
				anim.SetBool(animVAR_ResetAnimState, false);
				stateStartAnim = START;
			}
			return;
		}
		else if (stateStartAnim == START)							// STAGE 01
		{
			anim.SetBool(animVAR_ResetAnimState, false);
			
			if (currentBaseState.nameHash == Enter1 ||
				currentBaseState.nameHash == Enter2 ||
				currentBaseState.nameHash == Enter3 ||
				currentBaseState.nameHash == Enter4 ||
				currentBaseState.nameHash == EnterCS1 ||
				currentBaseState.nameHash == EnterCS2 ||
				currentBaseState.nameHash == EnterCS3 ||
				currentBaseState.nameHash == IntroCS1 ||
				currentBaseState.nameHash == IntroCS2 ||
				currentBaseState.nameHash == IntroCS3 ||
				currentBaseState.nameHash == ExitCS1 ||
				currentBaseState.nameHash == ExitCS2 ||
				currentBaseState.nameHash == ExitCS3 ||
				currentBaseState.nameHash == Idle)
			{
				stateStartAnim = currentBaseState.nameHash;
				MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, true);
				ShowWeapon(true);
				SetCrownVisibility(true);
				
				CharacterController controller = GetComponent<CharacterController>();
				if(controller)
				{
					controller.enabled = true;
				}
			}
			return;
		}
		
		float extendedIdleTimer = anim.GetFloat(animVAR_Curve_AnimEvent);
		
		if (extendedIdleTimer > 1f ||
			currentBaseState.nameHash != stateStartAnim || currentBaseState.nameHash == Idle)
		{
			// A player marked inactive at this cover never leaves the entry mode.
			if( !inactiveAtCover )
			{
				logicController.SetLogicMode((int)PlayerMode.Idle);
			}
		}
	}
	
	/// <summary>
	/// Records the foot plant for ClampFoot, reparents onto moving cover, raises a reload request
	/// if the clip is empty, and runs the PVP progression check.
	/// </summary>
	protected void EnterCover_End(int NextMode)
	{
		ikFootPlantPosition = transformLeftFoot.position;
		
		if( MissionManager.ActiveCoverPoint.movingCover )
		{
			MovingCoverReparent( MissionManager.ActiveCoverPoint );
		}
		
		reloadRequest = (scriptWeapon[0] && (scriptWeapon[0].GetCurrentClipAmmo() <= 0));

		FailsafePVPProgressionCheck();
	}

	/// <summary>
	/// Shows the mission HUD set for the current mission type and then schedules the tooltips. It
	/// runs once per level, from EnterCover_Start.
	/// </summary>
	private void InitialiseHUDs()
	{
		//// AMMO BEGIN

            if( MissionManager.ActiveMissionInstance.MissionHasTimer() )
            {
                HUDManager.Show("HUD_Timer", true, false );
            }
            else
            {
                HUDManager.Hide("HUD_Timer");
            }
            HUDManager.Show("HUD_AmmoReloadButtons", true, false );
		
	        // these are for show on mission start
	        {
	            GameObject hud_frenzy = HUDManager.GetHUDElementObject( "HUD_FrenzyButton" );
	            if(hud_frenzy)
	            {
	                HUD_PressHandlingSimple[] hudContent3D = hud_frenzy.GetComponentsInChildren<HUD_PressHandlingSimple>(true);
	                foreach (HUD_PressHandlingSimple content3D in hudContent3D)
	                {
	                    content3D.ToggleButtonOff(true);
	                }
	            }
	        }
		
        // these are for show on cover enter
        {
            //// TARGETING

            HUDManager.Show("HUD_EnemyTarget_Swipe", true, false );
            HUDManager.Show("HUD_EnemyTarget_Swipe_Crosshair", true, false );

            //// CARDS

            HUDManager.Show("HUD_Card0", true, false );
            HUDManager.Show("HUD_Card1", true, false );
            HUDManager.Show("HUD_Card2", true, false );

            //// HEALTH
            UpdateHealthBar( true );
            HUDManager.Show("HUD_HealthBarMainPlayer", true, false );

            //// TIMER
            LevelController.ShowPauseButton(true);
            GameObject hud_timer = HUDManager.GetHUDElementObject( "HUD_Timer" );
            if( hud_timer )
            {
                HUD_LevelTimer hud_levelTimer = hud_timer.GetComponent<HUD_LevelTimer>();
                if ( hud_levelTimer )
                {
                    hud_levelTimer.SetCountdownActive(true);
                }   
            }

            if (MissionManager.IsTargetMission())
            {
                switch (MonoSingletonAuto<MissionManager>.Instance.CurrentMissionType)
                {
                    case MetaMissionType.AccuracyLimit:
                        {
                            HUDManager.Show("HUD_AccuracyLimit", true, false );
                            break;
                        }
                    case MetaMissionType.CollateralDamage:
                        {
                            HUDManager.Show( "HUD_CivillianKills", true, false );
                            break;
                        }
                    case MetaMissionType.AmmoLimit:
                        {
                            HUDManager.Show( "HUD_ShotsFired", true, false );
                            break;
                        }
                    case MetaMissionType.Destruction:
                    case MetaMissionType.RaidBossDestruction:
                    case MetaMissionType.CartelRaidBossDestruction:
                        {
                            HUDManager.Show( "HUD_PropertyDamage", true, false );
                            break;
                        }
                }
            }
        }
		
		switch( MonoSingletonAuto<MissionManager>.Instance.CurrentMissionType )
		{
		case MetaMissionType.CartelAccumulateCrewHits:
			HUDManager.Show( "HUD_RaidHitsBar", true, true );
			break;
		case MetaMissionType.CartelRaidHiddenLoot:
		case MetaMissionType.CartelRaidLootCollection:
			HUDManager.Show( "HUD_RaidCashBar", true, true );
			break;
		case MetaMissionType.CartelRaidSurvival:
			HUDManager.Show( "HUD_RaidTimeBar", true, true );
			break;
		default:
			break;
		}

            //// CASH
            MetaMissionType missionType = MonoSingletonAuto<MissionManager>.Instance.CurrentMissionType;
            if( missionType == MetaMissionType.LootCollection || missionType == MetaMissionType.HiddenLoot || missionType == MetaMissionType.Survival )
            {
                HUD_3DCashAmount cashHud = HUDManager.GetHUDElementComponent<HUD_3DCashAmount>( "HUD_CashAmount" );
                cashHud.SetCash( 0, true );
                HUDManager.Show("HUD_CashAmount", true, false );
            }

            //// MISSION CODE 

            HUDManager.Show("HUD_TargetKills", true, false );
       
		// Handle Tooltip Popup Requests
		
		CheckForToolTipDisplay();
	}
	
	/// <summary>
	/// The first time the clip is below full, it shows the reload bubble once and stores that the
	/// hint has been seen.
	/// </summary>
	private void CheckForToolTipDisplay_Reload()
	{
		// check to see if the toolTip has to be turned off
		if( toolTipWeaponReloadCheck && scriptWeapon[0] != null )
		{
			int	currentAmmo = scriptWeapon[0].GetCurrentClipAmmo();
			int	maxAmmo = scriptWeapon[0].GetClipCapacity(false, false);
			
			if( currentAmmo < maxAmmo )
			{
				PlayerPrefsHelper.WriteBool( "DisplayReloadHint", false );
				HUDManager.Show( "HUD_SpeechBubbleReload", true, false );
				toolTipWeaponReloadCheck = false;
			}
		}
	}
	
	/// <summary>
	/// Invoked by name 10 s after cover entry, so the method name must match the string passed to
	/// Invoke.
	/// </summary>
	private void DisplayFrenzyButtonAndHint()
	{
		PlayerPrefsHelper.WriteBool( "DisplayFrenzyHint", false);
		HUDManager.Show( "HUD_SpeechBubbleFrenzy", true, false );
		HUDManager.Show("HUD_FrenzyButton", true, false );
	}
	
	/// <summary>
	/// Each hint defaults on for one progression value (0 for frenzy, 1 for reload, 2 for weapon
	/// switching). A stored preference overrides the default. The frenzy button shows at once when
	/// no frenzy hint is due.
	/// </summary>
	private void CheckForToolTipDisplay()
	{
		bool	forceTutFrenzy = false;
		bool	forceTutReload = false;
		bool	forceTutWeapons = false;
		
		bool	displayFrenzyButtonHint = PlayerPrefsHelper.ReadBool( "DisplayFrenzyHint", MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") == 0 );
		if( forceTutFrenzy == true )
		{
			displayFrenzyButtonHint = true;
		}
		
		if( displayFrenzyButtonHint == true )
		{
			base.Invoke("DisplayFrenzyButtonAndHint", 10f );
		}
		else
		{
			HUDManager.Show("HUD_FrenzyButton", true, false );
		}
		
		bool	displayReloadButtonHint = PlayerPrefsHelper.ReadBool( "DisplayReloadHint", MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") == 1 );
		if( forceTutReload == true )
		{
			displayReloadButtonHint = true;
		}
		toolTipWeaponReloadCheck = displayReloadButtonHint;

		bool displayWeaponSwitchingHint = PlayerPrefsHelper.ReadBool( "DisplaySwitchWeaponHint", MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") == 2 );
		if( forceTutWeapons == true )
		{
			displayWeaponSwitchingHint = true;
		}
		
		if( displayWeaponSwitchingHint == true )
		{
			PlayerPrefsHelper.WriteBool( "DisplaySwitchWeaponHint", false );
			HUDManager.Show( "HUD_SpeechBubbleWeaponSwitch", true, false );
		}
	}
	
	protected void SelectingNextCover_Start(int PrevMode)
	{
		if(anim)
		{
			anim.SetBool(animVAR_AnimPlayReload, false);
			anim.SetBool(animVAR_CoverStand, false);
		}
		
		HUDManager.Hide("HUD_TextPrompt_Reload");
	}
	
	protected void SelectingNextCover_Update()
	{
		
	}
	
	protected void SelectingNextCover_End(int NextMode)
	{
		
	}
	
	/// <summary>
	/// The death camera move runs only when the cover's trigger has death camera info. A missing
	/// end camera falls back to deathCameraDefault and is written back into that info. The selected
	/// player is deselected, and since no other player can be chosen, the level ends as a squad
	/// loss.
	/// </summary>
	protected void Dead_Start(int PrevMode)
	{
		Camera endCam = null;
		
		if( currentCoverPoint.actionTrigger != null && currentCoverPoint.actionTrigger.moveToDeathCamInfo != null )
		{
			endCam = currentCoverPoint.actionTrigger.moveToDeathCamInfo.endCamera;
			if( endCam == null )
			{
				endCam = deathCameraDefault;
			}

			if( endCam )
			{
				currentCoverPoint.actionTrigger.moveToDeathCamInfo.endCamera = endCam;
			}
			
			CameraManager.StartMoveToCoverPoint( currentCoverPoint.actionTrigger.moveToDeathCamInfo, false );
		}
		
		if (view1stPersonCover)
		{
			MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(bodyKey, true);
			ShowWeapon(true);
			SetCrownVisibility(true);
		}
		
		anim.SetBool(animVAR_AnimPlayDeath, true);
		
		clampedFoot = false;
		
		if (IsFemale())
		{
			Fabric.EventManager.Instance.PostEvent("NSV/Player_Die_Female", gameObject);
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent("NSV/Player_Die", gameObject);
		}
		
		if (playerSelectActivated)
		{
			SetPlayerSelectActive(false);
			
			bool foundNewPlayer = SelectDifferentPlayer();
			
			if( !foundNewPlayer )
			{
				LevelController.EndLevel(LevelController.LevelExitReason.missionFail_squadDead);
			}
		}
	}
	
	/// <summary>
	/// Clears the death flag once the standing death state is reached, so the animation is not
	/// started again.
	/// </summary>
	protected void Dead_Update()
	{
		if (currentBaseState.nameHash == deathStanding)
		{
			anim.SetBool(animVAR_AnimPlayDeath, false);
		}
	}
	
	protected void Dead_End(int NextMode)
	{
		
	}
	
	protected void WeaponFiredCallbackPrimary(int numberShotsFired)
	{
		WeaponFiredCallback( MAIN_WEAPON, numberShotsFired );
	}
	
	protected void WeaponFiredCallbackSecondary(int numberShotsFired)
	{
		WeaponFiredCallback( DUAL_WIELD_WEAPON, numberShotsFired );
	}
	
	/// <summary>
	/// Raises an AI alert and scope recoil. In AlternateShots, the gun that fired waits 1.0, the
	/// other 0.5, and the turn passes; firing from slot 0 makes slot 1 next. Main-weapon shots
	/// reduce the skill count for weaponForcedID and cap the clip to it.
	/// </summary>
	protected void WeaponFiredCallback(int WeaponIndex = MAIN_WEAPON, int numberShotsFired = 1)
	{
		MonoSingleton<AIAlertManager>.Instance.CreateNewAlerter("WeaponFire_Player", transform.position, AIAlerter.AlertType.ALL, -1.0f, 0.0001f, 50);
		
		if( scopeCameraController )
		{
			scopeCameraController.Fire();
		}

		firstShotFromCover = false;
		
		if ( scriptWeapon[0].GetDualWieldMode() == WeaponProjectile.DualWieldMode.AlternateShots )
		{
			// Dual wield 
			scriptWeapon[dualWieldWeaponToFire].ResetFireTimeOut( 1.0f );
			if ( scriptWeapon[(dualWieldWeaponToFire + 1) % 2] )
			{
				scriptWeapon[(dualWieldWeaponToFire + 1) % 2].ResetFireTimeOut( 0.5f );
			}
			
			dualWieldWeaponToFire = (dualWieldWeaponToFire + 1) % 2;
		}
		
		scriptWeapon[WeaponIndex].PlayShotAnim();
		
		// Shot Animations
		if (playerSelectActivated && playerBrain_Active == playerBrain_User )
		{
			CameraManager.Recoil( CameraManager.Weapon.SMG );
			
			{
				GameObject hud_tap = HUDManager.GetHUDElementObject( "HUD_EnemyTarget_Swipe" );
				if( hud_tap )
				{
					HUD_3DFirePointHighlight hudFirePoint = hud_tap.transform.GetComponentInChildren<HUD_3DFirePointHighlight>();
					if ( hudFirePoint )
					{
						hudFirePoint.PulseMe();
					}
				}
			}
			
			{
				GameObject hud_tap = HUDManager.GetHUDElementObject( "HUD_EnemyTarget_Swipe_Crosshair" );
				if( hud_tap )
				{
					HUD_3DFirePointHighlight hudFirePoint = hud_tap.transform.GetComponentInChildren<HUD_3DFirePointHighlight>();
					if ( hudFirePoint )
					{
						hudFirePoint.PulseMe();
						hudFirePoint.worldTargetPosition = aimPositionRaycastHit;
					}
				}
			}
			
		}
		
		// AMMO BEGIN
		
		if( WeaponIndex == MAIN_WEAPON )
		{
			// Reduce Skill Card Ammo!!!!!
			HUD_3DSkillButton.Instance.AdjustSkillCount( (int)weaponForcedID, -numberShotsFired );
			scriptWeapon[ 0 ].overrideClipCapacity = HUD_3DSkillButton.Instance.GetSkillCount( (int)weaponForcedID );
		}
		
		
		if ( autoFireEnabled ) 
		{
			if (playerBrain_Active == playerBrain_UserAutomated )
			{
				shots_fired_frenzy_auto += numberShotsFired;
			}
			else
			{
				shots_fired_frenzy_manual += numberShotsFired;
			}
		}
		else
		{
			shots_fired_manual += numberShotsFired;
		}
		// Integer percentage: 30 automated, 10 manual frenzy and 60 manual shots give 30 × 100 /
		// 100 = 30.
		shots_fired_frenzy_auto_perc = (shots_fired_frenzy_auto * 100) / ( shots_fired_frenzy_auto + shots_fired_frenzy_manual + shots_fired_manual);
		
	}
	
	/// <summary>
	/// The weapon is built only when CreatePlayer found a prefab.
	/// </summary>
	public virtual void CreateSkinAndWeapon()
	{
		if (CreatePlayer())
		{
			CreateWeapon( 0 );
		}
	}
	
	/// <summary>
	/// Clears the forced weapon and deactivates the object so the scene is saved without them.
	/// </summary>
	public void OnWillSaveScene()
	{
		weaponForcedID = WeaponDatabase.WeaponID.None;
		weaponForcedIDInt = 0;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Hooks the weapon's recoil animations into the scope and activates it. The opening shot is
	/// marked, the HUD highlight stops following the mouse, and random spread is turned off.
	/// </summary>
	protected void AimingSniper_Start(int PrevMode)
	{
		aimReleaseTimer = 0f;
		reloadRequest = false;
		
		if( scopeCameraController != null )
		{
			if( scriptWeapon[0].shotAnimRecoilObject )
			{
				Animation recoilAnims = scriptWeapon[0].shotAnimRecoilObject.GetComponent<Animation>();
				scopeCameraController.SetCameraRecoilAnimations( recoilAnims );
			}
			scopeCameraController.ActivateScopeCamera();
		}
		
		sniperExitMode = false;
		
		firstShotFromCover = true;
		
		GameObject hud_select = HUDManager.GetHUDElementObject( "HUD_EnemyTarget_Swipe" );
		if( hud_select )
		{
			HUD_3DFirePointHighlight hudFirePoint = hud_select.transform.GetComponentInChildren<HUD_3DFirePointHighlight>();
			if ( hudFirePoint != null )
			{
				hudFirePoint.targetMousePosition = false;
			}
		}
				
		scriptWeapon[0].randomFireDirection = 0f;
	}
	
	/// <summary>
	/// A released press fires once and then waits for the zoom-out. A fresh press farther than 0.25
	/// of the width or 0.45 of the height from centre exits. An empty clip leaves at once. Holding
	/// steers the scope by the offset from centre, as fractions of the screen.
	/// </summary>
	protected void AimingSniper_UpdateAutoExit()
	{
		bool	bExtraTouch = false;
		
		if( scopeCameraController == null )
		{
			return;
		}
		
		if ( sniperExitMode )
		{
			if( !scopeCameraController.InZoom( ) )
			{
				StopWeaponsFiring( );
				logicController.SetLogicMode( (int)PlayerMode.Transition );
			}
			return;
		}
		
		if (scriptWeapon[0] == null )
		{
			return;
		}
		
		scriptWeapon[0].remoteTransform = scopeCameraController.camera.transform;
		
		if ( playerSelectActivated && scriptWeapon[0].GetCurrentClipAmmo() <= 0 )
		{
			HUDManager.Show("HUD_TextPrompt_Reload", true, false );
			scopeCameraController.DeactivateScopeCamera();
			
			StopWeaponsFiring();
			
			logicController.SetLogicMode( (int)PlayerMode.Transition );
		}
		
		Player.SniperPressPos pressPos = Player.SniperPressPos.None;
		
		Vector3 adjustedAimPosition = Vector3.zero;
		
		if(Input.GetMouseButton(0))
		{
			adjustedAimPosition = GetAdjustedAimPosition();
			// Camera maneuvering...
			
			adjustedAimPosition.x -= Screen.width * 0.5f;
			adjustedAimPosition.y -= Screen.height * 0.5f;
			
			
			adjustedAimPosition.x /= Screen.width;
			adjustedAimPosition.y /= Screen.height;
			
			if(!bExtraTouch)
			{
				scopeCameraController.AdjustAiming( adjustedAimPosition );
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			pressPos = Player.SniperPressPos.Fire;
		}
		else if(Input.GetMouseButtonDown(0))
		{
			if(Mathf.Abs(adjustedAimPosition.x) > 0.25f || Mathf.Abs(adjustedAimPosition.y) > 0.45f)	// Exit gun mode - move finger off screen...
				pressPos = Player.SniperPressPos.Exit;
			else
				pressPos = Player.SniperPressPos.Aiming;
		}
		else
		{
			pressPos = Player.SniperPressPos.Aiming;
		}
		
		
		
		
		switch( pressPos )
		{
			case Player.SniperPressPos.Exit:
				
				StopWeaponsFiring();
				
				logicController.SetLogicMode( (int)PlayerMode.Transition );
				break;
				
			case Player.SniperPressPos.Fire:
			{
				UpdateAiming( (int)Player.AimingMode.AimAndFireSniper );
				
				sniperExitMode = true;
				
				if( scopeCameraController != null)
				{
					scopeCameraController.DeactivateScopeCamera();
				}
				break;
			}
			case Player.SniperPressPos.Aiming:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
				
			default:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
				
		}
	}
	
	/// <summary>
	/// Returns the screen centre when nothing is pressed. With aimAboveOn, the point is raised by
	/// 0.397 × dpi pixels, using 200 dpi when the screen reports none (about 79 pixels).
	/// </summary>
	public Vector3 GetAdjustedAimPosition()
	{
		Vector3 pressPosition = new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 0);
		
		if(Input.GetMouseButton(0))
		{
			pressPosition = Input.mousePosition;
			
			if( aimAboveOn )
			{
				float dpi = (Screen.dpi > 0.0f) ? Screen.dpi : 200f;	// If no DPI, assume 200.

				pressPosition.y += dpi * 0.397f;
			}
		}
		
		return pressPosition;
	}

	
	/// <summary>
	/// Button 1 fires, holding only button 0 steers, and releasing both exits. Nothing happens
	/// until the scope reports it is ready, and an empty clip starts the exit.
	/// </summary>
	protected void AimingSniper_Update2ndFingerFire()
	{
		if (scopeCameraController == null)
		{
			return;
		}

		if ( sniperExitMode )
		{
			if( !scopeCameraController.InZoom( ) )
			{
				StopWeaponsFiring( );
				logicController.SetLogicMode( (int)PlayerMode.Transition );
				sniperExitMode= false;
			}
			return;
		}
		else
		{
			if( !scopeCameraController.IsReadyToFire() )
			{
				return;
			}
		}
		

		
		if (scriptWeapon[0] == null )
		{
			return;
		}
		
		if ( playerSelectActivated && scriptWeapon[0].GetCurrentClipAmmo() <= 0 )
		{
			HUDManager.Show("HUD_TextPrompt_Reload", true, false );
			sniperExitMode = true;
			scopeCameraController.DeactivateScopeCamera();
			
			return;
		}
		
		Player.SniperPressPos pressPos = Player.SniperPressPos.None;
		
		Vector3 adjustedAimPosition = Vector3.zero;
		
		if(Input.GetMouseButton(0))
		{
			adjustedAimPosition = GetAdjustedAimPosition();
			// Camera maneuvering...
			
			adjustedAimPosition.x -= Screen.width * 0.5f;
			adjustedAimPosition.y -= Screen.height * 0.5f;
			
			
			adjustedAimPosition.x /= Screen.width;
			adjustedAimPosition.y /= Screen.height;
			
			scopeCameraController.AdjustAiming( adjustedAimPosition );
		}
		
		if(Input.GetMouseButton(1))
		{
			pressPos = Player.SniperPressPos.Fire;
		}
		else if(!Input.GetMouseButton(0) && !Input.GetMouseButton(1))
		{
				pressPos = Player.SniperPressPos.Exit;
		}
		else
		{
			pressPos = Player.SniperPressPos.Aiming;
		}
		
		
		
		
		switch( pressPos )
		{
			case Player.SniperPressPos.Exit:
				
				sniperExitMode = true;
				
				scopeCameraController.DeactivateScopeCamera();
				break;
				
			case Player.SniperPressPos.Fire:
			{
				UpdateAiming( (int)Player.AimingMode.AimAndFireSniper );
				break;
			}
			case Player.SniperPressPos.Aiming:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
				
			default:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
				
		}
	}
	
	/// <summary>
	/// Sniper mode uses the stationary scheme.
	/// </summary>
	protected void AimingSniper_Update()
	{
		AimingSniper_UpdateStationary();
	}
	
	/// <summary>
	/// Deactivates the scope. When heading to the next cover, it also adds a 1 s fire delay so the
	/// same press does not fire from idle. Firing stops and mouse tracking on the highlight is
	/// restored.
	/// </summary>
	protected void AimingSniper_End(int NextMode)
	{
		if (scopeCameraController!=null)
		{
			scopeCameraController.DeactivateScopeCamera();
			
			if( NextMode == (int)Player.PlayerMode.SelectingNextCover )
			{
				newPlayerSelectedFireDelay = 1f;
			}
		}
		
		
		
		if (scriptWeapon[0] == null)
		{
			return;
		}
		
		StopWeaponsFiring();
		
		anim.SetBool(animVAR_CoverStand, false);
		
		GameObject hud_select = HUDManager.GetHUDElementObject( "HUD_EnemyTarget_Swipe" );
		if( hud_select )
		{
			HUD_3DFirePointHighlight hudFirePoint = hud_select.transform.GetComponentInChildren<HUD_3DFirePointHighlight>();
			if ( hudFirePoint != null )
			{
				hudFirePoint.targetMousePosition = true;
			}
		}
	}
	
	
	/// <summary>
	/// The exit completes in the sniper update once the zoom-out finishes.
	/// </summary>
	public void RequestExitSniperMode()
	{
		if(scopeCameraController != null)
		{
			scopeCameraController.DeactivateScopeCamera();
			sniperExitMode = true;
		}
	}
	
	/// <summary>
	/// A press within half the screen width of centre fires through the scope camera and resets the
	/// timer; for example, within 540 pixels on a 1080-wide screen. With no such press, the timer
	/// grows and exit is requested after autoExitTime.
	/// </summary>
	protected void AimingSniper_UpdateStationary()
	{
		if(scopeCameraController == null)
		{
			return;
		}
		
		if ( sniperExitMode )
		{
			if( !scopeCameraController.InZoom( ) )
			{
				StopWeaponsFiring( );
				logicController.SetLogicMode( (int)PlayerMode.Transition );
			}
			return;
		}
		else if( !scopeCameraController.IsReadyToFire() )
		{
			return;
		}
		
		if (scriptWeapon[0] == null )
		{
			return;
		}
		
		if ( playerSelectActivated && scriptWeapon[0].GetCurrentClipAmmo() <= 0 )
		{
			HUDManager.Show("HUD_TextPrompt_Reload", true, false );
			
			scopeCameraController.DeactivateScopeCamera();
			
			StopWeaponsFiring();
			logicController.SetLogicMode( (int)PlayerMode.Transition );
		}
		
		Player.SniperPressPos pressPos = Player.SniperPressPos.None;
		
		Vector3 aimPos = Vector3.zero;
		
		aimPos = GetAdjustedAimPosition();
		aimPos -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
		float	distanceFromCentre = aimPos.magnitude;
		
		Debug.Log( String.Format( "distance from centre {0}{1}", distanceFromCentre, Screen.width * 0.5f ) );
		
		if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
		{
			if(distanceFromCentre < (Screen.width / 2))
			{
				pressPos = Player.SniperPressPos.Fire;
				aimReleaseTimer = 0f;
			}
			else
			{
				aimReleaseTimer += Time.deltaTime;
				if(aimReleaseTimer > scopeCameraController.autoExitTime)
				{
					pressPos = Player.SniperPressPos.Exit;
				}
				else
				{
					pressPos = Player.SniperPressPos.Aiming;
				}
			}
		}
		else
		{
			aimReleaseTimer += Time.deltaTime;
			if(aimReleaseTimer > scopeCameraController.autoExitTime)
			{
				pressPos = Player.SniperPressPos.Exit;
			}
			else
			{
				pressPos = Player.SniperPressPos.Aiming;
			}
		}
		
		switch( pressPos )
		{
			case Player.SniperPressPos.Fire:
			{
				firstShotFromCover = false;
				scriptWeapon[0].SetFirstPersonFire( scopeCameraController.camera.transform );
				
				UpdateAiming( (int)Player.AimingMode.AimAndFireSniper );
				break;
			}
			case Player.SniperPressPos.Exit:
				RequestExitSniperMode();
				break;
			case Player.SniperPressPos.Aiming:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
				
			default:
				UpdateAiming( (int)Player.AimingMode.AimOnly );
				break;
		}
	}
	
	/// <summary>
	/// Parents to the cover's main-player object, freezes rigidbody rotation and zeroes the local
	/// pose, so the player rides the moving cover.
	/// </summary>
	private void MovingCoverReparent( CoverPoint cp )
	{
		if( cp.movingCover )
		{
			transform.parent = cp.GetMainPlayerCover().transform;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

			CheckZeroPosition( true );
		}
	}
	
	/// <summary>
	/// Posts the sound event named by an animation event, positioned on this object.
	/// </summary>
	public void AnimEventPlaySound(string soundString)
	{
		Fabric.EventManager.Instance.PostEvent(soundString, gameObject);
	}
}
