using UnityEngine;

/// <summary>
/// This is a simple counter with minimum and maximum values defined within the inspector.  It has trigger events for when the value is increased or decreased, and it can
/// generate events when a desired value is reached.
/// 
/// It is one of the most basic triggers.  Because it can be chained, it empowers designers to utilize multiple actions under a single button press, as well as adding logic
/// based statements to the UI layout, without scripting yet again.
/// </summary>
[TriggerEvent("OnDecrement", null)]
[TriggerEvent("OnIncrement", null)]
[TriggerEvent("OnMaximum", null)]
[TriggerEvent("OnValueChanged(int)", typeof(int))]
[TriggerEvent("OnMinimum", null)]
public sealed class TriggerCounter : Trigger
{
    // -------------------------------- Data ----------------------------------
    public int value;
    public int minimum = 0;
    public int maximum = 10;

    // -------------------------------- Methods ----------------------------------
    [TriggerFunction()]
    public void Increment()
    {
        UpdateValue(value + 1);
        triggerLinksComponent.TriggerEvent("OnIncrement");
    }
    [TriggerFunction()]
    public void Decrement()
    {
        UpdateValue(value - 1);
        triggerLinksComponent.TriggerEvent("OnDecrement");
    }

    public void UpdateValue(int newValue)
    {
        newValue = Mathf.Clamp(newValue, minimum, maximum);
        if(newValue != value)
        {
            // Update the data member
            value = newValue;

            // Scan for events we should trigger
            if(newValue == maximum)
            {
                triggerLinksComponent.TriggerEvent("OnMaximum");
            }
            if(newValue == minimum)
            {
                triggerLinksComponent.TriggerEvent("OnMinimum");
            }

            // Trigger the value changed event, always
            triggerLinksComponent.TriggerEvent("OnValueChanged(int)", newValue);
        }
    }

    public int GetValue()
    {
        return value;
    }
}
