/*
 * Places a tutorial arrow beside a target UI element, and answers tutorial-state questions that
 * decide which UI gets focus and which tutorial dialog opens. Track and Track3D write only static
 * fields: the target element, side, z mode, pivot, scale, colour and layer. Every frame, the
 * arrow's Update reads those fields. It hides the image when there is no target or the target is
 * inactive or not Visible; otherwise it sets offsets, rotation, scale and z index from the
 * target's render rect. Because the state is static, a new Track call replaces the current target
 * for every arrow instance. UITutorialArrowHelpers queries TutorialEventManager by string key and
 * the static tutorialType; LaunchTutorialInsteadOfMenuMode runs an ordered chain of checks, and
 * HandleOnStartMission consumes tutorial entries when a mission starts.
 */
using UnityEngine;

public class UITutorialArrow : MonoBehaviour 
{
	/// <summary>
	/// Side of the target the arrow sits on; Update treats None as no target and clears the tracked
	/// element when it sees it.
	/// </summary>
	public enum Position
	{
		None,
		Above,
		AboveLeft,
		AboveRight,
		Left,
		LeftEdge,
		Right,
	}

	/// <summary>
	/// Absolute uses zOffset as the z index directly; Relative adds zOffset to the negated, rounded
	/// world z of the target.
	/// </summary>
	public enum ZTrack
	{
		Absolute,
		Relative,
	}

	/// <summary>
	/// The UIElement on this GameObject; Update moves, rotates and scales it, and the child image
	/// follows.
	/// </summary>
	private UIElement uiThis;

	/// <summary>
	/// Child named Image that is shown and hidden; Update does nothing until Start has found it.
	/// </summary>
	private UIImage uiImage;

	/// <summary>
	/// Seconds to wait before the hidden image appears once a target is requested; starts at 1, and
	/// Update resets it to 0.5 whenever the image is not in that waiting state.
	/// </summary>
	private float fadeInTimer = 1f;

    /// <summary>
    /// Static, so every arrow instance tracks the same element; null means nothing is tracked.
    /// </summary>
    private static UIElement uiElementToTrack = null;

	private static Position position = Position.None;

	private static ZTrack zTrack = ZTrack.Absolute;

	private static int zOffset = 0;

    /// <summary>
    /// Public, so other code can hide the arrow without clearing its target; both IsActive and
    /// Update read it.
    /// </summary>
    public static UIElement.VisibilityType visibility = UIElement.VisibilityType.Visible;

	/// <summary>
	/// Applied as the tint every frame; Track and Track3D reset it to white, so a custom colour
	/// must be set after calling them.
	/// </summary>
	public static Color color = Color.white;

	/// <summary>
	/// Layer applied to the arrow each frame; Track sets it by name and Track3D takes it as a
	/// parameter.
	/// </summary>
	private static int layer = 0;

	private static Vector2 pivot = new Vector2(0.5f, 0.5f);
	
	/// <summary>
	/// Only the x component is used; Update writes it over the x rotation after the position switch
	/// has set z.
	/// </summary>
	private static Vector3 rotation3D = new Vector3(0f, 0f, 0f);
	
	/// <summary>
	/// Chooses which render queue Update writes to the image's shared material.
	/// </summary>
	private static bool is3DArrow = false;

	/// <summary>
	/// Scale for the positions that use the unmirrored arrow; Track resets it to one, and
	/// SetScale3D divides by UIManager.DefinitionScalar.
	/// </summary>
	private static Vector2 scaleUnit = new Vector2 (1f, 1f);
	/// <summary>
	/// Mirrored horizontally for AboveRight and Right; SetScale3D does not change it, so those
	/// positions keep this scale even for 3D arrows.
	/// </summary>
	private static Vector2 scaleInverseX = new Vector2 (-1f, 1f);

	/// <summary>
	/// Z rotations by position: 180 for Above, 135 for AboveLeft, 225 for AboveRight, 90 for Left
	/// and LeftEdge, 270 for Right.
	/// </summary>
	private static Vector3 rotationZ90 = new Vector3 (0f, 0f, 90f);
	private static Vector3 rotationZ135 = new Vector3 (0f, 0f, 135f);
	private static Vector3 rotationZ180 = new Vector3 (0f, 0f, 180f);
	private static Vector3 rotationZ225 = new Vector3 (0f, 0f, 225f);
	private static Vector3 rotationZ270 = new Vector3 (0f, 0f, 270f);

	/// <summary>
	/// Static reference to the child Timeline Thread found in Start; GetAnimationHeight and
	/// GetTimelineController need an arrow's Start to have run first.
	/// </summary>
	private static ZALVATIA.TimelineThread bounceThread = null;

	/// <summary>
	/// Sets a 2D target and resets scale, pivot, colour, layer, 3D rotation and the 3D flag,
	/// undoing any earlier Track3D settings; the next Update positions the arrow.
	/// </summary>
	public static void Track(UIElement element, Position position, ZTrack zTrack, int zOffset)
	{
		uiElementToTrack = element;

		UITutorialArrow.position = position;

		UITutorialArrow.zTrack = zTrack;

		UITutorialArrow.zOffset = zOffset;

		scaleUnit = Vector2.one;
		
		pivot = new Vector2(0.5f, 0.5f);
		
		color = Color.white;
		
		// Looked up by name on each call; NameToLayer returns -1 when no layer has that name.
		layer = LayerMask.NameToLayer("EPSUI");
		
		rotation3D = Vector3.zero;
		is3DArrow = false;
	}
	
	/// <summary>
	/// Like Track, but keeps the caller's pivot, layer and x rotation and scales uniformly; for
	/// example, scale 2 with a DefinitionScalar of 2 gives scaleUnit (1, 1).
	/// </summary>
	public static void Track3D(UIElement element, Position position, ZTrack zTrack, int zOffset, float scale, Vector2 pivot, int layer, Vector3 rotation3D)
	{
		uiElementToTrack = element;
		
		UITutorialArrow.position = position;
		
		UITutorialArrow.zTrack = zTrack;
		
		UITutorialArrow.zOffset = zOffset;
		
		UITutorialArrow.pivot = pivot;
		
		color = Color.white;
		
		UITutorialArrow.layer = layer;

		UITutorialArrow.rotation3D = rotation3D;

		// Goes through SetScale3D so this scale is divided by UIManager.DefinitionScalar, the same
		// as later SetScale3D calls.
		SetScale3D(new Vector2(scale, scale));

		is3DArrow = true;
	}

	/// <summary>
	/// Clears only the target and side; on its next frame Update hides and deactivates the image,
	/// and the other static settings stay until the next Track call.
	/// </summary>
	public static void Remove()
	{
		uiElementToTrack = null;

		position = Position.None;
	}

	public static void SetRotation3D(Vector3 rotation3D)
	{
		UITutorialArrow.rotation3D = rotation3D;
	}

	/// <summary>
	/// For example, scale (1.5, 1.5) with a scalar of 1.5 yields (1, 1); it affects only the
	/// positions that use scaleUnit.
	/// </summary>
	public static void SetScale3D(Vector2 scale)
	{
		scaleUnit = scale / UIManager.DefinitionScalar;
	}

	public static bool Is3DArrow()
	{
		return is3DArrow;
	}

    /// <summary>
    /// True while a target is set and visibility is Visible; it does not check whether the target
    /// itself is shown.
    /// </summary>
    public static bool IsActive()
    {
        return (uiElementToTrack != null) && (visibility == UIElement.VisibilityType.Visible);
    }

	/// <summary>
	/// Hides the image at once, so it appears only after the fade-in delay in Update.
	/// </summary>
	void Start()
	{
		uiThis = gameObject.GetComponent<UIElement>();

		// Stored in a static field, so when several arrows start, the last one's thread is used.
		bounceThread = gameObject.FindInChildren<ZALVATIA.TimelineThread>("Timeline Thread");

		uiImage = gameObject.FindInChildren<UIImage>("Image");

		uiImage.gameObject.SetActive(false);
	}

	public static float GetAnimationHeight()
	{
		return 1f - (bounceThread.transform.localPosition.y * 33.333336f);
	}

	/// <summary>
	/// Returns the TimelineController on the bounce thread's parent, or null if the parent has
	/// none.
	/// </summary>
	public static ZALVATIA.TimelineController GetTimelineController()
	{
		return bounceThread.transform.parent.GetComponent<ZALVATIA.TimelineController>();
	}

	/// <summary>
	/// Runs in fixed order: fade-in and visibility, clearing when there is no target, hiding while
	/// the target is hidden, then layout, z index, layer and render queue.
	/// </summary>
	void Update()
	{
		if (uiImage == null)
		{
			return;
		}

		// Waiting state: the image is hidden while a visible arrow with a target is requested; the
		// timer counts down, and the image appears only once it is zero or below.
		if (uiImage.Visibility == UIElement.VisibilityType.Hidden &&
			visibility == UIElement.VisibilityType.Visible &&
			uiElementToTrack != null &&
			position != Position.None)
		{
			if (fadeInTimer > 0f)
			{
				fadeInTimer -= Time.deltaTime;
			}
			else
			{
				uiImage.Visibility = visibility;
			}
		}
		else
		{
			// Any other state rearms a 0.5 second delay and copies the requested visibility, so
			// hiding takes effect at once.
			fadeInTimer = 0.5f;

			uiImage.Visibility = visibility;
		}

		uiImage.TintColour = color;

		// With no target or no side, both are cleared so IsActive turns false, and the image is
		// hidden and deactivated.
		if ((uiElementToTrack == null) ||
		    (position == Position.None))
		{
			uiElementToTrack = null;

			position = Position.None;

			uiImage.Visibility = UIElement.VisibilityType.Hidden;

			uiImage.gameObject.SetActive(false);

			return;
		}

		// While the target is inactive or not Visible, only the image is deactivated and the
		// target is kept, so the arrow returns when the target shows again.
		if (!uiElementToTrack.gameObject.activeInHierarchy || 
		    (uiElementToTrack.Visibility != UIElement.VisibilityType.Visible))
		{
			uiImage.gameObject.SetActive(false);

			return;
		}

		Rect rectangleToTrack = UIUtility.CalculateRenderRect(uiElementToTrack);
		// Made positive so the centre and offsets below work even if CalculateRenderRect reports a
		// negative height.
		rectangleToTrack.height = Mathf.Abs(rectangleToTrack.height);

		// The arrow image's size sets the offsets below.
		Rect attachedArrowRectangle = uiImage.FinalRect;

		if (uiThis == null)
		{
			return;
		}

		// Each case places the arrow beside the target centre; for example, Above with a target
		// centre of (100, 200) and a 40 by 60 arrow gives an offset of (80, 140).
		switch (position)
		{
		case Position.Above:
			uiThis.OffsetX = rectangleToTrack.center.x - (attachedArrowRectangle.width * 0.5f);
			uiThis.OffsetY = rectangleToTrack.center.y - attachedArrowRectangle.height;

			uiThis.Rotation = rotationZ180;

			uiThis.Scale = scaleUnit;
			break;
		case Position.AboveLeft:
			uiThis.OffsetX = rectangleToTrack.center.x - attachedArrowRectangle.width;
			uiThis.OffsetY = rectangleToTrack.center.y - attachedArrowRectangle.height;
			
			uiThis.Rotation = rotationZ135;
			
			uiThis.Scale = scaleUnit;
			break;
		case Position.AboveRight:
			uiThis.OffsetX = rectangleToTrack.center.x;
			uiThis.OffsetY = rectangleToTrack.center.y - attachedArrowRectangle.height;
			
			uiThis.Rotation = rotationZ225;
			
			uiThis.Scale = scaleInverseX;
			break;
		case Position.Left:
			uiThis.OffsetX = rectangleToTrack.center.x - attachedArrowRectangle.width;
			uiThis.OffsetY = rectangleToTrack.center.y - (attachedArrowRectangle.height * 0.5f);
			
			uiThis.Rotation = rotationZ90;
			
			uiThis.Scale = scaleUnit;
			break;
		// Anchors to the target's xMin and yMin corner instead of its centre.
		case Position.LeftEdge:
			uiThis.OffsetX = rectangleToTrack.xMin - attachedArrowRectangle.width;
			uiThis.OffsetY = rectangleToTrack.yMin - (attachedArrowRectangle.height * 0.5f);
			
			uiThis.Rotation = rotationZ90;
			
			uiThis.Scale = scaleUnit;
			break;
		case Position.Right:
			uiThis.OffsetX = rectangleToTrack.center.x;
			uiThis.OffsetY = rectangleToTrack.center.y - (attachedArrowRectangle.height * 0.5f);
			
			uiThis.Rotation = rotationZ270;
			
			uiThis.Scale = scaleInverseX;
			break;
		}

		// Relative example: a target world z of -3.4 rounds to -3, negates to 3, and with zOffset
		// 2 gives ZIndex 5.
		switch (zTrack)
		{
		case ZTrack.Absolute:
			uiThis.ZIndex = zOffset;
			break;
		case ZTrack.Relative:
			uiThis.ZIndex = -Mathf.RoundToInt(uiElementToTrack.transform.position.z) + zOffset;
			break;
		}

		// Pivot and the x rotation are applied after the switch, so the Track3D values sit on top
		// of the per-position z rotation.
		uiThis.Pivot = pivot;

		Vector3 rotationToUse = uiThis.Rotation;
		rotationToUse.x = rotation3D.x;
		uiThis.Rotation = rotationToUse;

		if (uiImage.gameObject == null)
		{
			return;
		}

		// Reapplied every frame, so a layer set by Track3D takes effect without a restart.
		uiThis.gameObject.SetLayer(layer, true);

		uiImage.gameObject.SetActive(true);

		// Writes the shared material, so every renderer using that material gets the new queue; 3D
		// arrows use 3100 so they draw after objects in queue 3000.
		if ((uiImage.gameObject.GetComponent<Renderer>() != null) && 
		    (uiImage.gameObject.GetComponent<Renderer>().sharedMaterial != null))
		{
			if (is3DArrow)
			{
				uiImage.gameObject.GetComponent<Renderer>().sharedMaterial.renderQueue = 3100;
			}
			else
			{
				uiImage.gameObject.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
			}
		}
    }
}

/// <summary>
/// Static queries that tell the UI what a tutorial wants to focus on, based on active
/// TutorialEventManager entries and the current tutorialType.
/// </summary>
public class UITutorialArrowHelpers
{
    //What type of tutorial are we actually doing?
    public enum TutorialType
    {
        None,
        SelectHomeState_EnterName,
        SelectHomeState_ChooseCharacter,
        SelectHomeState_ChooseState,
        SelectHomeState_ChooseStateMapClicked,
        SelectHomeState_SelectJobIntro,
        SelectHomeState_SelectJob,
        AfterMission2,
        FirstCardShuffle_PickBoostersIntro,
        FirstCardShuffle_PickBoosters,
        BuildMobBank_Intro,
		BuildMobBank_UnlockState,
        BuildMobBank_SelectPlot,
        BuildMobBank_SelectMobBankBlueprint,
        BuildMobBank_SelectInstantBuild,
        BuildMobBank_End,
        BuildCartelMansion_Intro,
        BuildCartelMansion_Build,
        CartelMansionBuilt_Intro,
        CartelMansionBuilt_Join,
        UpgradeWeapon_Intro,
        UpgradeWeapon_SelectWeapon,
        UpgradeWeapon_SelectEdit,
        UpgradeWeapon_SelectBarrel,
        UpgradeWeapon_SelectNext,
        UpgradeWeapon_SelectPrev,
        UpgradeWeapon_SelectBuy,
        UpgradeWeapon_NextJob,
        UpgradeWeapon_SelectCloseEdit,
        UpgradeWeapon_SelectCloseWeapon,
        UpgradeWeapon_SelectJob,
        UpgradeWeapon_End,
        CustomizeCharacter_Intro,
        CustomizeCharacter_SelectCharacter,
        CustomizeCharacter_SelectEdit,
        CustomizeCharacter_SelectHead,
        CustomizeCharacter_SelectNextPart,
        CustomizeCharacter_SelectPrevPart,
        CustomizeCharacter_SelectNextBase,
        CustomizeCharacter_SelectPrevBase,
        CustomizeCharacter_SelectBuy,
        CustomizeCharacter_NextJob,
        CustomizeCharacter_SelectCloseEdit,
        CustomizeCharacter_SelectCloseCharacter,
        SpecialMission_Intro,
        SpecialMission_SelectJob,
        UseAttributes_Intro,
        UseAttributes_Armour,
        UseAttributes_Remainder,
        FirstDeath_Intro,
        FirstDeath_Health,
        FirstDeath_HealthIntro,
        AlternateCharacter_Intro,
        AlternateCharacter_Swap,
        AlternateCharacter_End,
        PVPMexico_Intro,
        PVPMexico_Safehouse,
        DailyLogin_Intro,
        Undefined
    }

    /// <summary>
    /// Current tutorial step; several queries below check it together with the TutorialEventManager
    /// entries.
    /// </summary>
    public static TutorialType tutorialType = TutorialType.None;

    public static bool GetFocusOn_Tutorial_TextInput()
    {
        return MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState");
    }

    /// <summary>
    /// Checks three tutorial keys in a fixed order and returns data[0] of the first active one, or
    /// null; it assumes that entry has at least one data item.
    /// </summary>
    public static string GetFocusOn_Jobs_Play()
    {
        TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("selectHomeState");
        if (td != null) return td.data[0];

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("afterMission2");
        if (td != null) return td.data[0];

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("buildMobBank");
        if (td != null) return td.data[0];

        return null;
    }

    /// <summary>
    /// With debugNewTutorial on, only the FirstCardShuffle_PickBoostersIntro step can focus;
    /// otherwise focus needs stage 0 and an active first-card-shuffle tutorial.
    /// </summary>
    public static bool GetFocusOn_JobCards_Play(string missionUID, int stageIndex)
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial && tutorialType != TutorialType.FirstCardShuffle_PickBoostersIntro) return false;

        if (stageIndex == 0 && MonoSingletonAuto<TutorialEventManager>.Instance.GetActive(TutorialEventManager.FirstCardShuffle()) != null) return true;
        
        return false;
    }

	public static bool Get_JobCards_CanShuffleCards(string missionUID, int stageIndex)
	{
		return true;
	}

    public static bool GetFocusOn_JobList_Special()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("specialMissionsUnlocked")) return true;
        return false;
    }

    /// <summary>
    /// Like GetFocusOn_Jobs_Play, but returns an empty string when nothing applies; an active daily
    /// login stops the later checks, and buildMobBank focuses only once a mob bank blueprint is
    /// owned.
    /// </summary>
    public static string GetFocusOn_JobList_PanelUID()
    {
        TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("selectHomeState");
        if (td != null) return td.data[0];

        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("dailyLogin") && MonoSingletonAuto<DailyLoginManager>.Instance.IsActive()) return "";

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("afterMission2");
        if (td != null) return td.data[0];

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("buildMobBank");
        if ((td != null) && (PlayerMapManager.GetNumberOwned("blueprintMobBank") > 0)) return td.data[0];

        return "";
    }

    /// <summary>
    /// Counterpart to the panel query: while buildMobBank is active and no blueprint is owned,
    /// focus goes to the blueprint instead.
    /// </summary>
    public static string GetFocusOn_ResourceDialog_BlueprintFID()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildMobBank") && (PlayerMapManager.GetNumberOwned("blueprintMobBank") == 0)) return "blueprintMobBank";

        return "";
    }

    /// <summary>
    /// Same condition as GetFocusOn_ResourceDialog_BlueprintFID, so the instant-purchase button and
    /// the blueprint are highlighted together.
    /// </summary>
    public static bool GetFocusOn_ResourceSpecDialog_PurchaseInstant()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildMobBank") && (PlayerMapManager.GetNumberOwned("blueprintMobBank") == 0)) return true;

        return false;
    }

    public static int GetFocusOn_CartelListIndex()
    {
        return -1;
    }

    public static bool GetFocusOn_CartelView_Join()
    {
        // The Intro and Join steps of the built-mansion tutorial both highlight the join control.
        if ((tutorialType == TutorialType.CartelMansionBuilt_Join) || (tutorialType == TutorialType.CartelMansionBuilt_Intro)) return true;

        return false;
    }

    /// <summary>
    /// Returns the weapon index stored as text in data[0]; it returns 0 when the tutorial is
    /// inactive or the text does not parse, so 0 is also the default.
    /// </summary>
    public static int GetFocusOn_Weapons()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon"))
        {
            TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("upgradeWeapon");
            if (td != null)
            {
                int weaponIndex = 0;
                if (int.TryParse(td.data[0], out weaponIndex)) return weaponIndex;
            }
        }
        
        return 0;
    }

    /// <summary>
    /// Same pattern as GetFocusOn_Weapons, for the customizeCharacter entry.
    /// </summary>
    public static int GetFocusOn_Character()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("customizeCharacter"))
        {
            TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("customizeCharacter");
            if (td != null)
            {
                int weaponIndex = 0;
                if (int.TryParse(td.data[0], out weaponIndex)) return weaponIndex;
            }
        }

        return 0;
    }

    /// <summary>
    /// Needs the active entry plus an Intro or Swap step; the Length check avoids indexing an empty
    /// data array.
    /// </summary>
    public static string GetFocusOn_AlternateCharacter()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("alternateCharacter"))
        {
            if ((tutorialType == TutorialType.AlternateCharacter_Intro) ||
                (tutorialType == TutorialType.AlternateCharacter_Swap))
            {
                TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("alternateCharacter");
                if ((td != null) && (td.data.Length > 0)) return td.data[0];
            }
        }

        return null;
    }

    /// <summary>
    /// True only during the Intro or Armour step of an active useAttributes tutorial.
    /// </summary>
    public static bool GetFocusOn_Attributes()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("useAttributes"))
        {
            if ((tutorialType == TutorialType.UseAttributes_Intro) ||
                (tutorialType == TutorialType.UseAttributes_Armour))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ordered checks, where each block applies only when the menu is not already in its target
    /// mode; a mode already showing falls through to later blocks, and noMode means no change.
    /// </summary>
    public static MenuController.MenuModes GetFocusOn_BottomStripMode()
    {
        if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("dailyLogin") && MonoSingletonAuto<DailyLoginManager>.Instance.IsActive()) return MenuController.MenuModes.noMode;


        if (MenuController.GetMode() != MenuController.GetJobListMode())
        {
            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState"))
            {
                return MenuController.GetJobListMode();
            }
            else if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("afterMission2"))
            {
                return MenuController.GetJobListMode();
            }
            else if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildMobBank") && (PlayerMapManager.GetNumberOwned("blueprintMobBank") > 0))
            {
                return MenuController.GetJobListMode();
            }
        }
        
        if (MenuController.GetMode() != MenuController.MenuModes.weapon)
        {
            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon"))
            {
				// Once the tutorial weapon is equipped, or during the job steps, the player is
				// sent to the job list instead of the weapon screen.
				if (!MonoSingletonAuto<WeaponManager>.Instance.AlreadyEquippedTutorialWeapon() &&
					(tutorialType != TutorialType.UpgradeWeapon_NextJob) && (tutorialType != TutorialType.UpgradeWeapon_SelectJob))
				{
					return MenuController.MenuModes.weapon;
				}
				else
				{
					return MenuController.GetJobListMode();
				}
            }
        }

        if (MenuController.GetMode() != MenuController.MenuModes.character)
        {
            // Alternate-character steps also route to the character screen, even without an active
            // customizeCharacter entry.
            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("customizeCharacter") || 
				(tutorialType == TutorialType.AlternateCharacter_Intro) || (tutorialType == TutorialType.AlternateCharacter_Swap))
            {
                return MenuController.MenuModes.character;
            }
        }

        if (MenuController.GetMode() != MenuController.MenuModes.cartelUtils)
        {
            if ((tutorialType == TutorialType.CartelMansionBuilt_Join) ||
                (tutorialType == TutorialType.CartelMansionBuilt_Intro))
            {
                return MenuController.MenuModes.cartelUtils;
            }
        }
        return MenuController.MenuModes.noMode;
    }

    public static bool GetFocusOn_TopStrip()
    {
        // True only during the FirstDeath_Health step.
        if (tutorialType == TutorialType.FirstDeath_Health)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// For the main menu, runs the checks in priority order and returns at the first that opens a
    /// dialog; it returns true only for the level prompt during attributes or level-up modes, and
    /// false on every other path.
    /// </summary>
    public static bool LaunchTutorialInsteadOfMenuMode(MenuController.MenuModes mode)
    {
        if (mode == MenuController.MenuModes.mainMenu)
        {
            if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial &&
                MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState") &&
                TutorialDialog.DoSelectHomeState())
            {
                return false;
            }

            // The doneCollectDayZero flag is set before the dialog opens, so the day-zero reward
            // dialog is offered only while the flag is unset.
            if (MonoSingletonAuto<ConstantRewardManager>.Instance.RewardAvailable(0) && !TutorialDialog.doneCollectDayZero)
            {
                TutorialDialog.doneCollectDayZero = true;
                TutorialDialog.DoDayZeroReward();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("selectHomeState"))
            {
                TutorialDialog.DoSelectHomeState_SelectJobIntro();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("dailyLogin") && MonoSingletonAuto<DailyLoginManager>.Instance.IsActive())
            {
                TutorialDialog.DoDailyLogin();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial &&
                MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("afterMission2"))
            {
                TutorialDialog.DoAfterMission2();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial &&
                MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildMobBank"))
            {
                TutorialDialog.DoBuildMobBank();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("pvpMexicoUnlocked") &&
                MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable())
            {
                TutorialDialog.DoPVPMexico_Intro();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("buildCartelMansion") &&
                MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial &&
                TutorialDialog.DoBuildCartelMansion())
            {
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("upgradeWeapon"))
            {
                // An already equipped tutorial weapon consumes the entry and falls through to the
                // later checks instead of returning.
                if (MonoSingletonAuto<WeaponManager>.Instance.AlreadyEquippedTutorialWeapon())
                {
                    MonoSingletonAuto<TutorialEventManager>.Instance.Consume("upgradeWeapon");
                }
                else if (MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
                {
                    TutorialDialog.DoUpgradeWeapon();
                    return false;
                }
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("customizeCharacter") &&
                MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
            {
                TutorialDialog.DoCustomizeCharacter();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstJigsaw") &&
                TutorialDialog.DoFirstJigsaw())
            {
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstChatNotification") &&
                ModalTopStripDialog.hasPendingInbox())
            {
                TutorialDialog.DoPendingChat();
                return false;
            }

            if (MenuController.GetMode() == MenuController.MenuModes.attributes ||
                MenuController.GetMode() == MenuController.MenuModes.levelUpAnimation)
            {
                if (PlayerPromotionData.GetLevel() == MetaConstsManager.metaConsts.doMarmitePromptAtLevel && 
                    MenuMode_TutorialPage.DoMarmitePrompt())
                {
                    return true;
                }
            }

            // Above playerLevelToSilenceG, everything below is skipped, including the nag
            // counters.
            if (PlayerPromotionData.GetLevel() > MetaConstsManager.metaConsts.playerLevelToSilenceG)
            {
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.weaponRarityUnlocked != string.Empty)
            {
                if ((MonoSingletonAuto<TutorialEventManager>.Instance.weaponTypeUnlocked == "Rifle") &&
                    (MonoSingletonAuto<TutorialEventManager>.Instance.weaponRarityUnlocked == "Common"))
                {
                    TutorialDialog.DoNewWeaponRifle();
                }
                else
                {
                    TutorialDialog.DoNewWeaponRarity();
                }
                MonoSingletonAuto<TutorialEventManager>.Instance.weaponTypeUnlocked = string.Empty;
                MonoSingletonAuto<TutorialEventManager>.Instance.weaponRarityUnlocked = string.Empty;
                return false;
            }

            // Each call that gets this far increments every nag counter and saves; each nag below
            // needs its counter to exceed its interval.
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceCrewDeathNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceSwatDeathNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceBossDeathNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceArmourDeathNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceGachaDeathNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceNewClothesNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceAffordableWeaponNag++;
            MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();

            // Death nags apply only after the squad died and health is below 200; the first
            // matching case opens its dialog and resets its own counter.
            if (MonoSingletonAuto<TutorialEventManager>.Instance.prevMissionExitReason == LevelController.LevelExitReason.missionFail_squadDead &&
                MonoSingletonAuto<ProfileManager>.Instance.Health() < 200f)
            {
                //First
                if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstDeath"))
                {
                    TutorialDialog.DoFirstDeath();
                    return false;
                }

                if (MissionManager.ActiveMissionInstance != null && MissionManager.ActiveUIMissionData != null)
                {
                    // TimeSpan(1, 0, 0) is one hour, so this nag fires when the active mission has
                    // less than an hour left.
                    if (MissionManager.ActiveUIMissionData.Active() && MissionManager.ActiveUIMissionData.RemainingTime() < new System.TimeSpan(1, 0, 0))
                    {
                        //Second
                        TutorialDialog.DoDeathExpiringSoon();
                        return false;
                    }

                    if (MissionManager.ActiveUIMissionData.IsBoss() && (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceBossDeathNag > MetaConstsManager.metaConsts.minBossDeathNagInterval))
                    {
                        //Third
                        MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceBossDeathNag = 0;
                        TutorialDialog.DoDeathAgainstBoss();
                        MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                        return false;
                    }

                    // SWAT missions never reach the crew nag, even when the SWAT interval has not
                    // yet passed.
                    if (MissionManager.ActiveUIMissionData.IsSwat())
                    {
                        if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceSwatDeathNag > MetaConstsManager.metaConsts.minSwatDeathNagInterval)
                        {
                            //Fourth
                            MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceSwatDeathNag = 0;
                            TutorialDialog.DoDeathAgainstSwat();
                            MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                            return false;
                        }
                    }
                    else if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceCrewDeathNag > MetaConstsManager.metaConsts.minCrewDeathNagInterval)
                    {
                        //Fifth
                        MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceCrewDeathNag = 0;
                        TutorialDialog.DoDeathAgainstCrew();
                        MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                        return false;
                    }

                    // Reached when no earlier nag fired; it applies to any mission type.
                    if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceGachaDeathNag > MetaConstsManager.metaConsts.minGachaDeathNagInterval)
                    {
                        MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceGachaDeathNag = 0;
                        TutorialDialog.DoDeathAgainstGacha();
                        MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                        return false;
                    }

                    if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceArmourDeathNag > MetaConstsManager.metaConsts.minArmourDeathNagInterval)
                    {
                        //Sixth
                        MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceArmourDeathNag = 0;
                        TutorialDialog.DoDeathAgainstArmour();
                        MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                        return false;
                    }
                }
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("alternateCharacter") &&
                TutorialDialog.DoAlternateCharacter())
            {
                return false;
            }

            // The counter must exceed the interval; with an interval of 3, after a reset the
            // fourth qualifying call shows the nag.
            if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceNewClothesNag > MetaConstsManager.metaConsts.minNewClothesNagInterval &&
                MenuMode_CharacterNew.HasPurchasableClothes())
            {
                MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceNewClothesNag = 0;
                TutorialDialog.DoNewClothes();
                MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                return false;
            }

            if (MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceAffordableWeaponNag > MetaConstsManager.metaConsts.minAffordableWeaponNagInterval &&
                WeaponManager.GetAffordablePart())
            {
                MonoSingletonAuto<TutorialEventManager>.Instance.missionsSinceAffordableWeaponNag = 0;
                TutorialDialog.DoAffordableWeapon();
                MonoSingletonAuto<TutorialEventManager>.Instance.SavePrefs();
                return false;
            }
        }
        else if (mode == MenuController.GetJobListMode())
        {
            if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("specialMissionsUnlocked") &&
                MonoSingletonAuto<TutorialEventManager>.Instance.debugNewTutorial)
            {
                TutorialDialog.DoSpecialMission();
            }
        }

        return false;
    }

    /// <summary>
    /// Consumes the tutorials tied to the mission being started: selectHomeState on any start, and
    /// the other two only for their own mission at stage 0; the max cash tutorial is reset every
    /// time.
    /// </summary>
    public static void HandleOnStartMission(string missionUID, int stageIndex)
    {
        TutorialEventManager.TutorialData td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("selectHomeState");
        if (td != null)
        {
            MonoSingletonAuto<TutorialEventManager>.Instance.Consume("selectHomeState");
        }

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("afterMission2");
        if ((td != null) && (missionUID == td.data[0]) && (stageIndex == 0))
        {
            MonoSingletonAuto<TutorialEventManager>.Instance.Consume("afterMission2");
        }

        td = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("buildMobBank");
        if ((td != null) && (missionUID == td.data[0]) && (stageIndex == 0))
        {
            MonoSingletonAuto<TutorialEventManager>.Instance.Consume("buildMobBank");
        }


        TutorialDialog.ResetMaxCashTutorial();
    }
}
