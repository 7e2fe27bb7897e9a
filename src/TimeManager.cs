/*
 * Keeps a static copy of Unity's frame time, delta and frame count, refreshed in each Update and
 * also in edit mode. It adds a real-time delta measured from realtimeSinceStartup that skips pause
 * gaps. It also creates the root TimeModifier on its singleton object, which TimeModifier falls
 * back to when no ancestor has one.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class TimeManager : MonoSingletonAuto<TimeManager> {

    static TimeModifier rootTimeModifer;

    static float baseTime; // current time
    static float baseDeltaTime;
    /// <summary>
    /// Cap used by TimeModifier's Clamp delta mode: 1/15 s, about 0.067 s.
    /// </summary>
    static float maximumDeltaTime = 1.0f / 15.0f;

    static float realTimePreviousTime;
    static float realtimeDeltaTime;

    static int frameCount;

    static bool pausedState;

    #region Properties
    public static float Time {
        get { return baseTime; }
    }

    public static float DeltaTime {
        get { return baseDeltaTime; }
    }

    public static float RealtimeDeltaTime {
        get { return realtimeDeltaTime; }
    }

    public static float MaximumDeltaTime {
        get { return maximumDeltaTime; }
        set { maximumDeltaTime = value; }
    }

    public static int FrameCount {
        get { return frameCount; }
    }

    #endregion

    public static TimeModifier RootTimeModifier() {
        if (rootTimeModifer == null && ValidInstance()) {
            rootTimeModifer = Instance.GetOrAddComponent<TimeModifier>();
            // Local keeps the root from searching for a parent of its own.
            rootTimeModifer.InheritMethod = TimeModifier.InheritMethods.Local;
        }
        return rootTimeModifer;
    }


    // -------------------------------------------------------------------------

    #region Unity Callbacks

    public override void OnCreate() {
        RootTimeModifier();
    }

    public void Start() {

        RootTimeModifier();

        baseDeltaTime = UnityEngine.Time.deltaTime;
        baseTime = UnityEngine.Time.time;

        realtimeDeltaTime = baseDeltaTime;
        // Back-dating the previous sample by one delta makes the first measured real-time delta
        // about one frame long.
        realTimePreviousTime = UnityEngine.Time.realtimeSinceStartup - realtimeDeltaTime;
    }

    private void Update() {
        baseDeltaTime = UnityEngine.Time.deltaTime;
        baseTime = UnityEngine.Time.time;


        // While paused the measurement stops, keeping the last real-time delta.
        if (!pausedState) {
            float timeNow = UnityEngine.Time.realtimeSinceStartup;
            realtimeDeltaTime = timeNow - realTimePreviousTime;
            realTimePreviousTime = timeNow;
        }


        frameCount = UnityEngine.Time.frameCount;
    }

    private void OnApplicationPause(bool paused) {
        if (paused != pausedState) {
            realtimeDeltaTime = UnityEngine.Time.deltaTime;
            // On a change of pause state the previous sample is rebased, so after a 60 s pause the
            // next delta is about one frame, not 60 s.
            realTimePreviousTime = UnityEngine.Time.realtimeSinceStartup - realtimeDeltaTime;
            pausedState = paused;
        }
    }

    #endregion
}
