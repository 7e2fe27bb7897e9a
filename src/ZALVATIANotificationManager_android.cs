/*
 * Android handler that turns manager requests into EtceteraAndroid notifications. Each
 * notification gets a numeric ID from NID, which persists the last one used in PlayerPrefs. That
 * lets cancel-all cover IDs issued before a restart. Every notification carries ID, NID and
 * SCHEDREF entries as JSON. When it comes back, SCHEDREF filters repeats before the notification
 * is queued on the manager.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public sealed partial class ZALVATIANotificationManager : MonoSingleton<ZALVATIANotificationManager>
{
	private sealed class ZALVATIANotificationManager_android : ZALVATIANotificationManager.INotificationHandler
	{
		private ZALVATIANotificationManager mgr = null;

		/// <summary>
		/// Created together with the handler, so it loads the persisted last ID straight away.
		/// </summary>
		private NID nidFactory = new NID();
		private string smallNotifIcon = null;
		private string largeNotifIcon = null;
		/// <summary>
		/// Held only in memory and starts at 1. lastReceivedScheduleRef starts at -1, so the first
		/// received ref always passes.
		/// </summary>
		private int scheduleRef = 1;
		private int lastReceivedScheduleRef = -1;

		public ZALVATIANotificationManager_android
		(
			ZALVATIANotificationManager mgr,
			string smallIcon,
			string largeIcon
		)
		{
			this.mgr = mgr;
			SetupDefaultNotifIcons(smallIcon, largeIcon);
		}

		public void RegisterPluginListeners()
		{
			// Received notifications reach the manager only through this subscription.
			EtceteraAndroidManager.notificationReceivedEvent += OnLocalNotificationReceived;
		}
		
		/// <summary>
		/// Called when we are ready to begin doing notification stuff.
		/// </summary>
		public void OnStart()
		{
			// Also called on resume, so pending notifications are checked both at start and on
			// returning to the app.
			EtceteraAndroid.checkForNotifications();
		}
		
		/// <summary>
		/// Called every frame.
		/// </summary>
		public void OnUpdate()
		{
			// nothing required here for Android impl
		}
		
		/// <summary>
		/// Called when the app is backgrounded.
		/// </summary>
		public void OnApplicationPaused()
		{
			// nothing required here for Android impl
		}
		
		/// <summary>
		/// Called when the app is reactivated.
		/// </summary>
		public void OnApplicationResumed()
		{
			EtceteraAndroid.checkForNotifications();
		}

		public void OnScheduledNotificationTasksDone()
		{
			// nothing required here for Android impl
		}
		
		public int ScheduleLocalNotification(string userId, double secondsFromNow, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false)
		{
			// Pull the id from our NID wrapper...
			int id = nidFactory.GetNextID();

			// Setup body and action text overrides for localisation
			if(!textAlreadyLocalised)
			{
				// A key with no message is sent as raw text; this lookup happens only when the
				// caller says the text is not yet localised.
				if(TextManager.GetHasMessage(bodyText))
				{
					bodyText = TextManager.Msg(bodyText);
				}
				if(TextManager.GetHasMessage(actionText))
				{
					actionText = TextManager.Msg(actionText);
				}
			}

			if(userInfo == null)
			{
                userInfo = new Dictionary<string, string>(8);
			}
			// These three keys overwrite any caller entries with the same names. A caller-supplied
			// dictionary is modified in place.
			userInfo["ID"] = userId;
			userInfo["NID"] = id.ToString();
			userInfo["SCHEDREF"] = GetNextScheduleRef().ToString();

			string json = ConvertUserInfoToJson(userInfo);
			// The cast truncates the delay, so 90.9 seconds becomes 90. The body text is passed
			// for two of the plugin's text arguments, and actionText is not sent.
			EtceteraAndroid.scheduleNotification((long)secondsFromNow, GetTitleText(), bodyText, bodyText, json, smallNotifIcon, largeNotifIcon, id);
			
			return id;
		}

		public void ScheduleLocalNotificationNow(string userId, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false)
		{
			// Pull the id from our NID wrapper...
			int id = nidFactory.GetNextID();

			// Setup body and action text overrides for localisation
			if(!textAlreadyLocalised)
			{
				if(TextManager.GetHasMessage(bodyText))
				{
					bodyText = TextManager.Msg(bodyText);
				}
				if(TextManager.GetHasMessage(actionText))
				{
					actionText = TextManager.Msg(actionText);
				}
			}

			if(userInfo == null)
			{
				userInfo = new Dictionary<string, string>(8);
			}
			userInfo["ID"] = userId;
			userInfo["NID"] = id.ToString();
			userInfo["SCHEDREF"] = GetNextScheduleRef().ToString();

			string json = ConvertUserInfoToJson(userInfo);
			// A delay of 0 makes the notification immediate. The same ID and SCHEDREF bookkeeping
			// applies.
			EtceteraAndroid.scheduleNotification(0, GetTitleText(), bodyText, bodyText, json, smallNotifIcon, largeNotifIcon, id);
		}
		
		public void CancelScheduledLocalNotification(int id)
		{
			EtceteraAndroid.cancelNotification(id);
		}
		
		public void CancelAllScheduledLocalNotifications()
		{
            // Cancels every ID from 0 through the last used one, inclusive, then restarts
            // numbering at 0. When nothing was issued, the last ID is -1 and the loop does not
            // run.
            CancelNotifications(0, nidFactory.GetLastUsedID());
            nidFactory.ResetID();
        }

		private string GetTitleText()
		{
			string titleText = "NOTIF_Default_Title";
			if(TextManager.GetHasMessage(titleText))
			{
				return TextManager.Msg(titleText);
			}
			return titleText;
		}

		private void CancelNotifications(int fromId, int toId)
		{
			for(int i = fromId; i <= toId; ++i)
			{
				CancelScheduledLocalNotification(i);
			}
		}

		private string ConvertUserInfoToJson(Dictionary <string, string> userInfo)
		{
			// A null dictionary serialises as an empty JSON object.
			string json = "{}";
			if(userInfo != null)
			{
				json = ZalleLix.ToJson(userInfo, ZalleLix.JsonLib.FastJson);
			}
			return json;
		}
		
		private Dictionary <string, string> ConvertJsonToUserInfo(string json)
		{
			Dictionary <string, string> userInfo = null;
			
			try
			{
				// Empty input and parse exceptions both yield null, and the caller then drops the
				// notification.
				if(string.IsNullOrEmpty(json) == false)
				{
					userInfo = ZalleLix.ToObject<Dictionary <string, string>>(json, ZalleLix.JsonLib.FastJson);
				}
			}
			catch(Exception)
			{
				// ignored - shouldn't fail by now but paranoia is useful 
			}
			
			return userInfo;
		}

		private void OnLocalNotificationReceived(string userInfoJson)
		{
			Dictionary <string, string> userInfo = ConvertJsonToUserInfo(userInfoJson);
			if(userInfo != null)
			{
				// Avoid re-dispatch by checking the schedule REF...
				string refStr = null;
				// Payloads with a missing or non-integer SCHEDREF are ignored.
				if(userInfo.TryGetValue("SCHEDREF", out refStr))
				{
					int refInt = 0;
					if(int.TryParse(refStr, out refInt))
					{
						// Only a repeat of the immediately previous ref is dropped. A ref that
						// reappears after a different one is queued again.
						if(refInt != lastReceivedScheduleRef)
						{
							lastReceivedScheduleRef = refInt;
							bool didRestartApp = false;
							mgr.EnqueueZALVATIANotification(ZALVATIANotification.Type.Local, didRestartApp, userInfo);
						}
					}
				}
			}
		}

		private void SetupDefaultNotifIcons(string smallIcon, string largeIcon)
		{
			// Pipe defaults in if we have any
			if(string.IsNullOrEmpty(smallIcon) == false)
			{
				// Empty strings are normalised to null, so the plugin receives null for "no icon".
				smallNotifIcon = smallIcon;
			}
			else
			{
				smallNotifIcon = null;
			}

			if(string.IsNullOrEmpty(largeIcon) == false)
			{
				largeNotifIcon = largeIcon;
			}
			else
			{
				largeNotifIcon = null;
			}
		}

		private int GetNextScheduleRef()
		{
			// Post-increment: the first call returns 1.
			return scheduleRef++;
		}

		/// <summary>
		/// Issues sequential notification IDs and saves the last one used after each change, so the
		/// range survives restarts.
		/// </summary>
		private sealed class NID
		{
			private int nextID = 0;
			private int lastUsedID = -1;

			public NID()
			{
				Load();
				// Numbering continues after the persisted value. With nothing stored, the last ID
				// is -1, so numbering starts at 0.
				nextID = lastUsedID + 1;
			}

			public int GetNextID()
			{
				int id = nextID++;
				lastUsedID = id;
				Save();
				return id;
			}
			
			public int GetLastUsedID()
			{
				// -1 means nothing is known in memory, so the stored value is re-read.
				if(lastUsedID == -1)
				{
					Load();
				}
				return lastUsedID;
			}
			
			public void ResetID()
			{
				// Saved immediately so that a later NID also starts from 0.
				nextID = 0;
				lastUsedID = -1;
				Save();
			}
			
			private void Save()
			{
				PlayerPrefs.SetInt("LastUsedNID", lastUsedID);
				PlayerPrefs.Save();
			}
			
			private void Load()
			{
				lastUsedID = PlayerPrefs.GetInt("LastUsedNID", -1);
			}
		}
	}
}
