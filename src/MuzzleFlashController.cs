/*
 * Keeps muzzle flash objects active and shell-eject emission on for a timed window after each
 * Flash. Update counts the window down and switches everything off when it reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MuzzleFlashController : MonoBehaviour
{
    public ParticleSystem particleSystem_ShellEject;
    private float aliveTimer;
    public List<GameObject> muzzleFlashObjList = new List<GameObject>();
    public List<GameObject> muzzleRotateObjList = new List<GameObject>();
    
    private void Start()
    {
    }
    
	private void Update()
	{
		if(this.aliveTimer > 0f)
		{
			this.aliveTimer -= Time.deltaTime;
			if(this.aliveTimer <= 0f)
			{
				SetActiveState(false);
			}
		}
	}
	
	/// <summary>
	/// Repeated flashes only restart the timer. Each flash also turns the rotating objects by a
	/// random 10 to 45 degrees about Z.
	/// </summary>
	public void Flash(float flashTime)
	{
		if(this.aliveTimer <= 0f)
		{
			SetActiveState(true);
		}
		this.aliveTimer = flashTime;
		
		RotateMuzzleFlashObjects();
	}

	private void RotateMuzzleFlashObjects()
	{
		float rotationAmount = UnityEngine.Random.Range(10f, 45f);
		foreach(var obj in this.muzzleRotateObjList)
		{
			obj.transform.Rotate(0f, 0f, rotationAmount);
		}
	}
	
	/// <summary>
	/// Acts only when more than 0.1 s remain, so a nearly finished flash ends through Update
	/// instead.
	/// </summary>
	public void ForceOff()
	{
		if(this.aliveTimer > 0.1f)
		{
			this.aliveTimer = 0f;
			SetActiveState(false);
		}
	}

    private void SetActiveState(bool state)
    {
        if (this.muzzleFlashObjList != null)
        {
			foreach(var obj in muzzleFlashObjList)
			{
				obj.SetActive(state);
			}
        }
        if(particleSystem_ShellEject)
        {
        	particleSystem_ShellEject.enableEmission = state;
		}
    }
}
