/*
 * Counts currentValue from initialValue toward targetValue by frame time while running. It counts
 * down when the target is lower. The value is reported each frame, and OnTimeUp is raised on
 * arrival. Link functions start, stop and reset the timer.
 */
using UnityEngine;
using ZALVATIA;

[TriggerEvent("OnTimeUp")]
[TriggerEvent("OnNotifyTime(float)", typeof(float))]
public sealed class TriggerTimer : Trigger
{		
	public enum Mode
	{
		Stopped,
		Running
	}
	
	public float		targetValue			= 1.0f;
	public float		initialValue		= 0.0f;
	public bool			loop				= false;
	public bool			resetOnStart		= true;
	public Mode			state	=	Mode.Stopped;
	
	
	private float		currentValue;


	
	protected override void Awake()
	{
		base.Awake();
		
		currentValue = initialValue;
	}
	
	protected void Update()
	{
		if(state == Mode.Running && currentValue != targetValue)
		{	
			// Min and Max clamp the step so that exact equality with the target is reached. For
			// example, 0.9 plus a 0.2 step becomes 1.0, not 1.1.
			if(currentValue < targetValue)
				currentValue = Mathf.Min(currentValue + Time.deltaTime, targetValue);
			else
				currentValue = Mathf.Max(currentValue - Time.deltaTime, targetValue);
			
			// Notify how much time has passed
			triggerLinksComponent.TriggerEvent("OnNotifyTime(float)", currentValue);
				
			// Check if we've finished
			if(currentValue == targetValue)
			{
				triggerLinksComponent.TriggerEvent("OnTimeUp");
				
				// Reset the timer for next time
				if(loop)
					ResetTimer();
				else
					state = Mode.Stopped;
			}
		}
	}
	
	[TriggerFunction]
	public void StartTimer()
	{
		state = Mode.Running;
	
		// With resetOnStart false, starting again continues from the current value.
		if(resetOnStart)
			ResetTimer();
	}
	
	[TriggerFunction]
	public void StopTimer()
	{
		state = Mode.Stopped;
	}
	
	[TriggerFunction]
	public void ResetTimer()
	{
		currentValue = initialValue;
	}
}
