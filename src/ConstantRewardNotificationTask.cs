using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Notification task for scheduling rewards
/// </summary>
public sealed class ConstantRewardNotificationTask : ZALVATIANotificationTask
{
    // List of rewards to schedule notifications for, key is the reward slot
    private static Dictionary< int, RewardEntry > futureRewards = new Dictionary<int, RewardEntry>(4);

    public static void RemovePendingRewards()
    {
        // Disable all rewards
        foreach(RewardEntry entry in futureRewards.Values)
        {
            entry.Enabled = false;
        }
    }

    /// <summary>
    /// Adds a reward to the notification list of potential rewards to schedule if they haven't been picked up
    /// </summary>
    public static void AddFutureReward(int rewardSlot, double secondsFromNow)
    {
        // Find the entry for this reward slot
        RewardEntry entry;
        if (!futureRewards.TryGetValue(rewardSlot, out entry))
        {
            // We didn't find a Reward entry for this slot, need to make one
            entry = new RewardEntry();
            futureRewards.Add(rewardSlot, entry);
        }

        // Make sure we have a valid entry
        if (entry != null)
        {
            entry.Set(rewardSlot, secondsFromNow);
        }
    }

    /// <summary>
    /// Parent override for un-scheduled notifications
    /// </summary>
    public override bool CanBeScheduled()
    {
        // Parent checks first
        if (!base.CanBeScheduled()) return false;

        // Check for required data
        if (MetaConstsManager.metaConsts == null) return false;

        // Check if need managers are available
        if (!MonoSingletonAuto<ConstantRewardManager>.ValidInstance()) return false;

        return true;
    }

    /// <summary>
    /// Schedule the desired notifications
    /// </summary>
    public override void Schedule(ZALVATIANotificationManager mgr)
    {
        // Time now and what to check against
        DateTime now = DateTime.Now;

        // Get the current settings we might be interested in
        bool canShowConstantRewards = MonoSingletonAuto<ConstantRewardManager>.Instance.CanShowRewards();
        int playerCurrentLevel      = PlayerPromotionData.GetLevel();

        // Go through all rewards to schedule
        foreach(RewardEntry reward in futureRewards.Values)
        {
            // Can this reward be scheduled?
            if (!CanRewardBeScheduled(reward, canShowConstantRewards, playerCurrentLevel))
                continue;

            // Figure out how long from now till we want the notification
            double FireInSeconds = reward.RewardTime.Subtract(now).TotalSeconds;

            // Only schedule notifications into the future
            if (FireInSeconds > 0.0)
            {
                // Schedule a single shot notification for this slot
                string textMsg   = reward.BodyText;
                string actionMsg = "NOTIF_Default_Action";
                mgr.ScheduleLocalNotification("ConstRewardReady-" + reward.Slot, FireInSeconds, textMsg, actionMsg, null, 1, false);
            }
        }
    }

    private bool CanRewardBeScheduled(RewardEntry reward, bool canShowConstantRewards, int playerLevel)
    {
        // Don't schedule expired rewards
        if (!reward.Enabled)
            return false;

        if (reward.IsConstantReward())
        {
            // Should we consider constant rewards, are we past the trigger date
            if (!canShowConstantRewards)
                return false;

            // Turn off notifications for constant rewards at player level promotion
            if (playerLevel >= MetaConstsManager.metaConsts.constRewardNoNotifLevel)
                return false;
        }

        return true;
    }

    // Sub class for entries in schedule later for rewards 
    private sealed class RewardEntry
    {
        public bool     Enabled     { get; set; }
        public int      Slot        { get; private set; }
        public DateTime RewardTime  { get; private set; }
        public string   BodyText    { get; private set; }

        public void Set(int rewardSlot, double secondsFromNow)
        {
            string text = rewardSlot == 0 ? "NOTIF_InitialReward_Body" : "NOTIF_ConstReward_Body";
            Set(rewardSlot, text, secondsFromNow);
        }

        public void Set(int rewardSlot, string textMsg, double secondsFromNow)
        {
            Enabled = true;
            Slot = rewardSlot;
            RewardTime = DateTime.Now.AddSeconds(secondsFromNow);
            BodyText = textMsg;
        }

        public bool IsPremiumReward()   { return Slot == 0; }
        public bool IsConstantReward()  { return !IsPremiumReward(); }
    }
}
