using UnityEngine;


/// <summary>
/// Provides custom updating features for an enemy target base
/// </summary>
public sealed class HUD_3DEnemyTarget : MonoBehaviour, IPoolRecycleable
{
	// The timeline controller (retrieved from a component on this GameObject)
	private HUD_TimelineController timelineController;
	// The enemy that owns this widget (set by EnemyHUDManager)
	public GameObject ownerEnemy = null;
	// The controller of this enemy, to check alive status and change to fade away
	private CharController ownerCharacterController = null;
	// Marked if the enemy target is currently dying
	public bool dying = false;
	// The timer for the death of this target
	public float dieTimer = 0.0f;

	void IPoolRecycleable.PoolObject_Warmup()
	{

	}

	void IPoolRecycleable.PoolObject_Start()
	{
		timelineController = GetComponent<HUD_TimelineController>();
		ownerEnemy=null;
		ownerCharacterController=null;
		dying = false;
		dieTimer = 0.0f;
	}

	void IPoolRecycleable.PoolObject_OnDestroy()
	{

	}

	// Called when this object is instantiated from a prefab
	void Start ()
	{
		// retrieve main timeline controller
		timelineController = GetComponent<HUD_TimelineController>();
			
		// set up the controller and variables
		if (ownerEnemy)
		{
			ownerCharacterController = ownerEnemy.GetComponent<CharController>();
		}
		
		dying = false;
		dieTimer = 0.0f;
	}
	
	private void Update()
	{

		// decrement die timers
		if (dieTimer > 0.0f)
		{
			dieTimer-=Time.deltaTime;
			if (dieTimer <= 0.0f)
			{
				SceneManager.ObjectPools.Destroy(gameObject);
			}
			return;
		}
		
		// if owner enemy goes missing, we have a problem!
		if ((ownerEnemy==null) || (ownerEnemy.activeInHierarchy==false) || (ownerCharacterController && ownerCharacterController.IsFlaggedForRemoval()))
		{
			if (!dying)
			{
				KillMe();
			}
			return;
		}

		// if character is dead, delete target
		if (ownerCharacterController) {
		
			if (!ownerCharacterController.CanBeHit())
			{
				// start a die timer on the enemy HUD currently assigned
				KillMe();
				return;
			}

		} else {
			if(ownerEnemy)
				ownerCharacterController = ownerEnemy.GetComponent<CharController>();
		}
		
		
		
	}
	
	// Kills the enemy target
	public void KillMe()
	{
		if (timelineController)
		{
			timelineController.StopHUD();
		}
		else
		{
			SceneManager.ObjectPools.Destroy(gameObject);
		}
		dying = true;
		if (dieTimer==0.0f)
		{
			dieTimer = 0.5f;
		}
		ownerEnemy = null;
		timelineController = null;
		ownerCharacterController = null;
	}
}
