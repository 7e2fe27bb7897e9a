/*
 * Loads reward definitions from a server JSON file and answers questions about two reward slots, 0
 * for the initial reward and 1 for the constant reward. Each slot's current index and finish time
 * are re-read from ProfileManager on every query. A slot is available when rewards are globally
 * active, its index is not -1, slot 1's index lies within the loaded data, and its finish time is
 * not in the future. UpdateNotifications replaces the pending notifications with one per valid
 * slot, timed to that slot's remaining seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConstantRewardData 
{
	public int 			duration;
	public string[] 	rewards;
	public string 		text;
}

public class ConstantRewardManager : MonoSingletonAuto<ConstantRewardManager>
{
	List<ConstantRewardData> constantRewardData;
	
	/// <summary>
	/// These arrays are overwritten and returned by every call, so callers share them and see later
	/// values.
	/// </summary>
	int[] 			activeConstantRewards 			= new int[2];       		// exists in profile and exports
	DateTime[] 		activeConstantRewardFinishTimes = new DateTime[2];			// exists in profile and exports

	public void LoadData()
	{
		
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("ConstantRewards.JSON", delegate(string data)
		{
			try
			{
				// On a parse failure the callback logs, returns false and leaves
				// constantRewardData as it was.
				constantRewardData = ZalleLix.ToObject<List<ConstantRewardData>>(data, ZalleLix.JsonLib.FastJson);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				return false;
			}
			
			return true;
		});
	}

	// Use this for initialization
	public void Awake () 
	{
	}

	public int[] ActiveConstantRewards()
	{
		activeConstantRewards[0] = MonoSingletonAuto<ProfileManager>.Instance.InitialRewardIndex();
		activeConstantRewards[1] = MonoSingletonAuto<ProfileManager>.Instance.ConstantRewardIndex();

		return activeConstantRewards;
	}

	public DateTime[] ActiveConstantRewardFinishTimes()
	{
		activeConstantRewardFinishTimes[0] = MonoSingletonAuto<ProfileManager>.Instance.InitialRewardTime().Time();
		activeConstantRewardFinishTimes[1] = MonoSingletonAuto<ProfileManager>.Instance.ConstantRewardTime().Time();

		return activeConstantRewardFinishTimes;
	}

	/// <summary>
	/// Reports false at once when the slot is not available; otherwise it passes the slot to
	/// ProfileManager and forwards that call's bool to del.
	/// </summary>
	public void ClaimActiveReward(int rewardSlot, Action<bool> del)
	{
		if (!RewardAvailable(rewardSlot))
		{
			del(false);
			return;
		}
		
		int rewardIndex = ActiveConstantRewards()[rewardSlot];
		ConstantRewardData reward = constantRewardData[rewardIndex];
		
		MonoSingletonAuto<ProfileManager>.Instance.RequestConstantReward(rewardSlot, (bool error) => { del(error); return; });
	}

	public bool CanShowRewards()
	{
		// try server authoritative list of visibility critieria first
		List<string> serverCriteria = MonoSingletonAuto<ProfileManager>.Instance.CheckCriteria(MetaConstsManager.metaConsts.constantRewardsVisibilityCriteria);
		
		// Rewards are shown only when CheckCriteria returns an empty list.
		return serverCriteria.Count == 0;
	}

	/// <summary>
	/// Uses the same checks as RewardAvailable except the finish time, so a slot still counting
	/// down is valid.
	/// </summary>
	public bool RewardValid(int rewardSlot)
	{
		if (!MetaConstsManager.metaConsts.constantRewardsActive)
		{
			return false;
		}

		int rewardIndex = ActiveConstantRewards()[rewardSlot];
		
		if (rewardIndex == -1)
		{
			return false;
		}

		// Only slot 1 is bounds-checked against the loaded data.
		if (rewardSlot == 1 && rewardIndex >= constantRewardData.Count)
		{
			return false;
		}

		return true;
	}

	public bool RewardAvailable(int rewardSlot)
	{
		if (!MetaConstsManager.metaConsts.constantRewardsActive)
		{
			return false;
		}

		int rewardIndex = ActiveConstantRewards()[rewardSlot];
		
		if (rewardIndex == -1)
		{
			return false;
		}

		if (rewardSlot == 1 && rewardIndex >= constantRewardData.Count)
		{
			return false;
		}
		
		ServerTime finishTime = new ServerTime(ActiveConstantRewardFinishTimes()[rewardSlot]);
		if (finishTime.IsInTheFuture())
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Truncates to whole seconds, so 1 day 2:03:04.5 becomes 1.02:03:04. Any negative component
	/// means the time has passed, and zero is returned.
	/// </summary>
	public TimeSpan GetRewardTimeRemaining(int rewardSlot)
	{
		DateTime rewardTime = ActiveConstantRewardFinishTimes()[rewardSlot];
		DateTime currentServerTime = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
		TimeSpan untilReward = (rewardTime.Subtract(currentServerTime));
		
		// return zero time if we're in the past...
		if (untilReward.Days < 0 || untilReward.Hours < 0 || untilReward.Minutes < 0 || untilReward.Seconds < 0)
		{
			return new TimeSpan(0, 0, 0);
		}
		
		return new TimeSpan(untilReward.Days, untilReward.Hours, untilReward.Minutes, untilReward.Seconds);
	}

	/// <summary>
	/// Refreshes the notifications and always reports false to del.
	/// </summary>
	public void NextReward(int rewardSlot, Action<bool> del)
	{
		int[] currentRewardIndex = ActiveConstantRewards();
		DateTime[] currentRewardFinishTimes = ActiveConstantRewardFinishTimes();
		
		UpdateNotifications();
		
		del(false);
	}
	
	public void SyncRewards()
	{
		int[] currentRewardIndex = ActiveConstantRewards();
		DateTime[] currentRewardFinishTimes = ActiveConstantRewardFinishTimes();

		UpdateNotifications();
	}

	void UpdateNotifications()
	{
		// Clearing first prevents notifications from an earlier sync from lingering; a slot whose
		// time has passed is scheduled at 0 seconds.
		ConstantRewardNotificationTask.RemovePendingRewards();
		
		for (int rw = 0; rw < ActiveConstantRewards().Length; rw++)
		{
			if (!RewardValid(rw))
			{
				continue;
			}
			
			double remainingSecs = GetRewardTimeRemaining(rw).TotalSeconds;
			
			ConstantRewardNotificationTask.AddFutureReward(rw, remainingSecs);
		}
	}
}
