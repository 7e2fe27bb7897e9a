/*
 * Keeps one timed event's settings in the static eventItem. Its static methods tell which phase
 * the server clock is in, how long until that phase ends, and how many turf-war points a win
 * earns. The nested classes mirror the event data: rewards by points reached and by rank band,
 * per-language texts, raid bosses, and settings with EW, TW, SE and RB prefixes. Every query
 * dereferences eventItem, so it must be set first.
 */
using UnityEngine; 
using System; 
using System.Collections.Generic; 
using LitJson; 

public sealed class MetaEventManager : MonoSingletonAuto<MetaEventManager>
{
	public class text
	{
		public string key;
		public string value;
	}

	public class language
	{
		public string languageCode;
		public List<text> texts;
	}

	public enum RewardType
	{
		Cash,
		Gold,
		Weapon,
		/// <summary>
		/// EventEnergy is fixed at 8 rather than following on as 3, so stored values 0 to 2 and 8
		/// are the named ones.
		/// </summary>
		EventEnergy = 8
	}

	public class reward
	{
		public RewardType rewardType;
		public int rewardValue; 
	}

	public class leaderBoardReward
	{
		public List<reward> rewards = new List<reward>(); 
		public int rankStart;
		public int rankEnd; 
	}

	public class pointsReward
	{
		public List<reward> rewards = new List<reward>(); 
		public int points; 
	}

    public class RaidBoss
    {
        public string name;
        public int health;
		public int battleTime;
        public bool chainHelp;
        public string prefab;
        public int weapon;
        public float weaponDPS;
        public float enemyDPSMult;
        public float enemyHealthMult;
    };

	public enum EventType
	{
		Unset = 0,
		EventWeapon,
		EventTurfWar,
		EventSpecialEnemy,
		EventRaidBoss
	}

	public class EventItem
	{
		public string name;
		public int ID;
		public MetaEventManager.EventType type;
		public string bundleURL;
		public string NBackground;
		public string nBlurb;
		public string HUDIcon; 
		/// <summary>
		/// These four times are milliseconds counted from DateTime.MinValue. They are multiplied by
		/// 10000 to become 100-nanosecond ticks and are expected in the order preStart, start, end,
		/// postEnd.
		/// </summary>
		public long preStart;
		public long start;
		public long end;
		public long postEnd;
		public List<pointsReward> pointsRewards = new List<pointsReward>();
		public List<leaderBoardReward> leaderBoardRewards = new List<leaderBoardReward>(); 
		public string EBackground;
		public string EBlurb;
		public List<language> languages;
		public int EWStartingWeapon;
		public float basePointsAdjuster;
		public float level0PointsMultiplier;
		public float levelMaxPointsMultiplier; 
		public List<int> EWAvailableWeapons = new List<int>();
		public int TWSearchCost;
		public int TWMaxMorale;
		public int TWMoraleTime;
		public int TWNumBattleMessages;
		public int TWConsumeTruceTime;
		public int TWChooseTimeOut;
		public int TWAttackedTruceTime;
		public int TWFightTruceTime;
		public int TWPointsBase;
		public int TWPointsDiff;
		public int TWPointsMin;
		public int TWPointsMax;
		public int TWMissionIndex;
		public int SEStartingWeapon;
		public List<int> SEAvailableWeapons = new List<int>();
		public List<string> SESkins = new List<string>();
        public float RBMVPMult;
		public float RBScoutMult;
		public float RBFinishMult;
		public float RBTeamMult;
        public List<RaidBoss> RBBosses = new List<RaidBoss>();
		public int RBInterval;
		public int RBStartCost;
		public int RBInviteCost;
	}

	public static EventItem eventItem;

	public static void LoadData()
	{
	}

	public enum EventPeriod
	{
		Inactive, 
		Notify,
		Active,
		Ended
	}

	/// <summary>
	/// Phases are half-open. Before preStart the event is Inactive, from preStart it is Notify,
	/// from start Active, from end Ended, and from postEnd Inactive again. For example, with end at
	/// 5000 ms, a now of exactly 5000 ms is already Ended.
	/// </summary>
	public static EventPeriod GetEventPeriod()
	{
		DateTime now = MetaEventManager.GetNow();

		if (now < new DateTime(eventItem.preStart * 10000))
		{
			return EventPeriod.Inactive;
		}

		if (now < new DateTime(eventItem.start * 10000))
		{
			return EventPeriod.Notify;
		}

		if (now < new DateTime(eventItem.end * 10000))
		{
			return EventPeriod.Active;
		}

		if (now < new DateTime(eventItem.postEnd * 10000))
		{
			return EventPeriod.Ended;
		}

		return EventPeriod.Inactive;
	}

	public static TimeSpan GetTimeToNextPeriod()
	{
		// The clock is read here and again inside GetEventPeriod, so the phase and the remaining
		// span come from two separate readings. Inactive has no boundary to count to and falls to
		// the default zero span.
		DateTime now = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
		
		switch( GetEventPeriod() )
		{
		default:
		{ 
			return new TimeSpan();
		}
		
		case EventPeriod.Notify:
		{
			return new DateTime(eventItem.start * 10000) - now;
		}
		
		case EventPeriod.Active:
		{
			return new DateTime(eventItem.end * 10000) - now;
		}
		
		case EventPeriod.Ended:
		{
			return new DateTime(eventItem.postEnd * 10000) - now;
		} 
		}
	}

    public static DateTime GetNow()
    {
        return MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
    }

	/// <summary>
	/// In the Notify phase the summary shows the localized EventText1 message instead of the event
	/// name, followed by all leaderboard and points rewards.
	/// </summary>
	public static string DebugToString()
	{
		string result = "\n";

		TimeSpan timeToNext = GetTimeToNextPeriod();

		switch (GetEventPeriod())
		{
		case EventPeriod.Inactive:
			result += "Look out for new events!\n";
			break;
		case EventPeriod.Notify:
			result += "New event!\n";
			result += "\"" + TextManager.Msg("EventText1") + "\"\n";
			result += "Starts in " + timeToNext.Days + "d " +timeToNext.Hours + "h " + timeToNext.Minutes + "m " + timeToNext.Seconds + "s\n";
			break;
		case EventPeriod.Active:
			result += "Event Active!\n";
			result += "\"" + eventItem.name + "\"\n";
			result += "Active event ends in " + timeToNext.Days + "d " +timeToNext.Hours + "h " + timeToNext.Minutes + "m " + timeToNext.Seconds + "s\n";
			break;
		case EventPeriod.Ended:
			result += "Event has ended!\n";
			result += "\"" + eventItem.name + "\"\n";
			result += "Time left to pick up your rewards " + timeToNext.Days + "d " +timeToNext.Hours + "h " + timeToNext.Minutes + "m " + timeToNext.Seconds + "s\n";
			break;
		}

		result += "\nLeaderboad rewards\n";

		foreach (leaderBoardReward lb in eventItem.leaderBoardRewards)
		{
			result += "Rank " + lb.rankStart + " - " + lb.rankEnd + "\n";

			foreach (reward r in lb.rewards)
			{
				result += " " + r.rewardValue + "x " + r.rewardType + "\n";
			}
		}

		result += "\nPoint rewards\n";
		
		foreach (pointsReward pr in eventItem.pointsRewards)
		{
			result += "Points " + pr.points + "\n";
			
			foreach (reward r in pr.rewards)
			{
				result += " " + r.rewardValue + "x " + r.rewardType + "\n";
			}
		}

		return result;

    }

    public static int GetTWPointsForAWin(int myPoints, int oppPoints)
    {
        int points = oppPoints - myPoints;
        // Floor division makes a points deficit cost a full step, and TWPointsDiff must not be
        // zero. With diff 100, base 10, min 5, max 20 and myPoints 1000: an opponent with 1350
        // gives 3+10=13, one with 750 gives -3+10=7, and one with 200 gives -8+10=2, which is then
        // raised to 5.
        points = (Mathf.FloorToInt((float)points / (float)eventItem.TWPointsDiff));
        points += eventItem.TWPointsBase;

        if(points < eventItem.TWPointsMin)
        {
            points = eventItem.TWPointsMin;
        }

        if(points > eventItem.TWPointsMax)
        {
            points = eventItem.TWPointsMax;
        }

        return points;
    }
}
