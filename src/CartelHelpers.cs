/*
 * Provides static cartel helpers: a join-eligibility check, a sort comparer, and coroutines that
 * refresh cartel data from the server. The join check and the comparer both use the meta-const
 * flag cartelLimitEntryByTrophy to choose trophies or level. Each refresh requests the cartel data
 * and then the member data, waiting each frame for a callback to set a completion flag.
 * OnCartelChanged runs this refresh on the MenuController, also re-enumerates missions behind a
 * wait dialog, and then calls the caller's callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class CartelHelpers
{
	/// <summary>
	/// Only one requirement is tested and the other is ignored. For example, in trophy mode with
	/// MinTrophies 500, 500 trophies passes whatever the level.
	/// </summary>
	public static bool CheckCartelJoinCriteria(int level, int trophies, MetaCartel cartel)
	{
		if (MetaConstsManager.metaConsts.cartelLimitEntryByTrophy) {
				return (trophies >= cartel.MinTrophies);
		} else {
		return (level >= cartel.MinLevel);
		}
	}

	public static int Compare(MetaCartel x, MetaCartel y)
	{
		// Sorts by Access first, then by the same minimum the join check uses, then by member
		// count.
		int cmp = x.Access.CompareTo(y.Access);
		if (cmp == 0)
		{
			if(MetaConstsManager.metaConsts.cartelLimitEntryByTrophy) 
			{ 
		    cmp = x.MinTrophies.CompareTo(y.MinTrophies);
			} 
			else 
			{
			cmp = x.MinLevel.CompareTo(y.MinLevel);
			}

			if (cmp == 0)
			{
		    // The negation puts larger cartels first. With 10 and 5 members, CompareTo gives 1,
		    // negated to -1, so the 10-member cartel sorts ahead.
		    cmp = -x.NumMembers.CompareTo(y.NumMembers);
			}
		}
		
		return cmp;
	}

	public static IEnumerator RequestCartelData_Async()
	{
		bool responseComplete = false;
		bool responseError = false;
		
		// With no valid cartel UID, nothing is requested and the coroutine ends at once.
		if(!MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid())
			yield break;

		MonoSingletonAuto<ProfileManager>.Instance.RequestCartelData(
			MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID, 
			(bool error) => 
			{
				responseComplete = true;
				responseError = error;
			});
		
		// Polls once per frame. If the callback never fires, this loop never exits.
		while (!responseComplete)
			yield return null;
		
		// The error is handled, but the member request still runs.
		if (responseError)
			ServerErrorHandler.ProcessServerError();
		
		// The flags are reset so the second wait does not exit at once on the first response's
		// values.
		responseComplete = false;
		responseError = false;
		
		MonoSingletonAuto<ProfileManager>.Instance.RequestCartelMember(
			(bool error) => 
		{
				responseComplete = true;
				responseError = error;
		});
		
		while (!responseComplete)
			yield return null;
		
		if (responseError)
			ServerErrorHandler.ProcessServerError();
	}

	public static IEnumerator RequestCartelData_Async(ServerDataManager.ServerResponseDel del)
	{
		bool responseComplete = false;
		bool responseError = false;
		
		if(!MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid())
		{
			// Having no cartel is reported as no error.
			del(false);
			yield break;
		}
		
		MonoSingletonAuto<ProfileManager>.Instance.RequestCartelData(
			MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID, 
			(bool error) => 
			{
				responseComplete = true;
				responseError = error;
			});
		
		while (!responseComplete)
			yield return null;
		
		if (responseError)
		{
			// Stops at the first failure, so the member request is skipped.
			del(true);
			yield break;
		};
		
		responseComplete = false;
		responseError = false;
		
		MonoSingletonAuto<ProfileManager>.Instance.RequestCartelMember(
			(bool error) => 
			{
				responseComplete = true;
				responseError = error;
			});
		
		while (!responseComplete)
			yield return null;
		
		if (responseError)
		{
			del(true);
			yield break;
		};
		
		del(false);
	}
	
	
	

	public static void OnCartelChanged(Action callback)
	{
		// The coroutine is hosted on MenuController, because a static class has no MonoBehaviour
		// to run it.
		MonoSingleton<MenuController>.Instance.StartCoroutine(RefreshDataOnCartelChange_Async(callback));
	}
	
	static IEnumerator RefreshDataOnCartelChange_Async(Action callback)
	{
		
		// The dialog covers the cartel refresh and the mission enumeration, and it is dismissed
		// only after both finish.
		UIHelper.ShowServerWaitDialog();
		
		yield return MonoSingleton<MenuController>.Instance.StartCoroutine(RequestCartelData_Async());		
		

		bool responseComplete = false;
		bool responseError = false;
		
		MonoSingletonAuto<MissionManager>.Instance.EnumerateAvailableMissions(
			(bool error) => 
			{
				responseComplete = true;
				responseError = error;
			});
		
		while (!responseComplete)
			yield return null;
		
		UIHelper.DismissServerWaitDialog();
		
		if (responseError)
			ServerErrorHandler.ProcessServerError();
		
		// The callback runs even after an error.
		if (callback != null)
			callback();
	}
	
}
