/*
 * Shared behaviour of a game character as a Unity component: each frame it caches the animator's
 * base-layer state and ticks its logic controller. A hit passes CanBeHit, then scoring, damage
 * against the Health component, the AI brain's reaction, and OnDeath when that damage killed;
 * subclasses override these virtual steps. Weapons sit in two parallel arrays, weapon and
 * weaponProjectile, indexed by slot, where 0 is the right hand and 1 the left. Bones are found by
 * a depth-first name search, and subclass calls keep the crown and shadow in step.
 */
using System;
using UnityEngine;

/// <summary>
/// The base of every character (Player, EnemyBaseController): animator, logic controller,
/// health, weapons, hit and death handling, bone lookup, glow and crowns, and removal flags.
/// </summary>
public abstract class CharController : MonoBehaviour
{
	/// <summary>Character-type bits; GetCharacterTypeMask ors them together.</summary>
	[Flags]
	public enum CType
	{
		Crew = 1,
		MainPlayer = 2,
		SideKick = 4,
		Male = 8,
		Female = 16,
		/// <summary>
		/// GetCharacterTypeMask sets only Male or Female plus Dead; a dead female gives 16 | 32 =
		/// 48.
		/// </summary>
		Dead = 32,
	}

	public Animator anim;
	/// <summary>
	/// Layer 0 states, refreshed each Update only while anim is set.
	/// </summary>
	public AnimatorStateInfo currentBaseState;
	public AnimatorStateInfo nextBaseState;
	public LogicControllerBase logicController = new LogicControllerBase();
	public Health healthComponent;
	public AIBrain aiBrain;
	public CharBaseSpawn spawnNode;
	public DamageHandler damageHandlerRef;
	/// <summary>
	/// AttachWeapon rebuilds this and weaponProjectile with two slots when weapon is missing or
	/// shorter than two.
	/// </summary>
	public Transform[] weapon;
	public WeaponProjectile[] weaponProjectile;
	public Transform headBone;
	public Transform transformLeftFoot;
	public bool specialTarget;
	/// <summary>
	/// Cached int form of the last GetCharacterTypeMask result.
	/// </summary>
	public int CharMask;

	private bool isFemaleChar;
	private bool flaggedForRemoval;
	/// <summary>
	/// Wanted crown visibility, kept so a crown created later by DoMaintainCrowns starts shown or
	/// hidden to match.
	/// </summary>
	private bool crownVisible = true;
	private Transform crown;
	private System.Collections.Generic.List<Transform> props = new System.Collections.Generic.List<Transform>();

	/// <summary>
	/// Takes Health and AIBrain from the same GameObject only when they were not set in the
	/// inspector; overrides should call base to keep this.
	/// </summary>
	protected virtual void Start()
	{
		if (healthComponent == null)
		{
			healthComponent = GetComponent<Health>();
		}
		if (aiBrain == null)
		{
			aiBrain = GetComponent<AIBrain>();
		}
	}

	protected virtual void Update()
	{
		if (anim != null)
		{
			currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
			nextBaseState = anim.GetNextAnimatorStateInfo(0);
		}
		// Runs even when there is no animator.
		logicController.UpdateController();
	}

	public virtual bool IsActive()
	{
		return gameObject.activeInHierarchy && !IsDead();
	}

	public virtual bool IsDead()
	{
		// Without a Health component a character is never dead.
		return healthComponent != null && healthComponent.IsDead();
	}

	public virtual bool IsFemale()
	{
		return isFemaleChar;
	}

	public void SetIsFemale(bool isFemale)
	{
		isFemaleChar = isFemale;
		// Only enemies get the extra SetFemale call, and only when set to female; passing false
		// does not undo it.
		EnemyBaseController enemy = this as EnemyBaseController;
		if (isFemale && enemy != null)
		{
			enemy.SetFemale();
		}
	}

	public virtual int GetCharacterTypeMask()
	{
		CType mask = IsFemale() ? CType.Female : CType.Male;
		if (IsDead())
		{
			mask |= CType.Dead;
		}
		CharMask = (int)mask;
		return CharMask;
	}

	public virtual void SetSpawnNode(CharBaseSpawn spawn)
	{
		spawnNode = spawn;
		if (aiBrain != null)
		{
			aiBrain.spawnNode = spawn;
		}
	}

	public virtual void OnPause(bool doPause)
	{
		if (anim != null)
		{
			// Pausing disables the animator and brain components, and unpausing enables them
			// again.
			anim.enabled = !doPause;
		}
		if (aiBrain != null)
		{
			aiBrain.enabled = !doPause;
		}
	}

	public virtual bool CanBeHit(bool Explosion = false)
	{
		// The explosion flag is unused here; subclasses may refuse hits by it.
		return !IsDead();
	}

	/// <summary>A hit that reached one of the character's colliders: the score, the damage to the
	/// health, the brain's reactions, and death.</summary>
	public virtual void Hit(HitInfo hitinfo)
	{
		if (!CanBeHit(hitinfo.damageType == HitInfo.DamageType.Explosion))
		{
			// Marking the hit lets CameraManager.TakeHit skip its shake.
			hitinfo.ignoreHit = true;
			return;
		}
		// The order matters: hitKill is set only by ApplyHitDamage, so OnDeath must be checked
		// after it.
		GetScore(hitinfo);
		ApplyHitDamage(hitinfo);
		if (aiBrain != null)
		{
			aiBrain.ProcessHit(hitinfo);
		}
		if (hitinfo.hitKill)
		{
			OnDeath(hitinfo);
		}
	}

	public virtual void GetScore(HitInfo hitInfo)
	{
		// Base characters give no score.
		hitInfo.scoreReward = 0;
	}

	public virtual void OnDeath(HitInfo hitinfo)
	{
		if (healthComponent != null)
		{
			healthComponent.ClearHealthBar();
		}
		// The hidden state is remembered, so later crown updates keep it hidden.
		SetCrownVisibility(false);
	}

	public virtual void DoAmmoSwap()
	{
		if (weaponProjectile == null)
		{
			return;
		}
		foreach (WeaponProjectile weaponScript in weaponProjectile)
		{
			if (weaponScript != null)
			{
				weaponScript.Reload(weaponScript.GetReloadTime());
			}
		}
	}

	/// <summary>Takes the hit's damage off the health; returns the damage dealt and marks the hit
	/// that kills.</summary>
	protected float ApplyHitDamage(HitInfo hitinfo)
	{
		// Nothing happens to an absent or already dead health, so a dead character is not killed
		// twice and hitKill stays unchanged.
		if (healthComponent == null || healthComponent.IsDead())
		{
			return 0f;
		}
		// Negative damage is clamped to 0, so a hit never heals.
		float damage = Mathf.Max(hitinfo.GetHitDamage(), 0f);
		healthComponent.SetDamage(damage);
		// Health was alive before the damage, so true here means this hit killed.
		hitinfo.hitKill = healthComponent.IsDead();
		return damage;
	}

	public float GetHealth()
	{
		if (healthComponent == null)
		{
			return 0f;
		}
		return healthComponent.health;
	}

	/// <summary>The head bone, looked up (with the left foot) in the body once it is there.</summary>
	public Transform GetHead()
	{
		// A miss stays null, so every call walks the hierarchy again until the bone exists.
		if (headBone == null)
		{
			headBone = SearchHierarchyForBone(transform, "Head");
		}
		if (transformLeftFoot == null)
		{
			// The left foot is filled in only as a side effect of asking for the head.
			transformLeftFoot = SearchHierarchyForBone(transform, "L_Foot");
		}
		return headBone;
	}

	public Vector3 GetHeadPos()
	{
		Transform head = GetHead();
		if (head == null)
		{
			return transform.position;
		}
		return head.position;
	}

	public Vector3 GetGameRootPos()
	{
		// Not cached, so every call walks the whole hierarchy.
		Transform root = SearchHierarchyForBone(transform, "GameRoot");
		if (root == null)
		{
			return transform.position;
		}
		return root.position;
	}

	/// <summary>
	/// Preorder depth-first search: the node itself is checked first, then each child subtree in
	/// order, so the first match found wins.
	/// </summary>
	public Transform SearchHierarchyForBone(Transform root, string boneName)
	{
		if (root == null)
		{
			return null;
		}
		if (root.name == boneName)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; i++)
		{
			Transform found = SearchHierarchyForBone(root.GetChild(i), boneName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>Turns about the vertical axis towards the destination by at most turnRate degrees;
	/// relativeHeading is the angle left to turn.</summary>
	public void RotateTowardsDest(float turnRate, Vector3 destination, out float relativeHeading)
	{
		Vector3 toDest = destination - transform.position;
		// Flattened so that only the yaw changes.
		toDest.y = 0f;
		// Closer than 0.01 units horizontally the direction is undefined, so no turn is made.
		if (toDest.sqrMagnitude < 0.0001f)
		{
			relativeHeading = 0f;
			return;
		}
		float targetAngle = Mathf.Atan2(toDest.x, toDest.z) * Mathf.Rad2Deg;
		// DeltaAngle wraps into -180..180, so the turn takes the short way; from 350 to 10 the
		// delta is 20.
		float delta = Mathf.DeltaAngle(transform.eulerAngles.y, targetAngle);
		float turn = Mathf.Clamp(delta, -turnRate, turnRate);
		transform.Rotate(0f, turn, 0f);
		// With turnRate 5 and delta 20 the character turns 5 degrees and relativeHeading is 15.
		relativeHeading = Mathf.Abs(delta - turn);
	}

	public bool IsFlaggedForRemoval()
	{
		return flaggedForRemoval;
	}

	public void FlagForRemoval()
	{
		flaggedForRemoval = true;
	}

	public void ClearFlaggedForRemoval()
	{
		flaggedForRemoval = false;
	}

	private void AttachWeapon(int slot, Transform weaponToAttach)
	{
		if (weapon == null || weapon.Length < 2)
		{
			Transform[] weapons = new Transform[2];
			WeaponProjectile[] scripts = new WeaponProjectile[2];
			for (int i = 0; weapon != null && i < weapon.Length; i++)
			{
				weapons[i] = weapon[i];
			}
			for (int i = 0; weaponProjectile != null && i < weaponProjectile.Length; i++)
			{
				scripts[i] = weaponProjectile[i];
			}
			weapon = weapons;
			weaponProjectile = scripts;
		}
		weapon[slot] = weaponToAttach;
		// A null transform clears the script slot as well.
		weaponProjectile[slot] = weaponToAttach != null ? weaponToAttach.GetComponent<WeaponProjectile>() : null;
		if (weaponToAttach == null)
		{
			return;
		}
		// Slot 0 uses the right-hand prop bone and any other slot the left; without the bone the
		// weapon is parented to the character itself.
		Transform hand = SearchHierarchyForBone(transform, slot == 0 ? "R_Hand_Prop" : "L_Hand_Prop");
		weaponToAttach.parent = hand != null ? hand : transform;
		weaponToAttach.localPosition = Vector3.zero;
		weaponToAttach.localRotation = Quaternion.identity;
	}

	public void SetWeapon(Transform weaponToAttach)
	{
		AttachWeapon(0, weaponToAttach);
	}

	public void SetWeapon2(Transform weaponToAttach)
	{
		AttachWeapon(1, weaponToAttach);
	}

	public void DetachWeapon()
	{
		// Only unparents, and the arrays keep their references, so DestroyWeapon can still reach
		// the weapons.
		for (int i = 0; weapon != null && i < weapon.Length; i++)
		{
			if (weapon[i] != null)
			{
				weapon[i].parent = null;
			}
		}
	}

	public void DestroyWeapon()
	{
		for (int i = 0; weapon != null && i < weapon.Length; i++)
		{
			if (weapon[i] != null)
			{
				Destroy(weapon[i].gameObject);
			}
			// Both arrays' slots are cleared even when already empty.
			weapon[i] = null;
			if (weaponProjectile != null && i < weaponProjectile.Length)
			{
				weaponProjectile[i] = null;
			}
		}
	}

	public void AddProp(Transform prop)
	{
		props.Add(prop);
	}

	public void DestroyProps()
	{
		foreach (Transform prop in props)
		{
			if (prop != null)
			{
				Destroy(prop.gameObject);
			}
		}
		// Props destroyed elsewhere are skipped, and the list is emptied either way.
		props.Clear();
	}

	/// <summary>Fires the weapons' next shots at the target (its head) or straight ahead.</summary>
	protected void DoFire(int shots, GameObject target)
	{
		if (weaponProjectile == null)
		{
			return;
		}
		Vector3? targetPos = null;
		if (target != null)
		{
			CharController targetChar = target.GetComponent<CharController>();
			// A character target is aimed at its head, any other object at its position; with no
			// target null is passed.
			targetPos = targetChar != null ? targetChar.GetHeadPos() : target.transform.position;
		}
		foreach (WeaponProjectile weaponScript in weaponProjectile)
		{
			// Weapons that cannot fire now are skipped; each firing weapon gets the same shot
			// count.
			if (weaponScript != null && weaponScript.CanFire())
			{
				weaponScript.FireMultiple(targetPos, shots);
			}
		}
	}

	public void SetGlowColour(Color colour)
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
		{
			// Reading material gives each renderer its own material instance; inactive children
			// are included.
			rend.material.SetColor("_OutlineColor", colour);
		}
	}

	public void SetCrownVisibility(bool visible)
	{
		crownVisible = visible;
		if (crown != null)
		{
			crown.gameObject.SetActive(visible);
		}
	}

	/// <summary>Wears the crown (from EnemyManager) while the player or its cartel holds a halo.</summary>
	protected void DoMaintainCrowns(bool playerCrown, bool cartelCrown)
	{
		if (playerCrown || cartelCrown)
		{
			if (crown == null)
			{
				// Without EnemyManager's prefab no crown is made.
				Transform crownPrefab = MonoSingletonAuto<EnemyManager>.Instance.crownPrefab;
				if (crownPrefab == null)
				{
					return;
				}
				crown = Instantiate(crownPrefab);
				Transform head = GetHead();
				crown.parent = head != null ? head : transform;
				crown.localPosition = Vector3.zero;
			}
			// Runs on every call, so the crown follows crownVisible.
			crown.gameObject.SetActive(crownVisible);
		}
		else if (crown != null)
		{
			// A later halo creates a fresh crown.
			Destroy(crown.gameObject);
			crown = null;
		}
	}

	/// <summary>Keeps the shadow plane under the character, shown where the spawn asks for one.</summary>
	protected void CreateShadow(GameObject shadowPlane)
	{
		if (shadowPlane == null)
		{
			return;
		}
		// With no spawn node the shadow is shown.
		bool hasShadow = spawnNode == null || spawnNode.hasShadow;
		shadowPlane.SetActive(hasShadow);
	}
}
