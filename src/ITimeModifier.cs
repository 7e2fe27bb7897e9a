/*
 * Describes a time source as an unwrapped local time, a per-frame delta and a wrapped time, plus
 * its update and inherit modes. TimeModifierRoot answers these from TimeManager's global clock
 * when no TimeModifier component can be used.
 */
using ZALVATIA;
using UnityEngine;

/// <summary>
/// Interface exposing local, delta and overall time plus update and inherit modes.
/// </summary>
public interface ITimeModifier {
    float LocalTime { get; }
    float DeltaTime { get; }
    float Time { get; }
    TimeModifier.UpdateMethods UpdateMethod { get; set; }
    TimeModifier.InheritMethods InheritMethod { get; set; }
}


public class TimeModifierRoot : ITimeModifier {
    public TimeModifierRoot() {
    }

    public float LocalTime { get { return TimeManager.Time; } }
    public float DeltaTime { get { return TimeManager.DeltaTime; } }
    public float Time { get { return TimeManager.Time; } }
    /// <summary>
    /// The modes are fixed at Update and Local, and the empty setters discard writes.
    /// </summary>
    public TimeModifier.UpdateMethods UpdateMethod { get { return TimeModifier.UpdateMethods.Update; } set { } }
    public TimeModifier.InheritMethods InheritMethod { get { return TimeModifier.InheritMethods.Local; } set { } }
}
