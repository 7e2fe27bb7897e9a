/*
 * Runs a swipeable card collection screen made of ten pages laid side by side, one for each
 * ActiveTab value. Each page lists every known card in its group, showing owned cards and a
 * mystery placeholder for the rest. The card list is held in a static field that must be set
 * before the mode begins. Begin calls InitMenuScene, whose Populate turns that list and the card
 * definitions into sorted per-page lists and collected counts and hands them to the pages. Each
 * frame, Update works out the visible page from the scroll position, moves focus between pages,
 * keeps the tab strip following the highlighted button and lets the focused page build its card
 * views.
 */
using System.Collections.Generic;

using System.Linq;

using UnityEngine;
using System;

public sealed class MenuMode_CardCollection : MenuMode
{
	/// <summary>
	/// Update and OnClickTab treat each member's integer value as its page position: page n sits at
	/// n times the scroll viewer width. Reordering members therefore changes which page a tab
	/// scrolls to and which page Update looks up.
	/// </summary>
	public enum ActiveTab
	{
		Loot_Guns,
		Loot_Explosives,
		Associates,
		Blueprints,
		Loot_Blades,
		Loot_Gold,
		Loot_Valuables,
		Loot_Vehicles,
		Loot_Zodiac,
		Loot_LuckyCharms,
	}

	public static readonly string modeScene = "MenuScene_CardCollection";

	/// <summary>
	/// Shared by every instance. SetCards stores the caller's list reference itself, so Populate
	/// reads whatever that list holds when the mode begins.
	/// </summary>
	static List<MetaCard> cardsList = new List<MetaCard>();
	/// <summary>
	/// True only when the list came from the profile. Begin and End use it to choose the grid's
	/// bottom margin and whether the bottom strip dialog is disabled and later re-enabled.
	/// </summary>
	static bool viewingPlayerCards = false;

	/// <summary>
	/// Must be called before Begin, because Populate reads the static list during Begin.
	/// </summary>
	public static void SetCards(List<MetaCard> cardsList)
	{
		MenuMode_CardCollection.cardsList = cardsList;
		MenuMode_CardCollection.viewingPlayerCards = false;
	}

	/// <summary>
	/// Takes the profile's cards at call time; in this case the bottom strip dialog stays enabled.
	/// </summary>
	public static void SetCardsFromProfile()
	{
		MenuMode_CardCollection.cardsList = MonoSingletonAuto<ProfileManager>.Instance.GetCards ();
		MenuMode_CardCollection.viewingPlayerCards = true;
	}

	#region View objects
	UIGrid						uiGridMainRoot;
	UIScrollViewer				uiScrollViewerButtons;
	UIStackPanel				uiStackPanelButtons;
	UIScrollViewer				uiScrollViewer;
	UITextBlock					uiTextBlockOverall;

	XUITabBar					uiTabBar					=	new XUITabBar();
	XUIProgressBar				progressBarOverall			=	new XUIProgressBar();

	PageCollectionLoot			pageLootBlades				=	new PageCollectionLoot();
	PageCollectionLoot			pageLootExplosives			=	new PageCollectionLoot();
	PageCollectionLoot			pageLootGold				=	new PageCollectionLoot();
	PageCollectionLoot			pageLootGuns				=	new PageCollectionLoot();
	PageCollectionLoot			pageLootLuckyCharms			=	new PageCollectionLoot();
	PageCollectionLoot			pageLootValuables			=	new PageCollectionLoot();
	PageCollectionLoot			pageLootVehicles			=	new PageCollectionLoot();
	PageCollectionLoot			pageLootZodiac				=	new PageCollectionLoot();
	PageCollectionAssociates	pageAssociates				=	new PageCollectionAssociates();
	PageCollectionBlueprints	pageBlueprints				=	new PageCollectionBlueprints();

	/// <summary>
	/// The page that last received focus in Update. Comparing it with the page derived from the
	/// scroll position limits the swipe sound to real page changes.
	/// </summary>
	ActiveTab					activeTab 					=	ActiveTab.Loot_Guns;
	PageBase					activePage					=	null;
	/// <summary>
	/// Awake fills this with all ten tabs. Update clamps the page number to Count - 1, which keeps
	/// it a valid ActiveTab key.
	/// </summary>
	Dictionary<ActiveTab, PageBase>
								pageTable					=	new Dictionary<ActiveTab, PageBase>();

	/// <summary>
	/// Number of distinct owned cards per group, filled by Populate and summed for overall
	/// progress.
	/// </summary>
	int							collectedCount_LootBlades		=	0;
	int							collectedCount_LootExplosives	=	0;
	int							collectedCount_LootGold			=	0;
	int							collectedCount_LootGuns			=	0;
	int							collectedCount_LootLuckyCharms	=	0;
	int							collectedCount_LootValuables	=	0;
	int							collectedCount_LootVehicles		=	0;
	int							collectedCount_LootZodiac		=	0;
	int							collectedCount_Associates		=	0;
	int							collectedCount_Blueprints		=	0;

	/// <summary>
	/// One entry per friendly ID base, with the highest rarity first. The loot groups use
	/// CardDataV2, which carries a display ID string; Associates and Blueprints use CardData, which
	/// carries an external ID.
	/// </summary>
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootBlades		=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootExplosives	=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootGold			=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootGuns			=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootLuckyCharms	=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootValuables	=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootVehicles		=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardDataV2>
								sortedCardList_LootZodiac		=	new List<CardDataV2>();
	List<MenuMode_CardCollection.CardData>
								sortedCardList_Associates		=	new List<CardData>();
	List<MenuMode_CardCollection.CardData>
								sortedCardList_Blueprints		=	new List<CardData>();

	readonly Color				colourProgressComplete			=	new Color32(0, 140, 56, 255);
	readonly Color				colourProgressIncomplete		=	new Color32(211, 20, 51, 255);

	/// <summary>
	/// Set by Populate when it shows the wait dialog. Update clears it and dismisses the dialog
	/// once the card material manager reports no assets loading.
	/// </summary>
	bool						waitingForCardImages			=	false;

	#endregion // View objects

	//
	// Base Class: MenuMode overrides
	//
	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		// Elements are found by name once per Awake. Update null-checks only uiScrollViewer; Begin
		// and Populate dereference the others directly.
		GameObject sceneRoot = MenuController.GetSceneRootNode(modeScene);
		uiGridMainRoot 			= Helper.FindInChildren<UIGrid>(sceneRoot, "Grid: Main Root");
		uiScrollViewerButtons	= Helper.FindInChildren<UIScrollViewer>(sceneRoot, "ScrollViewer: Tab Buttons");
		uiStackPanelButtons		= Helper.FindInChildren<UIStackPanel>(uiScrollViewerButtons, "StackPanel");
		uiScrollViewer			= Helper.FindInChildren<UIScrollViewer>(sceneRoot, "ScrollViewer: Tab Content");
		uiTextBlockOverall		= Helper.FindInChildren<UITextBlock>(sceneRoot, "TextBlock: Overall");

		// Overall progress is a 0 to 1 fraction, later set by Populate as collected over total.
		progressBarOverall.Bind(Helper.FindInChildren<UIElement>(sceneRoot, "Progress: Overall"));
		progressBarOverall.SetRange(0f, 1f);
		progressBarOverall.SetValues(0f, 1f);

		// Each button's ID is its tab's integer, which OnClickTab multiplies by the viewer width
		// to get a scroll target.
		uiTabBar.SetEventHandler(OnClickTab);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Guns"), 		(int) ActiveTab.Loot_Guns);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Explosives"), 	(int) ActiveTab.Loot_Explosives);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Associates"), 		(int) ActiveTab.Associates);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Blueprints"), 		(int) ActiveTab.Blueprints);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Blades"), 		(int) ActiveTab.Loot_Blades);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Gold"), 			(int) ActiveTab.Loot_Gold);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Valuables"), 	(int) ActiveTab.Loot_Valuables);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Vehicles"), 		(int) ActiveTab.Loot_Vehicles);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_Zodiac"), 		(int) ActiveTab.Loot_Zodiac);
		uiTabBar.AddTabButton(Helper.FindInChildren<UIButton>(sceneRoot, "Button: Loot_LuckyCharms"), 	(int) ActiveTab.Loot_LuckyCharms);

		// Each page stores its tab integer as pageIndex. InformActivePage compares it with the
		// focused page number to decide whether to start loading cards or to hide them.
		pageLootBlades.Bind		(	(int) ActiveTab.Loot_Blades, 		this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Blades")		);
		pageLootGuns.Bind		(	(int) ActiveTab.Loot_Guns, 			this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Guns")			);
		pageLootExplosives.Bind	(	(int) ActiveTab.Loot_Explosives, 	this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Explosives")	);
		pageLootGold.Bind		(	(int) ActiveTab.Loot_Gold, 			this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Gold")			);
		pageLootValuables.Bind	(	(int) ActiveTab.Loot_Valuables, 	this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Valuables")		);
		pageLootVehicles.Bind	(	(int) ActiveTab.Loot_Vehicles, 		this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Vehicles")		);
		pageLootZodiac.Bind		(	(int) ActiveTab.Loot_Zodiac, 		this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_Zodiac")		);
		pageLootLuckyCharms.Bind(	(int) ActiveTab.Loot_LuckyCharms, 	this, Helper.FindInChildren	(sceneRoot, "Grid: Loot_LuckyCharms")	);
		pageAssociates.Bind		(	(int) ActiveTab.Associates, 		this, Helper.FindInChildren	(sceneRoot, "Grid: Associates")			);
		pageBlueprints.Bind		(	(int) ActiveTab.Blueprints, 		this, Helper.FindInChildren	(sceneRoot, "Grid: Blueprints")			);

		pageTable.Add(ActiveTab.Loot_Blades, 		pageLootBlades);
		pageTable.Add(ActiveTab.Loot_Explosives, 	pageLootExplosives);
		pageTable.Add(ActiveTab.Loot_Gold, 			pageLootGold);
		pageTable.Add(ActiveTab.Loot_Guns, 			pageLootGuns);
		pageTable.Add(ActiveTab.Loot_Valuables, 	pageLootValuables);
		pageTable.Add(ActiveTab.Loot_Vehicles, 		pageLootVehicles);
		pageTable.Add(ActiveTab.Loot_Zodiac, 		pageLootZodiac);
		pageTable.Add(ActiveTab.Loot_LuckyCharms, 	pageLootLuckyCharms);
		pageTable.Add(ActiveTab.Associates, 		pageAssociates);
		pageTable.Add(ActiveTab.Blueprints, 		pageBlueprints);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		RegisterEventListeners();

		// InitMenuScene runs Populate, so the static card list must already be set at this point.
		InitMenuScene(menuController);
		AddButtonHandlers();

		ModalTopStripDialog.ShowBackButton(null);
		// The profile view reserves a 154-unit bottom margin under the main grid. Otherwise the
		// bottom strip is disabled here and re-enabled in End.
		if (viewingPlayerCards)
		{
			uiGridMainRoot.Margin.bottom = 154;
		}
		else
		{
			uiGridMainRoot.Margin.bottom = 0;
			ModalBottomStripDialog.Disable();
		}

		MenuController.EnableSkyboxCamera(true);

		MenuController.ForceUIRootUpdate(modeScene);

		// The root is updated, render transforms under the content viewer are invalidated, and the
		// root is updated again. This relays out the content before the first frame.
		uiScrollViewer.InvalidateRecursive(UIElement.InvalidateFlags.RenderTransform, false);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	//
	// Update
	//
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		progressBarOverall.Update();

		// Polled every frame, so the wait dialog from Populate closes as soon as asset loading
		// stops.
		if (waitingForCardImages && !MonoSingletonAuto<CardMaterialManager>.Instance.AreAssetsLoading())
		{
			waitingForCardImages = false;
			UIHelper.DismissServerWaitDialog();
		}

		if (uiScrollViewer != null)
		{
			// Get active page from scroll position
			int targetPageNum;
			int pageNum;

			// highlight the tab at the target scroll position
			targetPageNum = Mathf.RoundToInt(uiScrollViewer.GetTargetPosition().x / uiScrollViewer.RenderSize.width);
			// The target position drives the highlight, so the tab moves as soon as a swipe or
			// click sets a destination. For example, target x 1620 with width 600 gives 2.7, which
			// rounds to 3 (Associates). Clamping keeps overscroll past either end in the range 0
			// to 9.
			targetPageNum = Mathf.Clamp(targetPageNum, 0, pageTable.Count - 1);
			uiTabBar.HighlightTab(targetPageNum);


			// update the page at the current scroll position
			pageNum = Mathf.RoundToInt(uiScrollViewer.ScrollPosition.x / uiScrollViewer.RenderSize.width);
			// The current position, not the target, decides focus. Focus therefore changes only
			// when the content has actually scrolled more than halfway to a neighbouring page.
			pageNum = Mathf.Clamp(pageNum, 0, pageTable.Count - 1);

			PageBase newPage;
			// After the clamp, every value from 0 to 9 has an entry, so the lookup finds a page.
			if (pageTable.TryGetValue((ActiveTab) pageNum, out newPage))
			{
				// Focus work happens only on a page switch. The old page loses focus, the new one
				// gains it, and every page is told the new index so each can start or stop loading
				// its cards.
				if (newPage != activePage)
				{
					if (activePage != null)
					{
						activePage.OnLoseFocus();
					}

					if (newPage != null)
					{
						newPage.OnGainFocus();
					}

					foreach (var kvp in pageTable)
					{
						kvp.Value.InformActivePage(pageNum);
					}

					// activeTab still holds the previous page here. Because Populate reset it to
					// Loot_Guns, the first settle on page 0 posts no sound.
					if (((int) activeTab) != pageNum)
					{
						Fabric.EventManager.Instance.PostEvent("Hud/Swipe");
					}
					
					activePage = newPage;
					activeTab = (ActiveTab) pageNum;

					// Scroll the tab buttons if necessary
					var btn = uiTabBar.GetTabButtonUI(targetPageNum);
					// Uses the target page's button, so the tab strip follows the highlight rather
					// than the focused page.
					if (btn != null)
					{
						Rect r = btn.FinalRect;
						float panelWidth = uiStackPanelButtons.FinalRect.width;
						float viewportWidth = uiScrollViewerButtons.FinalRect.width;

						// Strip scrolling applies only when the buttons are wider than their
						// viewport.
						if (viewportWidth < panelWidth)
						{
							float scrollX = uiScrollViewerButtons.ScrollPosition.x;
							float minViewportX = scrollX;
							float maxViewportX = scrollX + viewportWidth;

							if (r.xMin < minViewportX)
							{
								// scroll left
								float targetScrollX1 = r.xMin - (r.width * 0.5f);
								// Scrolls so the button starts half a button width inside the left
								// edge, never below 0. For example, xMin 300 and width 120 give a
								// scroll of 240.
								float targetScrollX2 = Mathf.Max(0, targetScrollX1);
								uiScrollViewerButtons.SetTargetPosition(new Vector3(targetScrollX2, 0, 0), false);
							}
							else if (r.xMax > maxViewportX)
							{
								// scroll right
								float targetScrollX1 = r.xMax + (r.width * 0.5f) - viewportWidth;
								// Mirrors the left case: the button's right edge ends half a width
								// inside the right edge, capped at the largest valid scroll. For
								// example, xMax 900, width 120 and viewport 500 give 900 + 60 -
								// 500 = 460.
								float targetScrollX2 = Mathf.Min(panelWidth - viewportWidth, targetScrollX1);
								uiScrollViewerButtons.SetTargetPosition(new Vector3(targetScrollX2, 0, 0), false);
							}
						}
					}
				}

				// The focused page updates every frame, not only when focus changes.
				activePage.Update();
			}

			// Let the other pages update themselves
			foreach (var kvp in pageTable)
			{
				// Collection pages do no work here while InformActivePage has left their
				// loadCardImage at -1.
				if (kvp.Value != activePage)
				{
					kvp.Value.UpdateOffScreen();
				}
			}
		}
	}

	public override void End(MenuController menuController, int nextMode)
	{
		// Each page destroys its card views and drops its lists here, so the next Begin must
		// repopulate, which InitMenuScene does.
		foreach (var kvp in pageTable)
		{
			kvp.Value.CleanUp();
		}

		ModalTopStripDialog.HideBackButton();
		// Re-enables the bottom strip only in the case where Begin disabled it.
		if (!viewingPlayerCards)
		{
			ModalBottomStripDialog.Enable();
		}

		RemoveButtonHandlers();
		RemoveEventListeners();
	}

	public override void Shutdown(MenuController menuController)
	{
		// Every page is shut down before the base class shuts down.
		foreach (var kvp in pageTable)
		{
			kvp.Value.Shutdown();
		}
		base.Shutdown(menuController);
	}

	//
	// Local stuff
	//
	public void SetDefaultTab(ActiveTab tab)
	{
		activeTab = tab;
	}

	void AddButtonHandlers()
	{
	}

	void RemoveButtonHandlers()
	{
	}

	void	OnClickTab(int tabID)
	{
		// Targets page tabID. For example, tab 3 with width 600 scrolls to x 1800; Update then
		// moves focus once the position passes halfway.
		Vector2 targetScrollPosition = new Vector3(tabID*uiScrollViewer.RenderSize.width, 0.0f);
		uiScrollViewer.SetTargetPosition(targetScrollPosition, false);
	}


	//
	//
	//
	public void	PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}

	//
	// Init / Populate the menu screen
	//

	void InitMenuScene(MenuController menuController)
	{
		// All cameras are turned off first, so only this scene's overlay camera renders.
		MenuController.DisableAllCameras();

		Camera overlayCamera = MenuController.GetSceneCamera(MenuMode_CardCollection.modeScene);
		overlayCamera.GetComponent<Camera>().enabled = true;
		MenuController.SetUIRootCamera(MenuMode_CardCollection.modeScene);

		// Populate fills the pages, then one Update pass sets the highlight and focus before the
		// first frame.
		Populate();
		Update();
	}

	/// <summary>
	/// Entry for Associates and Blueprints pages. externalID is -1 when no copy is owned; the
	/// collected count and UpdateCardImages both use that to mark the card as unowned.
	/// </summary>
	private sealed class CardData
	{
		public int 		externalID;
		public CardRarity	rarity;
		public int		count;
	}

	/// <summary>
	/// Entry for loot pages. friendlyID is empty when the card is unowned; count is never set here,
	/// so no count text appears for these cards.
	/// </summary>
	private sealed class CardDataV2
	{
		public string 		friendlyID;
		public CardRarity	rarity;
		public int			count;
	}

	void Populate()
	{
		// Matches the scroll reset below, so page 0 is treated as the starting page.
		activeTab = ActiveTab.Loot_Guns;
		activePage = null;

		Dictionary<string, int> ownedFIDwLtoFinalLevel;
		// The owned-level table is built once and shared by all eight ability groups.
		BuildOwnedAbilityCardLevels(
			out ownedFIDwLtoFinalLevel
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Blades",
			ref sortedCardList_LootBlades,
			ref collectedCount_LootBlades
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Explosives",
			ref sortedCardList_LootExplosives,
			ref collectedCount_LootExplosives
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Gold",
			ref sortedCardList_LootGold,
			ref collectedCount_LootGold
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Guns",
			ref sortedCardList_LootGuns,
			ref collectedCount_LootGuns
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Lucky Charms",
			ref sortedCardList_LootLuckyCharms,
			ref collectedCount_LootLuckyCharms
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Valuables",
			ref sortedCardList_LootValuables,
			ref collectedCount_LootValuables
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Vehicles",
			ref sortedCardList_LootVehicles,
			ref collectedCount_LootVehicles
		);

		BuildSortedCardList_Ability(
			ownedFIDwLtoFinalLevel,
			"Zodiac",
			ref sortedCardList_LootZodiac,
			ref collectedCount_LootZodiac
		);

		BuildSortedCardList_Access(
			ref sortedCardList_Associates,
			ref collectedCount_Associates
		);

		BuildSortedCardList_Property(
			ref sortedCardList_Blueprints,
			ref collectedCount_Blueprints
		);

		int overallCollectedCount =
			collectedCount_LootBlades +
			collectedCount_LootExplosives +
			collectedCount_LootGold +
			collectedCount_LootGuns +
			collectedCount_LootLuckyCharms +
			collectedCount_LootValuables +
			collectedCount_LootVehicles +
			collectedCount_LootZodiac +
			collectedCount_Associates +
			collectedCount_Blueprints;

		// The total is the number of entries across all groups, owned or not.
		int overallTotalCount =
			sortedCardList_LootBlades.Count +
			sortedCardList_LootExplosives.Count +
			sortedCardList_LootGold.Count +
			sortedCardList_LootGuns.Count +
			sortedCardList_LootLuckyCharms.Count +
			sortedCardList_LootValuables.Count +
			sortedCardList_LootVehicles.Count +
			sortedCardList_LootZodiac.Count +
			sortedCardList_Associates.Count +
			sortedCardList_Blueprints.Count;

		// For example, 45 of 60 gives 0.75 and 75 percent. The equality test forces exactly 100
		// when everything is collected, so float rounding cannot floor it to 99.
		float overallProgress	= ((float) overallCollectedCount) / ((float) overallTotalCount);
		int overallPercent		= overallCollectedCount == overallTotalCount ? 100 : Mathf.FloorToInt(overallProgress * 100f);
		uiTextBlockOverall.Text	= TextManager.Msg("COLLECTION_OverallProgress").Replace("<VALUE>", overallPercent.ToString());
		progressBarOverall.SetValue(overallProgress);

		progressBarOverall.SetValueBarColour(
	
			overallCollectedCount == overallTotalCount
				? colourProgressComplete
				: colourProgressIncomplete
		);

		// Each page keeps a reference to its list and collected count and builds card views from
		// them later.
		pageLootBlades.Populate		(	"COLLECTION_Progress_Blades", 		this.sortedCardList_LootBlades, 		this.collectedCount_LootBlades		);
		pageLootExplosives.Populate	(	"COLLECTION_Progress_Explosives", 	this.sortedCardList_LootExplosives, 	this.collectedCount_LootExplosives	);
		pageLootGold.Populate		(	"COLLECTION_Progress_Gold", 		this.sortedCardList_LootGold, 			this.collectedCount_LootGold		);
		pageLootGuns.Populate		(	"COLLECTION_Progress_Guns", 		this.sortedCardList_LootGuns, 			this.collectedCount_LootGuns		);
		pageLootLuckyCharms.Populate(	"COLLECTION_Progress_LuckyCharms", 	this.sortedCardList_LootLuckyCharms, 	this.collectedCount_LootLuckyCharms	);
		pageLootValuables.Populate	(	"COLLECTION_Progress_Valuables", 	this.sortedCardList_LootValuables, 		this.collectedCount_LootValuables	);
		pageLootVehicles.Populate	(	"COLLECTION_Progress_Vehicles", 	this.sortedCardList_LootVehicles, 		this.collectedCount_LootVehicles	);
		pageLootZodiac.Populate		(	"COLLECTION_Progress_Zodiac", 		this.sortedCardList_LootZodiac, 		this.collectedCount_LootZodiac		);
		pageAssociates.Populate		(									this.sortedCardList_Associates, 		this.collectedCount_Associates		);
		pageBlueprints.Populate		(									this.sortedCardList_Blueprints, 		this.collectedCount_Blueprints		);

		// Reset the scrolling
		uiScrollViewer.SetFocusPosition(Vector3.zero);
		// Content, focus and target are all put back at page 0, so Update starts on Loot_Guns.
		uiScrollViewer.SetTargetPosition(Vector3.zero, false);
		uiScrollViewer.ScrollPosition = Vector2.zero;
		uiTabBar.HighlightTab((int) activeTab);

		// The dialog stays up until Update sees that card asset loading has finished.
		waitingForCardImages = true;
		UIHelper.ShowServerWaitDialog();
	}

	/// <summary>
	/// For each owned ability card, adds the level taken from its definition's friendly ID to the
	/// card's value, and keeps the largest sum per ID base. For example, owned cards defined as
	/// abc_2 with value 1 and abc_3 with value 0 give abc mapped to 3.
	/// </summary>
	void BuildOwnedAbilityCardLevels(
		out Dictionary<string, int> ownedFIDwLtoFinalLevel
	)
	{
		ownedFIDwLtoFinalLevel = new Dictionary<string, int>();

		Type typeofAbilityCard = typeof(AbilityCard);

		foreach (MetaCard metaCard in cardsList)
		{
			// Non-ability cards, and cards whose external ID has no definition, are skipped.
			if (metaCard.CardType() != typeofAbilityCard)
			{
				continue;
			}

			CardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(metaCard.externalID);

			if (cardDef == null) {
				continue;
			}

			// friendly IDs are of the form <id>_<level>
			string[] spl = cardDef.friendlyID.Split('_');

			// An ID without an underscore has no level part and is skipped.
			if (spl.Length < 2) {
				continue;
			}

			string fid = spl[0];
			// Only the first two segments are read; any text after a second underscore is ignored.
			int FIDLevel = int.Parse(spl[1]);
			int LPlusLPrime = FIDLevel + metaCard.GetValue();

			int otherLplusLPrime;
			if (
				ownedFIDwLtoFinalLevel.TryGetValue
					(fid, out otherLplusLPrime)
			)
			{
				// A later card for the same base replaces the stored level only if its level is
				// higher.
				if (LPlusLPrime > otherLplusLPrime)
				{
					ownedFIDwLtoFinalLevel[fid] = LPlusLPrime;
				}
			}
			else
			{
				ownedFIDwLtoFinalLevel[fid] = LPlusLPrime;
			}
		}
	}

	/// <summary>
	/// Makes one entry per ID base among ability definitions in uiGroup, leaving out filtered IDs.
	/// Owned bases get a display ID built from the owned table; unowned bases get an empty ID.
	/// countCollected counts entries with a non-empty ID.
	/// </summary>
	void BuildSortedCardList_Ability(
		Dictionary<string, int> ownedFIDwLtoFinalLevel,
		string uiGroup,
		ref List<CardDataV2> sortedCardList,
		ref int countCollected
	)
	{
		Type cardDefTypeFilter = typeof(AbilityCardDefinition);

		sortedCardList.Clear();
		countCollected = 0;

		var cardDefInstances =
			MonoSingletonAuto<CardDefinitionManager>.Instance
				.CardDefinitions(cardDefTypeFilter);

		Dictionary<string, CardDataV2> allCards =
			new Dictionary<string, CardDataV2>(
				cardDefInstances.Count()
			);

		foreach (CardDefinition cardDef in cardDefInstances)
		{
			// Definitions that are not ability definitions are skipped.
			AbilityCardDefinition abilityCardDef = cardDef as AbilityCardDefinition;
			if (abilityCardDef == null)
			{
				continue;
			}

			// IDs listed in the collection filter never appear, owned or not.
			if (MetaConstsManager.metaConsts.cardCollectionFilterOut.Contains (abilityCardDef.friendlyID)) {
				continue;
			}

			if (abilityCardDef.uiGroup != uiGroup)
			{
				continue;
			}

			string[] spl = abilityCardDef.friendlyID.Split('_');

			// Definitions of the same base at different levels share one entry.
			string fid = spl[0];

			int finalLevel;
			// An owned base's entry is rewritten for each of its definitions, so its rarity comes
			// from the last such definition enumerated.
			if (
				ownedFIDwLtoFinalLevel.TryGetValue
					(fid, out finalLevel)
			)
			{
				// ok, card is owned

				var cardData = new CardDataV2();
				cardData.rarity = (CardRarity) EnumHelper.EnumIntValue
					(typeof(CardRarity), abilityCardDef.rarity);

				// levels above 5 are shown as level 5 plus the extra levels
				if (finalLevel > 5)
				{
					// For example, final level 7 gives abc_5:2, and final level 3 gives abc_3.
					cardData.friendlyID =
						fid + "_5" +
						":" + (finalLevel - 5);
				}
				else
				{
					cardData.friendlyID = fid + "_" + finalLevel;
				}

				allCards[fid] = cardData;
			}
			else if (!allCards.ContainsKey(fid))
			{
				// card is not owned
				// but we know that it exists
				var cardData = new CardDataV2();
				cardData.rarity = (CardRarity) EnumHelper.EnumIntValue
					(typeof(CardRarity), abilityCardDef.rarity);
				cardData.friendlyID = "";
				allCards.Add(fid, cardData);
			}
		}

		sortedCardList = new List<CardDataV2>(allCards.Count);

		foreach (var kvp in allCards)
		{
			sortedCardList.Add(kvp.Value);
			if (kvp.Value.friendlyID.Length > 0)
				countCollected++;
		}

		// Orders by rarity, highest first. List.Sort is not stable, so the order among equal
		// rarities can vary.
		sortedCardList.Sort(
			(x, y) => y.rarity.CompareTo(x.rarity)
		);
	}

	void BuildSortedCardList_Access(
		ref List<CardData> sortedCardList, ref int countCollected
	)
	{
		BuildSortedCardList(typeof(AccessCardDefinition), cardsList, true, ref sortedCardList, ref countCollected);
	}

	void BuildSortedCardList_Property(
		ref List<CardData> sortedCardList, ref int countCollected
	)
	{
		BuildSortedCardList(typeof(PropertyCardDefinition), cardsList, false, ref sortedCardList, ref countCollected);
	}

	/// <summary>
	/// Counts owned copies per external ID for the card type matching the definition type. It then
	/// makes one entry per friendly ID base among those definitions, adding up the counts of owned
	/// definitions that share a base.
	/// </summary>
	void BuildSortedCardList(Type cardDefTypeFilter, List<MetaCard> cardsList, bool includeQuantity,
							ref List<CardData> sortedCardList, ref int countCollected)
	{
		Type cardTypeFilter = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTypeFromDefinitionType(cardDefTypeFilter);

		sortedCardList.Clear();
		countCollected = 0;

		// Gather collected cards
		var collectedCardsMap = new Dictionary<int, int>();
		foreach (var card in cardsList)
		{
			if (card.CardType() == cardTypeFilter)
			{
				// Access cards count by their value; cards of other types count as one copy each.
				// Repeats of an external ID add together.
				int cardCount = (card.CardType() == typeof(AccessCard)) ? card.GetValue() : 1;
				int existingCount;
				if (collectedCardsMap.TryGetValue(card.externalID, out existingCount))
				{
					existingCount += cardCount;
				}
				else
				{
					existingCount = cardCount;
				}
				collectedCardsMap[card.externalID] = existingCount;
			}
		}

		// Build list of all cards
		var definitions = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitions(cardDefTypeFilter);
		var allCardsMap = new Dictionary<string, CardData>(definitions.Count());
		foreach (var cardDef in definitions)
		{
			// IDs listed in the collection filter are left out entirely.
			if (MetaConstsManager.metaConsts.cardCollectionFilterOut.Contains (cardDef.friendlyID)) {
				continue;
			}

			string[] spl = cardDef.friendlyID.Split('_');
			string friendlyID = spl [0];

			int collectedCount;
			if (collectedCardsMap.TryGetValue(cardDef.externalID, out collectedCount))
			{
				CardData cardData;
				// When several owned definitions share a base, their counts add and the entry
				// takes the latest definition's external ID, which chooses the image shown.
				if (allCardsMap.TryGetValue(friendlyID, out cardData))
				{
					cardData.count += collectedCount;
					cardData.externalID = cardDef.externalID;	// Replace external ID for UI rendering
				}
				else
				{
					cardData = new CardData();
					cardData.count = collectedCount;
					cardData.externalID = cardDef.externalID;
					cardData.rarity = (CardRarity) EnumHelper.EnumIntValue(typeof(CardRarity), cardDef.rarity);
				}

				// When quantity is not wanted, every owned entry counts as one, so no count text
				// appears.
				if (includeQuantity == false)
				{
					cardData.count = 1;
				}

				allCardsMap[friendlyID] = cardData;
			}
			else
			{
				// An unowned placeholder is added only when the base has no entry, so it never
				// hides an owned one. An owned definition met later adds to the placeholder and
				// gives it an external ID.
				if (!allCardsMap.ContainsKey(friendlyID))
				{
					CardData cardData = new CardData();
					cardData.count = 0;
					// -1 marks the entry as unowned for the collected count and for
					// UpdateCardImages.
					cardData.externalID = -1;
					cardData.rarity = (CardRarity) EnumHelper.EnumIntValue(typeof(CardRarity), cardDef.rarity);
					allCardsMap[friendlyID] = cardData;
				}
			}
		}

		// Sort list
		sortedCardList = new List<CardData>(allCardsMap.Count);
		foreach (var kvp in allCardsMap)
		{
			sortedCardList.Add(kvp.Value);
			// Only entries with an external ID count as collected.
			if (kvp.Value.externalID >= 0)
				countCollected++;
		}
		sortedCardList.Sort(
			(x, y) => y.rarity.CompareTo(x.rarity)
		);
	}

	//
	#region Ugh
	//
	private class PageBase
	{
		/// <summary>
		/// Base for tab pages. It holds the page's tab integer, the owning mode and the root
		/// object; every hook is empty, so subclasses override only what they need.
		/// </summary>
		protected int					pageIndex;
		protected MenuMode_CardCollection			parentObject;
		protected GameObject			goParent;

		public PageBase()
		{

		}

		public virtual void Bind
		(
			int 						pageIndex,
			MenuMode_CardCollection				parentObject,
			GameObject					goParent
		)
		{
			this.pageIndex				= pageIndex;
			this.parentObject			= parentObject;
			this.goParent				= goParent;
		}

		public virtual void Populate()
		{
		}

		public virtual void SetActive(bool active)
		{
			goParent.SetActive(active);
		}

		public virtual void InformActivePage(int activePage)
		{}

		public virtual void OnGainFocus()
		{}

		public virtual void OnLoseFocus()
		{}

		public virtual void Update()
		{}

		public virtual void UpdateOffScreen()
		{}

		public virtual void CleanUp()
		{}

		public virtual void Shutdown()
		{}
	}

	/// <summary>
	/// Shows one group's progress header and a grid of cards, five per row. The card views are
	/// created one per frame while the page has focus.
	/// </summary>
	private class PageCollection : PageBase
	{
		private UIImage					uiImageProgress;
		private UITextBlock				uiTextBlockProgress;
		private UITextBlock				uiTextBlockCollection;
		private UITextBlock				uiTextBlockComplete;
		private UIBorder				uiBorderComplete;
		private UIScrollViewer			uiScrollViewer;
		private UIGrid					uiGridCards;

		List<CardData>					sortedCardDataList					=	null;
		List<MenuMode_CardCollection.CardDataV2>
										sortedCardDataV2List				=	null;

		private List<XUICard>			cardList							=	new List<XUICard>();

		/// <summary>
		/// Index of the next card to create or load; -1 means idle. InformActivePage sets it to 0
		/// on focus and to -1 off focus, and UpdateCardImages advances it.
		/// </summary>
		private int loadCardImage = -1;

		/// <summary>
		/// Each grid row is 120 units high and holds cards 108 units square.
		/// </summary>
		readonly int					rowHeight							=	120;
		readonly int					cardSize							=	108;

		readonly Color					colourComplete_Heading				=	new Color32(255, 255, 255, 255);
		readonly Color					colourComplete_Body					=	new Color32(255, 255, 255, 255);
		readonly Color					colourComplete_Border				=	new Color32(0, 140, 56, 255);
		readonly Color					colourIncomplete_Heading			=	new Color32(66, 6, 16, 255);
		readonly Color					colourIncomplete_Body				=	new Color32(66, 6, 16, 255);
		readonly Color					colourIncomplete_Border				=	new Color32(211, 20, 51, 255);

		public PageCollection()
		{

		}

		public override void Bind
		(
			int 						pageIndex,
			MenuMode_CardCollection				parentObject,
			GameObject					goParent
		)
		{
			base.Bind(pageIndex, parentObject, goParent);

			uiImageProgress			= Helper.FindInChildren<UIImage>		(goParent, "Image: Progress");
			uiTextBlockProgress		= Helper.FindInChildren<UITextBlock>	(goParent, "TextBlock: Progress");
			uiTextBlockCollection	= Helper.FindInChildren<UITextBlock>	(goParent, "TextBlock: Collection");
			uiTextBlockComplete		= Helper.FindInChildren<UITextBlock>	(goParent, "TextBlock: Complete");
			uiBorderComplete		= Helper.FindInChildren<UIBorder>		(goParent, "Border:Complete");
			uiScrollViewer			= Helper.FindInChildren<UIScrollViewer>	(goParent, "ScrollViewer");
			uiGridCards				= Helper.FindInChildren<UIGrid>			(goParent, "Grid: Cards");
		}

		public void PopulateGeneric
		(
			string promptMsg,
			int availableCount,
			int collectedCount
		)
		{
			loadCardImage = -1;

			// Fills the prompt's placeholders; for example, 3 collected of 12 gives 3 for VALUE
			// and 12 for MAX.
			uiTextBlockProgress.Text = promptMsg
				.Replace("<VALUE>",	collectedCount.ToString())
				.Replace("<MAX>",	availableCount.ToString())
			;

			// An empty group counts as incomplete, because availableCount must be above zero.
			if (availableCount > 0 && collectedCount == availableCount)
			{
				uiImageProgress.AtlasSprite					= "Tick";
				uiTextBlockComplete.TextManagerMessage		= "COLLECTION_Progress_Complete";
				uiTextBlockCollection.FontColour			= colourComplete_Heading;
				uiTextBlockComplete.FontColour				= colourComplete_Body;
				uiBorderComplete.Colour						= colourComplete_Border;
			}
			else
			{
				uiImageProgress.AtlasSprite					= "Cross";
				uiTextBlockComplete.TextManagerMessage		= "COLLECTION_Progress_Incomplete";
				uiTextBlockCollection.FontColour			= colourIncomplete_Heading;
				uiTextBlockComplete.FontColour				= colourIncomplete_Body;
				uiBorderComplete.Colour						= colourIncomplete_Border;
			}

			cardList.Clear();

			// Rounds the card count up to whole rows of five; for example, 12 cards give 2 + 1 = 3
			// rows.
			int rowCount = (availableCount / 5) + (availableCount % 5 > 0 ? 1 : 0);

			List<UIGridRow> gridRows = new List<UIGridRow>();
			for (int i=0; i < rowCount; i++)
			{
				var gridRow = new UIGridRow();
				gridRow.Height = new UIGridLength(rowHeight);
				gridRows.Add(gridRow);
			}

			// A trailing star row takes up any remaining height below the card rows.
			var lastGridRow = new UIGridRow();
			lastGridRow.Height = new UIGridLength(1, UIGridUnitType.Star);
			gridRows.Add(lastGridRow);

			uiGridCards.RowDefinitions = gridRows;
		}

		public void Populate
		(
			string promptMsg,
			List<CardData> sortedCardList,
			int collectedCount
		)
		{
			base.Populate();
			
			this.sortedCardDataList = sortedCardList;
			// Only one of the two lists is set at a time. UpdateCardImages checks the CardData
			// list first.
			sortedCardDataV2List = null;
			
			this.PopulateGeneric(promptMsg, sortedCardList.Count, collectedCount);
		}

		public void Populate
		(
			string promptMsg,
			List<CardDataV2> sortedCardList,
			int collectedCount
		)
		{
			base.Populate();
			
			sortedCardDataList = null;
			this.sortedCardDataV2List = sortedCardList;
			
			this.PopulateGeneric(promptMsg, sortedCardList.Count, collectedCount);
		}

		public override void InformActivePage(int activePage)
		{
			// Any page other than the focused one hides and cleans up its card views and goes
			// idle. cardList keeps the entries, so on refocus the loader walks the existing
			// entries instead of creating new ones.
			if (Mathf.Abs(pageIndex - activePage) > 0)
			{
				loadCardImage = -1;
				// off screen
				foreach (var card in cardList)
				{
					if (!ReferenceEquals(card, null))
					{
						card.SetVisibility(UIElement.VisibilityType.Hidden);
						card.CleanUp();
					}
				}
			}
			else
			{
				// on screen
				if (loadCardImage == -1)
				{
					loadCardImage = 0;
				}
			}
			
			base.InformActivePage(activePage);
		}

		public override void Update()
		{
			base.Update();

			// Card loading pauses while a modal UI is active.
			if (!UIRoot.IsModalActive())
			{
				UpdateCardImages();
			}
		}

		public override void UpdateOffScreen()
		{
			base.UpdateOffScreen();

			if (!UIRoot.IsModalActive())
			{
				UpdateCardImages();
			}
		}

		/// <summary>
		/// Moves loadCardImage through the list and creates at most one view per call. For an
		/// existing view it waits while the material loads, starts a load if none is loaded, and
		/// moves on only once it is loaded. Null entries are mystery placeholders and are passed
		/// over. Once the index passes the end, the next call sets it back to -1.
		/// </summary>
		private void UpdateCardImages()
		{
			if (sortedCardDataList != null)
			{
				if (loadCardImage >= 0 && loadCardImage < sortedCardDataList.Count)
				{
					while (loadCardImage < sortedCardDataList.Count)
					{
						if (loadCardImage >= cardList.Count)
						{
							CardData cardData = this.sortedCardDataList[loadCardImage];

							// Five cards per row in grid columns 1 to 5; for example, index 7 goes
							// to row 1, column 3.
							int row = loadCardImage/5;
							int col = 1 + (loadCardImage%5);

							if (cardData.externalID >= 0)
							{
								CardDefinition cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(cardData.externalID);

								XUICard card = new XUICard();
								GameObject cardObj = card.CreateAndBind();
								card.Populate(cardDef.friendlyID);

								if (cardData.count > 1)
								{
									// The shown count is capped at 99, so 150 copies display as
									// x99.
									int count = Mathf.Min(99, cardData.count);
									card.ShowCountText(string.Format("x{0}", count));
								}

								card.EnabledPreviewOnClick();

								UIElement element 	= cardObj.GetComponent<UIElement>();
								element.Row			= row;
								element.Column		= col;
								element.Width		= cardSize;
								element.Height		= cardSize;

								uiGridCards.AddChild(element);
								uiScrollViewer.InvalidateArrange();

								// Each entry, real or mystery, adds exactly one item, so cardList
								// indices match the sorted list indices.
								cardList.Add(card);
							}
							else
							{
								AddMysteryCard(row, col);
							}

							// do one per update
							break;
						}
						else
						{
							XUICard card = cardList[loadCardImage];
							if (!ReferenceEquals(card, null))
							{
								if (card.GetIsMaterialLoading())
								{
									break;
								}
								else if (!card.GetIsMaterialLoaded())
								{
									card.LoadMaterial();
									break;
								}
							}

							loadCardImage++;
						}
					}
				}
				else
				{
					loadCardImage = -1;
				}
			}
			else if (sortedCardDataV2List != null)
			{
				if (loadCardImage >= 0 && loadCardImage < sortedCardDataV2List.Count)
				{
					while (loadCardImage < sortedCardDataV2List.Count)
					{
						if (loadCardImage >= cardList.Count)
						{
							var cardData = this.sortedCardDataV2List[loadCardImage];

							int row = loadCardImage/5;
							int col = 1 + (loadCardImage%5);

							// An empty display ID marks an unowned loot card.
							if (cardData.friendlyID.Length > 0) {
								
								XUICard card = new XUICard();
								GameObject cardObj = card.CreateAndBind();
								card.Populate(cardData.friendlyID);

								if (cardData.count > 1)
								{
									int count = Mathf.Min(99, cardData.count);
									card.ShowCountText(string.Format("x{0}", count));
								}

								card.EnabledPreviewOnClick();

								UIElement element 	= cardObj.GetComponent<UIElement>();
								element.Row			= row;
								element.Column		= col;
								element.Width		= cardSize;
								element.Height		= cardSize;

								uiGridCards.AddChild(element);
								uiScrollViewer.InvalidateArrange();

								cardList.Add(card);
							}
							else
							{
								AddMysteryCard(row, col);
							}

							// do one per update
							break;
						}
						else
						{
							XUICard card = cardList[loadCardImage];
							if (!ReferenceEquals(card, null))
							{
								if (card.GetIsMaterialLoading())
								{
									break;
								}
								else if (!card.GetIsMaterialLoaded())
								{
									card.LoadMaterial();
									break;
								}
							}

							loadCardImage++;
						}
					}
				}
				else
				{
					loadCardImage = -1;
				}
			}
		}

		/// <summary>
		/// Places a placeholder in the given cell and adds a null entry to cardList, which the
		/// loader and cleanup pass over.
		/// </summary>
		void AddMysteryCard(
			int gridRow,
			int gridColumn
		)
		{
			GameObject cardContainerObj 	=	UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabMysteryCard) as GameObject;
			UIElement element 				=	cardContainerObj.GetComponent<UIElement>();
			element.Row						=	gridRow;
			element.Column					=	gridColumn;
			element.Width					=	cardSize;
			element.Height					=	cardSize;

			uiGridCards.AddChild(element);
			uiScrollViewer.InvalidateArrange();

			cardList.Add(null);
		}

		/// <summary>
		/// Frees every card view and grid child and drops both lists, so the page stays empty until
		/// the next Populate.
		/// </summary>
		public override void CleanUp()
		{
			base.CleanUp();

			loadCardImage = -1;

			foreach (var card in cardList)
			{
				if (!ReferenceEquals(card, null))
				{
					card.CleanUp();
				}
			}

			// Must follow the per-card CleanUp loop, which needs the entries.
			cardList.Clear();
			sortedCardDataList = null;
			sortedCardDataV2List = null;
			uiGridCards.DestroyChildElements();

			// Reset any scrolling
			uiScrollViewer.ScrollPosition = Vector2.zero;
			uiScrollViewer.SetFocusPosition(Vector3.zero);
		}
	}

	/// <summary>
	/// Loot pages receive a text key for their progress prompt and look up the message before
	/// passing it to the shared Populate.
	/// </summary>
	private sealed class PageCollectionLoot : PageCollection
	{
		public PageCollectionLoot()
		{
		}
		
		public void Populate
		(
			string collectionPrompt,
			List<CardDataV2> sortedCardList,
			int collectedCount
		)
		{
			base.Populate(TextManager.Msg(collectionPrompt), sortedCardList, collectedCount);
		}
	}

	/// <summary>
	/// Uses a fixed prompt key for the Associates page.
	/// </summary>
	private sealed class PageCollectionAssociates : PageCollection
	{
		public PageCollectionAssociates()
		{
		}
		
		public void Populate
		(
			List<CardData> sortedCardList,
			int collectedCount
		)
		{
			base.Populate(TextManager.Msg("COLLECTION_Progress_Associates"), sortedCardList, collectedCount);
		}
	}

	/// <summary>
	/// Uses a fixed prompt key for the Blueprints page.
	/// </summary>
	private sealed class PageCollectionBlueprints : PageCollection
	{
		public PageCollectionBlueprints()
		{
		}
		
		public void Populate
		(
			List<CardData> sortedCardList,
			int collectedCount
		)
		{
			base.Populate(TextManager.Msg("COLLECTION_Progress_Blueprints"), sortedCardList, collectedCount);
		}
	}

	#endregion // Ugh

	#region Event handling - Common stuff

	void	RegisterEventListeners()
	{
	}

	void	RemoveEventListeners()
	{
	}
	#endregion // Event handling - Common stuff

	/// <summary>
	/// Reports the single scene this mode uses.
	/// </summary>
	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
