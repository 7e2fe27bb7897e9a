/*
 * Wraps the Google Play Games platform behind one singleton component that signs the player in,
 * watches for account changes, posts scores and achievement progress, and opens the service's
 * built-in screens. Start reads the inspector feature mask and activates the platform, which sets
 * singletonReady. Sign-in coroutines wait on that flag before they do anything. Update then polls
 * the signed-in ID every frame and notifies listeners when it changes. Friendly leaderboard and
 * achievement IDs are turned into service IDs through tables built lazily from MetaConstsManager,
 * and a cached achievement list stops completed achievements from being reported again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ZALVATIAUnitySocialHelper : MonoSingleton<ZALVATIAUnitySocialHelper>
{
    /// <summary>
    /// Bit flags so the inspector's EnumMaskField can combine several features in one value; for
    /// example 3 means leaderboards and achievements.
    /// </summary>
    public enum GameCenterFeatures
    {
        Leaderboards = 1 << 0,
        Achievements = 1 << 1,
    }

    public enum GameCircleFeatures
    {
        Leaderboards = 1 << 0,
        Achievements = 1 << 1,
        Whispersync = 1 << 2,
    }

    public enum GooglePlayFeatures
    {
        Leaderboards = 1 << 0,
        Achievements = 1 << 1,
    }

    /// <summary>
    /// Chooses whether the sign-in callback fires as soon as the user is authenticated or only
    /// after the achievement list has also loaded.
    /// </summary>
    public enum InitCallbackStage
    {
        AfterUserAuthenticate = 0,
        AfterInitComplete = 1,
    }

    /// <summary>
    /// Cached copy of the last loaded achievement list, keyed by service ID; it stays null until a
    /// load returns at least one entry.
    /// </summary>
    private IAchievement[] achievements;

    /// <summary>
    /// Set once in InitialisePlatform; InitAsync and Update do nothing until it is true, so the
    /// platform is active before any sign-in call.
    /// </summary>
    private volatile bool singletonReady = false;
    private volatile bool isSigningIn = false;
    private string authID = string.Empty;

    public delegate void LoginDelegate(bool isAuthenticated, bool authTimeout, string authID);
    public delegate void UserChangedDelegate(string authID);
    public delegate void ReportScoreDelegate(bool success);
    /// <summary>
    /// Only one caller callback is held at a time; a second SignIn before the first finishes
    /// replaces it, and OnSignInComplete clears it after use.
    /// </summary>
    private LoginDelegate userLoginDelegate;
    /// <summary>
    /// Holds the ID seen by the previous Update poll; a difference from the current ID is what
    /// counts as a user change.
    /// </summary>
    private string lastKnownAuthID = string.Empty;
    private event UserChangedDelegate userChangedListeners;

    private Dictionary<string, string> achievementIDRemap = new Dictionary<string, string>(32);
    private Dictionary<string, string> leaderboardIDRemap = new Dictionary<string, string>(16);

    private bool usesWhispersync;
    private bool usesLeaderboards = true;
    private bool usesAchievements = true;

    [EnumMaskField(typeof(GameCenterFeatures))]
    public GameCenterFeatures gameCenterFeatures;

    [EnumMaskField(typeof(GooglePlayFeatures))]
    public GooglePlayFeatures googlePlayFeatures;

    [EnumMaskField(typeof(GameCircleFeatures))]
    public GameCircleFeatures gameCircleFeatures;
    // Use this for initialization
    void Start()
    {
        // The order matters here: the feature flags must be parsed before the platform is marked
        // ready, because InitAsync reads usesAchievements as soon as singletonReady is true.
        Helper.GetOrAddComponent<ZALVATIAUnitySocialUserMonitor>(this);
        ParsePlatformFeatures();
        InitialisePlatform();
    }

    void Update()
    {
        if (singletonReady)
        {
            CheckLoginStatusChange();
        }
    }

    public bool IsUserAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public string GetUserID()
    {
        // Returns an empty string rather than a stale ID once the platform reports no
        // authenticated user.
        if (!IsUserAuthenticated())
            return string.Empty;
        return authID;
    }

    public bool IsSigningIn()
    {
        return isSigningIn;
    }

    public bool CanSilentSignIn()
    {
        return true;
    }

    public void SignOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
        authID = string.Empty;
    }

    public void SignIn(LoginDelegate del = null, InitCallbackStage callbackAtStage = InitCallbackStage.AfterInitComplete, bool forceSignInPage = false)
    {
        isSigningIn = true;
        userLoginDelegate = del;
        StartCoroutine(InitAsync(OnSignInComplete, callbackAtStage, false, forceSignInPage));
    }

    public void TrySilentSignIn(LoginDelegate del = null, InitCallbackStage callbackAtStage = InitCallbackStage.AfterInitComplete, bool forceSignInPage = false)
    {
        isSigningIn = true;
        userLoginDelegate = del;
        StartCoroutine(InitAsync(OnSignInComplete, callbackAtStage, true, forceSignInPage));
    }

    /// <summary>
    /// InitAsync calls this at most once per run, so isSigningIn is cleared after a single
    /// callback. With AfterUserAuthenticate, that is before the achievements finish loading.
    /// </summary>
    private void OnSignInComplete(bool isAuthenticated, bool authTimeout, string authID)
    {
        if (userLoginDelegate != null)
            userLoginDelegate(isAuthenticated, authTimeout, authID);

        isSigningIn = false;
        userLoginDelegate = null;
    }

    /// <summary>
    /// Waits for platform activation, authenticates silently or with the prompt, and then
    /// optionally waits for the achievement list. del is called exactly once on every path:
    /// immediately if already signed in (whatever the stage), with failure on error or timeout, or
    /// at the chosen stage on success.
    /// </summary>
    private IEnumerator InitAsync(LoginDelegate del, InitCallbackStage callbackAtStage, bool trySilentSignIn, bool forceSignInPage)
    {
        //wait until we've parsed the configuration, activated google play etc
        while (!singletonReady)
        {
            yield return null;
        }

        //if we're already logged in then just call the 'login complete' callback
        if (IsUserAuthenticated())
        {
            // An early return like this skips the achievement load, so the cache keeps whatever it
            // already held.
            authID = Social.localUser.id;

            if (del != null)
                del(true, false, authID);

            yield break;
        }
        //otherwise authenticate, using 'silentSignIn' if requested
        bool authComplete = false;
        // These locals are captured by the authentication closures. If authentication finishes
        // after the timeout, the closure still sets them, but the coroutine has already ended and
        // nothing reads them.
        bool authError = false;

        if (trySilentSignIn && CanSilentSignIn())
            ((PlayGamesPlatform)Social.Active).Authenticate(
                delegate(bool success)
            {
                Debug.Log("[ZALVATIAUnitySocialHelper] Social.localUser.Authenticate done; success=" + (success ? "SUCCESS" : "FAIL"));
                authError = !success;
                authComplete = true;
            }, true);
        else
            Social.localUser.Authenticate(
                delegate(bool success)
            {
                Debug.Log("[ZALVATIAUnitySocialHelper] Social.localUser.Authenticate done; success=" + (success ? "SUCCESS" : "FAIL"));
                authError = !success;
                authComplete = true;
            });

        //now wait for completion
        bool authTimeout = false;

        //(using unscaled so we still work even when time scale is zero)
        float authTimer = 0f;

        //give the user 60 seconds + 5 seconds grace
        while (!authComplete && (authTimer <= 65f))
        {
            yield return null;
            // Unscaled time keeps counting while Time.timeScale is zero. At 60 frames per second
            // the loop gives up after about 3,900 frames.
            authTimer += UnityEngine.Time.unscaledDeltaTime;
        }

        //if we've not completed - force authError
        if (!authComplete)
        {
            Debug.LogWarning("[ZALVATIAUnitySocialHelper] User Authentication forced timeout");
            authError = true;
            authTimeout = true;
        }

        if (authError)
        {
            Debug.LogWarning("[ZALVATIAUnitySocialHelper] User Authentication failed");
            authID = string.Empty;

            // On timeout the callback receives (false, true, empty ID); a plain failure receives
            // (false, false, empty ID).
            if (del != null)
                del(!authError, authTimeout, authID);

            yield break;
        }

        authID = Social.localUser.id;

        //if the callback is enabled after user login and before init complete
        if (callbackAtStage == InitCallbackStage.AfterUserAuthenticate)
        {
            if (del != null)
                del(!authError, false, authID);
        }

        //now wait for the other async steps of the init process - user preloading etc
        if (usesAchievements)
        {
            bool acvLoaded = false;
            LoadAchievements(delegate(IAchievement[] achievements)
            {
                acvLoaded = true;
                ProcessLoadedAchievements(achievements);
            });
            // No timeout applies here; the coroutine waits for as long as Social.LoadAchievements
            // takes to call back.
            while (!acvLoaded)
            {
                yield return null;
            }
        }

        //done - call the callback if enabled
        if (callbackAtStage == InitCallbackStage.AfterInitComplete)
        {
            if (del != null)
                del(!authError, false, authID);
        }

        yield break;
    }

    public void AddUserChangedListener(UserChangedDelegate del)
    {
        userChangedListeners += del;
    }

    public void RemoveUserChangedListener(UserChangedDelegate del)
    {
        userChangedListeners -= del;
    }

    /// <summary>
    /// Polled every frame once the platform is ready. Sign-in, sign-out and account switches all
    /// appear as an ID change, so the first successful sign-in also notifies listeners, with the
    /// old ID shown as none.
    /// </summary>
    private void CheckLoginStatusChange()
    {
        bool authenticated = IsUserAuthenticated();
        string curAuthID = string.Empty;

        if (authenticated)
            curAuthID = Social.localUser.id;

        bool didChange = !String.Equals(curAuthID, lastKnownAuthID);
        if (didChange)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] User Changed: authenticated= " + authenticated
                      + "; authID= " + (string.IsNullOrEmpty(lastKnownAuthID) ? "none" : lastKnownAuthID)
                      + " -> " + (string.IsNullOrEmpty(curAuthID) ? "none" : curAuthID));

            // authID is overwritten here as well, so an account switch made outside SignIn is
            // reflected in GetUserID.
            authID = lastKnownAuthID = curAuthID;

            if (userChangedListeners != null)
                userChangedListeners(curAuthID);
        }
    }

    public void ShowLeaderboardUI()
    {
        if (!usesLeaderboards)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Leaderboard feature not enabled for this platform");
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't show leaderboard - user not authenticated");
            return;
        }

        Social.ShowLeaderboardUI();
    }

    public void ShowLeaderboardUI(string leaderboardID)
    {
        if (!usesLeaderboards)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Leaderboard feature not enabled for this platform");
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't show leaderboard - user not authenticated");
            return;
        }

        // An empty ID falls back to the screen listing all leaderboards rather than passing an
        // empty ID to the platform.
        if (String.IsNullOrEmpty(leaderboardID))
        {
            ShowLeaderboardUI();
        }
        else
        {
            string internalID = GetInternalLeaderboardID(leaderboardID);
            PlayGamesPlatform.Instance.ShowLeaderboardUI(internalID);
        }
    }

    public void ReportScore(long score, string leaderboardID, ReportScoreDelegate del = null)
    {
        if (!usesLeaderboards)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Leaderboard feature not enabled for this platform");
            if (del != null)
                del(false);
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't report score - user not authenticated");
            if (del != null)
                del(false);
            return;
        }

        string internalID = GetInternalLeaderboardID(leaderboardID);

        Debug.Log("[ZALVATIAUnitySocialHelper] Reporting score " + score + " on leaderboard " + leaderboardID + " (" + internalID +")");
        Social.ReportScore(score, internalID, delegate(bool success)
        {
            Debug.Log((success)
                    ? "[ZALVATIAUnitySocialHelper] Reported score successfully"
                    : "[ZALVATIAUnitySocialHelper] Failed to report score");
            if (del != null)
                del(success);
        });
    }

    /// <summary>
    /// Builds the table on first use. If the configuration has no pairs, the table stays empty and
    /// is rebuilt on every lookup. IDs missing from the table pass through unchanged, so service
    /// IDs can also be given directly.
    /// </summary>
    private string GetInternalLeaderboardID(string friendlyID)
    {
        if (leaderboardIDRemap.Count == 0)
        {
            BuildLeaderboardIDRemapTable();
        }

        string internalID = string.Empty;
        if (leaderboardIDRemap.TryGetValue(friendlyID, out internalID))
        {
            return internalID;
        }

        return friendlyID;
    }

    private void BuildLeaderboardIDRemapTable()
    {
        leaderboardIDRemap.Clear();

        string[] leaderboardPairs = MetaConstsManager.metaConsts.googlePlayLeaderboards;
        if (leaderboardPairs == null || leaderboardPairs.Length == 0)
            return;

        for (int i = 0; i < leaderboardPairs.Length; i++)
        {
            // Only the first two parts are used, so "best=ABC=X" maps best to ABC. Entries without
            // '=' are skipped, and a repeated friendly ID makes Dictionary.Add throw.
            string[] pairHalves = leaderboardPairs[i].Split(new char[] { '=' });
            if (pairHalves != null && pairHalves.Length >= 2)
            {
                //add to the pairing table - friendlyID -> internalID
                leaderboardIDRemap.Add(pairHalves[0], pairHalves[1]);
            }
        }
    }

    public void ShowAchievementUI()
    {
        if (!usesAchievements)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Achievement feature not enabled for this platform");
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't achievement UI - user not authenticated");
            return;
        }

        Social.ShowAchievementsUI();
    }

    public void UnlockAchievement(string achievementID)
    {
        if (!usesAchievements)
        {
            return;
        }

        // Unlocking is reported as 100 percent progress, so it goes through the same
        // authentication check, ID remapping and already-complete check as other progress.
        ReportAchievementProgress(achievementID, 100d);
    }

    public void ReportAchievementProgress(string achievementID, int currentStepValue, int maxStepValue)
    {
        if (!usesAchievements)
        {
            return;
        }

        // The step count is clamped to the range 0 to max before dividing. For example, 3 of 4
        // steps gives 0.75, which becomes 75 percent. When max is zero or negative, the progress
        // stays at 0.
        currentStepValue = Mathf.Clamp(currentStepValue, 0, maxStepValue);
        double progressCompleted = 0d;

        if (maxStepValue > 0)
            progressCompleted = (double)currentStepValue / (double)maxStepValue;

        progressCompleted *= 100d;

        ReportAchievementProgress(achievementID, progressCompleted);
    }

    public void ReportAchievementProgress(string achievementID, double progressCompleted)
    {
        if (!usesAchievements)
        {
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't update achievement - user not authenticated");
            return;
        }

        string internalID = GetInternalAchievementID(achievementID);

        //don't re-report achievements - important to avoid android unexpected error crash
        if (IsAchievementComplete(internalID))
            return;

        // Progress is clamped to the range 0 to 100 first, which also keeps the decimal conversion
        // below in range.
        if (progressCompleted < 0d)
        {
            progressCompleted = 0d;
        }
        else if (progressCompleted > 100d)
        {
            progressCompleted = 100d;
        }

        if (progressCompleted < 100d)
        {
            // Only values below 100 are scaled. For example, 75 is sent as 0.75, while exactly 100
            // is passed on unchanged as 100.
            progressCompleted = (double)((decimal)progressCompleted / 100m); //play services want progress as 0.0 -> 1.0
        }

        Social.ReportProgress(internalID, progressCompleted, delegate(bool result)
        {
            if (result)
            {
                // The list is reloaded after a successful report so the completed check sees the
                // new state before the next call.
                LoadAchievements();
                Debug.Log("[ZALVATIAUnitySocialHelper] Successfully reported achievement (" + achievementID + ") progress");
            }
            else
            {
                Debug.Log("[ZALVATIAUnitySocialHelper] Failed to report achievement (" + achievementID + ") progress");
            }
        });
    }

    //will only work for incremental achievements
    public void IncrementAchievement(string achievementID, int steps, int expectedMaxSteps)
    {
        if (!usesAchievements)
        {
            return;
        }

        if (!IsUserAuthenticated())
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Can't increment achievement - user not authenticated");
            return;
        }

        string internalID = GetInternalAchievementID(achievementID);

        //don't re-report achievements - important to avoid android unexpected error crash
        if (IsAchievementComplete(internalID))
            return;

        // Steps are sent to the service as a relative increment; this code neither reads nor
        // checks any local total.
        PlayGamesPlatform.Instance.IncrementAchievement(internalID, steps, delegate(bool result)
        {
            if (result)
            {
                LoadAchievements();
                Debug.Log("[ZALVATIAUnitySocialHelper] Successfully reported achievement (" + achievementID + ") incremented by " + steps);
            }
            else
            {
                Debug.Log("[ZALVATIAUnitySocialHelper] Failed to report achievement (" + achievementID + ") progress");
            }
        });
    }

    /// <summary>
    /// achievementID must already be the service ID returned by GetInternalAchievementID, because
    /// the cached entries hold service IDs.
    /// </summary>
    private bool IsAchievementComplete(string achievementID)
    {
        if (achievements != null)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                //find the related achievement
                if (achievements[i].id == achievementID && achievements[i].completed)
                    return true;
            }
        }

        return false;
    }

    private IAchievement GetAchievement(string achievementID)
    {
        if (achievements != null)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                //find the related achievement
                if (achievements[i].id == achievementID)
                    return achievements[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Works the same way as GetInternalLeaderboardID, but uses the achievement table from
    /// MetaConstsManager.
    /// </summary>
    private string GetInternalAchievementID(string friendlyID)
    {
        if (achievementIDRemap.Count == 0)
        {
            BuildAchievementIDRemapTable();
        }

        string internalID = string.Empty;
        if (achievementIDRemap.TryGetValue(friendlyID, out internalID))
        {
            return internalID;
        }

        return friendlyID;
    }

    private void BuildAchievementIDRemapTable()
    {
        achievementIDRemap.Clear();

        string[] achievementPairs = MetaConstsManager.metaConsts.googlePlayAchievements;
        if (achievementPairs == null || achievementPairs.Length == 0)
            return;

        for (int i = 0; i < achievementPairs.Length; i++)
        {
            // Entries use the same friendly=serviceID format as the leaderboard table: extra parts
            // are ignored, entries without '=' are skipped, and duplicate keys throw.
            string[] pairHalves = achievementPairs[i].Split(new char[] { '=' });
            if (pairHalves != null && pairHalves.Length >= 2)
            {
                //add to the pairing table - friendlyID -> internalID
                achievementIDRemap.Add(pairHalves[0], pairHalves[1]);
            }
        }
    }

    /// <summary>
    /// Used after successful reports to refresh the cache without waiting for the result.
    /// </summary>
    private void LoadAchievements()
    {
        LoadAchievements(ProcessLoadedAchievements);
    }
    private void LoadAchievements(Action<IAchievement[]> del)
    {
        Social.LoadAchievements(del);
    }

    private void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        // The cache is cleared before the length check, so an empty result leaves it null. Every
        // achievement then counts as not complete until a later load returns entries.
        if (this.achievements != null)
        {
            this.achievements = null;
        }
        if (achievements.Length == 0)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Error: no achievements found");
        }
        else
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Got " + achievements.Length + " achievements");
            this.achievements = achievements;
        }
    }

    public void ResetAchievements()
    {
        if (!usesAchievements)
        {
            Debug.Log("[ZALVATIAUnitySocialHelper] Achievement feature not enabled for this platform");
            return;
        }
    }

    /// <summary>
    /// Only the Google Play mask is read. The Game Center and GameCircle masks have no effect here,
    /// and Whispersync is always off.
    /// </summary>
    private void ParsePlatformFeatures()
    {
        usesLeaderboards = ((googlePlayFeatures & GooglePlayFeatures.Leaderboards) != 0);
        usesAchievements = ((googlePlayFeatures & GooglePlayFeatures.Achievements) != 0);

        usesWhispersync = false;
    }

    private void InitialisePlatform()
    {
        // PlayGamesPlatform.Activate makes Play Games the platform behind Social, which the
        // Social.* calls and the casts in this class rely on.
        PlayGamesPlatform.Activate();
        singletonReady = true;
    }

    public void OpenGameCenterApp()
    {
    }
}
