/*
 * Shows five attribute values read-only from static fields that other code sets before this mode
 * opens. Awake binds each row's value text by child name, and Begin, through InitMenuScene, writes
 * the current static values into those rows. The only control is the top-strip back button;
 * nothing here changes the values or the profile.
 */
using UnityEngine;
using System;

public sealed class MenuMode_AttributesExternal : MenuMode
{
  public static readonly string modeScene = "MenuScene_AttributesExternal";

  private AttributeItem attributeArmour = new AttributeItem();
  private AttributeItem attributeAttack = new AttributeItem();
  private AttributeItem attributeBusiness = new AttributeItem();
  private AttributeItem attributeHealth = new AttributeItem();
  private AttributeItem attributeRecovery = new AttributeItem();

  /// <summary>
  /// Must be set before the transition; they are read only in Begin, so changes made while the mode
  /// is open are not shown until it is entered again.
  /// </summary>
  public static int attributeValueArmour;
  public static int attributeValueAttack;
  public static int attributeValueBusiness;
  public static int attributeValueHealth;
  public static int attributeValueRecovery;

  /// <summary>
  /// Holds only the value text of one attribute row, bound by child name.
  /// </summary>
  private sealed class AttributeItem
  {
    private UITextBlock uiTextBlockValue = null;
    public AttributeItem() { }

    public void Bind(GameObject goParent)
    {
      uiTextBlockValue = Helper.FindInChildren<UITextBlock>(goParent, "TextBlock: Value");
    }

    /// <summary>
    /// Writes the number as plain text, with no max-level or increment label.
    /// </summary>
    public void SetCurrent(int value)
    {
      uiTextBlockValue.Text = String.Format("{0}", value);
    }
  }

  // IMENUMODE
  public override void Awake(MenuController menuController)
  {
    base.Awake(menuController);
    GameObject sceneRoot = MenuController.GetSceneRootNode(modeScene);

    attributeArmour.Bind(Helper.FindInChildren(sceneRoot, "Grid: Armour"));
    attributeAttack.Bind(Helper.FindInChildren(sceneRoot, "Grid: Attack"));
    attributeBusiness.Bind(Helper.FindInChildren(sceneRoot, "Grid: Business"));
    attributeHealth.Bind(Helper.FindInChildren(sceneRoot, "Grid: Health"));
    attributeRecovery.Bind(Helper.FindInChildren(sceneRoot, "Grid: Recovery"));

  }

  // IMENUMODE
  public override void Begin(MenuController menuController, int prevMode)
  {
    base.Begin(menuController, prevMode);
    RegisterEventListeners();
    InitMenuScene(menuController);
    AddButtonHandlers();

    // Passes no handler of its own, unlike the editable attributes mode, which commits on back.
    ModalTopStripDialog.ShowBackButton(null);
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
    // Undoes the strip changes made in Begin.
    ModalTopStripDialog.HideBackButton();
    ModalBottomStripDialog.Enable();
    RemoveButtonHandlers();
    RemoveEventListeners();
  }

  void AddButtonHandlers()
  {
  }

  void RemoveButtonHandlers()
  {
  }

  public void PerformOnGUI()
  {
    MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
  }

  /// <summary>
  /// Enables only this scene's camera, then fills all five rows from the statics.
  /// </summary>
  void InitMenuScene(MenuController menuController)
  {
    MenuController.DisableAllCameras();
    Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
    sceneCamera.GetComponent<Camera>().enabled = true;
    MenuController.SetUIRootCamera(modeScene);

    attributeArmour.SetCurrent(attributeValueArmour);
    attributeAttack.SetCurrent(attributeValueAttack);
    attributeBusiness.SetCurrent(attributeValueBusiness);
    attributeHealth.SetCurrent(attributeValueHealth);
    attributeRecovery.SetCurrent(attributeValueRecovery);
  }


  void RegisterEventListeners()
  {
  }

  void RemoveEventListeners()
  {
  }

  protected override string[] DoEnumerateScenes()
  {
    return (new string[1] { modeScene });
  }
}
