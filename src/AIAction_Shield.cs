/*
 * Gives a character a shield prop that absorbs hits. After weapons are added, a crew or standard
 * shield prefab is parented to the left-hand prop bone and its ShieldController is linked back to
 * this action. EvaluateWeight keeps trying to set the shield's health until the controller and
 * health component both exist. While shieldNode is set, ActionProcessHit zeroes damage. When the
 * controller reports destruction, DetachShield turns the shield into a loose physics object.
 */
using UnityEngine;

public class AIAction_Shield : AIAction
{
	protected static int animVAR_HoldShield = Animator.StringToHash("Shield");

	private ShieldController shieldContoller;

	private bool setShieldHealth;

	private Transform shieldNode;

	public override void InitialiseAction()
	{
		base.InitialiseAction();
	}

	public override void PostWeaponAdd()
	{
		SetupShield();
	}

	private void SetupShield()
	{
		if (ownerBrain.enemyType == AIBrain.EnemyType.Crew || ownerBrain.enemyType == AIBrain.EnemyType.TankCrew)
		{
			shieldNode = Object.Instantiate(MonoSingletonAuto<EnemyManager>.Instance.shieldPrefabCrew);
		}
		else
		{
			shieldNode = Object.Instantiate(MonoSingletonAuto<EnemyManager>.Instance.shieldPrefab);
		}
		if ((bool)shieldNode)
		{
			shieldNode.parent = ownerBrain.ownerChar.SearchHierarchyForBone(ownerBrain.ownerChar.transform, "L_Hand_Prop");
			shieldNode.localPosition = Vector3.zero;
			shieldNode.transform.localRotation = Quaternion.Euler(270f, 0f, 0f);
			shieldNode.transform.localScale = Vector3.one;
			shieldNode.gameObject.SetActive(value: true);
			shieldContoller = shieldNode.GetComponent<ShieldController>();
			if (shieldContoller != null)
			{
				shieldContoller.aiActionShield = this;
			}
			ownerBrain.ownerChar.AddProp(shieldNode);
		}
	}

	private bool SetShieldHealth()
	{
		if (shieldContoller != null && ownerBrain.ownerChar.healthComponent != null)
		{
			// Shield health is a share of character health plus a flat base; for example, a share
			// of 0.5 on 100 health with a base of 20 gives 70.
			float shieldHealth = MetaConstsManager.metaConsts.percentageShieldHealth * ownerBrain.ownerChar.GetHealth();
			shieldHealth += MetaConstsManager.metaConsts.baseShieldHealth;
			shieldContoller.damage = shieldHealth;
			return true;
		}
		return false;
	}

	public void ShieldDestroyed()
	{
		DetachShield();
	}

	public void ShieldDamaged()
	{
	}

	protected override int EvaluateWeight()
	{
		if (shieldContoller != null && !setShieldHealth)
		{
			setShieldHealth = SetShieldHealth();
		}
		return 999;
	}

	private void DetachShield()
	{
		if ((bool)shieldNode)
		{
			SceneManager.AddToPartition(shieldNode, PartitionID.Enemy);
			shieldNode.gameObject.AddComponent<Rigidbody>();
			// The collider's height is flattened to 0.1 so the dropped shield lies flat.
			BoxCollider boxCollider = shieldNode.gameObject.GetComponent<BoxCollider>();
			if ((bool)boxCollider)
			{
				Vector3 size = boxCollider.size;
				size.y = 0.1f;
				boxCollider.size = size;
			}
			CarCollider carCollider = shieldNode.GetComponent<CarCollider>();
			if ((bool)carCollider)
			{
				Object.Destroy(carCollider);
			}
			if (shieldContoller != null)
			{
				shieldContoller.DetachShield();
				// Clearing shieldNode here ends damage absorption in ActionProcessHit.
				shieldNode = null;
				ownerBrain.ownerAnim.SetBool(animVAR_HoldShield, value: false);
				shieldContoller = null;
			}
		}
	}

	/// <summary>
	/// While a shield is attached, every hit's damage is set to zero and true is returned.
	/// </summary>
	public override bool ActionProcessHit(HitInfo hitInfo)
	{
		if ((bool)shieldNode)
		{
			hitInfo.SetDamage(0f);
			return true;
		}
		return false;
	}

	public override string ActionName()
	{
		return "AIAction_Shield";
	}

	public override string ActionTokenName()
	{
		return "shield";
	}

	public override string ActionStatus()
	{
		return base.ActionStatus();
	}
}
