/*
 * Marks a point in the scene that alerts AI brains. It registers itself with AIAlertManager while
 * enabled and unregisters when disabled, destroyed or recycled by the pool. Each Update counts
 * timeOut down unless it holds the continuous sentinel. Once it drops below zero, the object goes
 * back to the pool or, if the pool declines, is destroyed.
 */
using UnityEngine;
using System;

public sealed class AIAlerter : MonoBehaviour, IPoolRecycleable
{
	public const float	ALERT_TIME_CONTINUOUS	= -1.0f;
	/// <summary>
	/// A small positive time that expires on the first Update whose deltaTime exceeds it.
	/// </summary>
	public const float	ALERT_TIME_SINGLEFRAME	= 0.0001f;
	public const float	ALERT_RADIUS_INFINITE	= -1.0f;
	
    [FlagsAttribute]
	public enum AlertType
	{
		NONE	 	= 0,
		Audible 	= (1 << 0),
		Visual		= (1 << 1),
		ALL			= (Audible | Visual)
	} ;
	
	public AIAlerter.AlertType		alertType			= AlertType.Audible;
	public float					timeOut				= ALERT_TIME_CONTINUOUS;
	public float					radius				= 2.0f;
	public int						alertLevel			= (int)AIAlertManager.AlertLevels.AI_FullAlert;
	public string					alertDescription	= "UnsetDesc";
	
	void IPoolRecycleable.PoolObject_Warmup()
	{
	}
	
	void IPoolRecycleable.PoolObject_Start()
	{
	}
	
	void IPoolRecycleable.PoolObject_OnDestroy()
	{
		if (MonoSingleton<AIAlertManager>.Instance != null)
		{
			MonoSingleton<AIAlertManager>.Instance.RemoveAlert(this); // should have gone through OnDisable in the pool
		}
	}

	/// <summary>
	/// Start and OnEnable both register; AddAlert ignores duplicates, so the second call has no
	/// effect.
	/// </summary>
	private void Start()
	{
		// Add us to the alert list
		MonoSingleton<AIAlertManager>.Instance.AddAlert(this);

	}
	
	private void Update()
	{
		CheckTimeOut();
	}

	private void CheckTimeOut()
	{
		// Exact equality with -1, so any other negative value still counts down and expires.
		if (timeOut == ALERT_TIME_CONTINUOUS)
		{
			return;
		}
		timeOut -= Time.deltaTime;
		if (timeOut < 0.0f && !SceneManager.ObjectPools.Destroy(gameObject))
        {
            GameObject.Destroy(gameObject);
        }
	}
	
	private void OnDestroy()
	{
		if (MonoSingleton<AIAlertManager>.Instance != null)
		{
			MonoSingleton<AIAlertManager>.Instance.RemoveAlert(this);
		}
	}
	
	private void OnDisable()
	{
		if (MonoSingleton<AIAlertManager>.Instance != null)
		{
			MonoSingleton<AIAlertManager>.Instance.RemoveAlert(this);
		}
	}
	
	private void OnEnable()
	{
		MonoSingleton<AIAlertManager>.Instance.AddAlert(this);
	}
}
