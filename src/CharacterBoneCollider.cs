/*
 * Routes hits on one bone collider of a character to the CharController found on that bone or on
 * one of its ancestors. The bone's damage handler carrier comes from the same GameObject at Start,
 * or is set through SetDamageCarrierHandler. It supplies the damage type, part score and raycast
 * weight copied into each hit. The controller is looked up on first need and then cached.
 */
using UnityEngine;

public sealed class CharacterBoneCollider : MonoBehaviour
{
	public float damageLocationMultiplier = 1.0f;
	private CharController charController = null;
	private DamageHandlerCarrier damageHandlerCarrier = null;
	
	//===========================================================================
	public void Start ()
	{
		damageHandlerCarrier = gameObject.GetComponent<DamageHandlerCarrier>();
		
		// Either path that sets the carrier also calls ParseReceiver with an empty string on its
		// handler; a carrier without a handler is stored but skipped.
		if (damageHandlerCarrier != null && damageHandlerCarrier.damageHandler != null)
		{
			damageHandlerCarrier.damageHandler.ParseReceiver(string.Empty);
		}
		
		
	}
	
	/// <summary>
	/// Replaces the carrier found at Start. Passing null makes GetRaycastSelectWeight return 0 and
	/// makes Hit fall back to GetComponent.
	/// </summary>
	public void SetDamageCarrierHandler(DamageHandlerCarrier dch)
	{
		
		damageHandlerCarrier = dch;
		
		if (damageHandlerCarrier != null && damageHandlerCarrier.damageHandler != null)
		{
			damageHandlerCarrier.damageHandler.ParseReceiver(string.Empty);
		}
		
	}
	
	
	//===========================================================================
	private void FindCharController() 
	{
		// Find it
		Transform xform = transform;
		// Walks from this bone up the parent chain and stops at the first CharController; if it
		// reaches the root without one, charController stays null and the next GetCharController
		// call searches again.
		charController = xform.GetComponent<CharController>();
		while (charController == null && xform != null)
		{
			xform = xform.parent;
			if (xform != null)
			{
				charController = xform.GetComponent<CharController>();
			}
		}
	}

	public void Update() 
	{
	}
	
	public CharController GetCharController()
	{
		if(charController == null)
		{
			FindCharController();
		}
		return charController;
	}

	public DamageHandlerCarrier GetDamageHandler()
	{
		return damageHandlerCarrier;
	}
	
	public int GetRaycastSelectWeight()
	{
		// Bones without a carrier or handler report weight 0.
		if(damageHandlerCarrier && damageHandlerCarrier.damageHandler != null)
		{
			return damageHandlerCarrier.damageHandler.raycastSelectWeight;
		}
		return 0;
	}
	
	
	//===========================================================================
	public void Hit(HitInfo hitinfo)
	{
		// Fills the cached charController; if none exists in the hierarchy, the hit is dropped and
		// hitinfo is left untouched.
		GetCharController();
		
		if(charController != null) 
		{
			if(charController.CanBeHit(false))
			{
				// Uses the stored carrier and otherwise looks on this GameObject, so a hit that
				// arrives before Start still picks up the handler.
				DamageHandlerCarrier dh = damageHandlerCarrier != null ? damageHandlerCarrier : gameObject.GetComponent<DamageHandlerCarrier>();
				
				float scoreDamage = 0.0f;
				
				if(dh != null && dh.damageHandler != null)
				{
					hitinfo.damageType 					= dh.damageHandler.damageType;
					hitinfo.partScore 					= dh.damageHandler.score;
					hitinfo.receiverDamageHandler 		= dh.damageHandler;
				}
				
				// scoreDamage is never changed above, so the hit is forwarded with damage 0
				// together with the handler fields copied from this bone.
				hitinfo.SetDamage(scoreDamage);
				charController.Hit(hitinfo);
			}
			else
			{
				// A target that can't be hit marks the hit as ignored instead of forwarding it.
				hitinfo.ignoreHit = true;
			}
		}
	}


}
