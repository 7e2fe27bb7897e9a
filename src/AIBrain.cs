/*
 * Holds an AI character's owner references and shared state, and runs the actions built from its
 * behaviour text. Start registers the brain with AIBrainManager and builds the actions, resolving
 * preset names recursively. Each Update picks the action with the highest Evaluate weight, swaps
 * activation when the winner changes, then updates every action with flags for awake and active.
 * After that it runs the active action's logic controller. Alerts, new locations and arrivals are
 * sent to every action, while a hit goes to the actions in order until one handles it. The screen
 * tests share vNormalisedScreen, and each test recomputes it from Camera.main.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The brain of an enemy or civilian: its owner references, targeting, movement, on-screen
/// tests, reaction flags, ragdoll and alerts. Its actions (AIAction_*) read and drive it.
/// </summary>
public class AIBrain : MonoBehaviour
{
	public enum EnemyType
	{
		Grunt,
		Crew,
		Boss,
		TankCop,
		TankCrew,
		CivilianMale,
		CivilianFemale,
	}

	public enum NormalisedCalc
	{
		FromSpawnNode,
		FromFeet,
	}

	public Animator ownerAnim;
	public CharController ownerChar;
	public EnemyBaseController ownerEnemyController;
	public GameObject ownerObject;
	public CharBaseSpawn spawnNode;
	public EnemyCard enemyCard;
	public PVPEnemyTriggerMarker pvpTriggerMarker;
	public EnemyType enemyType;

	public Vector3 vFireAtPos;
	public Vector3 vStandPos;
	public float standPosAngle;
	public Vector2 vNormalisedScreen;
	public NormalisedCalc normaliseCalcFrom;
	public float onScreenTime;
	public int moveToPointIndex;
	public float currentMoveSpeed;

	public bool okToShoot = true;
	public bool okToHitReact = true;
	public bool okToDieReact = true;
	public float threat = 1f;
	public bool hasRagdollAbility;
	public AIAlerter.AlertType alertTo = AIAlerter.AlertType.ALL;

	/// <summary>The behaviour: a preset name of AIBrainManager or an action string such as
	/// "brain:animSet=Enemy_Patrol hit death moveto:turnRate=0.5 patrol".</summary>
	public string behaviour = string.Empty;

	public string animSetString;
	public bool useMultiPartGlow;
	public Color glowAttackColor;
	public Color glowInactiveColor;

	public bool updateClosestBrain;
	public AIBrain closestBrain;
	public float closestBrainProximity;

	private static int aimPitchID = Animator.StringToHash("AimPitch");
	private static int aimLRID = Animator.StringToHash("AimLR");

	private List<AIAction> actions = new List<AIAction>();
	private AIAction activeAction;
	/// <summary>
	/// BuildActions is called from Start, Update and PostWeaponAdd, and this flag makes it build
	/// only once. It is not set while AIBrainManager.Instance is null, so a later call tries again.
	/// </summary>
	private bool actionsBuilt;

	/// <summary>Ease in and out: 0 and 1 stay, the middle is steepened by power.</summary>
	public static float EaseNormalised(float normalised, float power)
	{
		normalised = Mathf.Clamp01(normalised);
		if (normalised < 0.5f)
		{
			// With power 2, an input of 0.25 gives 0.5 * 0.5^2 = 0.125, and 0.75 gives 1 - 0.5 *
			// 0.5^2 = 0.875. An input of 0.5 gives 0.5 from either branch.
			return 0.5f * Mathf.Pow(normalised * 2f, power);
		}
		return 1f - 0.5f * Mathf.Pow((1f - normalised) * 2f, power);
	}

	private void Awake()
	{
		ownerObject = gameObject;
		if (ownerChar == null)
		{
			ownerChar = GetComponent<CharController>();
		}
		ownerEnemyController = ownerChar as EnemyBaseController;
		if (ownerAnim == null)
		{
			ownerAnim = GetComponent<Animator>();
		}
	}

	private void Start()
	{
		if (ownerChar == null)
		{
			// Repeats Awake's lookups so that a CharController present by Start is still found.
			Awake();
		}
		if (ownerChar != null)
		{
			ownerChar.aiBrain = this;
		}
		if (AIBrainManager.Instance != null)
		{
			AIBrainManager.Instance.AddBrain(this);
		}
		BuildActions();
	}

	private void OnDestroy()
	{
		if (AIBrainManager.Instance != null)
		{
			AIBrainManager.Instance.RemoveBrain(this);
		}
	}

	private string ResolveBehaviour(string text)
	{
		text = text.Trim();
		if (text.StartsWith("PRESET:"))
		{
			// "PRESET:a|TYPE:t PRESET:b": preset b for an enemy of type t, else preset a
			string[] choices = text.Split('|');
			string chosen = choices[0].Substring("PRESET:".Length);
			for (int i = 1; i < choices.Length; i++)
			{
				// "TYPE:gun PRESET:b" splits into the type "gun" and the preset "b". The type is
				// searched case-insensitively in the card name, the card's equipment and the
				// object name. A later matching choice overrides an earlier one.
				string[] parts = choices[i].Split(' ');
				string type = parts[0].Substring("TYPE:".Length);
				string typeSource = (enemyCard != null ? enemyCard.name + " " + enemyCard.equipment + " " : string.Empty) + name;
				if (parts.Length > 1 && typeSource.IndexOf(type, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					chosen = parts[1].Substring("PRESET:".Length);
				}
			}
			return ResolveBehaviour(chosen);
		}
		// A single word with no space or colon is looked up as a preset name. An empty result
		// means it names no preset, and the word is returned as it is.
		if (text.IndexOf(' ') < 0 && text.IndexOf(':') < 0 && AIBrainManager.Instance != null)
		{
			string preset = AIBrainManager.Instance.GetBehaviourPreset(text);
			if (preset != string.Empty)
			{
				return ResolveBehaviour(preset);
			}
		}
		return text;
	}

	private static object ConvertValue(string value, Type type)
	{
		// bool and enum values parse without regard to case. Arrays and List<T> come from
		// comma-separated items, each converted by this same method, and a list is built from that
		// array. Any other type goes through Convert.ChangeType with the invariant culture, so
		// "0.5" is read the same in every locale; for example, a float[] field given "1,2.5"
		// becomes [1, 2.5].
		if (type == typeof(bool))
		{
			return bool.Parse(value);
		}
		if (type == typeof(string))
		{
			return value;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, value, true);
		}
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			string[] items = value.Split(',');
			Array array = Array.CreateInstance(elementType, items.Length);
			for (int i = 0; i < items.Length; i++)
			{
				array.SetValue(ConvertValue(items[i], elementType), i);
			}
			return type.IsArray ? (object)array : Activator.CreateInstance(type, array);
		}
		return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Creates the actions named in the behaviour, sets the values given with them, then
	/// initialises them.</summary>
	private void BuildActions()
	{
		if (actionsBuilt || AIBrainManager.Instance == null)
		{
			return;
		}
		actionsBuilt = true;
		string text = ResolveBehaviour(behaviour);
		foreach (string token in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			// "moveto:turnRate=0.5" splits into the action name "moveto" and one setting. An
			// unknown action name skips the whole token.
			string[] parts = token.Split(':');
			Type actionType;
			if (!AIBrainManager.Instance.actionDictionary.TryGetValue(parts[0].ToLower(), out actionType))
			{
				continue;
			}
			AIAction action = (AIAction)Activator.CreateInstance(actionType);
			action.SetActionOwnerBrain(this);
			for (int i = 1; i < parts.Length; i++)
			{
				// Each setting is split at its first '='. Settings with no '=' or nothing before
				// it, or naming no public instance field (matched ignoring case), are skipped.
				int equals = parts[i].IndexOf('=');
				if (equals <= 0)
				{
					continue;
				}
				FieldInfo field = actionType.GetField(parts[i].Substring(0, equals), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (field != null)
				{
					field.SetValue(action, ConvertValue(parts[i].Substring(equals + 1), field.FieldType));
				}
			}
			// InitialiseAction runs before this action is added to the list. Messages it triggers,
			// such as Message_NewLocationSet from SetMoveToIndex, reach only the actions added
			// earlier, not this one.
			action.InitialiseAction();
			actions.Add(action);
		}
		// LateInit runs only once every action has been created and initialised. Actions that have
		// set removeMeFromBrain by then are dropped.
		foreach (AIAction action in actions)
		{
			action.LateInit();
		}
		actions.RemoveAll(x => x.removeMeFromBrain);
	}

	/// <summary>Called once the character's weapons are attached.</summary>
	public void PostWeaponAdd()
	{
		BuildActions();
		foreach (AIAction action in actions)
		{
			action.PostWeaponAdd();
		}
	}

	/// <summary>Runs the action of the highest weight, and updates every action.</summary>
	private void Update()
	{
		BuildActions();
		CalculateNormalisedScreenPositon(normaliseCalcFrom);
		if (isOnScreen(0f, 0f))
		{
			onScreenTime += Time.deltaTime;
		}
		if (updateClosestBrain)
		{
			UpdateClosestBrain();
		}

		AIAction best = null;
		int bestWeight = int.MinValue;
		foreach (AIAction action in actions)
		{
			int weight = action.Evaluate();
			// The comparison is strict, so on equal weights the earliest action in the list wins.
			// With no actions, best stays null and any active action is deactivated.
			if (weight > bestWeight)
			{
				best = action;
				bestWeight = weight;
			}
		}
		if (best != activeAction)
		{
			if (activeAction != null)
			{
				activeAction.DeactivateAction();
			}
			activeAction = best;
			if (activeAction != null)
			{
				activeAction.ActivateAction();
			}
		}

		bool awake = !isDead();
		// Works on a copy so the list can change during updates, and flagged actions are removed
		// at the end. A live, active action gets Update, AwakeUpdate and ActiveUpdate; a dead,
		// inactive one gets only Update.
		foreach (AIAction action in actions.ToArray())
		{
			action.updateStates = AIAction.ActionUpdateState.Update;
			if (awake)
			{
				action.updateStates |= AIAction.ActionUpdateState.AwakeUpdate;
			}
			if (action == activeAction)
			{
				action.updateStates |= AIAction.ActionUpdateState.ActiveUpdate;
			}
			action.UpdateFromBrain();
		}
		if (activeAction != null)
		{
			activeAction.LogicController().UpdateController();
		}
		actions.RemoveAll(x => x.removeMeFromBrain);
	}

	private void LateUpdate()
	{
		foreach (AIAction action in actions.ToArray())
		{
			action.LateUpdateFromBrain();
		}
		if (activeAction != null)
		{
			activeAction.LogicController().LateUpdateController();
		}
	}

	private void UpdateClosestBrain()
	{
		// With no other brain registered, closestBrain stays null and the proximity stays at
		// float.MaxValue.
		closestBrain = null;
		closestBrainProximity = float.MaxValue;
		if (AIBrainManager.Instance == null)
		{
			return;
		}
		foreach (AIBrain brain in AIBrainManager.Instance.brainList)
		{
			if (brain == null || brain == this)
			{
				continue;
			}
			float distance = (brain.transform.position - transform.position).magnitude;
			if (distance < closestBrainProximity)
			{
				closestBrain = brain;
				closestBrainProximity = distance;
			}
		}
	}

	/// <summary>Hands a hit that the character took to the actions, until one handles it.</summary>
	public void ProcessHit(HitInfo hitInfo)
	{
		foreach (AIAction action in actions.ToArray())
		{
			// The first action that returns true ends the hand-off, so later actions never see the
			// hit.
			if (action.ActionProcessHit(hitInfo))
			{
				return;
			}
		}
	}

	public bool isDead()
	{
		return ownerChar == null || ownerChar.IsDead();
	}

	public bool isCivilian()
	{
		return enemyType == EnemyType.CivilianMale || enemyType == EnemyType.CivilianFemale;
	}

	public bool isOffScreen(float marginX, float marginY)
	{
		CalculateNormalisedScreenPositon(normaliseCalcFrom);
		if (Camera.main == null)
		{
			return true;
		}
		// This test widens the screen by the margins, while isOnScreen narrows it, so the two are
		// not opposites. With margin 0.1, x = 0.95 counts as neither off screen (x > 1.1) nor on
		// screen (x <= 0.9).
		return vNormalisedScreen.x < -marginX || vNormalisedScreen.x > 1f + marginX || vNormalisedScreen.y < -marginY || vNormalisedScreen.y > 1f + marginY;
	}

	public bool isOnScreen(float marginX, float marginY)
	{
		CalculateNormalisedScreenPositon(normaliseCalcFrom);
		if (Camera.main == null)
		{
			return false;
		}
		return vNormalisedScreen.x >= marginX && vNormalisedScreen.x <= 1f - marginX && vNormalisedScreen.y >= marginY && vNormalisedScreen.y <= 1f - marginY;
	}

	/// <summary>The viewport position (0..1 on screen) of the feet or of the spawn node; behind the
	/// camera counts as off screen.</summary>
	public void CalculateNormalisedScreenPositon(NormalisedCalc calcFrom)
	{
		// Without a main camera, the previous vNormalisedScreen stays as it was.
		if (Camera.main == null)
		{
			return;
		}
		Vector3 position = transform.position;
		if (calcFrom == NormalisedCalc.FromSpawnNode && spawnNode != null)
		{
			position = spawnNode.transform.position;
		}
		Vector3 viewport = Camera.main.WorldToViewportPoint(position);
		// A point behind the camera can still project inside 0..1. Forcing (-1, -1) keeps it
		// outside the screen for any margin below 1.
		if (viewport.z < 0f)
		{
			viewport = new Vector3(-1f, -1f, viewport.z);
		}
		vNormalisedScreen = new Vector2(viewport.x, viewport.y);
	}

	public void SetRender(bool render, bool includeWeapons)
	{
		List<Transform> weapons = new List<Transform>();
		if (!includeWeapons && ownerChar != null && ownerChar.weapon != null)
		{
			weapons.AddRange(ownerChar.weapon);
		}
		foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
		{
			bool isWeapon = false;
			foreach (Transform weaponTransform in weapons)
			{
				// When weapons are excluded, any renderer under a weapon transform keeps its
				// current enabled state.
				if (weaponTransform != null && rend.transform.IsChildOf(weaponTransform))
				{
					isWeapon = true;
				}
			}
			if (!isWeapon)
			{
				rend.enabled = render;
			}
		}
	}

	/// <summary>Flags the character for removal; its controller removes it on its next update, or
	/// at once when immediate.</summary>
	public void HandleRemoval(bool immediate)
	{
		if (ownerChar == null)
		{
			return;
		}
		ownerChar.FlagForRemoval();
		if (immediate && ownerEnemyController != null)
		{
			// With immediate, an enemy controller has its flag cleared and is destroyed at once. A
			// character that is not an EnemyBaseController stays flagged, even when immediate is
			// set.
			ownerEnemyController.ClearFlaggedForRemoval();
			ownerEnemyController.DestroyEnemyAndWeapons();
		}
	}

	public void ActivateFireWarning()
	{
		if (ownerChar != null)
		{
			ownerChar.SetGlowColour(glowAttackColor);
		}
	}

	/// <summary>Moves the fire-at point towards the target at the rate and turns the aim (pitch and
	/// left/right of the animator) to it, weighted by trackWeight.</summary>
	public void AdjustAimToTargetPoint(Vector3 targetPoint, float trackWeight, float rate)
	{
		// A rate of 1 jumps straight to the target and 0 keeps the old point; a rate of 0.25 from
		// (0,0,0) towards (4,0,0) gives (1,0,0).
		vFireAtPos = Vector3.Lerp(vFireAtPos, targetPoint, Mathf.Clamp01(rate));
		if (ownerAnim == null)
		{
			return;
		}
		Vector3 local = transform.InverseTransformPoint(vFireAtPos);
		float lr = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		// A local point of (1,1,1) gives a left/right angle of 45 degrees and a pitch of atan2(1,
		// √2), about 35.3 degrees. A trackWeight of 0.5 halves both before they are sent to the
		// animator.
		float pitch = Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
		ownerAnim.SetFloat(aimLRID, lr * trackWeight);
		ownerAnim.SetFloat(aimPitchID, pitch * trackWeight);
	}

	public void TrackMe(float trackWeight, Vector3 offset, float rate)
	{
		AdjustAimToTargetPoint(AIBrainManager.vPlayerPos_Target + offset, trackWeight, rate);
	}

	public void TrackWorld(float trackWeight, Vector3 worldPosition)
	{
		AdjustAimToTargetPoint(worldPosition, trackWeight, 1f);
	}

	public void SetMovementMode(AIAction_MoveTo.MovementMode mode)
	{
		if (ownerAnim != null)
		{
			ownerAnim.SetInteger(AIAction_MoveTo.animID_MoveMode, (int)mode);
		}
	}

	/// <summary>Sets the next stand position: the spawn node's position point of that index.</summary>
	public void SetMoveToIndex(int index)
	{
		// With no spawn node or an index out of range, the index and stand position stay unchanged
		// and no action hears of it.
		if (spawnNode == null || index < 0 || index >= spawnNode.positionPoints.Count)
		{
			return;
		}
		moveToPointIndex = index;
		Transform point = spawnNode.positionPoints[index];
		vStandPos = point.position;
		standPosAngle = point.eulerAngles.y;
		foreach (AIAction action in actions.ToArray())
		{
			action.Message_NewLocationSet();
		}
	}

	public void SetMoveToPosition(Vector3 position)
	{
		vStandPos = position;
		foreach (AIAction action in actions.ToArray())
		{
			action.Message_NewLocationSet();
		}
	}

	public void ForceFacingTarget()
	{
		if (ownerChar == null)
		{
			return;
		}
		float relativeHeading;
		ownerChar.RotateTowardsDest(360f, AIBrainManager.vPlayerPos_Base, out relativeHeading);
	}

	/// <summary>Moves the character so that its positioning bone (GameRoot) stands on the spawn node.</summary>
	public void SetInitialPositionFromPositioningBone()
	{
		if (spawnNode == null || ownerChar == null)
		{
			return;
		}
		// With the node at (10,0,5) and GameRoot at (2,0,1), the transform moves by (8,0,4).
		transform.position += spawnNode.transform.position - ownerChar.GetGameRootPos();
	}

	public void SetAnimController(string animSet)
	{
		if (ownerAnim == null || AIBrainManager.Instance == null || string.IsNullOrEmpty(animSet))
		{
			return;
		}
		RuntimeAnimatorController controller = AIBrainManager.Instance.GetAnimController(animSet.ToUpper());
		if (controller != null)
		{
			ownerAnim.runtimeAnimatorController = controller;
		}
	}

	/// <summary>Hands the body to physics and blows its rigid bodies away from the position.</summary>
	public void DoRagdollExplosion(Vector3 position, float force, float upwardsForce, float radius)
	{
		if (ownerAnim != null)
		{
			ownerAnim.enabled = false;
		}
		foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>(true))
		{
			body.isKinematic = false;
			Vector3 away = body.position - position;
			// With radius 4, a body 1 unit away gets 0.75 of both forces, and a body 4 or more
			// units away gets none. A radius of 0 or less applies full force to every body.
			float falloff = radius > 0f ? Mathf.Clamp01(1f - away.magnitude / radius) : 1f;
			body.AddForce(away.normalized * force * falloff + Vector3.up * upwardsForce * falloff, ForceMode.Impulse);
		}
	}

	public void Message_AlertMe(AIAlerter alerter)
	{
		foreach (AIAction action in actions.ToArray())
		{
			action.Message_AlertMe(alerter);
		}
	}

	/// <summary>The stand position is reached: the actions hear whether it was the last point.</summary>
	public void Message_LocationReached()
	{
		// lastNode is true when there is no spawn node, or when the index is at or past the node's
		// final point. This counts all of the node's points, so Patrol also checks its own
		// LastIndex.
		bool lastNode = spawnNode == null || moveToPointIndex >= spawnNode.positionPoints.Count - 1;
		foreach (AIAction action in actions.ToArray())
		{
			action.Message_LocationReached(lastNode);
		}
	}
}
