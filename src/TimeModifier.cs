/*
 * Drives per-object game time: each component keeps an unwrapped local time, a wrapped time and a
 * delta, normally recomputed at most once per TimeManager frame. Time either runs on its own from
 * TimeManager's delta, or comes from the nearest TimeModifier up the transform hierarchy, which is
 * brought up to date first so a chain resolves top-down. A time scale, a random scale offset, a
 * start delay and a clamp range with Linear, Clamp, Loop or PingPong wrapping shape the result.
 * When no ancestor has a modifier, the TimeManager root is adopted as parent for later frames.
 * Static helpers find the modifier governing a GameObject.
 */
using ZALVATIA;
using UnityEngine;

public class TimeModifier : MonoBehaviour, IPoolRecycleable, ITimeModifier {

    [SerializeField]
    private float timeScale = 1.0f;
    [SerializeField]
    private float timeScaleRandom = 0.0f;
    [SerializeField]
    public float startDelay = 0.0f;

    [SerializeField]
    internal DeltaTimeModes deltaTimeMode = DeltaTimeModes.Default;

    [SerializeField]
    internal ClampModes clampMode = (ClampModes)(-1);
    public float clampStartTime = 0f;
    public float clampEndTime = 1f;

    [SerializeField]
    public InheritMethods inheritMethod = InheritMethods.CombineParent;

    [System.NonSerialized]
    public TimeModifier parentTimeModifier;
    [System.NonSerialized]
    public UpdateMethods updateMethod = UpdateMethods.Update;

    private float localTime; // unwrapped time value 
    private float time; // wrapped time value
    private float deltaTime;
    /// <summary>
    /// timeScale plus the random offset; this is the factor actually applied to deltas.
    /// </summary>
    private float internalTimeScale = 1.0f;
    private int increments;

    [System.NonSerialized]
    public Transform thisTransform;
    /// <summary>
    /// FrameCount of the last calculation; a mismatch with the current frame forces a
    /// recalculation.
    /// </summary>
    private int cacheTimeStamp = -1;

    /// <summary>
    /// When set, the next parentless calculation skips adding delta, so a reset or explicitly set
    /// local time is not advanced on its first step.
    /// </summary>
    private bool ignoreDeltaTime = true;

    #region IPoolable
    void IPoolRecycleable.PoolObject_Warmup() {
    }

    void IPoolRecycleable.PoolObject_Start() {
        // Reset clears the times and the parent, then Awake rerolls the random scale and resolves
        // the delay and clamp mode.
        Reset();
        Awake();
    }

    void IPoolRecycleable.PoolObject_OnDestroy() {
        OnDestroy();
    }

    #endregion

    #region ITimeModifier Accessors
    public float LocalTime {
        get { return localTime; }
    }

    public float DeltaTime {
        get { return deltaTime; }
    }

    public float InternalTimeScale {
        get { return internalTimeScale; }
    }

    public float Time {
        get { return time; }
    }

    public int Increments {
        get { return increments; }
    }

    /// <summary>
    /// Represents the scale factor on updates applied to this TimeModifier. 1.0 is the default time scale.  0.0 to stop, and negative numbers to move in reverse time.  
    /// </summary>
    public float TimeScale {
        get { return timeScale; }
        set {
            if (value != timeScale) {
                // Keeps the random offset: with timeScale 1 and an internal scale of 1.3, setting
                // 2 gives 2.3.
                internalTimeScale = value + (internalTimeScale - timeScale);
                timeScale = value;
                InvalidateCacheTimeStamp();
            }
        }
    }

    public float TimeScaleRandom {
        get { return timeScaleRandom; }
        set {
            if (value != timeScaleRandom) {
                timeScaleRandom = value;
                // Draws a fresh random offset instead of keeping the old one.
                internalTimeScale = timeScale + UnityEngine.Random.value * timeScaleRandom;
                InvalidateCacheTimeStamp();
            }
        }
    }


    /// <summary>
    /// Represents the method by which the time modifier should wrap its local time within the clamp range defined by <code>clampStartTime</code> and <code>clampEndTime</code>.
    /// </summary>
    public ClampModes ClampMode {
        // Maps negative values to 0 (Linear). For -1 the shift yields -1, so the mask is 0. For
        // values 0 and up the mask is -1, which keeps the value.
        get { return (ClampModes)((int)clampMode & -(((int)clampMode >> 31) + 1)); }
        set {
            if (value != clampMode) {
                clampMode = value;
                InvalidateCacheTimeStamp();
            }
        }
    }

    /// <summary>
    /// Represents the method by which this time modifier should inherit time from its parent.
    /// </summary>
    public InheritMethods InheritMethod {
        get { return inheritMethod; }
        set { inheritMethod = value; InvalidateCacheTimeStamp(); }
    }

    /// <summary>
    /// Represents the method by which this time modifier should update.
    /// </summary>
    public UpdateMethods UpdateMethod {
        get { return updateMethod; }
        set { updateMethod = value; }
    }

    private void InvalidateCacheTimeStamp() {
        // Decrementing makes the stamp differ from the current frame, so the next CalculateValues
        // recomputes.
        cacheTimeStamp--;
    }


    public bool IsDefaultClampMode {
        get { return clampMode < 0; }
    }

    public bool EnableRealtimeUpdate {
        set {
            // Realtime measures wall-clock delta, so the modifier is cut off from parents. Turning
            // it off does not restore the previous inherit method.
            if (value) {
                InheritMethod = InheritMethods.Local;
                parentTimeModifier = null;
                deltaTimeMode = DeltaTimeModes.Realtime;
            }
            else {
                deltaTimeMode = DeltaTimeModes.Default;
            }
        }
    }


    #endregion

    // -------------------------------------------------------------------------

    public void Copy(TimeModifier mod) {
        localTime = mod.localTime;
        timeScale = mod.timeScale;
        timeScaleRandom = mod.timeScaleRandom;
        internalTimeScale = mod.internalTimeScale;
        startDelay = mod.startDelay;
        // Read through ClampMode, so an unset -1 source copies as Linear. Delta mode, wrapped time
        // and deltaTime are not copied.
        clampMode = mod.ClampMode;
        clampStartTime = mod.clampStartTime;
        clampEndTime = mod.clampEndTime;

        parentTimeModifier = mod.parentTimeModifier;
        updateMethod = mod.updateMethod;
        inheritMethod = mod.inheritMethod;

        // A -1 stamp differs from any frame count, so the CalculateValues call below recomputes
        // instead of returning early.
        cacheTimeStamp = -1;
        ignoreDeltaTime = true;

        CalculateValues();
    }

    internal void Reset() {
        // The start delay, scales, clamp settings and modes are left untouched.
        localTime = 0f;
        time = 0f;
        deltaTime = 0f;
        increments = 0;
        parentTimeModifier = null;
    }

    // -------------------------------------------------------------------------
    // Unity Callbacks

    public virtual void Awake() {
        cacheTimeStamp = -1;
        internalTimeScale = timeScale + UnityEngine.Random.value * timeScaleRandom;

        thisTransform = transform;
        ignoreDeltaTime = true;
        if (startDelay < 0) {
            // For example, -2 becomes Random.value times 2, a delay of 0 to 2 seconds.
            startDelay = -UnityEngine.Random.value * startDelay;
        }

        if (IsDefaultClampMode) {
            clampMode = ClampModes.Linear;
        }

        // Realtime modifiers never inherit, the same as with EnableRealtimeUpdate.
        if (deltaTimeMode == DeltaTimeModes.Realtime) {
            inheritMethod = InheritMethods.Local;
            parentTimeModifier = null;
        }
    }

    protected virtual void OnDestroy() {
        thisTransform = null;
        parentTimeModifier = null;
    }

    private void Update() {
        // The delay counts down with the delta of this delta mode, not multiplied by the internal
        // scale. Once the delay is spent, calculation starts on the next Update.
        if (startDelay > 0) {
            startDelay -= DecodeDeltaTime(deltaTimeMode);
            startDelay = Math.Max(startDelay, 0.0f);
        }
        else if (updateMethod == UpdateMethods.Update) {
            CalculateValues();
        }
        else {
            // After SetLocalTime, one Update is skipped so the time that was set is not advanced
            // by it; normal updating then resumes.
            updateMethod = UpdateMethods.Update;
        }
    }

    /// <summary>
    /// Sets the unwrapped time directly and recomputes at once. deltaTime is zeroed, and the next
    /// parentless calculation adds no delta.
    /// </summary>
    public void SetLocalTime(float localtime) {
        localTime = localtime;
        deltaTime = 0;
        ignoreDeltaTime = true;
        updateMethod = UpdateMethods.SetLocal;
        InvalidateCacheTimeStamp();
        CalculateValues();
    }

    // -------------------------------------------------------------------------

    internal void CalculateValues(bool forceCalculate = false) {
        // Nothing changes while a start delay is pending, even when the calculation is forced.
        if (startDelay > 0) {
            return;
        }

        int timestamp = TimeManager.FrameCount;
        // Caching on the frame number lets every reader in a frame share one calculation, so time
        // advances once per frame.
        if (!forceCalculate && cacheTimeStamp == timestamp) {
            return;
        }

        cacheTimeStamp = timestamp;
        // Managed zeroes the delta on every calculation, so local time is not advanced by delta
        // and only changes through SetLocalTime or Copy.
        if (inheritMethod == InheritMethods.Managed) {
            deltaTime = 0f;
            ignoreDeltaTime = true;
        }

        bool hasBeenApplied = false;
        if (inheritMethod != InheritMethods.Local) {
            TimeModifier mod = parentTimeModifier;
            hasBeenApplied = (mod != null);
            if (!hasBeenApplied) {
                //actual parent search

                if (ReferenceEquals(thisTransform, null)) {
                    thisTransform = transform;
                }

                // Searches from the parent upward for the nearest TimeModifier and caches it, so
                // later frames skip the walk.
                Transform p = thisTransform.parent;
                if (p) {
                    mod = p.GetComponent<TimeModifier>();
                    if (mod) {
                        parentTimeModifier = mod;
                        hasBeenApplied = true;
                    }
                    while (mod == null) {
                        p = p.parent;
                        if (p == null) {
                            break;
                        }
                        mod = p.GetComponent<TimeModifier>();
                        if (mod) {
                            parentTimeModifier = mod;
                            hasBeenApplied = true;
                            break;
                        }
                    }
                }
            }

            if (hasBeenApplied) {
                // The parent is brought up to date for this frame first, so the inherited values
                // are current.
                if (forceCalculate || mod.cacheTimeStamp != timestamp) {
                    mod.CalculateValues(forceCalculate);
                }

                if (inheritMethod == InheritMethods.FromParent) {
                    // FromParent takes the parent's wrapped time as its own unwrapped time, then
                    // wraps it again with this modifier's clamp range.
                    localTime = mod.time;
                    time = DecodeTime(clampStartTime, clampEndTime, clampMode, localTime, ref increments);
                    deltaTime = DecodeDeltaTime(mod.deltaTime, deltaTimeMode);

                }
                else {
                    // Other methods advance by the delta stored from the previous calculation,
                    // then store a new delta scaled from the parent's. For example, scale 2 on a
                    // parent delta of 0.016 gives 0.032.
                    localTime += deltaTime;
                    time = DecodeTime(clampStartTime, clampEndTime, clampMode, localTime, ref increments);
                    float parentDeltaTime = internalTimeScale * mod.deltaTime;
                    deltaTime = DecodeDeltaTime(parentDeltaTime, deltaTimeMode);
                }


            }

        }


        if (!hasBeenApplied) {
            // With no parent, local time advances by this frame's delta times the internal scale,
            // unless the flag asks to skip one step.
            if (!ignoreDeltaTime) {
                deltaTime = internalTimeScale * DecodeDeltaTime(deltaTimeMode);
                localTime += deltaTime;
            }
            else {
                ignoreDeltaTime = false;
            }


            time = DecodeTime(clampStartTime, clampEndTime, clampMode, localTime, ref increments);

            // Adopts the root modifier as parent, if one exists, so from the next calculation on
            // this modifier follows the root.
            if (inheritMethod != InheritMethods.Local) {
                parentTimeModifier = TimeManager.RootTimeModifier();
            }
        }

        // Clamp mode also bounds the unwrapped time with Math.Limit, using 0 and the range length
        // as the limits.
        if (clampMode == ClampModes.Clamp) {
            localTime = Math.Limit(localTime, 0, clampEndTime - clampStartTime);
        }
    }


    // -------------------------------------------------------------------------

    public static float DecodeTime(float startTime, float endTime, ClampModes clampType, float time, ref int increments) {
        // Linear returns startTime + time. increments is reset to 0 and only set again by Loop and
        // PingPong.
        float ret = startTime + time;
        increments = 0;

        if (clampType > ClampModes.Linear) {
            float duration = endTime - startTime;
            if (duration > 0) {
                // Times inside [0, duration) need no wrapping: with a range of 1 to 3 and time
                // 1.5, the result is 2.5 in every mode.
                if (time < 0 || time >= duration) {
                    if (clampType == ClampModes.Clamp) {
                        ret = Math.Limit(ret, startTime, endTime);
                    }
                    else {
                        // Floor counts whole cycles, also below zero. With range 1 to 3 (duration
                        // 2), time 5 gives increments 2, remainder 1 and a Loop result of 2. Time
                        // -1 gives increments -1, remainder 1 and result 2.
                        increments = Mathf.FloorToInt(time / duration);
                        float newtime = time - increments * duration;
                        if (clampType == ClampModes.Loop) {
                            ret = startTime + newtime;
                        }
                        else if (clampType == ClampModes.PingPong) {
                            // Odd cycles run backwards: time 3 gives increments 1, remainder 1 and
                            // result 3 - 1 = 2.
                            if ((increments & 1) == 0) {
                                ret = startTime + newtime;
                            }
                            else {
                                ret = endTime - newtime;
                            }
                        }
                    }
                }
            }
            else {
                // An empty or inverted range pins the result to startTime.
                ret = startTime;
            }
        }

        return ret;
    }

    /// <summary>
    /// Delta for this modifier's own clock: TimeManager's delta, that delta capped at
    /// MaximumDeltaTime, or the measured real-time delta.
    /// </summary>
    public static float DecodeDeltaTime(DeltaTimeModes deltaClampMode) {
        switch (deltaClampMode) {
            case DeltaTimeModes.Default:
                return TimeManager.DeltaTime;
            case DeltaTimeModes.Clamp:
                return Mathf.Min(TimeManager.DeltaTime, TimeManager.MaximumDeltaTime);
            case DeltaTimeModes.Realtime:
                return TimeManager.RealtimeDeltaTime;
        }
        return 0f;
    }

    /// <summary>
    /// Applied to an inherited delta. Only Clamp changes it; Realtime and Default pass it through
    /// unchanged.
    /// </summary>
    public static float DecodeDeltaTime(float deltaTime, DeltaTimeModes deltaClampMode) {
        switch (deltaClampMode) {
            case DeltaTimeModes.Clamp:
                return Mathf.Min(deltaTime, TimeManager.MaximumDeltaTime);
        }
        return deltaTime;
    }

    // -------------------------------------------------------------------------

    public enum DeltaTimeModes {
        Default,    // use deltatime, timescale coefficients are taken advantage of here     
        Realtime,   // use a measured delta between frames
        Clamp,      // use deltatime, clamped
    }

    public enum ClampModes {
        Linear,
        Clamp,
        Loop,
        PingPong,
    }

    public enum InheritMethods {
        CombineParent,
        FromParent,
        Local,
        Managed,
        FromStart,
    }

    public enum UpdateMethods {
        Update,
        SetLocal,
    }


    // -------------------------------------------------------------------------

    public static ITimeModifier GetTimeModifier(GameObject gameObject) {
        TimeModifier timeModifier = null;
        bool hasfound = false;
        if (gameObject != null) {
            // Unlike the parent search in CalculateValues, this search starts at the object
            // itself.
            for (Transform t = gameObject.transform; t && !timeModifier; t = t.parent) {
                timeModifier = t.GetComponent<TimeModifier>();
                if (timeModifier) {
                    hasfound = true;
                    break;
                }
            }
        }

        if (!hasfound) {
            timeModifier = TimeManager.RootTimeModifier();
            // Without a TimeManager root, a TimeModifierRoot that reads TimeManager's statics
            // stands in.
            if (timeModifier == null) {
                return new TimeModifierRoot();
            }
        }

        // Brings the found modifier up to date for this frame before returning it.
        timeModifier.CalculateValues();
        return timeModifier;
    }
}
