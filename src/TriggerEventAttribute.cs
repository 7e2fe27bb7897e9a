/*
 * Lets a class declare a named event and the optional type of the single value it passes with it.
 * A class may carry several, as TriggerCounter does with its five events.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class TriggerEventAttribute : Attribute
{
    public TriggerEventAttribute(string eventName, Type parameterType = null)
    {
        this.eventName = eventName;
        this.parameterType = parameterType;
    }

    public virtual string EventName
    {
        get
        {
            return eventName;
        }
    }
    public virtual Type ParameterType
    {
        get
        {
            return parameterType;
        }
    }

    // ------  Data -----------------
    string eventName;
    Type parameterType;
}
