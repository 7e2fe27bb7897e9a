/*
 * Shows a modal offer dialog whose background image gets a copied card material loaded when the
 * dialog opens. Invoke_Async loads the Dialogs scenes behind a wait dialog, then calls Invoke,
 * which resets the offer counter and opens the inactive dialog object named UI. InvokeDialog moves
 * the dialog, top strip and tooltip to layer 14, starts the material load and keeps the dialog
 * hidden. Update reveals it once MaterialLoaded marks slot 0 loaded. Show Me and close both go
 * through DismissDialog, which restores layer 13 and releases the material; Show Me then opens the
 * shop dialog.
 */
using System.Collections;
using UnityEngine;

public sealed class ModalBeatTheBankDialog : ModalDialogBase
{
	private UITextBlock uiTextBlockDesc2;

	private ModalShopDialog shopDialog;

	private bool isShowing;

	private bool timelineStarted;

	/// <summary>
	/// Seconds added up since the material finished loading; any positive delta starts the reveal.
	/// </summary>
	private float timelineStarting;

	private XUIButton buttonShowMe = new XUIButton();

	/// <summary>
	/// The one-element arrays form a single material slot: image, asset path, loaded flag and the
	/// owned material copy.
	/// </summary>
	private UIImage[] uiImage = new UIImage[1];

	private string[] materialAsset = new string[1];

	private bool[] materialLoaded = new bool[1];

	private Material[] newMaterial = new Material[1];

	public static IEnumerator Invoke_Async()
	{
		UIHelper.ShowServerWaitDialog(0.06666667f);
		yield return MonoSingleton<MenuController>.Instance.StartCoroutine(MonoSingleton<MenuController>.Instance.LoadScenesAndModes("Dialogs"));
		UIHelper.DismissServerWaitDialog();
		Invoke();
	}

	private void Start()
	{
		base.Start();
	}

	private void DoBindings()
	{
		uiImage[0] = Helper.FindInChildren<UIImage>(base.gameObject, "Image:BG");
		uiTextBlockDesc2 = Helper.FindInChildren<UITextBlock>(base.gameObject, "TextBlock2Desc");
		buttonShowMe.Bind(Helper.FindInChildren<UIButton>(base.gameObject, "Button:Action"), OnClickShowMe, XUIButton.StateType.AnimateBorderColours);
	}

	private void AddButtonHandlers()
	{
		buttonShowMe.InstallEventHandlers();
	}

	private void RemoveButtonHandlers()
	{
		buttonShowMe.RemoveEventHandlers();
	}

	private void InvokeDialog()
	{
		base.gameObject.SetActive(value: true);
		FindDialogRoot();
		DoBindings();
		AddButtonHandlers();
		ModalTopStripDialog.SetIgnoreButtons(ignore: true);
		// 16384 is 1 << 14, so the main UI camera renders only layer 14, the layer the dialog and
		// strips are moved to below.
		MenuController.MainUICamera().cullingMask = 16384;
		ModalTopStripDialog.SetLayer(14);
		Helper.SetLayer(base.gameObject, 14, true);
		ModalToolTipDialog.SetLayer(14);
		uiDialogRoot.Modal = true;
		// Stays hidden until Update sees the material loaded, so the image never appears without
		// it.
		uiDialogRoot.Visibility = UIElement.VisibilityType.Hidden;
		isShowing = true;
		materialAsset[0] = MetaConstsManager.metaConsts.beatTheBankMaterial1;
		materialLoaded[0] = false;
		timelineStarted = false;
		timelineStarting = 0f;
		MonoSingletonAuto<CardMaterialManager>.Instance.LoadAsset(materialAsset[0], MaterialLoadedFG, CardDefinitionManager.CardGFXType.Large);
		MonoSingletonAuto<AnalyticsDataManager>.Instance.OfferPresent(MonoSingletonAuto<OfferManager>.Instance.GetCurrentOfferID());
	}

	public static ModalBeatTheBankDialog Invoke()
	{
		MonoSingletonAuto<OfferManager>.Instance.ResetBeatTheBankCounter();
		ModalBeatTheBankDialog modalBeatTheBankDialog = FindDialogObject("UI");
		// FindDialogObject also finds inactive objects, which lets the inactive check reject a
		// dialog that is already open.
		if (modalBeatTheBankDialog != null && !modalBeatTheBankDialog.gameObject.activeInHierarchy && modalBeatTheBankDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			modalBeatTheBankDialog.InvokeDialog();
			return modalBeatTheBankDialog;
		}
		return null;
	}

	private void OnClickShowMe(UIControl uiControl)
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.OfferRespond(MonoSingletonAuto<OfferManager>.Instance.GetCurrentOfferID());
		DismissDialog();
		ModalShopDialog modalShopDialog = ModalShopDialog.FindDialogObject("UIRoot:ShopDialog");
		if (modalShopDialog != null && modalShopDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			modalShopDialog.InvokeDialogAsync(true);
		}
	}

	public void MaterialLoadedFG(AssetRef aref)
	{
		MaterialLoaded(aref, 0);
	}

	public void MaterialLoadedBG(AssetRef aref)
	{
		MaterialLoaded(aref, 1);
	}

	public void MaterialLoaded(AssetRef aref, int idx)
	{
		if (materialAsset[idx] == string.Empty)
		{
			return;
		}
		// A failed load still marks the slot loaded, with no path, so Update reveals the dialog
		// without the material and DismissDialog has nothing to release.
		if (aref.Asset == null)
		{
			MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
			MonoSingletonAuto<CardMaterialManager>.Instance.ClearLoadingFlag(aref.AssetPath);
			materialAsset[idx] = null;
			materialLoaded[idx] = true;
			return;
		}
		bool flag = MonoSingletonAuto<CardMaterialManager>.Instance.AddAsset(aref.AssetPath);
		if (flag)
		{
			materialAsset[idx] = aref.AssetPath;
			materialLoaded[idx] = true;
			// The material is copied so the image owns an instance that DismissDialog can destroy
			// without touching the loaded asset.
			newMaterial[idx] = new Material(aref.Asset as Material);
			if (newMaterial[idx] != null)
			{
				uiImage[idx].ImageMaterial = newMaterial[idx];
			}
		}
		else
		{
			MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset(aref.AssetPath);
		}
	}

	private void DismissDialog()
	{
		isShowing = false;
		ShowDialog(state: false);
		ModalTopStripDialog.Enable();
		ModalTopStripDialog.HideBackButton();
		// 8192 is 1 << 13, which returns the camera, and the objects moved below, to layer 13.
		MenuController.MainUICamera().cullingMask = 8192;
		ModalTopStripDialog.SetLayer(13);
		Helper.SetLayer(base.gameObject, 13, true);
		ModalToolTipDialog.SetLayer(13);
		ModalBottomStripDialog.LeaveUsingBackButton();
		RemoveButtonHandlers();
		uiDialogRoot.Modal = false;
		for (int i = 0; i < 1; i++)
		{
			// A null path means the slot holds nothing registered, as after a failed load, so it
			// is skipped.
			if (materialAsset[i] != null)
			{
				MonoSingletonAuto<CardMaterialManager>.Instance.RemoveAsset(materialAsset[i]);
				materialAsset[i] = null;
				materialLoaded[i] = false;
				uiImage[i].ImageMaterial = null;
				if (newMaterial[i] != null)
				{
					Object.Destroy(newMaterial[i]);
					newMaterial[i] = null;
				}
			}
		}
		timelineStarted = false;
		timelineStarting = 0f;
	}

	public static ModalBeatTheBankDialog FindDialogObject(string dlgName)
	{
		// FindObjectsOfTypeAll includes inactive objects; the first one whose name matches is
		// returned.
		ModalBeatTheBankDialog[] dialogObjects = Resources.FindObjectsOfTypeAll(typeof(ModalBeatTheBankDialog)) as ModalBeatTheBankDialog[];
		foreach (ModalBeatTheBankDialog modalBeatTheBankDialog in dialogObjects)
		{
			if (modalBeatTheBankDialog.gameObject.name == dlgName)
			{
				return modalBeatTheBankDialog;
			}
		}
		return null;
	}

	public static void DismissDialog(string dlgName)
	{
		ModalBeatTheBankDialog modalBeatTheBankDialog = FindDialogObject(dlgName);
		if (modalBeatTheBankDialog != null)
		{
			modalBeatTheBankDialog.DismissDialog();
		}
	}

	public void Update()
	{
		if (isShowing && materialLoaded[0])
		{
			timelineStarting += Time.deltaTime;
			// On the first frame with a positive delta time, the dialog becomes visible and the
			// top strip's back button is wired to OnClickClose.
			if (!timelineStarted && timelineStarting > 0f)
			{
				timelineStarted = true;
				uiDialogRoot.Visibility = UIElement.VisibilityType.Visible;
				ModalTopStripDialog.SetIgnoreButtons(ignore: false);
				ModalTopStripDialog.ShowBackButton(OnClickClose, true);
				ModalTopStripDialog.Enable();
				ModalBottomStripDialog.EnterUsingBackButton(true);
				ShowDialog(state: true);
				uiDialogRoot.ForceUpdate();
			}
			PopulateDynamic();
		}
	}

	private void PopulateDynamic()
	{
	}

	private void OnClickClose(UIControl uiControl)
	{
		// Clicks before the reveal are ignored; after it, the instance named UI is dismissed.
		if (timelineStarted)
		{
			ModalBeatTheBankDialog modalBeatTheBankDialog = FindDialogObject("UI");
			modalBeatTheBankDialog.DismissDialog();
		}
	}

	public static bool isActive()
	{
		ModalBeatTheBankDialog modalBeatTheBankDialog = FindDialogObject("UI");
		if (modalBeatTheBankDialog != null && modalBeatTheBankDialog.gameObject.activeInHierarchy)
		{
			return true;
		}
		return false;
	}
}
