/*
 * Decides which in-game purchase offers to show and keeps the bookkeeping around them. LoadData
 * fills the offer and schedule lists from server JSON, and InitOffers indexes them and reads the
 * "beatTheBank" experiment settings. At run time, gameplay queues event IDs through
 * OnTriggerPointEvent, and menus call ProcessTriggerPoint. That call checks the events mapped to a
 * menu point against each offer that is scheduled now and not consumed. For each candidate it
 * fills a table of player values and evaluates the offer's expression text. Timed offers are
 * checked one per ActiveTimedOfferUID call, and purchase, verification and nag state live in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public sealed class OfferManager : MonoSingletonAuto<OfferManager>
{
    //trigger points
    public static readonly string triggerPointID_OnMainMenu_Begin   = "OnMainMenu_Begin";
    public static readonly string triggerPointID_OnMainMenu_End   = "OnMainMenu_End";
    public static readonly string triggerPointID_OnCharacterMenu_End = "OnCharacterMenu_End";
    public static readonly string triggerPointID_OnWeaponMenu_End   = "OnWeaponMenu_End";
    public static readonly string triggerPointID_OnCartelMenu_End   = "OnCartelMenu_End";
    public static readonly string triggerPointID_OnOpenShopDialog   = "OnOpenShopDialog";

    //trigger point events
    public static readonly string triggerPointEventID_FailMission   = "FailMission";
    /// <summary>
    /// Gameplay queues these IDs, and ProcessTriggerPoint matches them by substring, so a queued ID
    /// may carry a suffix such as "CompleteMission_" and still count as CompleteMission.
    /// </summary>
    public static readonly string triggerPointEventID_CompleteMission   = "CompleteMission";
    public static readonly string triggerPointEventID_QuitMission   = "QuitMission";
    public static readonly string triggerPointEventID_PlayerKilled   = "PlayerKilled";
    public static readonly string triggerPointEventID_PurchaseState   = "PurchaseState";
    public static readonly string triggerPointEventID_StartBuilding   = "StartBuilding";
    public static readonly string triggerPointEventID_UpgradeBuilding   = "UpgradeBuilding";
    public static readonly string triggerPointEventID_LevelUpPlayer   = "LevelUpPlayer";
    public static readonly string triggerPointEventID_LevelUpWeapon   = "LevelUpWeapon";
    public static readonly string triggerPointEventID_JoinCartel   = "JoinCartel";
    public static readonly string triggerPointEventID_ReturnToUI   = "ReturnToUI";
    public static readonly string triggerPointEventID_BootToUI   = "BootToUI";
    public static readonly string triggerPointEventID_OpenShopDialog   = "OpenShopDialog";

    /// <summary>
    /// PlayerPrefs key for the single posted purchase UID used by PostPurchasedOfferUID,
    /// PostedOfferUID and ConsumePostedOfferUID.
    /// </summary>
    private static readonly string purchaseOfferKey             = "_pofk";

    /// <summary>
    /// Inspector debug inputs: each test flag below is polled in Update and cleared after one run,
    /// so setting it once fires its action a single time.
    /// </summary>
    public string expressionTest;
    public bool testExpression;
    public string triggerTest;
    public bool testTrigger;
    public bool testAd;
    public bool forceTestAd;
    /// <summary>
    /// Counts down on each DoBeatTheBankNag call and is persisted under "BeatTheBankNagCounter"; it
    /// can go below zero until ResetBeatTheBankCounter refills it.
    /// </summary>
    private int btbNagCounter;
    public bool testBeatTheBank;
    public bool presentingOffer;
    public bool testConfirmation;
    /// <summary>
    /// Stays null until the first ActiveOfferScheduleItems call, then is cached for the object's
    /// lifetime and never rebuilt.
    /// </summary>
    private List<string> experimentScheduleItems;
    public string[] debugViewActiveOffers;
    public string[] debugViewActiveSchedules;
    public string debugViewActiveOffer;
    /// <summary>
    /// The -1 start values mean "not configured"; InitOffers only keeps offerID and streamID when
    /// every beat-the-bank value parsed to zero or more.
    /// </summary>
    private int offerID = -1;
    private int streamID = -1;
    private int btbMinDays = -1;
    private int btbMaxDays = -1;
    private int btbCommodityProgression = -1;
    private int btbXPLevel = -1;
    private float btbGoldMultiplier = -1f;
    /// <summary>
    /// Replaced by the meta constant in InitOffers, so the true default only holds before that
    /// call.
    /// </summary>
    public bool enableOffers = true;
    public string testConfirmationUID = "68853122";
    public List<string> debugConsumedOffers = new List<string>();
    private List<OfferData> offerDefinitions = new List<OfferData>();
    private List<OfferScheduleItem> offerSchedule = new List<OfferScheduleItem>();
    /// <summary>
    /// Filled by BuildOffers; uid is the key most public queries take, and the friendlyID map
    /// resolves the names listed in schedule items.
    /// </summary>
    private Dictionary<string, OfferData> offerUIDToOfferDataMap = new Dictionary<string, OfferData>();
    private Dictionary<string, OfferData> offerFriendlyIDToOfferDataMap = new Dictionary<string, OfferData>();
    private Dictionary<int, OfferData> offerStorageKeyToOfferDataMap = new Dictionary<int, OfferData>();
    /// <summary>
    /// Variable name to integer value, rebuilt from scratch by BuildOfferParameterMap before each
    /// expression is evaluated.
    /// </summary>
    private Dictionary<string, int> offerParameterMap = new Dictionary<string, int>(512);
    /// <summary>
    /// Events queued by OnTriggerPointEvent, with no de-duplication; they stay queued until a
    /// mapped trigger point consumes them.
    /// </summary>
    private List<string> activeTriggerPointEvents = new List<string>();
    private Dictionary<string, List<string>> triggerPointToTriggerPointEventMap = new Dictionary<string, List<string>>();
    /// <summary>
    /// Offers still waiting to be checked in the current timed pass; ActiveTimedOfferUID refills it
    /// only once it is empty.
    /// </summary>
    private List<OfferData> timedOfferEvaluationQueue = new List<OfferData>();
    /// <summary>
    /// Results of the last completed timed pass (current) and of the pass in progress (working);
    /// the two lists are swapped rather than copied.
    /// </summary>
    private List<string> currentTimedOfferActiveList = new List<string>();
    private List<string> workingTimedOfferActiveList = new List<string>();


    public void InitOffers()
    {
        // Runs BuildOffers against whatever offerDefinitions holds now, so definitions that arrive
        // from LoadData later are not indexed until InitOffers runs again.
        enableOffers = MetaConstsManager.metaConsts.enableOffers;
        BuildOffers();
        offerID = -1;
        // check experiment for offer id and others
        MetaExperiment minimumExperimentEntry = MetaExperimentManager.GetExperimentValue("beatTheBank");
        if(minimumExperimentEntry != null)
        {
            // The experiment value is a '|' separated list of key=value pairs, for example
            // "minday=3|maxday=10|commodityProgression=2|xPLevel=5|offerID=7|streamID=1|goldMultiplier=1.5".
            string[] parameters = minimumExperimentEntry.Value.Split('|');
            foreach(string param in parameters)
            {
                if(param.StartsWith("minday="))
                {
                    // TryParse writes 0 when the text does not parse, so only a missing key leaves
                    // the -1 that fails the check below.
                    int.TryParse(param.Substring("minday=".Length), out btbMinDays);
                }
                if(param.StartsWith("maxday="))
                {
                    int.TryParse(param.Substring("maxday=".Length), out btbMaxDays);
                }
                if(param.StartsWith("commodityProgression="))
                {
                    int.TryParse(param.Substring("commodityProgression=".Length), out btbCommodityProgression);
                }
                if(param.StartsWith("xPLevel="))
                {
                    int.TryParse(param.Substring("xPLevel=".Length), out btbXPLevel);
                }
                if(param.StartsWith("offerID="))
                {
                    int.TryParse(param.Substring("offerID=".Length), out offerID);
                }
                if (param.StartsWith("streamID="))
                {
                    int.TryParse(param.Substring("streamID=".Length), out streamID);
                }
                if (param.StartsWith("goldMultiplier="))
                {
                    float.TryParse(param.Substring("goldMultiplier=".Length), out btbGoldMultiplier);
                }
            }

            // All seven values must be zero or more. With the example above, offerID stays 7 and
            // stream "1" goes to analytics; dropping any one key sends offerID and streamID back
            // to -1.
            if (btbMinDays >= 0 && btbMaxDays >= 0 && btbCommodityProgression >= 0 && btbXPLevel >= 0 && btbGoldMultiplier >= 0 && offerID >= 0 && streamID >= 0)
            {
                // it's valid. store stream id for analytics
                MonoSingletonAuto<AnalyticsDataManager>.Instance.OfferSetStreamId(streamID.ToString());
            }
            else
            {
                // it's not valid. set it back to -1 for get beat the bank not present
                offerID = -1;
                streamID = -1;
            }
        }
        // Loads the nag counter last; it is independent of the experiment parse.
        LoadPrefs();
    }

    public bool DoBeatTheBankNag()
    {
        // Decrements first and persists at once, so the returned state survives a restart. With a
        // fresh profile the counter reads 0, so the first call returns true and leaves -1.
        btbNagCounter--;
        SavePrefs();
        return (btbNagCounter <= 0);
    }

    public void ResetBeatTheBankCounter()
    {
        btbNagCounter = MetaConstsManager.metaConsts.beatTheBankNagInterval;
        SavePrefs();
    }

    public bool ShowBeatTheBank()
    {
        bool retVal = false;
        // Every condition must hold: commodity progress and player level at their thresholds, days
        // since first login inside the min/max window, and the bank not yet beaten. This method
        // does not look at offerID.
        if(MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") >= btbCommodityProgression
            && PlayerPromotionData.GetLevel() >= btbXPLevel)
        {
            DateTime createTime = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().FirstLogin.Time();
            DateTime endTime = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
            // Whole days only: a first login 5 days and 20 hours ago gives 5, which passes a
            // window of minday=3, maxday=10. With both bounds still at -1, only a negative day
            // count could pass.
            int elapsedDays = (endTime - createTime).Days;
            if(elapsedDays >= btbMinDays && elapsedDays <= btbMaxDays)
            {
                if(!MonoSingletonAuto<ProfileManager>.Instance.HasBeatenTheBank())
                {
                    retVal = true;
                }
            }
        }
        return retVal;
    }

    public string GetCurrentOfferID()
    {
        // Gives "-1" when no valid beat-the-bank experiment was loaded.
        string retVal = offerID.ToString();
        return retVal;
    }

    public int ApplyOfferGoldFactor(int goldAmount)
    {
        // Rounds up after scaling: 333 gold at 1.5 gives 499.5, so 500 is returned. Without a
        // valid offerID the factor is 1 and the amount is unchanged.
        int retVal = Mathf.CeilToInt((float)goldAmount * GetBeatTheBankGoldMultiplier());
        return(retVal);
    }
        
    public float GetBeatTheBankGoldMultiplier()
    {
        float retVal = 1f;
        if(offerID >= 0)
        {
            retVal = btbGoldMultiplier;
        }
        return(retVal);
    }

    public void SavePrefs()
    {
        PlayerPrefsHelper.WriteInt("BeatTheBankNagCounter", btbNagCounter);
    }

    public void LoadPrefs()
    {
        btbNagCounter = PlayerPrefsHelper.ReadInt("BeatTheBankNagCounter", 0);
    }

    private void Awake()
    {
    }

    private void Update()
    {
        // The blocks below are editor and debug hooks driven by the public test fields; each
        // clears its own flag first so it runs only once.
        if (testExpression == true)
        {
            testExpression = false;
            ExpressionEval expressionEvaluator = new ExpressionEval();
            float result = expressionEvaluator.Eval(expressionTest);
            Debug.LogError(expressionTest + " = " + result);
        }

        if (testTrigger == true)
        {
            testTrigger = false;
            // An empty UID means the per-offer values (times shown, time since shown) are computed
            // for no particular offer.
            BuildOfferParameterMap(string.Empty);
            EvaluateTrigger(triggerTest, false);
        }

        if (testAd == true)
        {
            testAd = false;
            // Queues a suffixed event and then processes the main-menu-begin point, which
            // exercises the substring match in ProcessTriggerPoint.
            MonoSingletonAuto<OfferManager>.Instance.OnTriggerPointEvent(OfferManager.triggerPointEventID_CompleteMission + "_");
            MenuMode_Helpers.ProcessOfferTriggerPoint(OfferManager.triggerPointID_OnMainMenu_Begin, null);
        }

        if (forceTestAd == true)
        {
            forceTestAd = false;
            MenuMode_Helpers.PresentOffer("08018C0D", null);
        }

        if (testConfirmation == true)
        {
            testConfirmation = false;
            OnOfferPurchaseVerified(testConfirmationUID);
        }
    }

    public void LoadData()
    {
        int currentDataVersion = 2;

        // Offer Data
        MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("OfferData.JSON", (string data) =>
            {
                // Each list is replaced only when its JSON parses; on an exception the previous
                // list stays and the callback returns false.
                try
                {
                    // Offer definitions are parsed with the FastJson backend, while the schedule
                    // below uses LitJson.
                    offerDefinitions = ZalleLix.ToObject<List<OfferData>>(data, ZalleLix.JsonLib.FastJson);
                }
                catch(Exception e)
                {
                    Debug.LogError("!!!!! " + e.ToString());
                    return false;
                }
                return true;
            });

        // Schedule Data
        MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("OfferSchedule.JSON", (string data) =>
            {
                try
                {
                    offerSchedule = ZalleLix.ToObject<List<OfferScheduleItem>>(data, ZalleLix.JsonLib.LitJson);
                }
                catch(Exception e)
                {
                    Debug.LogError("!!!!! " + e.ToString());
                    return false;
                }
                return true;
            });
    }

    // Init/Load routines
    private void BuildOffers()
    {
        // Rebuilds the point-to-event lists from new empty lists each time, so calling BuildOffers
        // again does not duplicate events.
        BuildTriggerPointEventMap();

        FieldInfo[] fields = typeof(OfferData).GetFields(BindingFlags.Instance | BindingFlags.Public);
        offerUIDToOfferDataMap.Clear();
        offerFriendlyIDToOfferDataMap.Clear();
        foreach(OfferData offerData in offerDefinitions)
        {
            // If two definitions share a uid or friendlyID, the later one in the list wins that
            // key.
            offerUIDToOfferDataMap[offerData.uid] = offerData;
            offerFriendlyIDToOfferDataMap[offerData.friendlyID] = offerData;
        }
    }

    // General routines
    // Any offer schedule items that are active now, that contain trigger points
    private List<OfferScheduleItem> ActiveOfferScheduleItems()
    {
        List<OfferScheduleItem> retVal = new List<OfferScheduleItem>();

        // Offers switched off, or the purchase manager's ProcessingReceipts flag being false, both
        // yield an empty list and so disable every offer query built on this method.
        if(!enableOffers)
        {
            return retVal;
        }

        if(!CheckIAPCacheValid())
        {
            return retVal;
        }

        if(experimentScheduleItems == null)
        {
            MetaExperiment metaExperiment = MetaExperimentManager.GetExperimentValue("OfferSchedules");
            if(metaExperiment != null)
            {
                // The experiment lists the schedule groupIDs allowed to run. Without it, every
                // groupID in the schedule at the time of this first call is allowed.
                experimentScheduleItems = new List<string>(metaExperiment.Value.Split('|'));
            }
            else
            {
                experimentScheduleItems = offerSchedule.Select(x => x.groupID).ToList();
            }
        }

        foreach(OfferScheduleItem schedule in offerSchedule)
        {
            // check our experiment to see if this offer should be in play now
            if(!experimentScheduleItems.Contains(schedule.groupID))
            {
                continue;
            }

            // The window starts at startTime (an hour of the day) on the start date and lasts
            // duration hours: startTime 18 with duration 48 runs from 18:00 on the start day to
            // 18:00 two days later.
            DateTime scheduleItemDate = new DateTime(schedule.startDate.Year, schedule.startDate.Month, schedule.startDate.Day, schedule.startTime, 0, 0);

            DateTime scheduleItemEndDate = scheduleItemDate.AddHours(schedule.duration);
            ServerTime start = new ServerTime(scheduleItemDate);
            ServerTime end = new ServerTime(scheduleItemEndDate);

            if(start.IsInTheFuture())
            {
                continue;
            }

            if(end.IsInThePast())
            {
                continue;
            }

            // An item is kept only when its start is not in the future and its end is not in the
            // past.
            retVal.Add(schedule);
        }
        return retVal;
    }

    private OfferScheduleItem ActiveScheduleItemForOffer(string uid)
    {
        List<OfferScheduleItem> scheduleItems = ActiveOfferScheduleItems();
        foreach(OfferScheduleItem offerScheduleItem in scheduleItems)
        {
            foreach(string offerID in offerScheduleItem.offerIDs)
            {
                // Schedule items list offers by friendlyID; a name with no loaded definition makes
                // the dictionary indexer throw.
                OfferData offerData = offerFriendlyIDToOfferDataMap[offerID];
                if(offerData.uid == uid)
                {
                    // Returns the first active schedule that lists the offer, in schedule order.
                    return offerScheduleItem;
                }
            }
        }
        return null;
    }

    // returns list of active offer's uids
    private List<string> ActiveOfferUIDs()
    {
        if(!enableOffers)
        {
            return new List<string>();
        }

        if(!CheckIAPCacheValid())
        {
            return new List<string>();
        }

        List<string> retVal = new List<string>();
        List<OfferScheduleItem> activeItems = ActiveOfferScheduleItems();
        foreach(OfferScheduleItem offerScheduleItem in activeItems)
        {
            foreach(string offerID in offerScheduleItem.offerIDs)
            {
                OfferData offer = offerFriendlyIDToOfferDataMap[offerID];
                //if consumed don't include the offer in the list
                if(ConsumedOffers().FindIndex(0, x => x == offer.uid) == -1)
                {
                    retVal.Add(offer.uid);
                }
            }
        }
        return retVal;
    }

    private bool CheckIAPCacheValid()
    {
        return MonoSingletonAuto<PurchaseManager>.Instance.ProcessingReceipts;
    }
    private List<string> ConsumedOffers()
    {
        List<string> retVal = new List<string>();
        // A null list from the profile is treated as nothing consumed, and callers get a fresh
        // copy they may change.
        if(MonoSingletonAuto<ProfileManager>.Instance.ConsumedOffers() != null)
        {
            retVal.AddRange(MonoSingletonAuto<ProfileManager>.Instance.ConsumedOffers());
        }
        return retVal;
    }

    // Iterate and evaluate logic
    // assumes that a valid scheduled offer exists that has my uid
    private void BuildOfferParameterMap(string offerUID)
    {
        // Cleared first so no value from an earlier offer's evaluation leaks into this one.
        offerParameterMap.Clear();
        List<CommodityCardDefinition> commodityCardDefs = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitions<CommodityCardDefinition>();
        foreach(CommodityCardDefinition cardDef in commodityCardDefs)
        {
            int cardValue = MonoSingletonAuto<ProfileManager>.Instance.Commodity(cardDef.externalID);
            // The stored level commodity is not used; the level is derived from XP instead.
            if(cardDef.friendlyID == "commodityLevel")
            {
                // level is calculated from xp, so adjust
                cardValue = PlayerPromotionData.GetLevel(MonoSingletonAuto<ProfileManager>.Instance.XP());
            }
            // Every commodity card's friendlyID becomes an expression variable holding the
            // player's amount of that commodity.
            offerParameterMap[cardDef.friendlyID] = cardValue;
        }
        offerParameterMap["health"] = (int)MonoSingletonAuto<ProfileManager>.Instance.Health();
        offerParameterMap["plotsUnlocked"] = MonoSingletonAuto<ProfileManager>.Instance.Plots == null ? 0 : MonoSingletonAuto<ProfileManager>.Instance.Plots.Count;
        offerParameterMap["healthLossPercent"] = MissionManager.ActiveMissionInstance == null ? 0 : MissionManager.ActiveMissionInstance.healthLossPercent;

        // The gap between the current and previous session logins is stored as whole days, so a
        // gap of 30 hours gives 1.
        DateTime d = new DateTime(MonoSingletonAuto<AnalyticsDataManager>.Instance.CurrentSessionLoginTimeStamp);
        DateTime e = new DateTime(MonoSingletonAuto<AnalyticsDataManager>.Instance.PreviousSessionLoginTimeStamp);
        TimeSpan span = d - e;
        int days = span.Days;
        offerParameterMap["daysSinceLastLogin"] = days;
        // Counts set bits in the rolling login mask: a mask with 4 bits set means 4 login days.
        offerParameterMap["daysLoggedInLast32Days"] = ZALVATIA.Math.NumberOfBitsSet(MonoSingletonAuto<AnalyticsDataManager>.Instance.RollingDailyLoginBits);

        DateTime createTime = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().FirstLogin.Time();
        DateTime endTime = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
        days = (endTime - createTime).Days;
        offerParameterMap["daysSinceFirstLogin"] = days;

        // These values depend on offerUID. If the stored timestamp is 0, lastDate falls in year 1
        // and every elapsed count is very large.
        long timeStamp = MonoSingletonAuto<AnalyticsDataManager>.Instance.GetOfferTimeStamp(offerUID);
        DateTime lastDate = new DateTime(timeStamp);
        TimeSpan elapsed = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().Subtract(lastDate);

        offerParameterMap["timesShown"] = MonoSingletonAuto<AnalyticsDataManager>.Instance.GetOfferCounter(offerUID);
        offerParameterMap["minutesSinceLastShown"] = (int)(elapsed.TotalMinutes);
        offerParameterMap["hoursSinceLastShown"] = (int)(elapsed.TotalHours);
        offerParameterMap["daysSinceLastShown"] = (int)(elapsed.TotalDays);

        timeStamp = MonoSingletonAuto<AnalyticsDataManager>.Instance.GetOfferAcceptedTimeStamp();
        lastDate = new DateTime(timeStamp);
        elapsed = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().Subtract(lastDate);
        offerParameterMap["hoursSinceAcceptedOffer"] = (int)(elapsed.TotalHours);

        // Booleans are exposed as 1 or 0 because all variables in the map are integers.
        offerParameterMap["beatenTheBank"] = (MonoSingletonAuto<ProfileManager>.Instance.HasBeatenTheBank()) ? 1 : 0;
    }

    private float EvaluateTrigger(string srcTrigger, bool showDebug = false)
    {
        string trigger = srcTrigger;
        // Longer names are replaced first, because "health" is also a prefix of
        // "healthLossPercent". Doing "health" first would turn "healthLossPercent > 20" into a
        // number followed by "LossPercent".
        foreach(KeyValuePair<string, int> kvp in offerParameterMap.OrderByDescending(x => x.Key.Length))
        {
            if(trigger.Contains(kvp.Key))
            {
                // This is plain text substitution, so a variable name that appears inside another
                // word in the expression is replaced there too.
                trigger = trigger.Replace(kvp.Key, kvp.Value.ToString());
            }
        }
        // The evaluator returns a float; callers treat 1.0 or non-zero as true.
        ExpressionEval expressionEvaluator = new ExpressionEval();
        float result = expressionEvaluator.Eval(trigger);
        return result;
    }

    public string GetOfferContentFriendlyID(string offerID)
    {
        // Unknown UIDs give an empty string here and 0 in GetOfferActiveTimeMinutes, instead of
        // throwing.
        if (!offerUIDToOfferDataMap.ContainsKey(offerID))
        {
            return string.Empty;
        }
        OfferData offerData = offerUIDToOfferDataMap[offerID];
        return offerData.contentID;
    }

    public int GetOfferActiveTimeMinutes(string offerID)
    {
        if (!offerUIDToOfferDataMap.ContainsKey(offerID))
        {
            return 0;
        }
        OfferData offerData = offerUIDToOfferDataMap[offerID];
        return(offerData.activeTimeMinutes);
    }

    public void OnOfferShown(string offerUID)
    {
        // track play state
        OfferData offerData = offerUIDToOfferDataMap[offerUID];

        // The show count and last-shown ticks recorded here feed timesShown and the
        // time-since-shown variables in BuildOfferParameterMap.
        MonoSingletonAuto<AnalyticsDataManager>.Instance.IncrementOfferCounter(offerUID);
        MonoSingletonAuto<AnalyticsDataManager>.Instance.SetOfferTimeStamp(offerUID, MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().Ticks);

        // track presented offers with analytics
        MonoSingletonAuto<AnalyticsDataManager>.Instance.OnOfferPresented(offerData.friendlyID);

        // timed offers get the offer start time stored for validating the offer is still valid
        if(offerData.activeTimeMinutes > 0)
        {
            // The start time is written only when a different timed offer takes the slot, so
            // showing the same timed offer again keeps its original start.
            if(MonoSingletonAuto<AnalyticsDataManager>.Instance.GetTimedOfferKeyID() != offerData.storageKey)
            {
                MonoSingletonAuto<AnalyticsDataManager>.Instance.SetTimedOfferKeyID(offerData.storageKey);
                MonoSingletonAuto<AnalyticsDataManager>.Instance.SetTimedOfferStartTime(MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().Ticks);
            }
        }

        return;
    }
    public void OnOfferPurchaseCompleted(string uid)
    {
        if (!offerUIDToOfferDataMap.ContainsKey(uid))
        {
            return;
        }
        OfferData offerData = offerUIDToOfferDataMap[uid];

        // The accepted time drives the hoursSinceAcceptedOffer variable for every later
        // evaluation.
        MonoSingletonAuto<AnalyticsDataManager>.Instance.SetOfferAcceptedTimeStamp(MonoSingletonAuto<ProfileManager>.Instance.GetServerTime().Ticks);

        // track state for analytics
        MonoSingletonAuto<AnalyticsDataManager>.Instance.OnOfferPurchased(offerData.friendlyID);
    }

    public void OnOfferPurchaseVerified(string uid)
    {
        // One PlayerPrefs slot: a later verification overwrites an earlier one.
        // UpdateOfferPurchaseVerified only reads the slot, and ClearOfferPurchaseVerified empties
        // it.
        PlayerPrefsHelper.WriteString("VerifiedPurchase", uid);
    }

    public string UpdateOfferPurchaseVerified()
    {
        var verifiedKey = PlayerPrefsHelper.ReadString("VerifiedPurchase", string.Empty);
        return verifiedKey;
    }

    public void ClearOfferPurchaseVerified()
    {
        PlayerPrefsHelper.WriteString("VerifiedPurchase", string.Empty);
    }

    private void BuildTriggerPointEventMap()
    {
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin] = new List<string>();
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_End] = new List<string>();
        triggerPointToTriggerPointEventMap[triggerPointID_OnCharacterMenu_End] = new List<string>();
        triggerPointToTriggerPointEventMap[triggerPointID_OnWeaponMenu_End] = new List<string>();
        triggerPointToTriggerPointEventMap[triggerPointID_OnCartelMenu_End] = new List<string>();
        triggerPointToTriggerPointEventMap[triggerPointID_OnOpenShopDialog] = new List<string>();

        // Main-menu-begin collects mission outcomes and progression events. Main-menu-end,
        // cartel-menu-end and open-shop-dialog each take the events added below. Character and
        // weapon menu points get empty lists and never fire offers.
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_FailMission);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_CompleteMission);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_QuitMission);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_PlayerKilled);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_StartBuilding);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_LevelUpPlayer);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_LevelUpWeapon);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_ReturnToUI);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_Begin].Add(triggerPointEventID_BootToUI);

        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_End].Add(triggerPointEventID_PurchaseState);
        triggerPointToTriggerPointEventMap[triggerPointID_OnMainMenu_End].Add(triggerPointEventID_UpgradeBuilding);

        triggerPointToTriggerPointEventMap[triggerPointID_OnCartelMenu_End].Add(triggerPointEventID_JoinCartel);

        triggerPointToTriggerPointEventMap[triggerPointID_OnOpenShopDialog].Add(triggerPointEventID_OpenShopDialog);
    }
    public void OnTriggerPointEvent(string pointEventID)
    {
        // Duplicates are kept and each one is consumed separately by later trigger points.
        activeTriggerPointEvents.Add(pointEventID);
    }

    public string ProcessTriggerPoint(string pointID)
    {
        List<string> activeTriggerPointEventsForID = new List<string>();
        string retVal = string.Empty;
        if(triggerPointToTriggerPointEventMap.ContainsKey(pointID))
        {
            foreach(string eventID in triggerPointToTriggerPointEventMap[pointID])
            {
                string pointEvent = eventID;
                // For each mapped event, only the first queued ID containing it is taken and
                // removed. With "CompleteMission_" and "JoinCartel" queued, processing
                // OnMainMenu_Begin consumes only the first, and "JoinCartel" waits for
                // OnCartelMenu_End.
                int idx = activeTriggerPointEvents.FindIndex(x => x.Contains(pointEvent));
                if(idx != -1)
                {
                    activeTriggerPointEventsForID.Add(activeTriggerPointEvents[idx]);
                    activeTriggerPointEvents.RemoveAt(idx);
                }
            }
        }
        // Consumed events are checked against every active offer. Each match overwrites retVal, so
        // the last matching offer in this loop order is returned, or an empty string if none
        // match.
        foreach(string pointEvent in activeTriggerPointEventsForID)
        {
            foreach(string offerUID in ActiveOfferUIDs())
            {
                OfferData offerData = offerUIDToOfferDataMap[offerUID];
                if(offerData.CanTrigger(pointEvent))
                {
                    // parse expression and go see if it is true by populating 'variables' with the info from our other managers
                    BuildOfferParameterMap(offerData.uid);
                    // This requires the display expression to evaluate to exactly 1.0.
                    // ActiveTimedOfferUID accepts any non-zero trigger result instead.
                    if(EvaluateTrigger(offerData.DisplayExpression(), true) == 1.0)
                    {
                        retVal = offerData.uid;
                    }
                }
            }
        }
        return retVal;
    }

    // product id (iap)
    public string OfferIAP(string offerUID)
    {
        string retVal = string.Empty;
        // This and the getters below return an empty value for an unknown UID rather than
        // throwing.
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        retVal = offerUIDToOfferDataMap[offerUID].iapID;

        return retVal;
    }

    // offer gold
    public int OfferGold(string offerUID)
    {
        int retVal = 0;
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }
        OfferData offerData = offerUIDToOfferDataMap[offerUID];
        foreach(string item in offerData.offerItems)
        {
            // Takes the first item whose text contains "commodityGold". int.Parse throws if the
            // part after ':' is not a number, and an offer without gold returns 0.
            if(item.Contains("commodityGold"))
            {
                string[] splitPair = item.Split(':'); // eg; "commodityGold:2000"
                retVal = int.Parse(splitPair[1]);
                return retVal;
            }
        }
        return retVal;
    }

    // offer items
    public string[] OfferItems(string offerUID)
    {
        string[] retVal = { };
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        retVal = offerUIDToOfferDataMap[offerUID].offerItems;
        return retVal;
    }

    // offer items display
    public string[] OfferItemsDisplay(string offerUID)
    {
        string[] retVal = { };
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        retVal = offerUIDToOfferDataMap[offerUID].offerItemsDisplay;
        return retVal;
    }

    // AnalyticsID
    public string OfferAnalyticsID(string offerUID)
    {
        string retVal = string.Empty;
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        retVal = offerUIDToOfferDataMap[offerUID].analyticsID;
        return retVal;
    }

    public string OfferItemOverrideText(string offerUID, string itemID)
    {
        string retVal = string.Empty;
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        OfferData offerData = offerUIDToOfferDataMap[offerUID];
        string searchString = itemID;
        //"offerItemTextOverrides": ["gadgetPhotoFlash:20143"],

        foreach(string textOverride in offerData.offerItemTextOverrides)
        {
            // split
            string[] splitPair = textOverride.Split(':');
            // check for two entries
            string searchItemID = splitPair[0];
            // Two-part entries are item:textID and three-part entries are item:subitem:textID; any
            // other count is skipped.
            if(splitPair.Length < 2 || splitPair.Length > 3)
            {
                // format issue
                continue;
            }

            //replacement
            string replacementStringID = splitPair[1];
            if(splitPair.Length == 3)
            {
                // if its "gadget:gadget1:10101" then its gadget:gadget1 is the UID and 10101 is the text
                searchItemID = searchItemID + ":" + splitPair[1];
                replacementStringID = splitPair[2];
            }

            // see if the first one is our matching
            if(!searchItemID.Contains(searchString))
            {
                continue;
            }
            retVal = TextManager.Msg(replacementStringID);
            return retVal;
        }

        return retVal;
    }

    // returns how much of the item is included in the offer
    public int OfferItemCount(string offerUID, string itemID)
    {
        int retVal = 0;
        if(!offerUIDToOfferDataMap.ContainsKey(offerUID))
        {
            return retVal;
        }

        // The counts come from the offer's own OfferItemCounts, and an item not in the offer
        // counts as 0.
        IDictionary<string, int> offerParts = offerUIDToOfferDataMap[offerUID].OfferItemCounts();
        if(!offerParts.ContainsKey(itemID))
        {
            return retVal;
        }

        retVal = offerParts[itemID];
        return retVal;
    }

    // "GetTimedOfferTimeRemaining" . "TimeLeft"
    public TimeSpan GetRemainingOfferTime()
    {
        // Calling ActiveTimedOfferUID also advances the timed evaluation queue by one offer, so
        // this getter has that side effect.
        string uid = ActiveTimedOfferUID();
        if(uid == string.Empty)
        {
            return TimeSpan.FromTicks((long)0);
        }

        // 1. how long has this schedule item / offer existed for (current time minus start time)
        OfferScheduleItem scheduleItem = ActiveScheduleItemForOffer(uid);
        if(scheduleItem == null)
        {
            return TimeSpan.FromTicks((long)0);
        }
        OfferData offer = offerUIDToOfferDataMap[uid];

        // calc the start from first principles
        ServerTime start = new ServerTime(scheduleItem.FinishTime());

        // have I am in the logical offer cycle? figure that out here
        TimeSpan serverDifference = start.AbsSpanFromServer();
        double serverTimeSinceStarted = serverDifference.TotalSeconds;

        // this should be 0 to "rotate time in seconds" value ; for example, if a offer runs every week at this time, and we've been running on that completion for 5 days, we have 2 days (48hours in seconds) before it cycles to the next start
        double remainingTimeInSeconds = serverTimeSinceStarted % offer.timeFrame;
        TimeSpan remainingTime = TimeSpan.FromSeconds(remainingTimeInSeconds);
        return remainingTime;
    }

    public bool ActiveTimedOffer()
    {
        // Returns false while an offer is being presented, even when a timed offer is active.
        return (ActiveTimedOfferUID() != "" && !presentingOffer);
    }

    // "GetTimedOfferUID"
    public string ActiveTimedOfferUID()
    {
        // evaluate a single offer's activetime and put it into our activeTimedOffers list, if it is active
        if(timedOfferEvaluationQueue.Count() == 0)
        {
            List<string> activeOffers = ActiveOfferUIDs();
            foreach(string uid in activeOffers)
            {
                OfferData offerData = offerUIDToOfferDataMap[uid];
                // A timeFrame of 0 marks an offer as untimed, so it never enters the timed queue.
                if(offerData.timeFrame == 0)
                {
                    continue;
                }
                timedOfferEvaluationQueue.Add(offerData);
            }

			// clear out active offers, and swap in the working list
			List<string> tmp = currentTimedOfferActiveList;
			currentTimedOfferActiveList = workingTimedOfferActiveList;
			workingTimedOfferActiveList = tmp;
            // If no timed offers are active, every call swaps and clears, so both lists are empty
            // after two calls and an empty string is returned.
            workingTimedOfferActiveList.Clear();
        }
        if(timedOfferEvaluationQueue.Count > 0)
        {
            OfferData timedOfferToProcess = timedOfferEvaluationQueue.Pop();
            // parse expression and go see if it is true by populating 'variables' with the info from our other managers
            BuildOfferParameterMap(timedOfferToProcess.uid);
            if(EvaluateTrigger(timedOfferToProcess.TriggerExpression()) != 0.0)
            {
                // offer uid is valid and timed, so add it to the weighted list
                workingTimedOfferActiveList.Add(timedOfferToProcess.uid);
            }
        }

        if(currentTimedOfferActiveList.Count == 0)
        {
            return string.Empty;
        }

        // Only the first UID that passed in the last completed pass is reported.
        return currentTimedOfferActiveList[0];
    }

    //posted offerUID
    public void PostPurchasedOfferUID(string uid)
    {
        PlayerPrefsHelper.WriteString(purchaseOfferKey, uid);
    }
    public string PostedOfferUID()
    {
        string uid = PlayerPrefsHelper.ReadString(purchaseOfferKey, string.Empty);
        return uid;
    }
    public string ConsumePostedOfferUID()
    {
        string uid = PlayerPrefsHelper.ReadString(purchaseOfferKey, string.Empty);
        // Reading and then blanking the slot means each posted UID is handed out once; later calls
        // get an empty string until a new one is posted.
        PostPurchasedOfferUID(string.Empty);
        return uid;
    }
}
