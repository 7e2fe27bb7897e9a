using UnityEngine;
using System;


// Attach to things that you want to target
public sealed class TargetMarker : MonoBehaviour, IPoolRecycleable
{    
    void IPoolRecycleable.PoolObject_Warmup()
    {
    }
    
    void IPoolRecycleable.PoolObject_Start()
    {
    }

    void IPoolRecycleable.PoolObject_OnDestroy()
    {
        if (MonoSingletonAuto<TargetMarkerManager>.ValidInstance())
        {
            MonoSingletonAuto<TargetMarkerManager>.Instance.RemoveMarker(this);
        }
    }

	public enum TargetType
	{
		NONE		= 0,
		Enemy		= 1 << 0,
		Environment	= 1 << 1,
		Player		= 1 << 2,
		Projectile	= 1 << 3,
		Civilian	= 1 << 4,
		FORCETARGETTEST	= 1 << 5,

		ALL			= Enemy | Environment | Player | Projectile
	};

	// Data (could be exposed to outside editor as well)
	public Vector3			vOffset = Vector3.zero;

	public string			targetName = string.Empty;

	public Vector3			vWorldPos = Vector3.zero;
	public Vector3			vWorldPosPrevious = Vector3.zero;
	public Vector3			vScreenPos = Vector3.zero;
	public bool				mover = true;
	public string			weightString = string.Empty;	// Cached string representing the weight factor used

	public TargetType		targetType = TargetType.ALL;
	private EnemyBaseController enemyController;
	public DestructibleGroup	desGroup;
	public bool				inActiveList = false;
	public bool				forceIntoActiveList = false;
	public bool				damageLevelEnvironmentType = false;

	public Rigidbody		rbody = null;

	public float			flattenedDistance2 = 0;

	public Vector3			GetPosition()
	{
		return vWorldPos;
	}

	public EnemyBaseController GetEnemyController()
	{
		return enemyController;
	}

	// private methods
	void Start()
	{
		MonoSingletonAuto<TargetMarkerManager>.Instance.AddMarker(this);
	}

	// Update player's screen position
	void Update()
	{
		if (rbody != null)
		{	// Follow CoM - it may move after marker is added
			vWorldPos = vOffset + GetComponent<Rigidbody>().worldCenterOfMass;
		}
		else
		{	// Use transform in regular games
			vWorldPos = vOffset + transform.position;
		}

		if (desGroup != null)
		{	// Force integration into the tracking logic - as needed
			mover = true;
		}

		// If there is a camera and we are in the active list, convert the worldpos to screenpos
		if (Camera.main != null && inActiveList)
		{
			vScreenPos = Camera.main.WorldToScreenPoint(vWorldPos);
			// HACK for UNSHIELDED LEVEL only
			vScreenPos.z = 0;

			vWorldPosPrevious = vWorldPos;		// Calculate the distance since last frame...
		}
	}

	void OnDestroy()
	{
		if (MonoSingletonAuto<TargetMarkerManager>.ValidInstance())
        {
            MonoSingletonAuto<TargetMarkerManager>.Instance.RemoveMarker(this);
        }

		this.enemyController = null;
		this.desGroup = null;
		this.rbody = null;
	}

	void OnDisable()
	{
		if (MonoSingletonAuto<TargetMarkerManager>.ValidInstance())
        {
        	MonoSingletonAuto<TargetMarkerManager>.Instance.RemoveMarker(this);
        }
	}

	void OnEnable()
	{
		MonoSingletonAuto<TargetMarkerManager>.Instance.AddMarker(this);
	}


	// static methods
	public static TargetMarker AddTargetMarker(EnemyBaseController obj)
	{
		TargetMarker targetMarker;

		targetMarker = Helper.GetOrAddComponent<TargetMarker>(obj.gameObject);
		targetMarker.enemyController = obj;
		targetMarker.desGroup = null;

		return targetMarker;
	}

	public static TargetMarker AddTargetMarker(DestructibleGroup obj)
	{
		TargetMarker targetMarker;

		targetMarker = Helper.GetOrAddComponent<TargetMarker>(obj.gameObject);
		targetMarker.enemyController = null;
        targetMarker.desGroup = obj;

		return targetMarker;
	}

	public void SetPositioningByRigidBodyCentre()
	{
		rbody = this.GetComponent<Rigidbody>();
	}
}
