/*
 * Collects gameplay, purchase, building, social-group, ad, tribute and offer activity for the
 * active profile and turns it into named analytics events. Each event goes through LogEvent, which
 * fills the shared common payload before handing the event to ZALVATIAAnalyticsManager.LogEvent.
 * Per-session counters live in fields that PlayerStartsSession resets and PlayerFinishesSession
 * reports. Lifetime counters and timestamps live in a string-keyed dictionary:
 * LoadFromPlayerProfile fills it from the server, and SaveToPlayerProfile sends back only the
 * changed keys. PlayerProfileChanged_Async must run first for a profile, because until
 * profileIdCurrent is set and the profile is valid, sessions never start and SA_Skip drops every
 * event. A coroutine flushes changed values every minute, an app pause ends the session, and the
 * next Update starts a new one.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.Linq;
using System;
using SmartIAPLib;

/// <summary>
/// Singleton component, through MonoSingletonAuto, that holds all analytics state for the current
/// profile. Each public event method checks SA_Skip first, then builds an event dictionary and
/// passes it to LogEvent.
/// </summary>
public sealed class AnalyticsDataManager : MonoSingletonAuto<AnalyticsDataManager>
{
    // String constants defining ui game points (must be same in UI json and in tableau db query)
    //
    public static readonly string gamePoints_Boot = "Boot";
    public static readonly string gamePoints_LoadingUI = "LoadingUI";
    public static readonly string gamePoints_LoadingGame = "LoadingGame";
    public static readonly string gamePoints_PlayGame = "PlayGame";
    public static readonly string gamePoints_InGame_CoverPoint = "InGame_Point";
    public static readonly string gamePoints_uiDialog_Shop = "uiDialog_Shop";

    /// <summary>
    /// Public static, so they can be assigned without the singleton instance. LogEvent copies all
    /// four into every event's common payload, so an event carries only the values assigned before
    /// it is logged.
    /// </summary>
    public static string acquisitonNetwork = string.Empty;
    public static string acquisitonCampaign = string.Empty;
    public static string acquisitonAdgroup = string.Empty;
    public static string acquisitonCreative = string.Empty;

    /// <summary>
    /// videoAdProvider is sent as video_ad_provider in the player_finishes_session event.
    /// </summary>
    public static string videoAdProvider = string.Empty;
    public static int videoAdProviderRaw = 0;
    public static string interstitialAdProvider = string.Empty;
    public static string interstitialAdConfig = string.Empty;

	/// <summary>
	/// Number of slots in the gpQueue ring buffer. SetGamePoint wraps its write index modulo this
	/// value.
	/// </summary>
	const int NumGamePoints = 20;

	/// <summary>
	/// One bit per EventMask ordinal; a set bit makes SA_Skip drop that event type. It is copied
	/// from meta consts at each session start, so it stays zero (nothing inhibited) until the first
	/// session starts.
	/// </summary>
	long eventInhibitMask;
    /// <summary>
    /// Latches true the first time GetServerTime sees a valid profile. After that, server time is
    /// always used, even if the profile later becomes invalid.
    /// </summary>
    bool useServerTime;
    /// <summary>
    /// Copied from meta consts when a profile loads, and sent as tweak_version in every event.
    /// </summary>
    int tweakVersion;

    /// <summary>
    /// Holds the game point that was current before each PushGamePoint, so that PopGamePoint can
    /// restore it. Pushes and pops must be paired.
    /// </summary>
    Stack<string> gamePointStack = new Stack<string>(32);
    /// <summary>
    /// Last name given to SetGamePoint; several events report it as last_ui_point.
    /// </summary>
    string gamePointCurrent = string.Empty;
    /// <summary>
    /// Next write slot in gpQueue; SetGamePoint keeps it in the range 0 to NumGamePoints-1.
    /// </summary>
    int gpQueueInd;
    /// <summary>
    /// Scratch buffer that SetMissionCompleteValue reuses to join collection items. Its length is
    /// reset to zero before each use.
    /// </summary>
    StringBuilder stringBuf = new StringBuilder(512);
    /// <summary>
    /// Ring buffer of the most recent game point names. Once every slot is used, the oldest entry
    /// is overwritten first.
    /// </summary>
    string[] gpQueue = new string[NumGamePoints];

    /// <summary>
    /// UID of the profile whose lifetime values the dictionary holds. While it is empty, sessions
    /// cannot start or finish and SaveToPlayerProfile sends nothing.
    /// </summary>
    string profileIdCurrent = string.Empty;
    /// <summary>
    /// Experiment id and value chosen at session start, sent as current_exp_key and
    /// current_exp_value. Both stay empty when no experiment applies.
    /// </summary>
    string curExpKey = string.Empty;
    string curExpVal = string.Empty;

    /// <summary>
    /// True when any dictionary value has changed since the last save or load. PeriodicWrite calls
    /// SaveToPlayerProfile only while it is set.
    /// </summary>
    bool profileDataDirty;

    // Stable members for the current session
    //
    bool sentSessionStart;
    /// <summary>
    /// Counts the player_finishes_session events built during this run of the app. It is not stored
    /// in the dictionary, so it starts again at zero on every launch.
    /// </summary>
    int sessionEndSequence;

    /// <summary>
    /// Health, XP and level captured at session start, so the finish event can report start, end
    /// and delta for each.
    /// </summary>
    float sessionStartHealth;
    int sessionStartXp;
    int sessionStartLevel;
    DateTime sessionStartTime;

    /// <summary>
    /// Set through IgnoreSessionEnd. While it is true, an application pause does not end the
    /// session.
    /// </summary>
    bool sessionEndIgnore;
    /// <summary>
    /// Set when an application pause has ended the session. Update sees it, clears it and starts a
    /// new session.
    /// </summary>
    bool sessionPaused;
    /// <summary>
    /// Ensures start and finish each run once per session: a start proceeds only when this is
    /// false, and a finish only when it is true.
    /// </summary>
    bool sessionStarted;

    /// <summary>
    /// Per-session mission counters. PlayerStartsSession resets them and
    /// FinalisePlayerCompletesMission updates them.
    /// </summary>
    int missionsAttemptedSession;
    int missionsCompletedSession;

    /// <summary>
    /// Balances captured by PrepareForEvents. Store, item, build and cartel-creation events report
    /// them as the "before" values. They keep whatever was last captured, so they describe a
    /// transaction only if PrepareForEvents ran just before it.
    /// </summary>
    int lastGoldBalance;
    int lastCashBalance;
    int lastTokenBalance;

    /// <summary>
    /// sessionGoldPurchased grows only in IapAction, on a completed "VerifyEnd" purchase. The Earn
    /// and Spend methods and PlayerPurchasesItem feed the other four totals.
    /// </summary>
    int sessionGoldPurchased;
    int sessionGoldEarnt;
    int sessionGoldSpent;
    int sessionCashEarnt;
    int sessionCashSpent;

    int sessionCartelChatsCreated;        // number of times player has created a cartel chat
    bool sessionCartelChatVisited;        // player visits cartel member chat view
    int sessionTokensSpent;
    int sessionTokensEarnt;
    int sessionInspectTributeCount;         // player inspects selection of cards in tribute request
    int sessionRejectTributeCount;          // player rejects tribute request
    int sessionRequestTributeCount;         // player taps request tribute button in tribute assessment
    int sessionSentTributeCount;            // player hits assign tribute prompt when there is a valid selection
    int sessionCinemaAdWantedCount;
    int sessionCinemaAdAvailableCount;
    int sessionCinemaAdStartedCount;
    int sessionCinemaAdCompletedCount;
    int sessionInterstitialOpportunityCount;
    int sessionInterstitialAvailableCount;
    int sessionInterstitialViewedCount;
    int sessionInterstitialClickedCount;
    int sessionInterstitialVerifiedCount;
    int sessionInterstitialVerifiedFailedCount;
    int sessionPvpCashLost;             // amount of cash player lost during pvp
    int sessionPvpTrophiesLost;         // number of trophies player lost during pvp
    int sessionPvpTimesRaided;          // number of times player was raided
    int sessionPvpRaidDefeats;          // count of raid defeats
    int sessionPvpRaidVictories;        // count of raid victories
    int sessionInboxMsgsRead;           // count of inbox messages read

    /// <summary>
    /// Cartel mission tallies from PlayerCompletesCartelMission, reset at each session start.
    /// </summary>
    int cartelMissionsAttempted;
    int cartelMissionsCompleted;

    /// <summary>
    /// Running index stamped on every event as event_index. It is never reset, so it counts events
    /// across all sessions of one app run.
    /// </summary>
    int eventIndex;

    // test to ensure time stamps get initialized properly first time server data is ready
    //
    bool trackedSessionBootTimeStamp;

    /// <summary>
    /// Pause bookkeeping for PauseGame. gamePausedDuration is the total paused time in the current
    /// session, and ActiveSessionDurationSecs subtracts it.
    /// </summary>
    DateTime gamePausedStartTime;
    TimeSpan gamePausedDuration;

	#region ProfileData

    #region LifeTime
    /// <summary>
    /// Short keys under which lifetime counters and timestamps are stored on the server. Changing a
    /// key string leaves any value already saved under the old key unread.
    /// </summary>
    const string sessionSequenceLifetimeId      = "v0";
    const string goldPurchaseCountLifetimeId    = "v1";
    const string itemPurchaseCountLifetimeId    = "v2";
    const string missionsAttemptedLifetimeId    = "v3";
    const string missionsCompletedLifetimeId    = "v4";
    const string storeVisitsLifetimeId          = "v5";
    const string buildCountLifetimeId           = "v6";
    const string currentSessionLoginTimeStampId = "v7";
    const string previousSessionLoginTimeStampId = "v8";
    const string cartelJoinTimeStampId          = "v9";
    const string cartelQuitTimeStampId          = "v10";
    const string playedCartelMissionTimeStampId = "v11";
    const string playedPVPMissionTimeStampId    = "v12";

    // bitmap indicating days when player logged in
    //
    const string rollingDailyLoginId    = "v13";

    // Offer stuff
    //
    const string offerTimeStampIdPrefix = "fkT0_";
    /// <summary>
    /// Per-offer and per-mission keys are built by appending the UID to these prefixes; for
    /// example, offerCountIdPrefix + "abc" gives the key "fkC0_abc". The timed-offer keys and the
    /// accepted-timestamp key are used as they are, with no suffix.
    /// </summary>
    const string offerCountIdPrefix     = "fkC0_";
    const string timedOfferKeyId        = "toK0_";
    const string timedOfferStartTimeId  = "toT0_";

    const string offerAcceptedTimeStampIdPrefix = "fkA0_";

    // Mission failure counts
    const string missionFailCountIdPrefix = "mfC0_";

    /// <summary>
    /// Lifetime counters are stored as long in the dictionary and cast to int here. Reading a
    /// missing key yields 0, and setting an unchanged value marks nothing dirty.
    /// </summary>
    public int sessionSequenceLifetime
    {
        get{ return (int)GetDicVal(sessionSequenceLifetimeId); }
        set{ SetDicVal(sessionSequenceLifetimeId, value); }
    }
    
    public int goldPurchaseCountLifetime
    {
        get{ return (int)GetDicVal(goldPurchaseCountLifetimeId); }
        set{ SetDicVal(goldPurchaseCountLifetimeId, value); }
    }

    public int itemPurchaseCountLifetime
    {
        get{ return (int)GetDicVal(itemPurchaseCountLifetimeId); }
        set{ SetDicVal(itemPurchaseCountLifetimeId, value); }
    }

    public int missionsAttemptedLifetime
    {
        get{ return (int)GetDicVal(missionsAttemptedLifetimeId); }
        set{ SetDicVal(missionsAttemptedLifetimeId, value); }
    }

    public int missionsCompletedLifetime
    {
        get{ return (int)GetDicVal(missionsCompletedLifetimeId); }
        set{ SetDicVal(missionsCompletedLifetimeId, value); }
    }

    public int storeVisitsLifetime
    {
        get{ return (int)GetDicVal(storeVisitsLifetimeId); }
        set{ SetDicVal(storeVisitsLifetimeId, value); }
    }

    public int buildCountLifetime
    {
        get{ return (int)GetDicVal(buildCountLifetimeId); }
        set{ SetDicVal(buildCountLifetimeId, value); }
    }

    /// <summary>
    /// Timestamps are stored as DateTime ticks; 0 means the value was never recorded.
    /// </summary>
    public long CurrentSessionLoginTimeStamp
    {
        get{ return GetDicVal(currentSessionLoginTimeStampId); }
        set{ SetDicVal(currentSessionLoginTimeStampId, value); }
    }

    public long PreviousSessionLoginTimeStamp
    {
        get{ return GetDicVal(previousSessionLoginTimeStampId); }
        set{ SetDicVal(previousSessionLoginTimeStampId, value); }
    }

    public long CartelJoinTimeStamp
    {
        get{ return GetDicVal(cartelJoinTimeStampId); }
        set{ SetDicVal(cartelJoinTimeStampId, value); }
    }

    public long CartelQuitTimeStamp
    {
        get{ return GetDicVal(cartelQuitTimeStampId); }
        set{ SetDicVal(cartelQuitTimeStampId, value); }
    }

    public long PlayerCartelMissionTimeStamp
    {
        get{ return GetDicVal(playedCartelMissionTimeStampId); }
        set{ SetDicVal(playedCartelMissionTimeStampId, value); }
    }

    /// <summary>
    /// Both the getter and the setter keep the low 32 bits, one for each day slot from 0 to 31.
    /// </summary>
    public int RollingDailyLoginBits
    {
        get { return (int)(GetDicVal(rollingDailyLoginId) & 0xFFFFFFFFL); }
        set { SetDicVal(rollingDailyLoginId, value & 0xFFFFFFFFL); }
    }

    /// <summary>
    /// Returns 0 for an offer that has never been counted, because GetDicVal returns 0 for missing
    /// keys.
    /// </summary>
    public int GetOfferCounter(string offerUID)
    {
        string id = offerCountIdPrefix + offerUID;
        long val = GetDicVal(id);
        return (int)val;
    }

    /// <summary>
    /// Read-modify-write through the dictionary. The new count reaches the server on the next save
    /// that finds the key dirty.
    /// </summary>
    public void IncrementOfferCounter(string offerUID)
    {
        string id = offerCountIdPrefix + offerUID;
        long val = GetDicVal(id) + 1;
        SetDicVal(id, val);
    }

    /// <summary>
    /// Stores ticks under offerTimeStampIdPrefix + offerUID. GetOfferTimeStamp returns 0 for an
    /// offer that was never stamped.
    /// </summary>
    public void SetOfferTimeStamp(string offerUID, long ticks)
    {
        string id = offerTimeStampIdPrefix + offerUID;
        SetDicVal(id, ticks);
    }

    public long GetOfferTimeStamp(string offerUID)
    {
        string id = offerTimeStampIdPrefix + offerUID;
        return GetDicVal(id);
    }

    /// <summary>
    /// Uses one shared key, not one per offer, so each call replaces the previous accepted
    /// timestamp.
    /// </summary>
    public void SetOfferAcceptedTimeStamp(long ticks)
    {
        string id = offerAcceptedTimeStampIdPrefix;
        SetDicVal(id, ticks);
    }

    /// <summary>
    /// When nothing was stored the value is 0, and the method returns the tick count of a 30-day
    /// span instead: 30 × 86,400 s × 10,000,000 = 25,920,000,000,000 ticks.
    /// </summary>
    public long GetOfferAcceptedTimeStamp()
    {
        string id = offerAcceptedTimeStampIdPrefix;
        long val = GetDicVal(id);
        if(val == 0L)
        {
            return new TimeSpan(30, 0, 0, 0).Ticks;
        }
        return val;
    }

    /// <summary>
    /// Stores the timed offer id under one fixed key. ClearTimedOfferKeyID writes 0, the same value
    /// GetTimedOfferKeyID returns when nothing was ever stored, so a cleared id and a never-set id
    /// read alike.
    /// </summary>
    public void SetTimedOfferKeyID(int id)
    {
        SetDicVal(timedOfferKeyId, id);
    }

    public void ClearTimedOfferKeyID()
    {
        SetTimedOfferKeyID(0);
    }

    /// <summary>
    /// Start time of the timed offer, in ticks, under one fixed key. GetTimedOfferStartTime returns
    /// 0 when it was never set.
    /// </summary>
    public void SetTimedOfferStartTime(long ticks)
    {
        string id = timedOfferStartTimeId;
        SetDicVal(id, ticks);
    }

    public int GetTimedOfferKeyID()
    {
        string id = timedOfferKeyId;
        return (int)GetDicVal(id);
    }

    public long GetTimedOfferStartTime()
    {
        string id = timedOfferStartTimeId;
        return GetDicVal(id);
    }

    /// <summary>
    /// Consecutive failure count per mission UID. It reads 0 when never incremented and after
    /// ClearMissionConsecutiveFails.
    /// </summary>
    public int GetMissionConsecutiveFails(string missionUID)
    {
        string id = missionFailCountIdPrefix + missionUID;
        return (int)GetDicVal(id);
    }

    public void IncrementMissionConsecutiveFails(string missionUID)
    {
        string id = missionFailCountIdPrefix + missionUID;
        long val = GetDicVal(id) + 1;
        SetDicVal(id, val);
    }

    /// <summary>
    /// Writing 0 keeps the key in the dictionary rather than removing it. The key is marked dirty
    /// only if the stored value was non-zero.
    /// </summary>
    public void ClearMissionConsecutiveFails(string missionUID)
    {
        string id = missionFailCountIdPrefix + missionUID;
        SetDicVal(id, 0L);
    }
    #endregion

    #endregion

    /// <summary>
    /// Increments the counter stored under the raw key and returns the new value; for example, the
    /// first call with key "weapon" stores and returns 1. PlayerPurchasesItem passes the item type
    /// as the key, so item types share one key space with the fixed "v" keys and the offer
    /// prefixes, and their counts are saved to the server too.
    /// </summary>
    int CountItem(string key)
    {
        long val = GetDicVal(key) + 1;
        SetDicVal(key, val);
        return (int)val;
    }

    #region Dictionary
    // Dictionary used to store count/time values that are written/read from PlayerProfile
    //
    Dictionary<string, long> dicInt = new Dictionary<string, long>(32) 
                                            {   { sessionSequenceLifetimeId,    0 },
                                                { goldPurchaseCountLifetimeId,  0 },
                                                { itemPurchaseCountLifetimeId,    0 },
                                                { missionsAttemptedLifetimeId,  0 },
                                                { missionsCompletedLifetimeId,  0 },
                                                { storeVisitsLifetimeId,        0 },
                                                { buildCountLifetimeId,         0 },
                                                { currentSessionLoginTimeStampId,0 },
                                                { previousSessionLoginTimeStampId,0 },
                                                { cartelJoinTimeStampId,        0 },
                                                { cartelQuitTimeStampId,        0 },
                                                { playedCartelMissionTimeStampId, 0 },
                                                { playedPVPMissionTimeStampId,  0 },
                                            };

    /// <summary>
    /// Missing keys read as 0, so a counter needs no initial entry before it is incremented.
    /// </summary>
    long GetDicVal(string key)
    {
        long val;
        if(dicInt.TryGetValue(key, out val))
        {
            return val;
        }
        return 0;
    }

    /// <summary>
    /// Per-key dirty flags; SaveToPlayerProfile sends only keys flagged true. SetDicVal always adds
    /// an entry here whenever it adds or changes one in dicInt.
    /// </summary>
    Dictionary<string, bool> dicDirty = new Dictionary<string, bool>(32);
    void SetDicVal(string key, long val)
    {
        // Writes are applied even while a server request is pending, so a counter change made in
        // that window is kept.
        {
            // Only a new key or a changed value marks anything dirty, so writing the same value
            // again adds nothing to the next save.
            if(!dicInt.ContainsKey(key) || (dicInt[key] != val) )
            {
                dicInt[key] = val;
                dicDirty[key] = true;

                profileDataDirty = true;
            }
        }
    }

    /// <summary>
    /// True while a load or save request to ProfileManager is in flight. Until the callback clears
    /// it, it blocks SetDirtyFlags and new saves.
    /// </summary>
    bool dicLock;

    /// <summary>
    /// Sets every per-key flag and the overall flag to the same state. The keys are copied with
    /// ToArray first, because assigning through the indexer while enumerating Keys would invalidate
    /// the enumerator.
    /// </summary>
    void SetDirtyFlags(bool state)
    {
        if(!dicLock)
        {
            foreach(var key in dicDirty.Keys.ToArray())
            {
                dicDirty[key] = state;
            }

            profileDataDirty = state;
        }
    }
    #endregion

	/// <summary>
	/// Returns true when the event must be dropped: either there is no valid profile, or the
	/// event's bit is set in eventInhibitMask. The bit is 1 shifted left by the enum ordinal; for
	/// example, IapAction (ordinal 4) tests the value 16.
	/// </summary>
	bool SA_Skip(EventMask msk)
	{
		long mskBit = (1L << (int)msk);
		return !ProfileValid() || ((eventInhibitMask & mskBit) != 0L);
	}

    #region Main_events

    #region PauseGame

    /// <summary>
    /// pause=true records the start time. pause=false adds the server time elapsed since that start
    /// to gamePausedDuration; for example, pausing at 10:00:00 and resuming at 10:02:00 adds 120 s.
    /// Calls must alternate, beginning with true, for the total to be right.
    /// </summary>
    public void PauseGame(bool pause)
    {
        if(pause)
        {
            gamePausedStartTime = GetServerTime();
        }
        else
        {
            gamePausedDuration += GetServerTime() - gamePausedStartTime;
        }
    }

    #endregion

    #region GetServerTime
    // get or estimate server time
    //
    public DateTime GetServerTime()
    {
        // Returns ProfileManager's server time once any call has seen a valid profile, and device
        // UTC before that. Timestamps taken before the first valid profile therefore come from the
        // local clock.
        DateTime now;

        if(useServerTime || ProfileValid())
        {
            useServerTime = true;
            now = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
        }
        else
        {
            now = DateTime.UtcNow;
        }

        return now;
    }
    #endregion 
    #endregion

	#region Utilities

    #region GamePoints

    /// <summary>
    /// Records a game point in the ring buffer and makes it current. Example: with gpQueueInd at
    /// 19, the name goes into slot 19 and the index wraps to (19+1) % 20 = 0.
    /// </summary>
    public void SetGamePoint(string gpName)
    {
        gpQueue[gpQueueInd] = gpName;
        gpQueueInd = (gpQueueInd+1) % NumGamePoints;
        gamePointCurrent = gpName;
    }

    /// <summary>
    /// Builds the name as "uiMode_" plus the MenuModes enum name, so every UI mode is recorded with
    /// that prefix.
    /// </summary>
    public void SetUIGamePoint(MenuController.MenuModes gamePoint)
    {
        string nm = "uiMode_" + EnumHelper.EnumName(typeof(MenuController.MenuModes), (int)gamePoint);
        SetGamePoint(nm);
    }

    /// <summary>
    /// Saves the current point on the stack before replacing it.
    /// </summary>
    public void PushGamePoint(string gamePoint)
    {
        gamePointStack.Push(gamePointCurrent);
        SetGamePoint(gamePoint);
    }

    /// <summary>
    /// Restores the point saved by the matching PushGamePoint. On an empty stack, Stack.Pop throws
    /// InvalidOperationException, and nothing here catches it.
    /// </summary>
    public void PopGamePoint()
    {
        string gamePoint = gamePointStack.Pop();
        SetGamePoint(gamePoint);
    }
    
    string GetLastGamePoints()
    {
        stringBuf.Length = 0;
        // The ring buffer from its oldest slot to the newest, comma-separated; unused slots are skipped.
        for(int i = 0; i < NumGamePoints; i++)
        {
            string gp = gpQueue[(gpQueueInd + i) % NumGamePoints];
            if(!string.IsNullOrEmpty(gp))
            {
                if(stringBuf.Length != 0)
                {
                    stringBuf.Append(',');
                }
                stringBuf.Append(gp);
            }
        }
        return stringBuf.ToString();
    }
    #endregion

    #region Session_counters

    /// <summary>
    /// Lets callers keep the session open across an application pause. It stays in effect until
    /// called again with false.
    /// </summary>
    public void IgnoreSessionEnd(bool flag)
    {
        sessionEndIgnore = flag;
    }

    /// <summary>
    /// These counters only accumulate. PlayerStartsSession zeroes them and PlayerFinishesSession
    /// reports them, so amounts added before a session starts are wiped at that start.
    /// </summary>
    public void EarnGold(int amount)
    {
        sessionGoldEarnt += amount;
    }

    public void SpendGold(int amount)
    {
        sessionGoldSpent += amount;
    }

    public void EarnCash(int amount)
    {
        sessionCashEarnt += amount;
    }

    public void SpendCash(int amount)
    {
        sessionCashSpent += amount;
    }

    /// <summary>
    /// A flag, not a count: any number of visits in a session reports true.
    /// </summary>
    public void PlayerVisitsCartelChat()
    {
        sessionCartelChatVisited = true;
    }

    public void PlayerCreatesCartelChatMsg()
    {
        sessionCartelChatsCreated++;
    }

    public void EarnTokens(int amount)
    {
        sessionTokensEarnt += amount;
    }

    /// <summary>
    /// Cinema ad counters are reported as cinema_ad_*_count in the finish event and reset at each
    /// session start.
    /// </summary>
    public void CinemaAdWanted()
    {
        sessionCinemaAdWantedCount++;
    }

    public void CinemaAdAvailable()
    {
        sessionCinemaAdAvailableCount++;
    }

    public void CinemaAdStarted()
    {
        sessionCinemaAdStartedCount++;
    }

    public void CinemaAdCompleted()
    {
        sessionCinemaAdCompletedCount++;
    }

    public void InterstitalAdOpportunity()
    {
        sessionInterstitialOpportunityCount++;
    }

    public void InterstitalAdAvailable()
    {
        sessionInterstitialAvailableCount++;
    }

    public void InterstitalAdViewed()
    {
        sessionInterstitialViewedCount++;
    }

    public void InterstitalAdClicked()
    {
        sessionInterstitialClickedCount++;
    }

    public void InterstitalAdVerified()
    {
        sessionInterstitialVerifiedCount++;
    }

    public void InterstitalAdVerifiedFailed()
    {
        sessionInterstitialVerifiedFailedCount++;
    }

    /// <summary>
    /// PvP methods take an amount to add rather than incrementing by one; callers pass the delta.
    /// </summary>
    public void PvpCashLost(int amount)
    {
        sessionPvpCashLost += amount;
    }

    public void PvpTrophiesLost(int amount)
    {
        sessionPvpTrophiesLost += amount;
    }

    public void PvpTimesRaided(int amount)
    {
        sessionPvpTimesRaided += amount;
    }

    public void PvpRaidDefeats(int amount)
    {
        sessionPvpRaidDefeats += amount;
    }

    public void PvpRaidVictories(int amount)
    {
        sessionPvpRaidVictories += amount;
    }

    /// <summary>
    /// The finish event reports this alongside ChatInboxManager.UnreadMessageCount as it stands at
    /// that moment.
    /// </summary>
    public void ReadInboxMessage()
    {
        sessionInboxMsgsRead++;
    }

    #endregion

    #region Float_and_Ad_utils

    /// <summary>
    /// Floats the session duration secs.
    /// </summary>
    /// <returns>The session duration secs.</returns>
    float SessionDurationSecs()
    {
        // Seconds since session start, measured in server time; paused periods are included.
        return ZALVATIAAnalyticsManager.TimeSpanAsSecs(GetServerTime() - sessionStartTime);
    }

    // returns active player time, i.e. session time spent in the game (excludes periods in buy gold etc)
    //
    float ActiveSessionDurationSecs()
    {
        // Same as SessionDurationSecs, minus the accumulated pause total. Example: 600 s since
        // start with 120 s paused gives 480.
        return ZALVATIAAnalyticsManager.TimeSpanAsSecs(GetServerTime() - sessionStartTime - gamePausedDuration);
    }

    #endregion

    #region ProfileValid

    /// <summary>
    /// Valid only when both the ProfileManager and ServerDataManager instances exist and
    /// ProfileManager reports it is safe to make requests. This gates every event through SA_Skip,
    /// as well as session start and finish, load and save.
    /// </summary>
    bool ProfileValid()
    {
        bool valid = false;
        if(ProfileManager.ValidInstance() && ServerDataManager.ValidInstance())
        {
            valid = MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest();
        }
        return valid;
    }
    #endregion
    #endregion

	#region Managed_Parts

    #region Standard_MonoBehaviour_callbacks

	/// <summary>
	/// Starts the save loop once, when the component starts. The loop runs for the component's
	/// lifetime.
	/// </summary>
	void Start()
	{
        base.StartCoroutine(PeriodicWrite());
	}

    /// <summary>
    /// A pause ends the session and sets sessionPaused. The first Update after that clears the flag
    /// and starts a new session, so sessions split at every app pause.
    /// </summary>
    void Update()
    {
        if(sessionPaused)
        {
            sessionPaused = false;
            OnSessionStart();
        }
    }

    /// <summary>
    /// First save check comes after 30 seconds, then one every 60 seconds. Nothing is sent unless a
    /// value is dirty, and SaveToPlayerProfile applies its own further checks.
    /// </summary>
    IEnumerator PeriodicWrite()
    {
        yield return new WaitForSeconds(30f);
        for( ; ;)
        {
            if(profileDataDirty)
            {
                SaveToPlayerProfile();
            }
            yield return new WaitForSeconds(60f);
        }
    }

    #region QuitOrSuspend

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Unless IgnoreSessionEnd(true) is in effect, a pause closes the current session.
    /// </summary>
    void OnApplicationPause()
    {
        if(!sessionEndIgnore)
        {
            OnSessionFinish();
        }
    }

    void OnSessionStart()
    {
        PlayerStartsSession();
    }

    /// <summary>
    /// sessionPaused is set before PlayerFinishesSession, so repeated pause notifications close the
    /// session only once. Update still restarts a session even if the finish did nothing because
    /// the profile was invalid.
    /// </summary>
    void OnSessionFinish()
    {
        if(!sessionPaused)
        {
            sessionPaused = true;       // session known to be ended
            PlayerFinishesSession();
        }

    }
    #endregion

    #endregion
    #region Session_Begin/End
    /// <summary>
    /// Begins a session only when a profile id is set, the profile is valid and no session is open;
    /// otherwise it does nothing. Exceptions are logged and not rethrown.
    /// </summary>
    void PlayerStartsSession()
    {
        try
        {
        	if(profileIdCurrent != string.Empty && ProfileValid() && !sessionStarted)
        	{
                // Set first, so a second call cannot open another session even if a later step
                // throws.
                sessionStarted = true;

                missionsAttemptedSession = 0;
        		missionsAttemptedFrenzySession = 0;
        		missionsCompletedSession = 0;

                missionWasSuccessful = false;

                // Increments the persisted lifetime session count, which marks the dictionary
                // dirty. LogEvent reports it as session_sequence on every event.
                sessionSequenceLifetime++;
        		// The start time comes from GetServerTime, so every later duration field is
        		// measured on the same clock.
        		sessionStartTime = GetServerTime();
        		sessionStartHealth =  MonoSingletonAuto<ProfileManager>.Instance.Health();
        		sessionStartXp = MonoSingletonAuto<ProfileManager>.Instance.XP();
        		sessionStartLevel = PlayerPromotionData.GetLevel(sessionStartXp);

                sessionGoldPurchased = 0;
        		sessionGoldEarnt = 0;
        		sessionGoldSpent = 0;

        		sessionCashEarnt = 0;
        		sessionCashSpent = 0;

                sessionTokensSpent = 0;
                sessionTokensEarnt = 0;

                sessionCartelChatsCreated = 0;
                sessionCartelChatVisited = false;

                sessionInspectTributeCount = 0;
                sessionRejectTributeCount = 0;
                sessionRequestTributeCount = 0;
                sessionSentTributeCount = 0;

                sessionCinemaAdWantedCount = 0;
                sessionCinemaAdAvailableCount = 0;
                sessionCinemaAdStartedCount = 0;
                sessionCinemaAdCompletedCount = 0;

                sessionInterstitialOpportunityCount = 0;
                sessionInterstitialAvailableCount = 0;
                sessionInterstitialViewedCount = 0;
                sessionInterstitialClickedCount = 0;
                sessionInterstitialVerifiedCount = 0;
                sessionInterstitialVerifiedFailedCount = 0;

                sessionPvpCashLost = 0;
                sessionPvpTrophiesLost = 0;
                sessionPvpTimesRaided = 0;
                sessionPvpRaidDefeats = 0;
                sessionPvpRaidVictories = 0;

                sessionInboxMsgsRead = 0;

                cartelMissionsAttempted = 0;
                cartelMissionsCompleted = 0;

                // Per-variant offer counts cover one session. OfferMadeToPlayer reports them at
                // session finish, before this clear runs at the next start.
                offerCounts.Clear();

	            // Starting the pause clock at session start with a zero total means
	            // ActiveSessionDurationSecs equals SessionDurationSecs until PauseGame is used.
	            gamePausedStartTime = sessionStartTime;
	            gamePausedDuration = new TimeSpan(0);

                // one interesting time is time since last login, which we compute at start of first session each time
                //
                if(!trackedSessionBootTimeStamp)
                {
                    // Runs once per app run. The stored current-login stamp becomes the previous
                    // one and this session's start replaces it, so the pair spans the gap between
                    // consecutive launches that reached a valid profile.
                    trackedSessionBootTimeStamp = true;

                    PreviousSessionLoginTimeStamp = CurrentSessionLoginTimeStamp;
                    CurrentSessionLoginTimeStamp = sessionStartTime.Ticks;

                    #region Accumulate_daily_logins

                    // mark day of the week player logged on
                    //
                    long secs = sessionStartTime.Ticks / TimeSpan.TicksPerSecond;
                    long mins = secs / 60;
                    long hours = mins / 60;
                    long days = hours / 24;
                    int dayOfWeek = (int)(days & 0x01F);

                    RollingDailyLoginBits |= 1<<(dayOfWeek & 0x01F);

                    #endregion
                }

				// The inhibit mask is refreshed from meta consts at each session start, so a
				// changed mask takes effect from the next session.
				eventInhibitMask = MetaConstsManager.metaConsts.eventInhibitMask;

                // code for setting up experiment strings
                //
                curExpKey = string.Empty;
                curExpVal = string.Empty;
                // The selected experiment takes priority. Only when there is none is the
                // experiment named by analyticsCurrentExperiment looked up, and an empty name
                // leaves both strings empty.
                var exp = MetaExperimentManager.GetSelectedExperiment();
                if(exp == null)
                {
                    string expKey = MetaConstsManager.metaConsts.analyticsCurrentExperiment;
                    if(!string.IsNullOrEmpty(expKey))
                    {
                        exp = MetaExperimentManager.GetExperimentValue(expKey);
                    }
                }
                if(exp != null)
                {
                    curExpKey = exp.Id;
                    curExpVal = exp.Value;
                }
        	}
        }
        catch(Exception ex)
        {
            Debug.LogError("PlayerStartsSession() : " + ex.ToString());
        }
    }

    /// <summary>
    /// Writes dirty lifetime values to the server, but only for the profile the dictionary belongs
    /// to: profileIdCurrent must match ProfileManager's current UID. Nothing is sent while another
    /// request is pending.
    /// </summary>
    void SaveToPlayerProfile()
    {
        try
        {
            if(!dicLock && profileDataDirty && profileIdCurrent != string.Empty && ProfileValid() &&
                       ((MetaID)profileIdCurrent == MonoSingletonAuto<ProfileManager>.Instance.GetUID()))
            {
                // Builds a flat list of alternating key and value strings, e.g.
                // ["v0","7","v5","3"], the same layout LoadFromPlayerProfile parses. Indexing
                // dicDirty by every dicInt key relies on both dictionaries holding the same keys,
                // which is true after LoadFromPlayerProfile clears them and SetDicVal refills both
                // together.
                List<string> keys = new List<string>(16);
                foreach(var kvp in dicInt)
                {
                    if(dicDirty[kvp.Key])
                    {
                        keys.Add(kvp.Key);
                        keys.Add(kvp.Value.ToString());
                    }
                }
                // Flags are cleared before sending; a server error marks this batch dirty again
                // in the callback.
                SetDirtyFlags(false);

                if(keys.Count != 0)
                {
                    // The lock is held until the callback runs.
                    dicLock = true;

                    MonoSingletonAuto<ProfileManager>.Instance.RequestSetAnalyticData(keys.ToArray(), delegate(bool svrError)
                    {
                        // The callback releases the lock. A server error marks the sent keys
                        // dirty again so a later save resends them.
                        dicLock = false;

                        if(svrError)
                        {
                            string serverErrorString = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
                            for(int i = 0; i < keys.Count; i += 2)
                            {
                                if(dicInt.ContainsKey(keys[i]))
                                {
                                    dicDirty[keys[i]] = true;
                                    profileDataDirty = true;
                                }
                            }
                        }
                    });
                }
            }
        }
        catch(Exception)
        {
            // On any exception, both the lock and all dirty flags are cleared, so the periodic
            // save loop cannot stay blocked.
            dicLock = false;
            SetDirtyFlags(false);
        }
    }

    /// <summary>
    /// Replaces the dictionary with the server copy. Both dictionaries are emptied first, so the
    /// default entries are dropped and every key reads as 0 until the response arrives. del is
    /// invoked from the server callback with the error flag; if the profile is not valid, no
    /// request is made and del is never called.
    /// </summary>
    void LoadFromPlayerProfile(Action<bool> del)
    {
        try
        {
            // be pedantic in case things go wrong and leave dictionary partially initialized
            //
            dicInt.Clear();
            dicDirty.Clear();
            SetDirtyFlags(false);

            if(ProfileValid())
            {
                // The lock keeps saves from mixing with the incoming data until the response has
                // been handled.
                dicLock = true;

                MonoSingletonAuto<ProfileManager>.Instance.RequestGetAnalyticData(delegate(bool svrError)
                {
                    // Released before parsing.
                    dicLock = false;

                    if(!svrError)
                    {
                        string[] data = MonoSingletonAuto<ProfileManager>.Instance.AnalyticData;

                        // Expects alternating key and value strings, e.g. ["v0","12","v3","40"]. A
                        // null, empty or odd-length array is ignored as a whole, and the
                        // dictionary stays empty.
                        if(data != null && data.Length != 0 && ((data.Length & 1)==0))
                        {
                            for(int i=0; i<data.Length; i+=2)
                            {
                                string key = data[i];
                                string valStr = data[i+1];

                                long val;
                                // A value that does not parse as a long is skipped, and the
                                // remaining pairs still load.
                                if(long.TryParse(valStr, out val))
                                {
                                    SetDicVal(key, val);
                                }
                                else
                                {
                                    // string coding error or dat corruption
                                    //
                                }
                            }
                        }
                    }
                    else
                    {
                        string serverErrorString = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
                    }

                    // The loaded values came from the server, so their dirty flags are cleared to
                    // stop them being written straight back.
                    SetDirtyFlags(false);
                    del(svrError);
                });
            }
        }
        catch(Exception)
        {
            dicLock = false;
            dicInt.Clear();
            dicDirty.Clear();
            SetDirtyFlags(false);
        }
    }
    #endregion


    #region Event_handlers

	#region PlayerProfileChanged

    /// <summary>
    /// Coroutine run when a profile becomes active. It records the profile UID and tweak version,
    /// loads lifetime values, waits for the load callback and starts a session, then reports the
    /// load error flag through del. With no valid profile it leaves the id empty and reports true
    /// at once.
    /// </summary>
    public IEnumerator PlayerProfileChanged_Async(Action<bool> del)
    {
        profileIdCurrent = string.Empty;

        if(ProfileValid())
        {
            profileIdCurrent = (string)MonoSingletonAuto<ProfileManager>.Instance.GetUID();

            tweakVersion = MetaConstsManager.metaConsts.tweakVersion;
                    
            bool responseComplete = false;
            bool responseError = false;

            LoadFromPlayerProfile(delegate(bool error)
            {
                responseComplete = true;
                responseError = error;
            });

            // Yields one frame at a time until the load callback runs; there is no timeout.
            while(!responseComplete)
            {
                yield return null;
            }

            // Runs even when the load failed, so a session can start on an empty dictionary.
            PlayerStartsSession();

            // Only the first profile change of an app run takes this path. Example: a loaded
            // session count of 5 becomes 6 at the start above, the finish event reports 6, and the
            // restart makes it 7.
            if(!sentSessionStart)
            {
                sentSessionStart = true;
                PlayerFinishesSession();        // force events into event queue then discard as profile is not ready
                PlayerStartsSession();
            }

            del(responseError);
        }
        else
        {
            del(true);
        }
    }

    /// <summary>
    /// Closes the session and writes dirty values before profileIdCurrent is cleared, because both
    /// steps need a non-empty id that matches the current profile.
    /// </summary>
    public void PlayerProfileChanging()
    {
        try
        {
            if(profileIdCurrent != string.Empty && ProfileValid())
            {
                PlayerFinishesSession();
                SaveToPlayerProfile();      // ensure we write dictionary when profile changes
            }
            profileIdCurrent = string.Empty;
        }
        catch(Exception)
        {
            // should be ok to eat all exceptions here, although pointless
        }
    }
    #endregion

    #region LogEvent
    /// <summary>
    /// Fills ZALVATIAAnalyticsManager.CommonPayload with per-player and per-event fields, then passes
    /// the event name, the event dictionary and the server time to ZALVATIAAnalyticsManager.LogEvent.
    /// GetServerTime is read once, so event_timestamp, event_datestamp and local_timedelta all
    /// agree.
    /// </summary>
    void LogEvent(string eventName, Dictionary<string, object> dic)
    {
        #region Analytics_common_part
        var common = ZALVATIAAnalyticsManager.CommonPayload;

        ProfileManager pm = MonoSingletonAuto<ProfileManager>.Instance;

        Profile prof = pm.GetProfile();
        DateTime firstLoginTimeStamp = prof.FirstLogin.Time();
        DateTime firstLoginDateStamp = ZALVATIAAnalyticsManager.SetTimeZero(firstLoginTimeStamp);

        DateTime now = GetServerTime();

        string characterBodyType = string.Empty;

        // character_body_type stays empty unless the body card is found and its definition is a
        // CharacterCardDefinition.
        MetaCard cardBody = pm.FindCard(MonoSingletonAuto<ProfileManager>.Instance.GetBody());
        if(cardBody != null)
        {
            var cardDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(cardBody.externalID) as CharacterCardDefinition;
            if(cardDef != null)
            {
                characterBodyType = cardDef.bodyType;
            }
        }

        // Post-increment, so the first event of a run carries event_index 0.
        common["event_index"] = eventIndex++;
        common["tweak_version"] = tweakVersion;
        common["data2_indicator"] = prof.Specere;

        common["session_sequence"] = sessionSequenceLifetime;
        common["player_id"] = pm.GetAnalID();
        common["cartel_id"] = prof.CartelUID;
        common["character_body_type"] = characterBodyType;

        common["first_game_played_at"] = ZALVATIAAnalyticsManager.ToISO8601(firstLoginTimeStamp);
        common["first_game_played_on"] = ZALVATIAAnalyticsManager.ToISO8601(firstLoginDateStamp);
        // Whole days between the two SetTimeZero values. The int cast drops any fraction, so 3.5
        // days reports 3.
        common["days_since_first_game"] = (int)((ZALVATIAAnalyticsManager.SetTimeZero(now) - firstLoginDateStamp).TotalDays);

        common["acquisition_network"] = acquisitonNetwork;
        common["acquisition_campaign"] = acquisitonCampaign;
        common["acquisition_adgroup"] = acquisitonAdgroup;
        common["acquisition_creative"] = acquisitonCreative;

        common["event_timestamp"] = ZALVATIAAnalyticsManager.ToISO8601(now);
        common["event_datestamp"] = ZALVATIAAnalyticsManager.ToISO8601(ZALVATIAAnalyticsManager.SetTimeZero(now));
        // Device UTC minus server time, in seconds; positive when the device clock is ahead.
        // Before a valid profile has been seen, GetServerTime returns device UTC, so this is near
        // 0.
        common["local_timedelta"] = ZALVATIAAnalyticsManager.TimeSpanAsSecs(DateTime.UtcNow - now);
        common["game_language"] = MonoSingletonAuto<LanguageManager>.Instance.GameLanguage;

        common["current_exp_key"] = curExpKey;
        common["current_exp_value"] = curExpVal;

        common["vip_level"] = pm.VIPToken();
        common["pvp_trophy_count"] = pm.Trophies();
        common["current_player_level"] = pm.Progression();
        common["cash_cap"] = pm.CalulateCashCap();
    
        #endregion

        ZALVATIAAnalyticsManager.LogEvent(eventName, dic, now);
    }
    #endregion

    #region PrepareForEvents

    /// <summary>
    /// Captures the gold, cash and token balances. Call it before a purchase, build or cartel
    /// creation, so that event's before/after fields compare the right values.
    /// </summary>
    public void PrepareForEvents()
    {
        lastGoldBalance = MonoSingletonAuto<ProfileManager>.Instance.Gold();
        lastCashBalance = MonoSingletonAuto<ProfileManager>.Instance.Cash();
        lastTokenBalance = MonoSingletonAuto<ProfileManager>.Instance.Token();
    }

    #endregion
	#region player_starts_mission

    public void PlayerStartsMission()
    {
    }

	#endregion

    #region player_completes_mission

    /// <summary>
    /// One event dictionary built over several calls: OpenPlayerCompletesMission clears it,
    /// SetMissionCompleteValue fills it, and FinalisePlayerCompletesMission adds mission_sequence
    /// and sends it. Because the dictionary is reused, calls must follow that order for one mission
    /// at a time.
    /// </summary>
    Dictionary<string, object> dicMissionComplete = new Dictionary<string, object>(128);

    public void OpenPlayerCompletesMission()
    {
        dicMissionComplete.Clear();
    }

    // flatten to string form
    //
    public void SetMissionCompleteValue(string key, object val)
    {
        // Collections become one comma-separated string of their non-empty item texts; for
        // example, {"a", "", "b"} becomes "a,b". A string is not an ICollection, so it is stored
        // as it is. Items are converted with ToString, so a null item throws.
        if(val is System.Collections.ICollection)
        {
            stringBuf.Length = 0;
            foreach(var item in val as System.Collections.ICollection)
            {
                string str = item.ToString();
                if(!string.IsNullOrEmpty(str))
                {
                    stringBuf.Append(str);
                    stringBuf.Append(',');
                }
            }

            // Removes the separator left after the last item. A collection with only empty items
            // yields an empty string.
            if(stringBuf.Length != 0 && stringBuf[stringBuf.Length-1] == ',')
            {
                stringBuf.Length--;
            }

            dicMissionComplete[key] = stringBuf.ToString();
        }
        else
        {
            dicMissionComplete[key] = val;
        }
    }

    /// <summary>
    /// Result of the most recently finalised mission. It is reset at session start, and MarmiteTest
    /// and TributeAction report it.
    /// </summary>
    bool missionWasSuccessful;

    /// <summary>
    /// Counts the mission as attempted, and as completed when mission_success_indicator is true,
    /// then sends player_completes_mission. When SA_Skip returns true, nothing is counted at all.
    /// </summary>
    public void FinalisePlayerCompletesMission()
    {
        try
        {
            // NB: check this predicate (should be as for 'session_end' but safer to avoid crash and quicker)
            //
			if(SA_Skip(EventMask.PlayerCompletesMission))
			{
				return;
			}

        	missionsAttemptedSession++;
        	missionsAttemptedLifetime++;

            // The value must be a boxed bool; a missing key counts as a failure.
            const string mskey = "mission_success_indicator";
            missionWasSuccessful = false;
            if(dicMissionComplete.ContainsKey(mskey))
            {
                missionWasSuccessful = (bool)dicMissionComplete[mskey];
            }

            // A mission counts toward frenzy attempts only when frenzy_mode_toggle_count holds a
            // non-zero int; other numeric types are ignored.
            const string gmkey = "frenzy_mode_toggle_count";
            object frenzyModeToggleCountVal;
            if(dicMissionComplete.TryGetValue(gmkey, out frenzyModeToggleCountVal))
            {
                if(frenzyModeToggleCountVal is int && ((int)frenzyModeToggleCountVal) != 0)
                {
                    missionsAttemptedFrenzySession++;
                }
            }

      		if(missionWasSuccessful)
        	{
        		missionsCompletedSession++;
        		missionsCompletedLifetime++;
        	}

            // Added after the increment, so the first mission ever reports 1.
            dicMissionComplete["mission_sequence"] = missionsAttemptedLifetime;

        	LogEvent("player_completes_mission", dicMissionComplete);
        }
        catch(Exception)
        {
            // eat exception, ensure that 'session_completes_mission' can get through
        }
    }
    #endregion

    #region player_completes_cartel_mission

    /// <summary>
    /// Only tallies; the totals appear as cartel_missions_attempted and cartel_missions_completed
    /// in the finish event.
    /// </summary>
    public void PlayerCompletesCartelMission(bool won)
    {
        cartelMissionsAttempted++;
        if(won)
        {
            cartelMissionsCompleted++;
        }
    }

    #endregion

    #region player_finishes_session

    /// <summary>
    /// Closes an open session: gathers end-of-session values, sends player_finishes_session unless
    /// it is inhibited, then reports offer counts. Any exception is swallowed.
    /// </summary>
    public void PlayerFinishesSession()
    {
        try
        {
        	if(profileIdCurrent != string.Empty && ProfileValid() && sessionStarted)
        	{
                // Cleared before anything else, so the session counts as closed even if a later
                // step throws, and a second call before the next start does nothing.
                sessionStarted = false;

                ProfileManager pm = MonoSingletonAuto<ProfileManager>.Instance;

                #region Get_core_data_accumulations
                float sessionEndHealth = pm.Health();
        		int sessionEndXp = pm.XP();
        		int sessionEndLevel = PlayerPromotionData.GetLevel(sessionEndXp);

                // True only when the lifetime session count is exactly 1, that is, the first
                // session recorded for this profile.
                bool firstSessionInd = ((sessionSequenceLifetime==1) ? true : false);

                int tributesOutstanding = 0;
                bool pvpEnabled = false;
                bool cartelEnabled = false;

                // Percentage of this session's attempts that were played in frenzy mode, or 0 when
                // nothing was attempted. Example: 3 frenzy attempts out of 12 gives 3 × 100 / 12 =
                // 25.
                float frenzyModeTotalPercentage = (missionsAttemptedSession == 0) ? 0f : (((float)missionsAttemptedFrenzySession * 100f) / (float)missionsAttemptedSession);

                // These lookups have their own try block, so a failure keeps the defaults (0
                // tributes, both flags false) and the event is still sent.
                try
                {
                    // count number of outstanding tributes
                    //
                    if(pm.Chests != null)
                    {
                        foreach(var chest in pm.Chests)
                        {
                            if(chest != null)
                            {
                                // Counts entries whose active time has passed and that are not
                                // chests.
                                if( chest.ActiveTime.IsInThePast() && (!chest.IsChest()) )
                                {
                                    tributesOutstanding++;
                                }
                            }
                        }
                    }

                    pvpEnabled = MonoSingletonAuto<PVPManager>.Instance.PVPIsPlayable();
                    // Cartel counts as enabled once the player owns at least one
                    // "blueprintCartelMansion".
                    cartelEnabled = (PlayerMapManager.GetNumberOwned("blueprintCartelMansion") != 0);
                }
                catch
                {
                    // eat if exception here
                }
                #endregion

				// This check covers only the finish event. OfferMadeToPlayer below runs either way
				// and checks its own mask bit.
				if(!SA_Skip(EventMask.PlayerFinishesSession))
				{
					// sessionEndSequence++ is inside the initializer, so the first finish event of
					// a run reports 0. gold_acquired adds earned and purchased gold; for example,
					// 40 earned and 500 purchased gives 540.
					Dictionary<string, object> dic = new Dictionary<string, object> {

						{ "session_end_sequence",   sessionEndSequence++ },
						{ "mission_sequence",       missionsAttemptedLifetime },

						{ "missions_attempted" ,    missionsAttemptedSession },
						{ "missions_attempted_frenzy_mode" ,    missionsAttemptedFrenzySession },
						{ "missions_attempted_frenzy_mode_perc" ,   frenzyModeTotalPercentage },
						{ "missions_completed" ,    missionsCompletedSession },

						{ "duration_secs",          SessionDurationSecs() },
						{ "playtime_duration_secs", ActiveSessionDurationSecs() },

						{ "health_at_start",        sessionStartHealth },
						{ "health_at_finish",       sessionEndHealth },
						{ "health_delta",           sessionEndHealth - sessionStartHealth },

						{ "xp_at_start",            sessionStartXp },
						{ "xp_at_end",              sessionEndXp },
						{ "xp_delta",               sessionEndXp - sessionStartXp },

						{ "player_level_at_start",  sessionStartLevel },
						{ "player_level_at_end",    sessionEndLevel },
						{ "player_level_delta",     sessionEndLevel - sessionStartLevel },

						{ "gold_balance",           pm.Gold() },
						{ "gold_spent",             sessionGoldSpent },
						{ "gold_acquired",          sessionGoldEarnt + sessionGoldPurchased },
						{ "gold_acquired_purchased",    sessionGoldPurchased },
						{ "gold_acquired_non_purchase",    sessionGoldEarnt },

						{ "cash_balance",           pm.Cash() },
						{ "cash_spent",             sessionCashSpent },
						{ "cash_earned",            pm.analTotalCash },
						{ "cash_earned_non_mission",   (pm.analTotalCash - pm.analMissionCash) },

						{ "cinema_token_balance",   pm.Token() },
						{ "cinema_tokens_spent",    sessionTokensSpent },
						{ "cinema_tokens_earned",   sessionTokensEarnt },

						{ "started_at",             ZALVATIAAnalyticsManager.ToISO8601(sessionStartTime) },
						{ "started_on",             ZALVATIAAnalyticsManager.ToISO8601(ZALVATIAAnalyticsManager.SetTimeZero(sessionStartTime)) },
						{ "finished_at",            ZALVATIAAnalyticsManager.ToISO8601(GetServerTime()) },

						// extra fields, to measure overall plays of the game
						//
						{ "first_session_indicator",    firstSessionInd },

						{ "last_ui_point",				gamePointCurrent },
						{ "previous_ui_points",			GetLastGamePoints() },
                        { "video_ad_provider",          videoAdProvider },

						{ "cinema_ad_wanted_count",     sessionCinemaAdWantedCount },
						{ "cinema_ad_available_count",     sessionCinemaAdAvailableCount },
						{ "cinema_ad_started_count",    sessionCinemaAdStartedCount },
						{ "cinema_ad_completed_count",    sessionCinemaAdCompletedCount },
						{ "cartel_chats_created_count",        sessionCartelChatsCreated },
						{ "cartel_chat_visited_indicator",     sessionCartelChatVisited },
						{ "outstanding_tribute_count",         tributesOutstanding },
						{ "inspect_tribute_count",             sessionInspectTributeCount },
						{ "reject_tribute_count",              sessionRejectTributeCount },
						{ "request_tribute_count",             sessionRequestTributeCount },
						{ "sent_tribute_count",                sessionSentTributeCount },

                        { "pvp_cash_lost",                     sessionPvpCashLost },
                        { "pvp_trophies_lost",                 sessionPvpTrophiesLost },
                        { "pvp_times_raided",                  sessionPvpTimesRaided },
                        { "pvp_raid_defeats",                  sessionPvpRaidDefeats },
                        { "pvp_raid_victories",                sessionPvpRaidVictories },

                        { "cartel_missions_attempted",         cartelMissionsAttempted },
                        { "cartel_missions_completed",         cartelMissionsCompleted },
                        { "inbox_messages_read",               sessionInboxMsgsRead },
                        { "inbox_messages_left_unread",        ChatInboxManager.UnreadMessageCount },
                        { "pvp_enabled",                       pvpEnabled },
                        { "cartel_enabled",                    cartelEnabled },
					};

					LogEvent("player_finishes_session", dic);
				}

                // determine if we should submit offers
                //
                OfferMadeToPlayer();
        	}
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

	#region player_receives_card

    /// <summary>
    /// Reports one card reward with the mission counts and session duration at that moment; no
    /// counters change.
    /// </summary>
    public void PlayerReceivesCard(string rewardReason, string sourceId, string cardName, string cardRarity, int cardLevel, int itemQuantity)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerReceivesCard))
			{
				return;
			}

			Dictionary <string, object> dic = new Dictionary<string, object> {
        		{ "last_mission_sequence",          missionsAttemptedLifetime },
        		{ "last_mission_this_session_sequence",  missionsAttemptedSession },
        		{ "duration_this_session_sec", SessionDurationSecs() },
        		{ "reward_reason",          rewardReason },
        		{ "source_id",              sourceId },
        		{ "card_name",              cardName },
        		{ "card_rarity",            cardRarity },
        		{ "card_level",             cardLevel },
        		{ "item_quantity",          itemQuantity },
            };
			LogEvent("player_receives_card", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion


	#region player_visits_gold_store

    /// <summary>
    /// Increments the lifetime store visit count before building the event, so the first visit
    /// reports store_visit_count 1. Completed maps to successful, Cancelled to cancelled, and every
    /// other code to rejected. duration_of_store_visit is the current server time minus
    /// purchaseStartTime.
    /// </summary>
    public void PlayerVisitsGoldStore(PurchaseManager.PurchaseErrorCodes errorCode, string errorText, string storeName, int goldQuantity, int priceTier, float totalPricePaid, string currencyCode, DateTime purchaseStartTime)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerVisitsGoldStore))
			{
				return;
			}

        	storeVisitsLifetime++;

            bool purchaseSuccessful = false;
            bool purchaseCancelled = false;
            bool purchaseRejected = false;
            switch(errorCode)
            {
                case PurchaseManager.PurchaseErrorCodes.Completed:
                    purchaseSuccessful = true;
                    break;

                case PurchaseManager.PurchaseErrorCodes.Cancelled:
                    purchaseCancelled = true;
                    break;

                default:
                    purchaseRejected = true;
                    break;
            }

            Dictionary<string, object> dic = new Dictionary<string, object>() {

                { "store_name",                     SmartIAPListener.StoreName },
                { "store_visit_count",              storeVisitsLifetime },
                { "lifetime_mission_sequence",      missionsAttemptedLifetime },
                { "session_mission_sequence",       missionsAttemptedSession },

                { "duration_this_session_sec",      SessionDurationSecs() },

                { "duration_of_store_visit",        ZALVATIAAnalyticsManager.TimeSpanAsSecs(GetServerTime() - purchaseStartTime) },

                { "previous_gold_balance",          lastGoldBalance },
                { "current_gold_balance",           MonoSingletonAuto<ProfileManager>.Instance.Gold() },
                { "gold_quantity",                  goldQuantity },

				{ "price_tier", 					priceTier },
				{ "total_price_paid", 				totalPricePaid },
				{ "currency", 						ZALVATIAAnalyticsManager.FixNull(currencyCode).ToLower() },

                { "purchase_count",                 goldPurchaseCountLifetime },
                { "purchase_successful_indicator",  purchaseSuccessful },
                { "purchase_cancelled_indicator",   purchaseCancelled },
                { "purchase_rejected_indicator",    purchaseRejected },
                { "purchase_error_code",            errorCode.ToString() },

                { "purchase_error_text",            errorText },

                { "last_ui_point",                  gamePointCurrent },
                { "previous_ui_points",             GetLastGamePoints() },

                { "show_offers",                    MonoSingletonAuto<PurchaseManager>.Instance.PurchaseOffers },
            };
			LogEvent("player_visits_gold_store", dic);

        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

	#region player_purchases_gold

    /// <summary>
    /// Reads its details from PurchaseManager's current purchase fields, so it must be called while
    /// those still describe the purchase being reported.
    /// </summary>
    public void IapAction(string actionSource, PurchaseManager.PurchaseErrorCodes errorCode, string errorText)
    {
        try
        {
            if(SA_Skip(EventMask.IapAction))
            {
                return;
            }

            PurchaseManager pm = MonoSingletonAuto<PurchaseManager>.Instance;

            string uid = pm.PurchaseUid;
            string storeName = pm.PurchaseStoreName;
            string iapId = pm.PurchaseIapId;
            int goldQuantity = pm.PurchaseGoldQuantity;
            int priceTier = pm.PurchasePriceTier;
            float totalPricePaid = pm.PurchaseTotalPricePaid;
            string currencyCode = pm.PurchaseCurrencyCode;

            string offerUID = pm.PurchaseOfferUID;

            // None and Completed count as success; any other code sends action_success false.
            bool success = false;
            switch(errorCode)
            {
                case PurchaseManager.PurchaseErrorCodes.None:
                    success = true;
                    break;

                case PurchaseManager.PurchaseErrorCodes.Completed:
                    success = true;
                    // Only a "VerifyEnd" completion updates the purchase totals; for example, 500
                    // gold adds 1 to the lifetime purchase count and 500 to the session's
                    // purchased gold. A Completed code from any other source logs success without
                    // changing the totals.
                    if(actionSource == "VerifyEnd")
                    {
                        goldPurchaseCountLifetime++;
                        sessionGoldPurchased += goldQuantity;                   // our player here spent money on gold
                    }
                    break;
            }

            Dictionary<string, object> dic = new Dictionary<string, object>() {

                { "action_source",                  actionSource },
                { "action_success",                 success },

                { "error_code",                     errorCode.ToString() },
                { "error_text",                     errorText },

                { "purchase_count",                 goldPurchaseCountLifetime },

                { "uid",                            uid },
                { "store_name",                     storeName },

                { "iap_id",                         iapId },
                { "gold_quantity",                  goldQuantity },

				{ "price_tier", 					priceTier },
				{ "total_price_paid", 				totalPricePaid },
				{ "currency", 						ZALVATIAAnalyticsManager.FixNull(currencyCode).ToLower() },

                { "show_offers",                    pm.PurchaseOffers },

                { "offer_uid",                      offerUID },
            };
            LogEvent("iap_action", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }
    #endregion

    #region player_purchases_item

    /// <summary>
    /// Outcome passed to PlayerPurchasesItem; each value sets exactly one of the three indicator
    /// fields.
    /// </summary>
    public enum ItemPurchaseErrorCodes
    {
        Ok,
        Cancelled,
        Rejected,
    }

    public void PlayerPurchasesItem(ItemPurchaseErrorCodes errorCode, string errorText, string itemType, string itemCode, int quantity, int totalCashPaid, int totalGoldPaid, int totalTokensPaid, bool tutorialIndicator = false)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerPurchasesItem))
			{
				return;
			}

            // Spending and the lifetime count change only for Ok. Cancelled and rejected attempts
            // are logged with the totals unchanged.
            if(errorCode == ItemPurchaseErrorCodes.Ok)
            {
        		itemPurchaseCountLifetime++;
                sessionCashSpent += totalCashPaid;
                sessionGoldSpent += totalGoldPaid;
                sessionTokensSpent += totalTokensPaid;
            }
			// Runs for every outcome, so item_type_purchase_count counts attempts of that type,
			// not only successes. The count is saved to the server with the item type as its key.
			int itemTypeCount = CountItem(itemType);

			Dictionary<string, object> dic = new Dictionary<string, object> {
                { "lifetime_mission_sequence",      missionsAttemptedLifetime },
                { "session_mission_sequence",       missionsAttemptedSession },

        		{ "duration_this_session_sec",      SessionDurationSecs() },

                { "item_type",                      itemType },
                { "item_code",                      itemCode },
                { "quantity",                       quantity },
                { "total_cash_paid",                totalCashPaid },
                { "total_gold_paid",                totalGoldPaid },
                { "total_tokens_paid",              totalTokensPaid },
                { "gold_balance_before",            lastGoldBalance },
                { "gold_balance_after",             MonoSingletonAuto<ProfileManager>.Instance.Gold() },
                { "cash_balance_before",            lastCashBalance },
                { "cash_balance_after",             MonoSingletonAuto<ProfileManager>.Instance.Cash() },
                { "token_balance_before",           lastTokenBalance },
                { "token_balance_after",            MonoSingletonAuto<ProfileManager>.Instance.Token() },
                { "overall_purchase_count",         itemPurchaseCountLifetime },
                { "item_type_purchase_count",       itemTypeCount },

				{ "purchase_successful_indicator",  errorCode == ItemPurchaseErrorCodes.Ok },
				{ "purchase_cancelled_indicator",   errorCode == ItemPurchaseErrorCodes.Cancelled },
				{ "purchase_rejected_indicator",    errorCode == ItemPurchaseErrorCodes.Rejected },
				{ "purchase_rejected_reason",       errorText },

                { "last_ui_point",                  gamePointCurrent },
                { "previous_ui_points",             GetLastGamePoints() },

                { "tutorial_indicator",             tutorialIndicator },

            };
            LogEvent("player_purchases_item", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_initiates_build_action

    /// <summary>
    /// Per-session count of missions played with frenzy mode toggled. It is reset at session start
    /// and used for the frenzy fields of the finish event.
    /// </summary>
    int missionsAttemptedFrenzySession;

    /// <summary>
    /// Start, Insta and Skip add to the lifetime build count; Abort and Destroy do not.
    /// </summary>
    public enum BuildActions { Start, Insta, Skip, Abort, Destroy }

    public void PlayerInitiatesBuildAction(BuildActions action, string buildingType, int buildingLevel, TimeSpan buildDuration, TimeSpan defaultBuildDuration, int cashPrice, int goldPrice)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerInitiatesBuildAction))
			{
				return;
			}

            switch(action)
            {
                case BuildActions.Start:
                case BuildActions.Insta:
                case BuildActions.Skip:
                    buildCountLifetime++;
                    break;
            }
            // Checked after the increment, so the first Start, Insta or Skip reports true. An
            // Abort or Destroy while the count is 1 also reports true.
            bool firstBuildInd = ((buildCountLifetime == 1) ? true : false); 

            // Durations are reported in minutes. scheduled_completion_time is the current server
            // time plus buildDuration. action is stored as the enum value itself.
            Dictionary<string, object> dic = new Dictionary<string, object> {

                { "lifetime_mission_sequence",      missionsAttemptedLifetime },
                { "session_mission_sequence",       missionsAttemptedSession },

        		{ "duration_this_session_sec",      SessionDurationSecs() },

                { "previous_gold_balance",          lastGoldBalance },
                { "current_gold_balance",           MonoSingletonAuto<ProfileManager>.Instance.Gold() },
                { "previous_cash_balance",          lastCashBalance },
                { "current_cash_balance",           MonoSingletonAuto<ProfileManager>.Instance.Cash() },

                { "build_sequence",                 buildCountLifetime },
                { "building_type",                  buildingType },
                { "building_level",                 buildingLevel },

                { "build_duration",                 ZALVATIAAnalyticsManager.TimeSpanAsMins(buildDuration) },
                { "default_build_duration",         ZALVATIAAnalyticsManager.TimeSpanAsMins(defaultBuildDuration) },
                { "scheduled_completion_time",      ZALVATIAAnalyticsManager.ToISO8601(GetServerTime() + buildDuration) },

                // investigating whether price is a factor

                { "cash_price",                     cashPrice },
                { "gold_price",                     goldPrice },

                { "action",                         action },

                { "first_build_indicator",          firstBuildInd },

                { "previous_ui_points",             GetLastGamePoints() },
            };
            LogEvent("player_initiates_build_action", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

	#region player_joins_cartel

    /// <summary>
    /// Reports joining a cartel, with the player level derived from current XP through
    /// PlayerPromotionData.GetLevel; no counters change.
    /// </summary>
    public void PlayerJoinsCartel(string invitedByPlayerId, string acceptingPlayerId, string idOfCartelJoined, bool isOpen)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerJoinsCartel))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },
                { "last_mission_this_session_sequence",  missionsAttemptedSession },

				{ "current_player_level", 			PlayerPromotionData.GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP()) },

                { "duration_this_session_sec",      SessionDurationSecs() },

                { "invited_by_player_id",           invitedByPlayerId },

                { "last_ui_point",                  gamePointCurrent },
                { "previous_ui_points",             GetLastGamePoints() },

                { "open_cartel_indicator",          isOpen },

				{ "accepting_player_id", 			acceptingPlayerId },
            };
            LogEvent("player_joins_cartel", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_requests_join_cartel

    /// <summary>
    /// Same shape as the join event, but for a request to join. The player level also comes from
    /// current XP.
    /// </summary>
    public void PlayerRequestsJoinsCartel(string requestedToJoinCartelId, bool isOpen)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerRequestsJoinsCartel))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },
                { "last_mission_this_session_sequence",  missionsAttemptedSession },

        		{ "duration_this_session_sec",  SessionDurationSecs() },

				{ "requested_to_join_cartel_id", 	requestedToJoinCartelId },

                { "last_ui_point",                  gamePointCurrent },
                { "previous_ui_points",             GetLastGamePoints() },

				{ "open_cartel_indicator",          isOpen },
				{ "current_player_level", 			PlayerPromotionData.GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP()) },
            };
			LogEvent("player_requests_join_cartel", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_rejects_join_cartel_request

    /// <summary>
    /// Only the rejected player's id is added; the common payload supplies everything else.
    /// </summary>
    public void PlayerRejectsJoinCartelRequest(string playerIdRejected)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerRejectsJoinCartelRequest))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
				{ "player_id_rejected", 			playerIdRejected },
            };
			LogEvent("player_rejects_join_cartel_request", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_leaves_cartel
    
    /// <summary>
    /// Reports leaving a cartel, with the id of the cartel that was left and the current level.
    /// </summary>
    public void PlayerLeavesCartel(string lastCartelId)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerLeavesCartel))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },
                { "last_mission_this_session_sequence",  missionsAttemptedSession },

        		{ "duration_this_session_sec",  SessionDurationSecs() },

				{ "last_cartel_id", 				lastCartelId },
				{ "current_player_level", 			PlayerPromotionData.GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP()) },
            };
			LogEvent("player_leaves_cartel", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_kicks_player_from_cartel

    /// <summary>
    /// Reports a kick, with the kicked player's id and the lifetime mission count.
    /// </summary>
    public void PlayerKicksPlayerFromCartel(string playerIdKicked)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerKicksPlayerFromCartel))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },

				{ "player_id_kicked", 			playerIdKicked },
            };
            LogEvent("player_kicks_player_from_cartel", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

    #region player_creates_cartel

    /// <summary>
    /// The after-balances are computed from the PrepareForEvents snapshot, not read from the
    /// profile; for example, 1000 cash before and 250 paid reports 750 after.
    /// </summary>
    public void PlayerCreatesCartel(int cashPaid, int goldPaid)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerCreatesCartel))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },
                { "last_mission_this_session_sequence",  missionsAttemptedSession },

                { "cash_balance_before",            lastCashBalance },
                { "cash_paid",                cashPaid },
                { "cash_balance_after",             lastCashBalance - cashPaid },

                { "gold_balance_before",            lastGoldBalance },
                { "gold_paid",                goldPaid },
                { "gold_balance_after",             lastGoldBalance - goldPaid },

                { "current_player_level", 			PlayerPromotionData.GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP()) },
            };
			LogEvent("player_creates_cartel", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

	#region player_requests_cards

    /// <summary>
    /// The three requested card names are sent as separate fields, passed through as given.
    /// </summary>
    public void PlayerRequestsCards(string cardRequestId, string missionId, string tributeGachaId, string cardRequested1, string cardRequested2, string cardRequested3)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerRequestsCards))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },

				{ "card_request_id", 	cardRequestId },
				{ "mission_id", 	missionId },
				{ "tribute_gacha_id", tributeGachaId },
				{ "card_requested_1", 	cardRequested1 },
				{ "card_requested_2", 	cardRequested2 },
				{ "card_requested_3", 	cardRequested3 },
            };
			LogEvent("player_requests_cards", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

	#endregion
	#region player_gifts_card
    /// <summary>
    /// Shares card_request_id with player_requests_cards, together with the gifted player and the
    /// card name.
    /// </summary>
    public void PlayerGiftsCard(string cardRequestId, string giftedPlayerId, string cardName)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerGiftsCard))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "last_mission_sequence",          missionsAttemptedLifetime },

				{ "card_request_id", 	cardRequestId },
				{ "gifted_player_id", giftedPlayerId },
				{ "card_name", 	cardName },
            };
			LogEvent("player_gifts_card", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }
	#endregion

	#region player_requests_ad

    /// <summary>
    /// Sent as its name string in ad_type.
    /// </summary>
    public enum AdTypes
    {
        Banner,
        Interstitial,
        Video,
    };

    /// <summary>
    /// Reports one ad request with its outcome flags exactly as given. The per-session cinema and
    /// interstitial counters are kept separately by their own methods.
    /// </summary>
    public void PlayerRequestsAd(bool adCancelled, bool adAvailable, bool adCompleted, bool adVerified, string adProvider, string adSource, AdTypes adType)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerRequestsAd))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "mission_sequence",               missionsAttemptedLifetime },

				{ "ad_source", 	adSource },
				{ "ad_type", 	    	adType.ToString() },
				{ "ad_cancelled_indicator", 	adCancelled },
				{ "ad_available_indicator", 	adAvailable },
				{ "ad_completed_indicator", 	adCompleted },
				{ "ad_verified_indicator", 	    adVerified },
				{ "ad_provider",             adProvider },
            };
			LogEvent("player_requests_ad", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }

    #endregion

	#region marmite_test

    /// <summary>
    /// Sends the player's yes/no answer together with whether their most recently finalised mission
    /// succeeded.
    /// </summary>
    public void MarmiteTest(bool lovedIt)
    {
        try
        {
			if(SA_Skip(EventMask.MarmiteTest))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {
                { "mission_sequence",           missionsAttemptedLifetime },
                { "last_mission_success_indicator", missionWasSuccessful },

				{ "loved_it_indicator", 			    lovedIt },
            };
			LogEvent("marmite_test", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }
    #endregion

    #region player_invites_friend
    /// <summary>
    /// Reports an invitation, with the method and invite id as given.
    /// </summary>
    public void PlayerInvitesFriend(string inviteMethod, string inviteId)
    {
        try
        {
			if(SA_Skip(EventMask.PlayerInvitesFriend))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {

                { "mission_sequence",               missionsAttemptedLifetime },

				{ "invite_method",           inviteMethod },
				{ "invite_id",           inviteId },
            };
			LogEvent("player_invites_friend", dic);
        }
        catch(Exception)
        {
            // eat exception until we come up with a fix
        }
    }
    #endregion

    #region invites_accepted
    /// <summary>
    /// Reports an accepted invitation, including the id of the player who sent it.
    /// </summary>
    public void InvitesAccepted(string inviteMethod, string inviteId, string invitingPlayerId)
    {
        try
        {
			if(SA_Skip(EventMask.InvitesAccepted))
			{
				return;
			}

            Dictionary<string, object> dic = new Dictionary<string, object> {

				{ "invite_method",           inviteMethod },
				{ "invite_id",           inviteId },
				{ "inviting_player_id",    invitingPlayerId },
            };
			LogEvent("invites_accepted", dic);
        }
        catch(Exception)
        {
			// eat exception until we come up with a fix
        }
    }
    #endregion

    #region tribute_action
    public void TributeAction(string tributeAction, string difficulty, string cardNames)
    {
        try
        {
			if(SA_Skip(EventMask.TributeAction))
			{
				return;
			}

            // Matching is case-insensitive through ToLower. An action outside the four names is
            // still logged but changes no counter; a null action throws here, and the catch drops
            // the event.
            switch(tributeAction.ToLower())
            {
                case "inspect":
                    sessionInspectTributeCount++;
                    break;

                case "reject":
                    sessionRejectTributeCount++;
                    break;

                case "request":
                    sessionRequestTributeCount++;
                    break;

                case "sent":
                    sessionSentTributeCount++;
                    break;
            }

            Dictionary<string, object> dic = new Dictionary<string, object> {

                { "mission_sequence",               missionsAttemptedLifetime },
                { "last_mission_success_indicator", missionWasSuccessful },

				{ "tribute_action", tributeAction },
				{ "difficulty",           difficulty },
				{ "card_names",           cardNames },
            };

			LogEvent("tribute_action", dic);
        }
        catch(Exception)
        {
			// eat exception until we come up with a fix
        }
    }
    #endregion

    #endregion

    #region Offers_stuff

    /// <summary>
    /// Stream id sent as offer_friendly_id with every entry in offerCounts.
    /// </summary>
    public void OfferSetStreamId(string streamId)
    {
        offerStreamId = streamId;
    }

    /// <summary>
    /// Present, respond and succeed counts are kept per offer id; null or empty ids are ignored.
    /// </summary>
    public void OfferPresent(string offerId)
    {
        OfferCounts counts = GetOfferCounts(offerId);

        if(counts != null)
        {
            counts.presentCount++;
        }
    }

    public void OfferRespond(string offerId)
    {
        OfferCounts counts = GetOfferCounts(offerId);

        if(counts != null)
        {
            counts.respondCount++;
        }
    }

    public void OfferSucceed(string offerId)
    {
        OfferCounts counts = GetOfferCounts(offerId);

        if(counts != null)
        {
            counts.succeedCount++;
        }
    }

    /// <summary>
    /// Returns the counts for an id, creating them on first use. Returns null for a null or empty
    /// id.
    /// </summary>
    OfferCounts GetOfferCounts(string offerId)
    {
        OfferCounts counts = null;
        if(!string.IsNullOrEmpty(offerId))
        {
            if(!offerCounts.TryGetValue(offerId, out counts))
            {
                counts = new OfferCounts();
                offerCounts.Add(offerId, counts);
            }
        }
        return counts;
    }

    // new offers

    public void OnOfferPresented(string friendlyID)
    {
        // Friendly-id counters are kept in newOfferCounts, apart from offerCounts.
        // PlayerStartsSession clears only offerCounts, so these totals carry across sessions
        // within one run.
        if(!newOfferCounts.ContainsKey(friendlyID))
        {
            newOfferCounts[friendlyID] = new OfferCounts();
        }
        newOfferCounts[friendlyID].newPresentCount++;
    }

    public void OnOfferPurchased(string friendlyID)
    {
        if(!newOfferCounts.ContainsKey(friendlyID))
        {
            newOfferCounts[friendlyID] = new OfferCounts();
        }
        newOfferCounts[friendlyID].newAcceptCount++;
    }

    /// <summary>
    /// One record type serves both dictionaries: offerCounts uses the first three fields,
    /// newOfferCounts the last two.
    /// </summary>
    private class OfferCounts
    {
        public int presentCount;
        public int respondCount;
        public int succeedCount;

        public int newPresentCount;
        public int newAcceptCount;
    }

    /// <summary>
    /// Keyed by offer id, refilled each session through GetOfferCounts.
    /// </summary>
    Dictionary<string, OfferCounts> offerCounts = new Dictionary<string, OfferCounts>(8);
    Dictionary<string, OfferCounts> newOfferCounts = new Dictionary<string, OfferCounts>(8);

    string offerStreamId = string.Empty;

    #endregion

    #region OfferMadeToPlayer

    /// <summary>
    /// Sends one offer_made_to_player event per entry: first the per-session offer variants with
    /// the shared stream id, then the friendly-id counts. An exception ends the whole method and
    /// skips any remaining entries.
    /// </summary>
    private void OfferMadeToPlayer()
    {
        try
        {
            if(SA_Skip(EventMask.OfferMadeToPlayer))
            {
                return;
            }

            foreach(var kvp in offerCounts)
            {
                string offerId = kvp.Key;
                OfferCounts counts = kvp.Value;

                Dictionary<string, object> dic = new Dictionary<string, object>(8) {
                    { "offer_friendly_id", offerStreamId },
                    { "offer_variant", offerId },
                    { "offer_present_count", counts.presentCount },
                    { "offer_respond_count", counts.respondCount },
                    { "offer_succeed_count", counts.succeedCount }
                };

                LogEvent("offer_made_to_player", dic);
            }

            foreach(KeyValuePair<string, OfferCounts> kvp in newOfferCounts)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>(8) {
                    { "new_offer_friendly_id", kvp.Key },
                    { "new_offer_present_count", kvp.Value.newPresentCount }, 
                    { "new_offer_accept_count", kvp.Value.newAcceptCount }
                };

                LogEvent("offer_made_to_player", dic);
            }

        }
        catch(Exception)
        {

        }
    }

    #endregion

    #region EventMask

    /// <summary>
    /// Ordinals are bit positions in eventInhibitMask, so entries must keep their order and new
    /// ones go at the end. A long holds at most 64 bits.
    /// </summary>
    public enum EventMask
    {
        PlayerCompletesMission,
        PlayerFinishesSession,
        PlayerReceivesCard,
        PlayerVisitsGoldStore,
        IapAction,
        PlayerPurchasesItem,
        PlayerInitiatesBuildAction,
        PlayerJoinsCartel,
        PlayerRequestsJoinsCartel,
        PlayerRejectsJoinCartelRequest,
        PlayerLeavesCartel,
        PlayerKicksPlayerFromCartel,
        PlayerCreatesCartel,
        PlayerRequestsCards,
        PlayerGiftsCard,
        PlayerRequestsAd,
        MarmiteTest,
        PlayerInvitesFriend,
        InvitesAccepted,
        TributeAction,
        OfferMadeToPlayer,
    }

    #endregion

    static Dictionary<string, int> vv;

    #endregion

}
