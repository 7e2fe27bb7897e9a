/*
 * Modal dialog that shows five VIP levels as a perk table, a progress bar and five medals, and
 * animates the display from a previously shown token value up to the current one. Static Invoke
 * finds the hidden dialog object by name, and InvokeDialog binds the UI elements once, seeds
 * shownLevel from the manager's previous token, fills the view and hides the map camera. While the
 * dialog is active, Update moves shownLevel toward the current token at half a level per second.
 * It redraws through Populate and moves a spark effect along the bar through UpdateSparks.
 * Dismissing hides the dialog, calls the manager's SetVIPToken and restores the map camera state
 * saved when the dialog was opened.
 */
using UnityEngine;

public sealed class ModalVIPDialog : ModalDialogBase
{
	#region  Constructors
	public ModalVIPDialog()
	{
	}

	// BINDINGS
	UIGrid uiGridProgressBar;
	/// <summary>
	/// Medal images for levels 1 to 5; unreached medals get a half-grey tint, and Populate later
	/// reads the red channel of that tint to spot the frame a medal is first earned.
	/// </summary>
	UIImage[] uiImageMedals;
	UIGrid[] uiGridMedalsOn;
	UITextBlock[] uiTextMedals;
	ModalShopDialog shopDialog;
	/// <summary>
	/// Perk cells indexed as [perk row, level column]; row order follows the switch in DoBindings,
	/// and columns are levels 1 to 5.
	/// </summary>
	GridElement[,] gridElements;
	
	XUIButton buttonGold = new XUIButton();
	
	/// <summary>
	/// The level value currently drawn, animated in Update; -1 means not yet seeded, which both
	/// SetInitialVIPLevel and Update test for.
	/// </summary>
	float shownLevel = -1.0f;
	/// <summary>
	/// Number of perk rows; Populate writes rows 0 to 4 by fixed index, so this must stay at least
	/// five.
	/// </summary>
	static int numPerks = 5;
	/// <summary>
	/// Lets UpdateSparks act only when the state changes; InvokeDialog resets it to false so the
	/// next rise starts the effect.
	/// </summary>
	bool sparksOn = true;
	ZALVATIA.TimelineController timelineSparks;
	
	
	/// <summary>
	/// One table cell: its number text, its background border and its tick or empty image.
	/// </summary>
	public class GridElement
	{
		public UITextBlock 	textBlock;
		public UIBorder		border;
		public UIImage		image;
	}
	
	void Start()
	{
		base.Start ();
		
		if(uiDialogRoot == null) {
		}

	}
	
	void DoBindings()
	{
		// Binding runs only once; later calls keep the existing references.
		if (gridElements == null) {
		
			gridElements = new GridElement[numPerks,5];
		
			for (int i=0; i<numPerks;i++) {
				
				GameObject uiGridPerk = null;
				
				// The order of these cases fixes which row Populate treats as which perk.
				switch (i) {
					
					case 0:		uiGridPerk = Helper.FindInChildren (gameObject, "Grid: Platinum Mission");	break;
					case 1:		uiGridPerk = Helper.FindInChildren (gameObject, "Grid: PVP Consumables");	break;
					case 2:		uiGridPerk = Helper.FindInChildren (gameObject, "Grid: Health Restore");	break;
					case 3:		uiGridPerk = Helper.FindInChildren (gameObject, "Grid: Free Reshuffles");	break;
					case 4:		uiGridPerk = Helper.FindInChildren (gameObject, "Grid: VIP Mission");		break;
					
				}
				
				// If a perk grid is not found, that row's cells stay null.
				if (uiGridPerk != null) {
					// Children are matched by the suffixes L1 to L5, so column j is level j+1.
					for (int j=0; j<5;j++) {
						if (gridElements[i,j] == null) {
							gridElements[i,j] = new GridElement();
						}
						gridElements[i,j].textBlock = Helper.FindInChildren<UITextBlock>(uiGridPerk, "TextBlock: L" + (j+1));
						gridElements[i,j].image = Helper.FindInChildren<UIImage>(uiGridPerk, "Image: L" + (j+1));
						gridElements[i,j].border = Helper.FindInChildren<UIBorder>(uiGridPerk, "Border:Grey: L" + (j+1));
						
					}
				}

			}
			
			buttonGold.Bind(Helper.FindInChildren<UIButton>(gameObject, "Button: BottomBanner"), OnClickGold, XUIButton.StateType.AnimateBorderColours);
			
			uiGridProgressBar = Helper.FindInChildren<UIGrid>(gameObject, "ValueScaler");
			
			uiImageMedals = new UIImage[5];
			uiImageMedals[0]	= Helper.FindInChildren<UIImage>(gameObject, "Image:Pewter");
			uiImageMedals[1]	= Helper.FindInChildren<UIImage>(gameObject, "Image:Copper");
			uiImageMedals[2]	= Helper.FindInChildren<UIImage>(gameObject, "Image:Silver");
			uiImageMedals[3]	= Helper.FindInChildren<UIImage>(gameObject, "Image:Gold");
			uiImageMedals[4]	= Helper.FindInChildren<UIImage>(gameObject, "Image:Platinum");
			
			uiGridMedalsOn = new UIGrid[5];
			uiGridMedalsOn[0]	= Helper.FindInChildren<UIGrid>(gameObject, "Grid:PewterON");
			uiGridMedalsOn[1]	= Helper.FindInChildren<UIGrid>(gameObject, "Grid:CopperON");
			uiGridMedalsOn[2]	= Helper.FindInChildren<UIGrid>(gameObject, "Grid:SilverON");
			uiGridMedalsOn[3]	= Helper.FindInChildren<UIGrid>(gameObject, "Grid:GoldON");
			uiGridMedalsOn[4]	= Helper.FindInChildren<UIGrid>(gameObject, "Grid:PlatinumON");
			
			uiTextMedals = new UITextBlock[5];
			uiTextMedals[0]	= Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock:Pewter");
			uiTextMedals[1]	= Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock:Copper");
			uiTextMedals[2]	= Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock:Silver");
			uiTextMedals[3]	= Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock:Gold");
			uiTextMedals[4]	= Helper.FindInChildren<UITextBlock>(gameObject, "TextBlock:Platinum");
		
			timelineSparks	= Helper.FindInChildren<ZALVATIA.TimelineController>(gameObject, "ProgressbarSparks");
		
		}
		
	
	}

	void AddButtonHandlers()
	{
		buttonGold.InstallEventHandlers();
	}
	

	void RemoveButtonHandlers()
	{
		buttonGold.RemoveEventHandlers();
	}
	
	public void OnClickGold(UIControl uiControl)
	{
		
		DismissDialog ();
		// The VIP dialog is closed before the shop opens, and the shop is given no action or close
		// handlers.
		shopDialog = ModalShopDialog.FindDialogObject ("UIRoot:ShopDialog");
		if (shopDialog!=null) {
			if(shopDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
			{
				shopDialog.SetActionHandler(null);
				shopDialog.SetCloseHandler(null);
				shopDialog.InvokeDialogAsync();
			}
		}

	}
	
	
	///-----------------------------------------------------------------------------------------------------------

    public void InvokeDialog( bool showChanges )
    {
		gameObject.SetActive(true);
			
		FindDialogRoot();
		uiDialogRoot.Modal = true;
		
		sparksOn = false;
		
		if (gridElements == null) {
			DoBindings();
		}
		
		// Seeds shownLevel from the previous token only while it is still -1, so a showChanges
		// open starts at the old level and Update animates it up.
		SetInitialVIPLevel();
		
		ModalTopStripDialog.ShowBackButton(OnClickClose, true );
    	
		float currVipToken = MonoSingletonAuto<MetaVIPManager>.Instance.GetCurrVIPToken();
		// With showChanges the first draw uses the old shownLevel; otherwise it goes straight to
		// the current token.
		if (showChanges) {
			Populate (shownLevel, true);
		} else {
			Populate (currVipToken, true);	
		}
		
		// The sparks stay hidden until UpdateSparks turns them on during an animated rise.
		if (timelineSparks != null) {
			timelineSparks.gameObject.SetActive(false);
		}
		
		// Check for a camera for the dialog background
        Camera map3DCamera = MenuController.GetMap3DCamera();
        if (map3DCamera != null)
        {
            // Saved so that DismissDialog can put the map camera back in the state it had before
            // this dialog disabled it.
            mapCameraWasEnabled = map3DCamera.gameObject.activeInHierarchy;
        }
        
        MenuController.EnableMapCamera(false);
		
		AddButtonHandlers();
		ShowDialogAndTopStrip(true);
		
		// The first-visit tutorial runs only on a plain open, not when changes are being shown.
		if (!showChanges) {
			if (MonoSingletonAuto<TutorialEventManager>.Instance.IsActive("firstVIPvisit")) {
				TutorialDialog.DoFirstVIPVisit();
			} 
		}
		
    }
	
	///-----------------------------------------------------------------------------------------------------------

	void Populate (float currVipToken, bool firstUpdate)
	{
		
		// Unlocks!
		
		for (int i=0; i<5;i++) {
			
			// The manager's levels start at 1, while i is the zero-based column.
			MetaVIPManager.Info vipInfo = MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPLevel(i+1);
			
			if (vipInfo!=null) {
				
				gridElements[ 0,i ].image.AtlasSprite = vipInfo.cartelAccess ? "Tick" : "VIP_Grey_Empty" ;
				
				// A positive count shows the number and hides the image; zero or less clears the
				// text and shows the image.
				if (vipInfo.freePvPConsume > 0) {
					gridElements[ 1,i ].textBlock.Text = vipInfo.freePvPConsume.ToString();
					gridElements[ 1,i ].image.Visibility = UIElement.VisibilityType.Hidden;
				} else {
					gridElements[ 1,i ].textBlock.Text = string.Empty;
					gridElements[ 1,i ].image.Visibility = UIElement.VisibilityType.Visible;
				}
				
				// Shown as the excess over 100, so 125 displays "25%"; a value of 100 or less
				// shows the image instead.
				if (vipInfo.healthRestore > 100) {
					gridElements[ 2,i ].textBlock.Text = (vipInfo.healthRestore-100).ToString() + "%" ;
					gridElements[ 2,i ].image.Visibility = UIElement.VisibilityType.Hidden;
				} else {
					gridElements[ 2,i ].textBlock.Text = string.Empty;
					gridElements[ 2,i ].image.Visibility = UIElement.VisibilityType.Visible;
				}
				
				if (vipInfo.freeShuffle > 0) {
					gridElements[ 3,i ].textBlock.Text = vipInfo.freeShuffle.ToString();
					gridElements[ 3,i ].image.Visibility = UIElement.VisibilityType.Hidden;
				}  else {
					gridElements[ 3,i ].textBlock.Text = string.Empty;
					gridElements[ 3,i ].image.Visibility = UIElement.VisibilityType.Visible;
				}
				
				gridElements[ 4,i ].image.AtlasSprite = vipInfo.playerAccess ? "Tick" : "VIP_Grey_Empty" ;
				
				for (int j=0; j<numPerks; j++) {
					
					if (gridElements[ j,i ].border != null) {
						// Columns below the integer part of the token get the lighter grey border;
						// for example, a token of 2.7 lightens columns 0 and 1 (levels 1 and 2).
						if (i < (int)currVipToken) {
							gridElements[ j,i ].border.Colour = new Color(0.25882354f,0.25882354f,0.25882354f, 1.0039216f);
						} else {
							gridElements[ j,i ].border.Colour = new Color(0.17254902f,0.17254902f,0.17254902f, 1.0039216f);
						}
					}
				
				}
				
			}
		}
		

		if (currVipToken <= 0) {
			uiGridProgressBar.Visibility = UIGrid.VisibilityType.Hidden;
		} else {
		
			// Clamped to 5 so the right column's width never goes negative; for example, 2.7 gives
			// star widths of 2.7 and 2.3, filling 54% of the bar.
			float calcVipToken = Mathf.Min(currVipToken, 5);
			uiGridProgressBar.ColumnDefinitions[0].Width  = new UIGridLength(calcVipToken, UIGridUnitType.Star);
			uiGridProgressBar.ColumnDefinitions[1].Width = new UIGridLength(5-calcVipToken, UIGridUnitType.Star);
			uiGridProgressBar.Visibility = UIGrid.VisibilityType.Visible;
			// The column widths are changed in place, so arrange, mesh, measure and render are all
			// invalidated to redraw the bar.
			uiGridProgressBar.InvalidateArrange();
			uiGridProgressBar.InvalidateMesh ();
			uiGridProgressBar.InvalidateMeasure ();
			uiGridProgressBar.InvalidateRender ();
		}
		
		for (int i=0; i<uiImageMedals.Length; i++) {
			if (i < (int)currVipToken) {
				// On the first draw, earned medals play their End range. On later frames, a medal
				// whose red tint is still below 1 was greyed until now, so its highlight switches
				// on at the moment it is earned.
				if (firstUpdate) {
					uiGridMedalsOn[i].gameObject.SetActive(true);
					ZALVATIA.TimelineController timeControl = uiGridMedalsOn[i].gameObject.GetComponent<ZALVATIA.TimelineController>();	
					if (timeControl) {
						timeControl.PlayRange("End");	
					}
				} else if (uiImageMedals[i].TintColour.r < 1.0f) {
					uiGridMedalsOn[i].gameObject.SetActive(true);
				}
				uiImageMedals[i].TintColour = new Color (1.0f,1.0f,1.0f, 1.0f);
				uiTextMedals[i].FontColour = new Color (1.0f, 1.0f,1.0f,1.0f);
			} else {
				uiImageMedals[i].TintColour = new Color (0.5f,0.5f,0.5f, 0.5f);
				uiTextMedals[i].FontColour = new Color (0.5f, 0.5f,0.5f,1.0f);
			}
		}
		
	}
	
	void UpdateSparks( bool on )
	{
		// Update 
		if (timelineSparks != null) {
			Vector3 pos = uiGridProgressBar.gameObject.transform.position;
			// The bar spans five levels with its centre at 2.5, so the offset is
			// width*(shownLevel-2.5)/5; a shownLevel of 5 puts the sparks at the right end and 0
			// at the left.
			pos.x += (uiGridProgressBar.FinalRect.width * (shownLevel-2.5f))/5.0f;
			timelineSparks.transform.position = pos;
			
			// Only a change of state starts or stops the effect and posts its sound events, so
			// per-frame calls post each event once per change.
			if (on) {
				if (!sparksOn) {
					sparksOn = true;
					timelineSparks.gameObject.SetActive(true);
					timelineSparks.PlayRange ("Loop");
					Fabric.EventManager.Instance.PostEvent("Hud/Level_Up");
					Fabric.EventManager.Instance.PostEvent("Hud/VIP_Bar");
				}
			} else{
				if (sparksOn) {
					sparksOn = false;
					timelineSparks.PlayRange ("End");
					Fabric.EventManager.Instance.PostEvent("Hud/VIP_BarRelease");
				}
			} 
		}
	}

	// Static Helpers
	
	public static bool isActive()
	{
		ModalVIPDialog modalVip = FindDialogObject("UIVIP");
		if (modalVip != null && modalVip.gameObject.activeInHierarchy) {
			return true;	
		}
		return false;
	}
	
    public static ModalVIPDialog Invoke( bool showChanges = false )
    {
        ModalVIPDialog modalVIPDialog = FindDialogObject( "UIVIP" ) ;
        // Returns null if the object is missing, already active, or no dialog camera could be set.
        if ( modalVIPDialog != null && !modalVIPDialog.gameObject.activeInHierarchy && modalVIPDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()) ) {
			modalVIPDialog.InvokeDialog( showChanges );
			return modalVIPDialog;
        }
		return null;
    }
    
	public static void SetInitialVIPLevel()
	{
		ModalVIPDialog modalVIPDialog = FindDialogObject( "UIVIP" ) ;
        if ( modalVIPDialog != null && modalVIPDialog.shownLevel == -1) {
			modalVIPDialog.shownLevel = MonoSingletonAuto<MetaVIPManager>.Instance.GetPrevVIPToken();
		}
	}
	
    void DismissDialog()
    {
        ShowDialogAndTopStrip( false );
		
		// Called on every dismissal: from the back button, from the gold button and from the
		// static overload.
		MonoSingletonAuto<MetaVIPManager>.Instance.SetVIPToken();

        MenuController.EnableMapCamera(mapCameraWasEnabled);
		
        ModalTopStripDialog.HideBackButton();
		
		uiDialogRoot.Modal = false;
    }
    
    public static ModalVIPDialog FindDialogObject( string dlgName )
    {
        // FindObjectsOfTypeAll also returns inactive objects, which lets the hidden dialog be
        // found; the first object whose name matches is returned.
        ModalVIPDialog[] dlgs = Resources.FindObjectsOfTypeAll(typeof(ModalVIPDialog)) as ModalVIPDialog[];
        foreach (ModalVIPDialog dlg in dlgs)
            if (dlg.gameObject.name == dlgName)
                return dlg;
        return null;
    }

    /// <summary>
    /// Unlike the instance method, this overload also removes the gold button's handlers.
    /// </summary>
    public static void DismissDialog( string dlgName )
    {
        ModalVIPDialog dlgObject = FindDialogObject( dlgName );
        if ( dlgObject != null ) {
            dlgObject.DismissDialog();
			dlgObject.RemoveButtonHandlers();
		}
    }
    
	
	public void Update()
	{
		
		float currVipToken = MonoSingletonAuto<MetaVIPManager>.Instance.GetCurrVIPToken();
		
		// Fallback when nothing seeded shownLevel: it jumps straight to the current token with the
		// sparks off.
		if (shownLevel < 0) {
			shownLevel = currVipToken;	
			Populate(shownLevel, false);
			UpdateSparks(false);
		} else if (shownLevel < currVipToken) {
			// Rises by half a level per second, so going from 1 to 2 takes two seconds.
			shownLevel += (Time.deltaTime*0.5f);
			// The cap sits 0.001 above the target, so shownLevel ends just past it and the next
			// frame takes the else branch, which stops the sparks.
			shownLevel = Mathf.Min(shownLevel, currVipToken + 0.001f);
			Populate(shownLevel, false);
			UpdateSparks(true);
		} else {
			UpdateSparks(false);
		}
		
	}
	
    
    
	/// <summary>
	/// Back button handler; it dismisses the dialog without removing the button handlers.
	/// </summary>
	void OnClickClose( UIControl uiControl )
	{
		DismissDialog();	
	}
	
	/// <summary>
	/// Map camera state captured in InvokeDialog and restored by DismissDialog.
	/// </summary>
	bool mapCameraWasEnabled = false;
	
	#endregion
}
