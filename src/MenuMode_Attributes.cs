/*
 * Lets the player spend skill points on five attributes on a local working copy, then sends each
 * attribute's total increase to the server. ShowFromProfile and ShowFromPromotion set the static
 * currentMode before the transition, and Begin reads it to choose the layout and how the player
 * can leave. Each nested AttributeItem loads its level and value from ProfileManager in
 * SetCurrent. On each click it calls back into SpendPoints, which lowers the shared pointsToSpend
 * and refreshes every row. CommitChangesAndExit compares the working levels with the profile and
 * queues one request per raised attribute. It sends them one at a time through
 * OnServerResponseSpendAttribute, then returns to the previous mode.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public sealed class MenuMode_Attributes : MenuMode
{
  public enum Mode
  {
    None,
    Profile,
    Promotion
  }

  public static readonly string modeScene = "MenuScene_Attributes";

  /// <summary>
  /// Read by Begin and SpendPoints and keeps its last value between visits; Mode.None matches
  /// neither case in Begin, so the margin and top strip are left as they were.
  /// </summary>
  public static Mode currentMode = Mode.None;
  private UIGrid uiGridRoot;
  private UITextBlock uiTextBlockSkillPoints = null;
  private UITextBlock uiTextBlockNumPoints = null;
  private UIImage uiImageNextMilestone = null;
  private UITextBlock uiTextBlockNextMilestone = null;
  /// <summary>
  /// Local count of unspent points, reloaded from the profile in PopulateDynamic and lowered by
  /// SpendPoints; only the server requests sent at commit change the profile itself.
  /// </summary>
  private int pointsToSpend = 0;

  /// <summary>
  /// Pairs of (external card ID, number of levels) built by CommitChangesAndExit and drained one
  /// pair per server request.
  /// </summary>
  private List<KeyValuePair<int, int>> spendList = new List<KeyValuePair<int, int>>();

  private AttributeItem attributeArmour = new AttributeItem(ProfileManager.Attribute.Armour);
  private AttributeItem attributeAttack = new AttributeItem(ProfileManager.Attribute.Attack);
  private AttributeItem attributeBusiness = new AttributeItem(ProfileManager.Attribute.Business);
  private AttributeItem attributeHealth = new AttributeItem(ProfileManager.Attribute.Health);
  private AttributeItem attributeRecovery = new AttributeItem(ProfileManager.Attribute.Recovery);

  /// <summary>
  /// Show up to the first three non-commodity rewards of the next promotion level; unused slots are
  /// hidden in InitMenuScene.
  /// </summary>
  XUICard nextMilestoneCard0 = new XUICard();
  XUICard nextMilestoneCard1 = new XUICard();
  XUICard nextMilestoneCard2 = new XUICard();

  /// <summary>
  /// One attribute row holding a working level and value that start from the profile and rise by
  /// one level per click without touching the profile.
  /// </summary>
  private sealed class AttributeItem
  {
    private MenuMode_Attributes parentObject;
    private int currentLevel;
    private int currentValue;
    /// <summary>
    /// Shown as "+N" on the row; UpdateUseButtonState sets it to 0 at max level, which switches the
    /// label to the max-level message.
    /// </summary>
    private int increment;
    private ProfileManager.Attribute attributeType;
    private UITextBlock uiTextBlockValue = null;
    private UITextBlock uiTextBlockUse = null;
    private XUIButton buttonUse1SP = new XUIButton();

    public AttributeItem(ProfileManager.Attribute att)
    {
      attributeType = att;
    }

    public UIElement GetButton()
    {
      return buttonUse1SP.GetUIButton();
    }

    public void Bind(MenuMode_Attributes parentObject, GameObject goParent)
    {
      this.parentObject = parentObject;

      // Children are found by name; if "Button: Use 1" is missing, the button is never bound and
      // this row cannot spend points.
      uiTextBlockValue = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: Value");
      uiTextBlockUse = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: Use");

      UIButton buttonUse = Helper.FindInChildren<UIButton>(goParent, "Button: Use 1");
      if (buttonUse != null)
      {
        buttonUse1SP.Bind(buttonUse, OnClickUse1SP, XUIButton.StateType.AnimateBorderColours);
        buttonUse1SP.InstallEventHandlers();
      }
    }

    public void Shutdown()
    {
      buttonUse1SP.RestoreToOriginal();
    }

    public void SetCurrent()
    {
      // Default for an attribute type that has no case below; every listed case replaces it with
      // its meta constant.
      increment = 1;
      switch (attributeType)
      {
        case ProfileManager.Attribute.Armour:
          currentLevel = ProfileManager.Instance.AttributeArmour();
          currentValue = ProfileManager.Instance.AttributeArmourValue();
          increment = MetaConstsManager.metaConsts.playerArmourIncrement;
          break;
        case ProfileManager.Attribute.Attack:
          currentLevel = ProfileManager.Instance.AttributeAttack();
          currentValue = ProfileManager.Instance.AttributeAttackValue();
          increment = MetaConstsManager.metaConsts.playerAttackIncrement;
          break;
        case ProfileManager.Attribute.Health:
          currentLevel = ProfileManager.Instance.AttributeHealth();
          currentValue = ProfileManager.Instance.AttributeHealthValue();
          increment = MetaConstsManager.metaConsts.playerHealthIncrement;
          break;
        case ProfileManager.Attribute.Business:
          currentLevel = ProfileManager.Instance.AttributeBusiness();
          currentValue = ProfileManager.Instance.AttributeBusinessValue();
          increment = MetaConstsManager.metaConsts.playerBusinessIncrement;
          break;
        case ProfileManager.Attribute.Recovery:
          currentLevel = ProfileManager.Instance.AttributeRecovery();
          currentValue = ProfileManager.Instance.AttributeRecoveryValue();
          increment = MetaConstsManager.metaConsts.playerRecoveryIncrement;
          break;
      }

      // Runs after the fields are loaded so the button state and labels reflect the profile values
      // just read.
      Populate();
    }

    public void Populate()
    {
      // Must run before the label is set, because it zeroes increment at max level; e.g. a row
      // already at max with increment 5 ends up showing the max-level text instead of "+5".
      UpdateUseButtonState();
      uiTextBlockValue.Text = String.Format("{0}", currentValue);
      if (increment > 0)
      {
        uiTextBlockUse.Text = String.Format("+{0}", increment);
      }
      else
      {
        uiTextBlockUse.Text = TextManager.Msg("ATTRIBUTES_MaxLevel");
      }
    }

    public int GetLevel()
    {
      return currentLevel;
    }

    public bool GetIsAtMaxLevel()
    {
      return currentLevel >= PlayerPromotionData.GetMaxAttributeLevel(attributeType);
    }

    /// <summary>
    /// Depends on the parent's shared pointsToSpend, which is why SpendPoints repopulates all five
    /// rows: spending the last point on Armour disables the other four buttons too.
    /// </summary>
    private void UpdateUseButtonState()
    {
      if (currentLevel >= PlayerPromotionData.GetMaxAttributeLevel(attributeType))
      {
        increment = 0;
        buttonUse1SP.DisableButton();
      }
      else if (parentObject.GetPointsToSpend() <= 0)
      {
        buttonUse1SP.DisableButton();
      }
      else
      {
        buttonUse1SP.EnableButton();
      }
    }

    /// <summary>
    /// The max-level check repeats here because AutoAssign reaches this handler without the button;
    /// the value rises by ProfileManager's increment for the type, not by the cached increment
    /// field.
    /// </summary>
    private void OnClickUse1SP(UIControl uiControl)
    {
      if (currentLevel < PlayerPromotionData.GetMaxAttributeLevel(attributeType))
      {
        currentLevel++;
        currentValue += ProfileManager.Instance.GetAttributeIncrement(attributeType);
        parentObject.SpendPoints(1);
        Populate();
      }
    }

    /// <summary>
    /// Spends one point through the same path as a click; the handler does not use its control
    /// argument, so null is passed.
    /// </summary>
    public void AutoAssign()
    {
      OnClickUse1SP(null);
    }
  }

  /// <summary>
  /// Sets the mode before transitioning so Begin sees it; the profile entry gets a back button.
  /// </summary>
  public static void ShowFromProfile()
  {
    currentMode = Mode.Profile;
    MenuController.TransitionToMode(MenuController.MenuModes.attributes);
  }

  /// <summary>
  /// Promotion entry: Begin clears the mode stack and hides the top strip, so leaving happens
  /// through the automatic commit in SpendPoints.
  /// </summary>
  public static void ShowFromPromotion()
  {
    currentMode = Mode.Promotion;
    MenuController.TransitionToMode(MenuController.MenuModes.attributes);
  }

  // IMENUMODE
  public override void Awake(MenuController menuController)
  {
    // Binds scene elements by name once; Begin and the population methods assume these lookups
    // succeeded.
    base.Awake(menuController);
    GameObject sceneRoot = MenuController.GetSceneRootNode(modeScene);
    uiGridRoot = Helper.FindInChildren<UIGrid>(sceneRoot, "Grid: Root");
    uiTextBlockSkillPoints = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Skill Points");
    uiTextBlockNumPoints = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock:NumPoints");
    uiImageNextMilestone = Helper.FindInChildren<UIImage>(sceneRoot, "Image: Next Milestone");
    uiTextBlockNextMilestone = Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Next Milestone");

    attributeArmour.Bind(this, Helper.FindInChildren(sceneRoot, "Grid: Armour"));
    attributeAttack.Bind(this, Helper.FindInChildren(sceneRoot, "Grid: Attack"));
    attributeBusiness.Bind(this, Helper.FindInChildren(sceneRoot, "Grid: Business"));
    attributeHealth.Bind(this, Helper.FindInChildren(sceneRoot, "Grid: Health"));
    attributeRecovery.Bind(this, Helper.FindInChildren(sceneRoot, "Grid: Recovery"));

    nextMilestoneCard0.Bind(Helper.FindInChildren(sceneRoot, "Milestone Card 0"), true);
    nextMilestoneCard1.Bind(Helper.FindInChildren(sceneRoot, "Milestone Card 1"), true);
    nextMilestoneCard2.Bind(Helper.FindInChildren(sceneRoot, "Milestone Card 2"), true);

    nextMilestoneCard0.EnabledPreviewOnClick();
    nextMilestoneCard1.EnabledPreviewOnClick();
    nextMilestoneCard2.EnabledPreviewOnClick();
  }

  // IMENUMODE
  public override void Begin(MenuController menuController, int prevMode)
  {
    base.Begin(menuController, prevMode);

    // Trigger automatic useAttributes tutorial
    if (TutorialEventManager.Instance.IsActive("useAttributes")
      && ProfileManager.Instance.AttributeAny() >= 2       // player has atleast 2 skill points
      && !PlayerPromotionData.ArmourAttributeAtMaxLevel()) // armour, the first possible attribute to spend points on, is not at max lvl yet
    {
      TutorialDialog.DoUseAttributes();
    }

    // InitMenuScene loads the current profile values, so any local spending from an earlier visit
    // is discarded here.
    RegisterEventListeners();
    InitMenuScene(menuController);
    AddButtonHandlers();

    switch (currentMode)
    {
      case Mode.Profile:
        // The 100-pixel top margin leaves room for the top strip, whose back button commits
        // through OnClickClose.
        uiGridRoot.Margin = new RectOffset(0, 0, 100, 0);
        ModalTopStripDialog.ShowBackButton(OnClickClose);
        break;
      case Mode.Promotion:
        // Don't let the player navigate backwards to promotion request.
        MenuController.ResetModeStack();
        // ... and don't give them a back button
        uiGridRoot.Margin = new RectOffset(0, 0, 0, 0);
        ModalTopStripDialog.Disable();
        break;
    }

    // Re-enabled in End.
    ModalBottomStripDialog.Disable();

    MenuController.EnableSkyboxCamera(true);
    MenuController.ForceUIRootUpdate(modeScene);
  }

  // IMENUMODE
  public override void Update(MenuController menuController)
  {
    base.Update(menuController);
  }

  // IMENUMODE
  public override void End(MenuController menuController, int nextMode)
  {
    // Cards are cleaned up on every exit; InitMenuScene repopulates them on the next Begin.
    nextMilestoneCard0.CleanUp();
    nextMilestoneCard1.CleanUp();
    nextMilestoneCard2.CleanUp();

    ModalTopStripDialog.HideBackButton();
    ModalBottomStripDialog.Enable();
    RemoveButtonHandlers();
    RemoveEventListeners();
  }

  // IMENUMODE
  public override void Shutdown(MenuController menuController)
  {
    // Restores each row's button from the binding made in Awake.
    attributeArmour.Shutdown();
    attributeAttack.Shutdown();
    attributeBusiness.Shutdown();
    attributeHealth.Shutdown();
    attributeRecovery.Shutdown();
    base.Shutdown(menuController);
  }

  /// <summary>
  /// Commits the points already spent and leaves; it spends no points itself.
  /// </summary>
  public void AutoAssign()
  {
    CommitChangesAndExit();
  }

  void AddButtonHandlers()
  {
  }

  void RemoveButtonHandlers()
  {
  }

  /// <summary>
  /// Leaving by the back button still sends whatever was spent.
  /// </summary>
  void OnClickClose(UIControl uiControl)
  {
    CommitChangesAndExit();
  }

  public void PerformOnGUI()
  {
    MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
  }

  void InitMenuScene(MenuController menuController)
  {
    MenuController.DisableAllCameras();
    Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
    sceneCamera.GetComponent<Camera>().enabled = true;
    MenuController.SetUIRootCamera(modeScene);

    // Next promotion level after the player's current level; its rank picks the tint and the
    // number is shown as the milestone.
    int expNext = PlayerPromotionData.GetNextPromotionLevel(PlayerPromotionData.GetLevel());
    uiImageNextMilestone.TintColour = MenuMode_Helpers.GetRankColor(MenuMode_Helpers.GetRank(expNext));
    uiTextBlockNextMilestone.Text = String.Format("{0}", expNext);

    List<string> cardIds = new List<string>(PlayerPromotionData.GetRewardsForPromotionLevel(expNext));
    // throw out 'money' cards.
    cardIds.RemoveAll(x => x.StartsWith("commodity"));
    // Only the first three expanded cards are shown; e.g. two cards fill slots 0 and 1 and hide
    // slot 2.
    List<string> cards = MetaGachaManager.ExpandRewards(cardIds.ToArray());
    if (cards.Count >= 1)
    {
      nextMilestoneCard0.Populate(cards[0]);
      nextMilestoneCard0.SetActive(true);
    }
    else
    {
      nextMilestoneCard0.SetActive(false);
    }
    if (cards.Count >= 2)
    {
      nextMilestoneCard1.Populate(cards[1]);
      nextMilestoneCard1.SetActive(true);
    }
    else
    {
      nextMilestoneCard1.SetActive(false);
    }
    if (cards.Count >= 3)
    {
      nextMilestoneCard2.Populate(cards[2]);
      nextMilestoneCard2.SetActive(true);
    }
    else
    {
      nextMilestoneCard2.SetActive(false);
    }

    // Runs last so the rows and heading appear after the milestone cards are set.
    PopulateDynamic();
  }

  public void PopulateDynamic()
  {
    // Reloads from the profile, so rows show committed state; also called after server responses
    // to resync.
    pointsToSpend = ProfileManager.Instance.AttributeAny();
    PopulateHeading();

    attributeArmour.SetCurrent();
    attributeAttack.SetCurrent();
    attributeBusiness.SetCurrent();
    attributeHealth.SetCurrent();
    attributeRecovery.SetCurrent();

    // The tutorial arrow points at the Armour button.
    if (UITutorialArrowHelpers.GetFocusOn_Attributes())
    {
      UITutorialArrow.Track(attributeArmour.GetButton(), UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10);
    }
  }

  void PopulateHeading()
  {
    // Plural, single or zero text; a negative count falls into the zero branch but still shows its
    // number below.
    if (pointsToSpend > 1)
    {
      uiTextBlockSkillPoints.Text = TextManager.Msg("ATTRIBUTES_CountPlural").Replace("<VALUE>", pointsToSpend.ToString());
    }
    else if (pointsToSpend == 1)
    {
      uiTextBlockSkillPoints.Text = TextManager.Msg("ATTRIBUTES_CountSingle").Replace("<VALUE>", pointsToSpend.ToString());
    }
    else
    {
      uiTextBlockSkillPoints.Text = TextManager.Msg("ATTRIBUTES_CountZero");
    }
    uiTextBlockNumPoints.Text = pointsToSpend.ToString();
  }

  public int GetPointsToSpend()
  {
    return pointsToSpend;
  }

  public void SpendPoints(int amount)
  {
    // Holds the points remaining before this spend, used below to detect that this spend used the
    // last one.
    int pointsSpentBefore = pointsToSpend;
    // A request for more than remains does nothing, leaving the heading and rows unchanged.
    if (amount <= pointsToSpend)
    {
      pointsToSpend -= amount;
      PopulateHeading();
      attributeArmour.Populate();
      attributeAttack.Populate();
      attributeBusiness.Populate();
      attributeHealth.Populate();
      attributeRecovery.Populate();

      // Trigger automatic useAttributes_Armour tutorial
      if (UITutorialArrowHelpers.tutorialType == UITutorialArrowHelpers.TutorialType.UseAttributes_Armour)
      {
        TutorialDialog.DoUseAttributes_Armour();
      }

      // In promotion mode the screen commits on its own when all five are at max, or when this
      // spend took the count from above zero to zero; e.g. 1 left, click, 0 left, commit.
      if (currentMode == Mode.Promotion)
      {
        bool everythingAtMax = (attributeArmour.GetIsAtMaxLevel()
     && attributeAttack.GetIsAtMaxLevel()
     && attributeBusiness.GetIsAtMaxLevel()
     && attributeHealth.GetIsAtMaxLevel()
     && attributeRecovery.GetIsAtMaxLevel());
        if (everythingAtMax)
        {
          CommitChangesAndExit();
        }
        else
        {
          if (pointsSpentBefore > 0 && pointsToSpend == 0)
          {
            CommitChangesAndExit();
          }
        }
      }
    }
  }

  /// <summary>
  /// For each attribute, delta is the working level minus the profile level, and only positive
  /// deltas are queued; e.g. Armour profile 3, working 5 queues (Armour ID, 2).
  /// </summary>
  void CommitChangesAndExit()
  {
    spendList.Clear();
    int delta = attributeArmour.GetLevel() - ProfileManager.Instance.AttributeArmour();
    if (delta > 0)
    {
      spendList.Add(new KeyValuePair<int, int>(CardDefinitionManager.Instance.FriendlyIDToExternalID("commodityAttributeArmour"), delta));
    }

    delta = attributeAttack.GetLevel() - ProfileManager.Instance.AttributeAttack();
    if (delta > 0)
    {
      spendList.Add(new KeyValuePair<int, int>(CardDefinitionManager.Instance.FriendlyIDToExternalID("commodityAttributeAttack"), delta));
    }

    delta = attributeBusiness.GetLevel() - ProfileManager.Instance.AttributeBusiness();
    if (delta > 0)
    {
      spendList.Add(new KeyValuePair<int, int>(CardDefinitionManager.Instance.FriendlyIDToExternalID("commodityAttributeBusiness"), delta));
    }

    delta = attributeHealth.GetLevel() - ProfileManager.Instance.AttributeHealth();
    if (delta > 0)
    {
      spendList.Add(new KeyValuePair<int, int>(CardDefinitionManager.Instance.FriendlyIDToExternalID("commodityAttributeHealth"), delta));
    }

    delta = attributeRecovery.GetLevel() - ProfileManager.Instance.AttributeRecovery();
    if (delta > 0)
    {
      spendList.Add(new KeyValuePair<int, int>(CardDefinitionManager.Instance.FriendlyIDToExternalID("commodityAttributeRecovery"), delta));
    }

    // Only one request is in flight at a time; the rest are chained from the response handler,
    // with the wait dialog up until the last one returns.
    if (spendList.Count > 0)
    {
      UIHelper.ShowServerWaitDialog();
      KeyValuePair<int, int> pair = CollectionExtensionMethods.Pop(spendList);
      ProfileManager.Instance.RequestSpendAttribute(pair.Value, pair.Key, OnServerResponseSpendAttribute);
    }
    else
    {
      // With nothing to send, the mode exits at once unless a tutorial is launched in its place.
      if (!UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuController.GetPreviousMode()))
      {
        MenuController.TransitionToPreviousMode();
      }
    }
  }

  /// <summary>
  /// On success it pops the next pair, or after the last one resyncs and leaves. On error it
  /// resyncs from the profile, stays in this mode and leaves the remaining pairs unsent; the next
  /// commit clears and rebuilds the list.
  /// </summary>
  void OnServerResponseSpendAttribute(bool errorOccurred)
  {
    if (!errorOccurred)
    {
      if (spendList.Count > 0)
      {
        KeyValuePair<int, int> pair = CollectionExtensionMethods.Pop(spendList);
        ProfileManager.Instance.RequestSpendAttribute(pair.Value, pair.Key, OnServerResponseSpendAttribute);
      }
      else
      {
        PopulateDynamic();
        UIHelper.DismissServerWaitDialog();
        if (!UITutorialArrowHelpers.LaunchTutorialInsteadOfMenuMode(MenuController.GetPreviousMode()))
        {
          MenuController.TransitionToPreviousMode();
        }
      }
    }
    else
    {
      PopulateDynamic();
      UIHelper.DismissServerWaitDialog();
      ServerErrorHandler.ProcessServerError();
    }
  }

  void RegisterEventListeners()
  {
  }

  void RemoveEventListeners()
  {
  }

  /// <summary>
  /// The only scene this mode uses, the one Awake searches.
  /// </summary>
  protected override string[] DoEnumerateScenes()
  {
    return (new string[1] { modeScene });
  }
}
