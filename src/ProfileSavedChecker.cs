using UnityEngine;
using System;
using System.Collections.Generic;

/*	The Save Popup.
	Checks profile status and invokes the popup with a relevant context if time passed since last popup.
	As thing stands: triggers dialog on level up or after a purchase, always in the main menu scene.
	Reset last popup time on purchases.
 */
public class ProfileSavedChecker : MonoBehaviour
{
	public enum InvokeContext
	{
		MadeAPurchase,
		LevelUp,
	}
	
	private float timeInMainMenu = 0.0f;
	private ZALVATIA.EventSet.EventDelegate itemPurchasedDel;
	private ZALVATIA.EventSet.EventDelegate levelUpDel;
	
	private static Queue<InvokeContext> pendingInvocations = new Queue<InvokeContext> (4);
#region Cached value for dialog timestamp
	
	private const string DialogTimestampKey = "SAVE_POPUP_TIMESTAMP";
	private const string zeroPref = "0";
	
	private static long lastDialogTimeCache = 0;
	private static long LastDialogTimeTicks
	{
		get
		{
			if (lastDialogTimeCache == 0)
			{
				string data = PlayerPrefs.GetString(DialogTimestampKey, zeroPref);
				long.TryParse(data, out lastDialogTimeCache);
				lastDialogTimeCache += 1;
			}
			return  lastDialogTimeCache > 1 ? lastDialogTimeCache : 0;
		}
		
		set
		{
			PlayerPrefs.SetString(DialogTimestampKey, value.ToString());
			PlayerPrefs.Save();
			lastDialogTimeCache = value;
		}
	}
#endregion

#region Unity function overrides
	void Awake()
	{
		timeInMainMenu = 0.0f;
		//subscribe to shop purchase event
		AddEventListeners();
	}
	
	void OnDestroy()
	{
		RemoveEventListeners();
	}
	
	void Update ()
	{
	    if (CheckCanShowDialogOnMainMenu())
	        ShowNotSavedDialog ();
	}
#endregion	
	
#region Event handling
	private void AddEventListeners()
	{
		itemPurchasedDel = (obj, args) => OnShopPurchase();
		EventManager.AddListener("OnShopPurchase", itemPurchasedDel);
		
		levelUpDel = (obj,args) => OnLevelUp(args as LevelUpEventArgs);
		EventManager.AddListener("OnLevelUp", levelUpDel);
	}
	
	private void RemoveEventListeners()
	{
		if (MonoSingletonAuto<EventManager>.ValidInstance())
		{
			if (itemPurchasedDel != null)
				EventManager.RemoveListener("OnShopPurchase", itemPurchasedDel);
			if (levelUpDel != null)
				EventManager.RemoveListener("OnLevelUp", levelUpDel);
		}
	}
	private void OnShopPurchase()
	{
		if (MetaConstsManager.metaConsts.savePopupAfterPurchase)
		{
			ResetShownRecently();
			RegisterContextCheck(InvokeContext.MadeAPurchase);
		}
	}
	
	private void OnLevelUp(LevelUpEventArgs args)
	{
		if (args == null)
			return;
		
		int[] checkLevels = MetaConstsManager.metaConsts.savePopupAtLevelUps;
		if (checkLevels == null)
			return;
			
		int firstLevelUp = args.Level;
		if (firstLevelUp > args.TargetLevel)
			firstLevelUp = args.TargetLevel;
		for (int i = firstLevelUp; i <= args.TargetLevel; i++)
		{
			if (PlayerPromotionData.GetIsPromotionLevel(i) || i == MetaConstsManager.metaConsts.doMarmitePromptAtLevel)
				return;
		}
		
		int lastCheckLevel = checkLevels[checkLevels.GetUpperBound(0)];	//the last level in array
		if (firstLevelUp <= lastCheckLevel)
		{
			for (int i = 0; i < checkLevels.Length; i++)
			{
				if (firstLevelUp == checkLevels[i])
				{
					RegisterContextCheck(InvokeContext.LevelUp);
					break;
				}
			}
		}
		else if ((firstLevelUp - lastCheckLevel) % MetaConstsManager.metaConsts.savePopupLevelIncrement == 0)
			RegisterContextCheck(InvokeContext.LevelUp);
	}
#endregion
	
#region Show checks and dialog
	private bool CheckCanShowDialogOnMainMenu()
    {
		if (pendingInvocations.Count > 0 && ShownDialogRecently())
		{
			pendingInvocations.Clear();
		}
		
		if (pendingInvocations.Count > 0 && MonoSingleton<MenuController>.ValidInstance (false) 
			&& MenuController.GetMode () == MenuController.MenuModes.mainMenu && !UIRoot.IsModalActive ())
		{
			timeInMainMenu += Time.deltaTime;
			if (timeInMainMenu < MetaConstsManager.metaConsts.savePopupMainMenuDelay)
				return false;
					
			while (pendingInvocations.Count > 0)
			{
				InvokeContext context = pendingInvocations.Dequeue();
				if (MustShowDialog(context))
				{
					pendingInvocations.Clear();
					return true;
				}
			}
		}
		
		timeInMainMenu = 0;
		return false;
	}
	
	private static bool MustShowDialog(InvokeContext context)
	{
		bool mustShow = false;
		mustShow = !MonoSingletonAuto<ProfileManager>.Instance.IsProfileSecured();
		if (!MetaConstsManager.metaConsts.savePopupsEnabled)
			mustShow = false;
		
		if (mustShow)
		{
			switch (context)
			{
			case InvokeContext.MadeAPurchase: 
				if (!MetaConstsManager.metaConsts.savePopupAfterPurchase) mustShow = false; break;
			case InvokeContext.LevelUp: 
				if (!MetaConstsManager.metaConsts.savePopupAfterLevelUp) mustShow = false; break;
			default: mustShow = false; break;
			}
		}	
		return mustShow;
	}
	
	private static void ShowNotSavedDialog()
	{
		ModalDialog dialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
		if (dialog != null && MonoSingleton<MenuController>.ValidInstance(false) && dialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
		{
			LastDialogTimeTicks = DateTime.Now.Ticks;
			dialog.SetActionHandler((x)=>
			{
				if (!MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.IsUserAuthenticated())
				{
#if UNITY_ANDROID
					RequestGooglePlayLogin();
#endif
				}
			});
			dialog.SetCloseHandler(null);
			string title = TextManager.Msg("SAVEPOPUP_Title");
			string body = TextManager.Msg("SAVEPOPUP_Body_Android");
			string btnName = TextManager.Msg("BTN_OK");
			dialog.InvokeDialogForText(title, body, btnName);
		}
	}
#endregion

#region Additional checks
	private static void RequestGooglePlayLogin()
	{
		MonoSingleton<ZALVATIAUnitySocialHelper>.Instance.SignIn(null);
	}
#endregion

	public static void RegisterContextCheck(InvokeContext context)
	{
		pendingInvocations.Enqueue(context);
	}
	
#region Check and set the last shown timestamp
	// Config value in hours: if a dialog was shown not a long time ago, check fails to show a new one.
	private static bool ShownDialogRecently()
	{
		if (LastDialogTimeTicks == 0)
			return false;
		
		DateTime lastTimeDate = new DateTime(LastDialogTimeTicks);
		float hoursFromLast = (float)(DateTime.Now - lastTimeDate).TotalHours;
		return hoursFromLast < MetaConstsManager.metaConsts.savePopupIntervalHours;
	}
	
	private static void ResetShownRecently()
	{
		LastDialogTimeTicks = 0;
	}
#endregion

#region Legacy checks
	// reference to the profile status event
	public delegate void ProfileStatusDelegate( bool mustShowDialog );	
#endregion	
}
