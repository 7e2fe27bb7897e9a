using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public sealed partial class ZALVATIANotificationManager : MonoSingleton<ZALVATIANotificationManager>
{
	#region interfaces
	public interface INotificationHandler
	{
		/// <summary>
		/// Registers the plugin listeners.
		/// </summary>
		void RegisterPluginListeners();

		/// <summary>
		/// Called when we are ready to begin doing notification stuff.
		/// </summary>
		void OnStart();

		/// <summary>
		/// Called every frame.
		/// </summary>
		void OnUpdate();

		/// <summary>
		/// Called when the app is backgrounded.
		/// </summary>
		void OnApplicationPaused();

		/// <summary>
		/// Called when the app is reactivated.
		/// </summary>
		void OnApplicationResumed();

		/// <summary>
		/// Called when all the 'might be scheduled' notification tasks are complete.
		/// Implementers may want to schedule notification(s) in the absence of any getting scheduled.
		/// </summary>
		void OnScheduledNotificationTasksDone();

		/// <summary>
		/// Schedules a local notification to be dispatched to the player in the future.
		/// Once this notification fires, the system keeps it in a pending state so you don't need to schedule it repeatedly.
		/// It's the application's responsibility to make sure all parts of this notification can be serialized via Json.
		/// </summary>
		/// <returns>
		/// Returns the id for this notification which is used to cancel it later.
		/// </returns>
		/// <param name='userId'>
		/// Unique Identifier for this notification.
		/// </param>
		/// <param name='secondsFromNow'>
		/// Seconds from now until the notification should be dispatched.
		/// </param>
		/// <param name='bodyText'>
		/// String that will appear in the notification body.
		/// </param>
		/// <param name='actionText'>
		/// String that will appear in the notification action, e.g. Android and 'slide to view' text.
		/// </param>
		/// <param name='userInfo'>
		/// Any data relevant to this notification that you need to receive via OnNotificationPocketReceived.
		/// Omit if you don't need it.
		/// </param>
		/// <param name='badgeCount'>
		/// What the application iconoverlay value should be after this notification has been dispatched and if the user has overlays enabled in Settings.
		/// </param>
		/// <param name='textAlreadyLocalised'>
		/// Set if the notification text has already been localised.
		/// </param>
		int ScheduleLocalNotification(string userId, double secondsFromNow, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false);
		
		/// <summary>
		/// Causes a notification to be dispatched to the player immediately.
		/// </summary>
		/// <param name='userId'>
		/// Unique Identifier for this notification.
		/// </param>
		/// <param name='bodyText'>
		/// String that will appear in the notification body.
		/// </param>
		/// <param name='actionText'>
		/// String that will appear in the notification action, e.g. Android and 'slide to view' text.
		/// </param>
		/// <param name='userInfo'>
		/// Any data relevant to this notification that you need to receive via OnNotificationPocketReceived.
		/// Omit if you don't need it.
		/// </param>
		/// <param name='badgeCount'>
		/// What the application iconoverlay value should be after this notification has been dispatched and if the user has overlays enabled in Settings.
		/// </param>
		/// <param name='textAlreadyLocalised'>
		/// Set if the notification text has already been localised.
		/// </param>
		void ScheduleLocalNotificationNow(string userId, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false);
		
		/// <summary>
		/// Cancels the scheduled local notification with the specified id.
		/// </summary>
		/// <param name='id'>
		/// Id.
		/// </param>
		void CancelScheduledLocalNotification(int id);
		
		/// <summary>
		/// Cancels all scheduled local notifications.
		/// </summary>
		void CancelAllScheduledLocalNotifications();

	}
	#endregion

	public interface INotificationTask
	{
		void OnTaskAdded(ZALVATIANotificationManager mgr);
		bool CanBeScheduled();
		void Schedule(ZALVATIANotificationManager mgr);
	}

	#region public implementation
	public delegate void NotificationReceivedDelegate(ZALVATIANotification n);
	public delegate void NotificationSchedulerDelegate(ZALVATIANotificationManager mgr);

	/// <summary>
	/// Specify the id of the some graphic file to be used for a small icon for notifications on android.
	/// Usually you must specify a 24 x 24 px white png for this to work consistently.
	/// But it's not necessary to do that on non-Amazon versions of Android.
	/// Specify nothing if you're happy with the default.
	/// </summary>
	public string smallIcon;

	/// <summary>
	/// Specify the id of the some graphic file to be used for a large icon for notifications on android.
	/// Specify nothing if you're happy with the default.
	/// </summary>
	public string largeIcon;
	#endregion

	#region private implementation

	/// <summary>
	/// Platform garbage hides behind me.
	/// </summary>
	private INotificationHandler impl;

	private List<INotificationTask> tasks = new List<INotificationTask>(16);

	private bool suppressNotificationDispatch = false;

	private bool killIncomingNotifications = false;

	private Queue<ZALVATIANotification> notifications = new Queue<ZALVATIANotification>(8);

	private bool appSuspended = false;
	#endregion
	
	#region event dispatchers
	private event NotificationReceivedDelegate notificationListeners = null;
	private event NotificationSchedulerDelegate schedulerListeners = null;
	#endregion
	
	#region mono

	/// <summary>
	/// Always affect the instance and never the prefab.
	/// </summary>
	private new void Awake()
	{
		SetNotificationPlatformHandler();

		StopNotificationDispatch(false);
		RegisterPluginListeners();
		CreateDeferredNotificationTasks();
	}
	
	/// <summary>
	/// Dependant on the platform handler which is setup in awake.
	/// </summary>
 	void Start()
	{
		if(impl != null)
		{
			impl.OnStart();
		}
		ResumeNotificationDispatch();
		CancelAllScheduledLocalNotifications();
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		appSuspended = pauseStatus;
		if(appSuspended)
		{
			if(impl != null)
			{
				impl.OnApplicationPaused();
			}
			ScheduleNotificationTasks();
		}
		else
		{
			CancelAllScheduledLocalNotifications();
			if(impl != null)
			{
				impl.OnApplicationResumed();
			}
		}
	}

	public void OnApplicationQuit()
	{
		if(!appSuspended)
		{
			OnApplicationPause(true);
		}
	}

 	void Update()
	{
		if (impl != null)
		{
			impl.OnUpdate();
		}
		
		if(!suppressNotificationDispatch)
		{
			DispatchQueuedNotifications();
		}
	}
	#endregion

	#region public API
	/// <summary>
	/// Schedules a local notification to be dispatched to the player in the future.
	/// Once this notification fires, the system keeps it in a pending state so you don't need to schedule it repeatedly.
	/// It's the application's responsibility to make sure all parts of this notification can be serialized via Json.
	/// </summary>
	/// <returns>
	/// Returns the id for this notification which is used to cancel it later.
	/// </returns>
	/// <param name='userId'>
	/// Unique Identifier for this notification.
	/// </param>
	/// <param name='secondsFromNow'>
	/// Seconds from now until the notification should be dispatched.
	/// </param>
	/// <param name='bodyText'>
	/// String that will appear in the notification body.
	/// </param>
	/// <param name='actionText'>
	/// String that will appear in the notification action, e.g. Android and 'slide to view' text.
	/// </param>
	/// <param name='userInfo'>
	/// Any data relevant to this notification that you need to receive via OnNotificationPocketReceived.
	/// Omit if you don't need it.
	/// </param>
	/// <param name='badgeCount'>
	/// What the application iconoverlay value should be after this notification has been dispatched and if the user has overlays enabled in Settings.
	/// </param>
	/// <param name='textAlreadyLocalised'>
	/// Set if the notification text has already been localised.
	/// </param>
	public int ScheduleLocalNotification(string userId, double secondsFromNow, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false)
	{
		Debug.Log("[ZALVATIANotificationManager] ScheduleLocalNotification(" + userId + ") <" + bodyText + "> @ " + DateTime.Now.AddSeconds(secondsFromNow).ToString());
		if(impl != null)
		{
			return impl.ScheduleLocalNotification(userId, secondsFromNow, bodyText, actionText, userInfo, badgeCount, textAlreadyLocalised);
		}
	
		return -1;
	}

	/// <summary>
	/// Causes a notification to be dispatched to the player immediately.
	/// </summary>
	/// <param name='userId'>
	/// Unique Identifier for this notification.
	/// </param>
	/// <param name='bodyText'>
	/// String that will appear in the notification body.
	/// </param>
	/// <param name='actionText'>
	/// String that will appear in the notification action, e.g. Android and 'slide to view' text.
	/// </param>
	/// <param name='userInfo'>
	/// Any data relevant to this notification that you need to receive via OnNotificationPocketReceived.
	/// Omit if you don't need it.
	/// </param>
	/// <param name='badgeCount'>
	/// What the application iconoverlay value should be after this notification has been dispatched and if the user has overlays enabled in Settings.
	/// </param>
	/// <param name='textAlreadyLocalised'>
	/// Set if the notification text has already been localised.
	/// </param>
	public void ScheduleLocalNotificationNow(string userId, string bodyText, string actionText, Dictionary <string, string> userInfo, int badgeCount = 0, bool textAlreadyLocalised = false)
	{
		Debug.Log("[ZALVATIANotificationManager] ScheduleLocalNotificationNow(" + userId + ") <" + bodyText + ">");
		if(impl != null)
		{
			impl.ScheduleLocalNotificationNow(userId, bodyText, actionText, userInfo, badgeCount, textAlreadyLocalised);
		}
	}
	
	/// <summary>
	/// Cancels the scheduled local notification with the specified id.
	/// </summary>
	/// <param name='id'>
	/// Id.
	/// </param>
	public void CancelScheduledLocalNotification(int id)
	{
 		if(impl != null)
		{
			impl.CancelScheduledLocalNotification(id);
		}
	}
	
	/// <summary>
	/// Cancels all scheduled local notifications.
	/// </summary>
	public void CancelAllScheduledLocalNotifications()
	{
		if(impl != null)
		{
			impl.CancelAllScheduledLocalNotifications();
		}
	}

	/// <summary>
	/// Registers a listeners for inbound Local and Push notifications.
	/// </summary>
	/// <param name='del'>
	/// Delegate.
	/// </param>
	public void AddNotificationListener(NotificationReceivedDelegate del)
	{
		if(del != null)
		{
			notificationListeners += del;
		}
	}
	
	/// <summary>
	/// Removes a listener for inbound Local and Push notifications.
	/// </summary>
	/// <param name='del'>
	/// Delegate.
	/// </param>
	public void RemoveNotificationListener(NotificationReceivedDelegate del)
	{
		if(del != null)
		{
			notificationListeners -= del;
		}
	}
	
	/// <summary>
	/// Registers a listener that will be updated just before the manager starts scheduling notifications.
	/// </summary>
	/// <param name='del'>
	/// Delegate.
	/// </param>
	public void AddPreScheduleNotificationListener(NotificationSchedulerDelegate del)
	{
		if(del != null)
		{
			schedulerListeners += del;
		}
	}
	
	/// <summary>
	/// Removes the listener registered via AddPreScheduleNotificationListener.
	/// </summary>
	/// <param name='del'>
	/// Delegate.
	/// </param>
	public void RemovePreScheduleNotificationListener(NotificationSchedulerDelegate del)
	{
		if(del != null)
		{
			schedulerListeners -= del;
		}
	}
	#endregion

	#region unsorted
	/// <summary>
	/// Stops all incoming notifications from being dispatched.
	/// </summary>
	/// <param name='killIncomingNotifications'>
	/// Whether the notifications should be destroyed instead of being queued.
	/// </param>
	public void StopNotificationDispatch(bool killIncomingNotifications)
	{
		suppressNotificationDispatch = true;
		this.killIncomingNotifications = killIncomingNotifications;
		
		if(killIncomingNotifications)
		{
			notifications.Clear();
		}
	}
	
	/// <summary>
	/// Resumes notification dispatching.
	/// </summary>
	public void ResumeNotificationDispatch()
	{
		suppressNotificationDispatch = false;
		killIncomingNotifications = false;
	}
	
	/// <summary>
	/// Queues an ZALVATIANotification for dispatch to clients unless incoming notifications are being killed.
	/// </summary>
	/// <param name='type'>
	/// Push type.
	/// </param>
	/// <param name='didResumeApp'>
	/// Whether the notification resumed the application.
	/// </param>
	/// <param name='userInfo'>
	/// User info.
	/// </param>
	public void EnqueueZALVATIANotification(ZALVATIANotification.Type type, bool didResumeApp, Dictionary<string, string> userInfo)
	{
		if(!killIncomingNotifications)
		{
			ZALVATIANotification n = new ZALVATIANotification(type, didResumeApp, userInfo);
			notifications.Enqueue(n);
		}
	}
	
	/// <summary>
	/// Dispatches all available notifications to all registered listeners.
	/// </summary>
	private void DispatchQueuedNotifications()
	{
		// Don't bother if we have no listeners or have been asked to kill notifications
		if(killIncomingNotifications || notificationListeners == null)
		{
			notifications.Clear();
			return;
		}
		
		while(notifications.Count > 0)
		{
			ZALVATIANotification n = notifications.Dequeue();
			if(n.CanBeDispatched())
			{
				notificationListeners.Invoke(n);
			}
		}
	}

	private void ScheduleNotificationTasks()
	{
		foreach(INotificationTask t in tasks)
		{
			if(t.CanBeScheduled())
			{
				t.Schedule(this);
			}
		}

		if(schedulerListeners != null)
		{
			schedulerListeners.Invoke(this);
		}

		if(impl != null)
		{
			impl.OnScheduledNotificationTasksDone();
		}
	}

	private void CreateDeferredNotificationTasks()
	{
 	}
	
	public void AddTask(INotificationTask t)
	{
		if(t != null)
		{
			tasks.Add(t);
			t.OnTaskAdded(this);
		}
	}

	private void SetNotificationPlatformHandler()
	{
		impl = null;
		impl = new ZALVATIANotificationManager_android(this, smallIcon, largeIcon);
	}
	
	/// <summary>
	/// Let's the platform implementation query our delegation properties.
	/// </summary>
	private void RegisterPluginListeners()
	{
		if(impl != null)
		{
			impl.RegisterPluginListeners();
		}
	}

	private Dictionary<string, string> ConvertToZALVATIAUserInfo(System.Object data)
	{
		Dictionary <string, string> ret = null;
		if(data != null)
		{
			if(data is Dictionary <string, object>)
			{
				Dictionary <string, object> dataDict = data as Dictionary <string, object>;
				
				int size = 8;
				if(dataDict.Count > 0)
				{
					size = dataDict.Count;
				}
				
				ret = new Dictionary <string, string>(size);
				foreach (KeyValuePair<string, object> kvp in dataDict)
				{
					ret[kvp.Key] = kvp.Value.ToString();
				}
			}
		}
		
		return ret;
	}

	private Dictionary<string, string> ConvertToZALVATIAUserInfo(System.Collections.IDictionary dataDict)
	{
		Dictionary <string, string> ret = null;
		if(dataDict != null)
		{
			int size = 8;
			if(dataDict.Count > 0)
			{
				size = dataDict.Count;
			}
			
			ret = new Dictionary <string, string>(size);
			foreach (string key in dataDict.Keys)
			{
				ret[key] = dataDict[key].ToString();
			}
		}

		return ret;
	}
	#endregion
}
