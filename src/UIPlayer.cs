/*
 * Runs a front-end character on top of Player. Each Update lazily finds the child Animator,
 * reapplies the animation controller and pushes gender and idle-pose floats. A logic controller
 * cycles through idle, extended idle and firing, and their ids match uiPlayerState and the
 * animator's animState integer. AttachWeaponComponent creates the weapon, picks the idle pose and
 * aim offsets from static tables keyed by controller name and weapon animType, and routes weapon
 * fire events into read-once flags and a broadcast. The fire mode keeps the animator's Firing flag
 * set for as long as input, continuous fire or the first-shot flag allows it.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class UIPlayer : Player
{
	/// <summary>
	/// These values double as logic mode ids in RegisterLogicModes and as the animator's animState
	/// integer.
	/// </summary>
	public enum uiPlayerState
	{
		Idle = 1000,
		ExtendedIdle,
		FireMedium
	}

	private delegate void destroyDel(Transform t);

	public float aimTestFacingAdjustment;

	public float aimAtYOffset;

	public float aimAtXOffset;

	public float aimAtYOffsetRankUp;

	public float aimAtXOffsetRankUp;

	public RuntimeAnimatorController animController;

	public RuntimeAnimatorController animControllerFiring;

	public int idleAnimIndex;

	/// <summary>
	/// Parameter and state names are hashed once so animator calls avoid string lookups.
	/// </summary>
	private static int animVAR_fMale = Animator.StringToHash("fMale");

	private static int animVAR_fAnimType = Animator.StringToHash("fAnimType");

	private static int animVAR_animState = Animator.StringToHash("animState");

	private static int animVAR_Firing = Animator.StringToHash("Firing");

	public static int animIDLE = Animator.StringToHash("Base Layer.IDLE");

	public static int animEXTENDED_IDLE = Animator.StringToHash("Base Layer.EXTENDED_IDLE");

	public static int animFIRE_MID_ENTER = Animator.StringToHash("Base Layer.FIRE_MID_ENTER");

	public static int animFIRE_MID_LOOP = Animator.StringToHash("Base Layer.FIRE_MID_LOOP");

	public static int animFIRE_MID_EXIT = Animator.StringToHash("Base Layer.FIRE_MID_EXIT");

	/// <summary>
	/// Seconds left in idle before the switch to extended idle, drawn from 10 to 15 s.
	/// </summary>
	private float extendedIdleTimer;

	/// <summary>
	/// Set after the idle reload so that reload runs once per idle entry; cleared when firing ends.
	/// </summary>
	private bool idleReloaded;

	private bool weaponFired0;

	private bool weaponFired1;

	/// <summary>
	/// Look-at IK weight, eased toward 1 while firing and toward 0 otherwise.
	/// </summary>
	private float aimTowardsIKInfluence;

	public bool autoFireAtCamera;

	public Camera activeCamera;

	private int currentWeaponID = -1;

	public Player_UI_Brain playerBrain_UI = new Player_UI_Brain();

	private int overrideWeaponID = -1;

	/// <summary>
	/// Static tables shared by all UI players and filled once by InitialiseDictionaries. Each
	/// offset vector holds the x and y aim offsets for one weapon animType.
	/// </summary>
	private static Dictionary<string, Vector2> testAimFacingAngleAdjust = null;

	private static Dictionary<string, Vector2> testAimTargetOffset = null;

	private static Dictionary<string, Vector2> testAimTargetOffsetFemale = null;

	private static Dictionary<string, Vector2> testAimTargetOffsetRankUp = null;

	private static Dictionary<string, Vector2> testAimTargetOffsetFemaleRankUp = null;

	private static Dictionary<string, int> IdleAnimDictionary = null;

	public CharacterCard CharacterCardItem { get; set; }

	public int OverrideWeaponID
	{
		get
		{
			return overrideWeaponID;
		}
		set
		{
			overrideWeaponID = value;
		}
	}

	public override bool FrontEndCharacter()
	{
		return true;
	}

	public BoxCollider PlayerCollider { get; set; }

	public UIButton UIButtonComponent { get; set; }

	public bool ContinuousFire { get; set; }

	/// <summary>
	/// Smoothed look-at target carried from one AimAtPosition call to the next.
	/// </summary>
	private Vector3 vAimPosCurrent = Vector3.zero;

	public float bodyWeight = 1f;

	public float headWeight = 1f;

	public float scaleXAim = 1f;

	public float scaleYAim = 1f;

	/// <summary>
	/// Aim point as screen fractions, 0 to 1 on each axis, set by FireAtCamera.
	/// </summary>
	public Vector3 vAimAtPositionNormalised = Vector3.zero;

	public bool useAimAtCamera = true;

	public float clipDist = -5f;

	public float firePlaneDistance = 5f;

	/// <summary>
	/// Reading the flag clears it, so each shot notification is observed by only one reader.
	/// </summary>
	public bool WeaponFired0
	{
		get
		{
			bool result = weaponFired0;
			weaponFired0 = false;
			return result;
		}
	}

	public bool WeaponFired1
	{
		get
		{
			bool result = weaponFired1;
			weaponFired1 = false;
			return result;
		}
	}

	public string bodyTypeKey = string.Empty;

	protected override bool CreatePlayer()
	{
		extendedIdleTimer = Random.Range(10f, 15f);
		return true;
	}

	protected override void RegisterLogicModes()
	{
		// Mode ids match uiPlayerState, and idle is the starting mode.
		logicController.RegisterLogicMode(1000, UI_Idle_Start, UI_Idle_Update, UI_Idle_End);
		logicController.RegisterLogicMode(1001, UI_ExtendedIdle_Start, UI_ExtendedIdle_Update, UI_ExtendedIdle_End);
		logicController.RegisterLogicMode(1002, UI_Fire_Start, UI_Fire_Update, UI_Fire_End);
		logicController.SetLogicMode(1000);
	}

	public void SetAutoFireAtCamera(bool bActive)
	{
		autoFireAtCamera = bActive;
		// ContinuousFire keeps UI_Fire_Update firing even without mouse input.
		ContinuousFire = bActive;
	}

	public void FireAtCamera()
	{
		if (!(activeCamera == null))
		{
			Vector3 headPos = GetHeadPos();
			// Normalises the head's screen position, e.g. x 960 on a 1920-wide screen gives 0.5.
			Vector3 vector = activeCamera.WorldToScreenPoint(headPos);
			vAimAtPositionNormalised.x = vector.x / (float)Screen.width;
			vAimAtPositionNormalised.y = vector.y / (float)Screen.height;
			ContinuousFire = true;
		}
	}

	private void UpdateAnimController()
	{
		if (!(anim == null))
		{
			// Caches the base-layer state for the fire and extended-idle checks, and restores
			// animController if another controller was set.
			currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
			RuntimeAnimatorController runtimeAnimatorController = animController;
			if (anim.runtimeAnimatorController != runtimeAnimatorController)
			{
				anim.runtimeAnimatorController = runtimeAnimatorController;
			}
		}
	}

	protected override void Update()
	{
		UpdateAnimVariables();
		// Reasserted every frame so the UI brain stays the active one.
		playerBrain_Active = playerBrain_UI;
		// The Animator is looked up until one is found. The first find does one-time setup:
		// layers, brain, IK callback, animator variables and controller.
		if (anim == null)
		{
			anim = GetComponentInChildren<Animator>();
			if ((bool)anim)
			{
				anim.applyRootMotion = false;
				SetLayers();
				playerBrain_UI.Initialise(this);
				IKProxy componentInChildren = GetComponentInChildren<IKProxy>();
				if ((bool)componentInChildren)
				{
					componentInChildren.onAnimatorIKEvent += OnAnimatorIK_Player;
				}
				SetAnimVariables();
				anim.runtimeAnimatorController = animController;
			}
		}
		else
		{
			UpdateAnimController();
		}
		if (currentWeaponID == -1)
		{
			UpdateWeaponComponent();
		}
		if (scriptWeapon != null)
		{
			int characterTypeMask = GetCharacterTypeMask();
			// Two weapon slots. Female characters also get the weapon's female hand offset and the
			// character type mask.
			for (int i = 0; i < 2; i++)
			{
				if (scriptWeapon[i] != null)
				{
					scriptWeapon[i].ownerType = Weapon.OwnerType.PlayerUI;
					if (IsFemale())
					{
						weapon[i].localPosition = scriptWeapon[i].femaleHandOffset;
						scriptWeapon[i].ownerTypeMask = characterTypeMask;
					}
				}
			}
		}
		// Pushed again at the end so values set during this frame reach the animator.
		SetAnimVariables();
	}

	private void SetAnimVariables()
	{
		if (anim != null)
		{
			anim.SetFloat(animVAR_fMale, IsFemale() ? 1f : 0f);
			anim.SetFloat(animVAR_fAnimType, idleAnimIndex);
		}
	}

	public void AttachRig(CraftCharacterContext ctx, string typeKey)
	{
		AssetRef baseAsset = MonoSingletonAuto<PlayerManager>.Instance.CraftingCharacter(ctx, typeKey).baseAsset;
		if (baseAsset != null)
		{
			// The crafted character object is built under this GameObject. The first Animator
			// found, including inactive ones, is set to keep animating even when not visible.
			GameObject b = MonoSingletonAuto<PlayerManager>.Instance.CreateCraftCharacterObject(ctx, base.gameObject, baseAsset.Asset as GameObject, typeKey, true);
			Animator[] componentsInChildren = GetComponentsInChildren<Animator>(true);
			Animator animator = componentsInChildren[0];
			animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			AttachRigComponents(b);
		}
	}

	private void SetLayers()
	{
		SetLayers(base.gameObject);
	}

	private void SetLayers(GameObject root)
	{
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in componentsInChildren)
		{
			// Every transform, inactive ones included, is moved to layer 8.
			transform.gameObject.layer = 8;
		}
	}

	public void AttachRigComponents()
	{
		AttachRigComponents(base.gameObject);
	}

	public void AttachRigComponents(GameObject root)
	{
		SkinnedMeshRenderer[] componentsInChildren = root.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in componentsInChildren)
		{
			// Light probes are turned off on every skinned mesh before the layers are set.
			skinnedMeshRenderer.useLightProbes = false;
		}
		SetLayers(root);
	}

	public void AttachUIButton(UIButton button)
	{
		UIButtonComponent = button;
	}

	public void UpdateWeaponComponent()
	{
	}

	public void RemoveWeaponComponent()
	{
		// Weapons are found under the hand prop bones. Unity defers Destroy to the end of the
		// frame, so the slots are nulled right away.
		Transform transform = SearchHierarchyForBone(base.transform, "R_Hand_Prop");
		Transform transform2 = SearchHierarchyForBone(base.transform, "L_Hand_Prop");
		destroyDel destroyDel = delegate(Transform propBone)
		{
			if ((bool)propBone)
			{
				Weapon[] componentsInChildren = propBone.GetComponentsInChildren<Weapon>(true);
				Weapon[] array = componentsInChildren;
				foreach (Weapon weapon in array)
				{
					Object.Destroy(weapon.gameObject);
				}
			}
		};
		destroyDel(transform);
		destroyDel(transform2);
		for (int i = 0; i < scriptWeapon.Length; i++)
		{
			scriptWeapon[i] = null;
		}
	}

	public void AttachWeaponComponent()
	{
	}

	private void InitialiseDictionaries()
	{
		// Each table is built only while null, so repeated weapon attachments reuse it.
		if (IdleAnimDictionary == null)
		{
			IdleAnimDictionary = new Dictionary<string, int>
			{
				{
					"Player_Pistol_StandingCoverAim_AnimController",
					0
				},
				{
					"Player_StandingCoverAim_AnimController",
					1
				},
				{
					"Player_DualWield_StandingCoverAim_AnimController",
					2
				},
				{
					"Player_MiniGun_StandingCoverAim_AnimController",
					3
				},
				{
					"Player_RPG_StandingCoverAim_AnimController",
					4
				}
			};
		}
		if (testAimFacingAngleAdjust == null)
		{
			testAimFacingAngleAdjust = new Dictionary<string, Vector2>();
		}
		if (testAimTargetOffset == null)
		{
			testAimTargetOffset = new Dictionary<string, Vector2>
			{
				{
					"Pistol",
					new Vector2(0.1f, -0.3f)
				},
				{
					"Regular",
					new Vector2(0.25f, -0.5f)
				},
				{
					"RPG",
					new Vector2(0.4f, -0.3f)
				},
				{
					"Minigun",
					new Vector2(0.25f, 0f)
				},
				{
					"DualWield",
					new Vector2(0.25f, -0.25f)
				}
			};
		}
		if (testAimTargetOffsetFemale == null)
		{
			testAimTargetOffsetFemale = new Dictionary<string, Vector2>
			{
				{
					"Pistol",
					new Vector2(0.1f, -0.3f)
				},
				{
					"Regular",
					new Vector2(0.4f, -0.5f)
				},
				{
					"RPG",
					new Vector2(0.4f, -0.3f)
				},
				{
					"Minigun",
					new Vector2(0.3f, 0f)
				},
				{
					"DualWield",
					new Vector2(0.2f, -0.4f)
				}
			};
		}
		if (testAimTargetOffsetRankUp == null)
		{
			testAimTargetOffsetRankUp = new Dictionary<string, Vector2>
			{
				{
					"Pistol",
					new Vector2(-0.1f, -0.6f)
				},
				{
					"Regular",
					new Vector2(0.1f, -0.7f)
				},
				{
					"RPG",
					new Vector2(0f, -0.4f)
				},
				{
					"Minigun",
					new Vector2(-0.1f, 0f)
				},
				{
					"DualWield",
					new Vector2(0.1f, -0.6f)
				}
			};
		}
		if (testAimTargetOffsetFemaleRankUp == null)
		{
			testAimTargetOffsetFemaleRankUp = new Dictionary<string, Vector2>
			{
				{
					"Pistol",
					new Vector2(0.2f, -0.6f)
				},
				{
					"Regular",
					new Vector2(0f, 0f)
				},
				{
					"RPG",
					new Vector2(-0.1f, -0.7f)
				},
				{
					"Minigun",
					new Vector2(0.02f, 0.2f)
				},
				{
					"DualWield",
					new Vector2(0.1f, -1f)
				}
			};
		}
	}

	public void AttachWeaponComponent(int weaponDatabaseWeaponID)
	{
		weaponForcedID = (WeaponDatabase.WeaponID)weaponDatabaseWeaponID;
		CreateWeapon(0);
		InitialiseDictionaries();
		if (scriptWeapon.Length > 0)
		{
			// The standing controller's name selects the idle pose, e.g.
			// "Player_RPG_StandingCoverAim_AnimController" gives idleAnimIndex 4. Unknown names
			// keep the previous index.
			string name = scriptWeapon[0].GetAnimControllerStanding(scriptWeapon[0].WeaponDBInstance.externalID).name;
			if (IdleAnimDictionary.ContainsKey(name))
			{
				idleAnimIndex = IdleAnimDictionary[name];
			}
			SetAnimVariables();
			if (scriptWeapon[0] != null)
			{
				scriptWeapon[0].ownerType = Weapon.OwnerType.PlayerUI;
				// Each handler tags shots with its slot so that OnWeaponFired sets the matching
				// read-once flag.
				scriptWeapon[0].onFireEvent += delegate(int numberShotsFired)
				{
					OnWeaponFired(0, numberShotsFired);
				};
			}
			if (scriptWeapon[1] != null)
			{
				scriptWeapon[1].ownerType = Weapon.OwnerType.PlayerUI;
				scriptWeapon[1].onFireEvent += delegate(int numberShotsFired)
				{
					OnWeaponFired(1, numberShotsFired);
				};
			}
		}
		// Reset so a weapon with no entry gets no facing adjustment. In that table, x holds the
		// male value and y the female one.
		aimTestFacingAdjustment = 0f;
		if (testAimFacingAngleAdjust.ContainsKey(scriptWeapon[0].WeaponDBInstance.animType))
		{
			if (IsFemale())
			{
				aimTestFacingAdjustment = testAimFacingAngleAdjust[scriptWeapon[0].WeaponDBInstance.animType].y;
			}
			else
			{
				aimTestFacingAdjustment = testAimFacingAngleAdjust[scriptWeapon[0].WeaponDBInstance.animType].x;
			}
		}
		// Offsets come from the table for the character's gender; when animType has no entry, the
		// previous values stay. AimAtPosition uses the rank-up pair while autoFireAtCamera is set.
		if (IsFemale())
		{
			if (testAimTargetOffsetFemale.ContainsKey(scriptWeapon[0].WeaponDBInstance.animType))
			{
				aimAtXOffset = testAimTargetOffsetFemale[scriptWeapon[0].WeaponDBInstance.animType].x;
				aimAtYOffset = testAimTargetOffsetFemale[scriptWeapon[0].WeaponDBInstance.animType].y;
			}
			if (testAimTargetOffsetFemaleRankUp.ContainsKey(scriptWeapon[0].WeaponDBInstance.animType))
			{
				aimAtXOffsetRankUp = testAimTargetOffsetFemaleRankUp[scriptWeapon[0].WeaponDBInstance.animType].x;
				aimAtYOffsetRankUp = testAimTargetOffsetFemaleRankUp[scriptWeapon[0].WeaponDBInstance.animType].y;
			}
		}
		else
		{
			if (testAimTargetOffset.ContainsKey(scriptWeapon[0].WeaponDBInstance.animType))
			{
				aimAtXOffset = testAimTargetOffset[scriptWeapon[0].WeaponDBInstance.animType].x;
				aimAtYOffset = testAimTargetOffset[scriptWeapon[0].WeaponDBInstance.animType].y;
			}
			if (testAimTargetOffsetRankUp.ContainsKey(scriptWeapon[0].WeaponDBInstance.animType))
			{
				aimAtXOffsetRankUp = testAimTargetOffsetRankUp[scriptWeapon[0].WeaponDBInstance.animType].x;
				aimAtYOffsetRankUp = testAimTargetOffsetRankUp[scriptWeapon[0].WeaponDBInstance.animType].y;
			}
		}
	}

	private void CheckForFireTest()
	{
	}

	public void FireMiddle()
	{
		// The animator state and the logic mode move to firing together.
		anim.SetInteger(animVAR_animState, 1002);
		logicController.SetLogicMode(1002);
	}

	private void OnWeaponFired(int weaponIndex, int numberShotsFired)
	{
		if (weaponIndex == 0)
		{
			weaponFired0 = true;
		}
		else
		{
			weaponFired1 = true;
		}
		// Broadcast once the per-slot flag is set.
		EventManager.BroadcastEvent("OnTestFireWeapon", null, null);
	}

	public void Show(bool state)
	{
		// Hiding also returns the character to idle mode.
		MonoSingletonAuto<PlayerManager>.Instance.ShowPlayer(BodyKey, state);
		if (!state)
		{
			logicController.SetLogicMode(1000);
		}
	}

	private void UI_Idle_Start(int PrevMode)
	{
		// Each idle entry draws a new 10 to 15 s countdown and clears Firing.
		extendedIdleTimer = Random.Range(10f, 15f);
		if ((bool)anim)
		{
			anim.SetBool(animVAR_Firing, false);
		}
	}

	private void UI_Idle_Update()
	{
		extendedIdleTimer -= Time.deltaTime;
		// When the countdown reaches zero, switch to extended idle and tell the animator through
		// animState.
		if (extendedIdleTimer <= 0f)
		{
			logicController.SetLogicMode(1001);
			anim.SetInteger(animVAR_animState, 1001);
		}
		CheckForFireTest();
		// Two seconds into idle, every present weapon reloads once with no delay.
		if (!idleReloaded && logicController.LogicModeTimeElapsed(2f))
		{
			idleReloaded = true;
			for (int i = 0; i < 2; i++)
			{
				if (scriptWeapon[i] != null)
				{
					scriptWeapon[i].Reload(0f);
				}
			}
		}
	}

	private void UI_Idle_End(int NextMode)
	{
	}

	private void UI_ExtendedIdle_Start(int PrevMode)
	{
	}

	private void UI_ExtendedIdle_Update()
	{
		// Waits 1 s, then asks the animator to return to idle. The mode is left only once the
		// animator is outside EXTENDED_IDLE and not in a transition.
		if (!logicController.LogicModeTimeElapsed(1f))
		{
			return;
		}
		anim.SetInteger(animVAR_animState, 1000);
		if (currentBaseState.nameHash != animEXTENDED_IDLE && !anim.IsInTransition(0))
		{
			logicController.SetLogicMode(1000);
		}
		CheckForFireTest();
	}

	private void UI_ExtendedIdle_End(int NextMode)
	{
	}

	private void UI_Fire_Start(int PrevMode)
	{
		anim.SetBool(animVAR_Firing, true);
		// While this flag is set, UI_Fire_Update keeps firing regardless of ammo or input.
		firstShotFromCover = true;
		for (int i = 0; i < 2; i++)
		{
			if (scriptWeapon[i] != null)
			{
				scriptWeapon[i].Reload(0f);
			}
		}
	}

	private void UI_Fire_Update()
	{
		// The first 0.5 s of the mode are skipped.
		if (!logicController.LogicModeTimeElapsed(0.5f))
		{
			return;
		}
		// Aiming updates only while the animator is in the fire loop state.
		if (currentBaseState.nameHash == animFIRE_MID_LOOP)
		{
			UpdateAiming(1);
		}
		if ((bool)scriptWeapon[0])
		{
			// Each weapon's target is set 100 units straight ahead of it.
			scriptWeapon[0].UpdateTargetPosition(scriptWeapon[0].transform.position + scriptWeapon[0].transform.forward * 100f);
		}
		if ((bool)scriptWeapon[1])
		{
			scriptWeapon[1].UpdateTargetPosition(scriptWeapon[1].transform.position + scriptWeapon[1].transform.forward * 100f);
		}
		// Keeps firing if the clip has ammo and the mouse or forced aim is held, or if
		// ContinuousFire or firstShotFromCover is set. Otherwise it returns to idle and clears
		// Firing.
		bool flag = scriptWeapon[0].GetCurrentClipAmmo() > 0;
		flag &= UnityEngine.Input.GetMouseButton(0) || HUD_DebugOptions.Instance.forceAimMode;
		flag |= ContinuousFire;
		flag |= firstShotFromCover;
		if (!flag)
		{
			logicController.SetLogicMode(1000);
			anim.SetInteger(animVAR_animState, 1000);
			anim.SetBool(animVAR_Firing, false);
		}
		else
		{
			anim.SetBool(animVAR_Firing, true);
		}
	}

	/// <summary>
	/// Projects the screen corners onto a plane at firePlaneDistance from the head's screen
	/// projection and shifts them by the aim offsets. It then picks a point between them from
	/// vAimAtPositionNormalised.
	/// </summary>
	private void AimAtPosition()
	{
		if (!(activeCamera == null))
		{
			Vector3 headPos = GetHeadPos();
			Vector3 vector = activeCamera.WorldToScreenPoint(headPos);
			float b = ((logicController.GetLogicMode() != 1002) ? 0f : 1f);
			Vector3 vector2 = activeCamera.ScreenToWorldPoint(new Vector3(0f, 0f, clipDist));
			Vector3 vector3 = activeCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, clipDist));
			Vector3 vector4 = activeCamera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, clipDist));
			Vector3 vector5 = headPos - vector4;
			// Scale factor, e.g. firePlaneDistance 5 with the head 10 units from its projection
			// gives 0.5.
			float num = firePlaneDistance / vector5.magnitude;
			vector2 *= num;
			vector3 *= num;
			vector4 *= num;
			vector2.y *= scaleYAim;
			vector3.y *= scaleYAim;
			float num2 = aimAtXOffset;
			float num3 = aimAtYOffset;
			if (autoFireAtCamera)
			{
				num2 = aimAtXOffsetRankUp;
				num3 = aimAtYOffsetRankUp;
			}
			// Offsets are in units of firePlaneDistance, e.g. an offset of -0.3 with distance 5
			// moves both corners down 1.5.
			vector2.y += num3 * firePlaneDistance;
			vector3.y += num3 * firePlaneDistance;
			vector2.x += num2 * firePlaneDistance;
			vector3.x += num2 * firePlaneDistance;
			Vector3 vector6 = activeCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, clipDist));
			// x runs from the bottom-left corner at 0 to the top-right corner at 1. y is reversed,
			// so 0 takes the top corner's y.
			vector6.x = Mathf.Lerp(vector2.x, vector3.x, vAimAtPositionNormalised.x);
			vector6.y = Mathf.Lerp(vector3.y, vector2.y, vAimAtPositionNormalised.y);
			vector6.z = vector4.z;
			// Moves 10% of the way toward the new target on each call.
			vAimPosCurrent = Vector3.Lerp(vAimPosCurrent, vector6, 0.1f);
			vector6 = vAimPosCurrent;
			if ((bool)scriptWeapon[0])
			{
				scriptWeapon[0].UpdateTargetPosition(scriptWeapon[0].transform.position + scriptWeapon[0].transform.forward * 100f);
			}
			if ((bool)scriptWeapon[1])
			{
				scriptWeapon[1].UpdateTargetPosition(scriptWeapon[1].transform.position + scriptWeapon[1].transform.forward * 100f);
			}
			// Moves a quarter of the way toward 1 in fire mode and toward 0 otherwise, giving 0,
			// 0.25, 0.4375 and so on.
			aimTowardsIKInfluence = Mathf.Lerp(aimTowardsIKInfluence, b, 0.25f);
			if ((bool)anim)
			{
				anim.SetLookAtPosition(vAimPosCurrent);
				anim.SetLookAtWeight(aimTowardsIKInfluence, bodyWeight, headWeight);
			}
		}
	}

	private void UI_Fire_End(int NextMode)
	{
		// Stops every weapon slot; clearing idleReloaded lets the next idle reload again.
		WeaponProjectile[] array = scriptWeapon;
		foreach (WeaponProjectile weaponProjectile in array)
		{
			if (weaponProjectile != null)
			{
				weaponProjectile.StopFire(false);
			}
		}
		anim.SetBool(animVAR_Firing, false);
		idleReloaded = false;
	}
}
