/*
 * Caches the TimeModifier that governs a GameObject, so repeated lookups skip the hierarchy walk.
 * The first successful lookup, or the root fallback, is kept until Reset.
 */
using UnityEngine;

public sealed class TimeModifierRef {

    private TimeModifier timeModifier;

    public TimeModifierRef(bool forceMaxTimeStamp = false) {

    }

    public void Reset() {
        timeModifier = null;
    }

    public ITimeModifier GetTimeModifier(MonoBehaviour monoBehaviour) {
        return GetTimeModifier(monoBehaviour.gameObject);
    }

    public ITimeModifier GetTimeModifier(GameObject gameObject) {
        TimeModifier mod = timeModifier;
        // Unity's bool conversion is false for a destroyed component, so a destroyed cached
        // modifier triggers a new search.
        bool hasFound = mod;
        // Once a modifier is cached, it is returned for any object passed later.
        if (!hasFound && gameObject) {
            for (Transform t = gameObject.transform; t; t = t.parent) {
                mod = t.GetComponent<TimeModifier>();
                if (mod) {
                    hasFound = true;
                    timeModifier = mod;
                    break;
                }
            }
        }

        if (!hasFound) {
            mod = TimeManager.RootTimeModifier();
            timeModifier = mod;
            // Without a root, the cache stays empty and each call builds a new TimeModifierRoot.
            if (mod == null) {
                return new TimeModifierRoot();
            }

        }

        mod.CalculateValues();
        return mod;
    }

    public ITimeModifier GetTimeModifierInterface(MonoBehaviour monoBehaviour) {
        return GetTimeModifierInterface(monoBehaviour.gameObject);
    }

    /// <summary>
    /// Same lookup as GetTimeModifier but without CalculateValues, so the values may still be from
    /// an earlier frame.
    /// </summary>
    public ITimeModifier GetTimeModifierInterface(GameObject gameObject) {
        TimeModifier mod = timeModifier;
        bool hasFound = mod != null;
        if (!hasFound && gameObject) {
            for (Transform t = gameObject.transform; t; t = t.parent) {
                mod = t.GetComponent<TimeModifier>();
                if (mod) {
                    timeModifier = mod;
                    hasFound = true;
                    break;
                }
            }
        }

        if (!hasFound) {
            mod = TimeManager.RootTimeModifier();
            timeModifier = mod;
            if (mod == null) {
                return new TimeModifierRoot();
            }
        }
        return mod;
    }
}
