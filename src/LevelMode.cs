using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZALVATIA;

/// <summary>
/// Level mode abstract base class that all level modes inherit from
/// </summary>
public class LevelMode : LogicMode
{
    /// <summary>
    /// Starts a Unity Coroutine for the LevelController singleton in order to maintain
    /// proper Unity functionality
    /// </summary>
    /// <param name="routine">Iterator routine containing code to execute after yielding</param>
    /// <returns></returns>
    protected static Coroutine StartCoroutine(IEnumerator routine)
    {
        return LevelController.Instance.StartCoroutine(routine);
    }
}
