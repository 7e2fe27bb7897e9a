/*
 * Creates one alerter at this object's position when the component starts. It passes the
 * configured alert type, radius, level and description, with a lifetime chosen by timeType.
 */
using UnityEngine;

public class AlertTrigger : MonoBehaviour {
#pragma warning disable 0649
    [System.Serializable]
	public enum TimeType
	{
		UseTimeValue,
		Continuous,
		SingleFrame
	}
	
	public AIAlerter.AlertType alertType = AIAlerter.AlertType.ALL;
	public float radius = 10.0f;
	public float time = -1.0f;
	public TimeType timeType = TimeType.SingleFrame;
	public int alertLevel = 100;
	public string alertDescription = "AlertTrigger";
#pragma warning restore 0649
	
	void Start () 
	{		
		// Continuous and SingleFrame replace the time field with -1 and 0.0001. Only UseTimeValue
		// passes time through, and its default of -1 equals the Continuous value.
		float lifeTime = this.time;
		if (this.timeType == TimeType.Continuous)
		{
			lifeTime = -1.0f;
		}
		else if (this.timeType == TimeType.SingleFrame)
		{
			lifeTime = 0.0001f;
		}
		
		// Made once in Start with the position at that moment. Later changes to these fields, or
		// moving the object, do not alter this alerter.
		MonoSingleton<AIAlertManager>.Instance.CreateNewAlerter(alertDescription, transform.position, alertType, radius, lifeTime, alertLevel);		
	}	
}
