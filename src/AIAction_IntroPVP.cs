/*
 * Picks a spawn marker that matches the opponent's preferred range and stores it on ownerBrain,
 * moves the spawn node onto that marker, then starts a randomly chosen entry animation that suits
 * the marker's entry direction.
 */
using UnityEngine;
using System;

public class AIAction_IntroPVP : AIAction_IntroNew
{
	/// <summary>
	/// Any value other than "ranged", "midranged" or "melee" requests a Normal marker, and the
	/// comparison is case-sensitive.
	/// </summary>
	public string pvpPos = "normal";

	public AIAction_IntroPVP()
	{
	}

	protected override void SetInitialPosition()
	{
		// If either the spawn node or the stored marker is missing, the base placement runs with
		// the spawn node left where it is.
		if (ownerBrain.spawnNode != null && ownerBrain.pvpTriggerMarker != null)
		{
			ownerBrain.spawnNode.transform.position = ownerBrain.pvpTriggerMarker.transform.position;
		}
		base.SetInitialPosition();
	}

	protected override void SetupIntroAnim()
	{
		PVPEnemyTriggerMarker.Usage usage = PVPEnemyTriggerMarker.Usage.Normal;
		switch (pvpPos)
		{
		case "ranged":
			usage = PVPEnemyTriggerMarker.Usage.Ranged;
			break;
		case "midranged":
			usage = PVPEnemyTriggerMarker.Usage.MidRange;
			break;
		case "melee":
			usage = PVPEnemyTriggerMarker.Usage.Melee;
			break;
		}
		ownerBrain.pvpTriggerMarker = MonoSingletonAuto<PVPEnemyTriggerMarkerManager>.Instance.FindMeAMarker(usage);
		if (ownerBrain.pvpTriggerMarker == null)
		{
			ownerBrain.pvpTriggerMarker = MonoSingletonAuto<PVPEnemyTriggerMarkerManager>.Instance.FindMeAMarker(PVPEnemyTriggerMarker.Usage.Normal);
		}
		ownerBrain.okToDieReact = true;
		System.Collections.Generic.List<EnemyBaseSpawn.spawnType> list = new System.Collections.Generic.List<EnemyBaseSpawn.spawnType>();
		bool nearScreenEdge = (bool)ownerBrain.pvpTriggerMarker && ownerBrain.pvpTriggerMarker.nearScreenEdge;
		if ((bool)ownerBrain.pvpTriggerMarker)
		{
			switch (ownerBrain.pvpTriggerMarker.entryDirection)
			{
			case PVPEnemyTriggerMarker.EntryDirection.FromLeft:
				list.Add(EnemyBaseSpawn.spawnType.StCornerR_A);
				list.Add(EnemyBaseSpawn.spawnType.CornerStep_R_B);
				if (nearScreenEdge)
				{
					// Adding the step-out twice weights the random pick: the list then holds four
					// entries, so the step-out has a 2 in 4 chance.
					list.Add(EnemyBaseSpawn.spawnType.StStepOutR);
					list.Add(EnemyBaseSpawn.spawnType.StStepOutR);
				}
				break;
			case PVPEnemyTriggerMarker.EntryDirection.FromRight:
				list.Add(EnemyBaseSpawn.spawnType.StCornerL_A);
				list.Add(EnemyBaseSpawn.spawnType.CornerStep_L_B);
				if (nearScreenEdge)
				{
					list.Add(EnemyBaseSpawn.spawnType.StStepOutL);
					list.Add(EnemyBaseSpawn.spawnType.StStepOutL);
				}
				break;
			case PVPEnemyTriggerMarker.EntryDirection.PopUp:
				list.Add(EnemyBaseSpawn.spawnType.Ambush_A);
				list.Add(EnemyBaseSpawn.spawnType.Ambush_B);
				break;
			default:
				list.Add(EnemyBaseSpawn.spawnType.Ambush_A);
				list.Add(EnemyBaseSpawn.spawnType.Ambush_B);
				break;
			}
		}
		// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
		// - 1, and the animator receives the enum's numeric value.
		if (list.Count > 0)
		{
			ownerBrain.ownerAnim.SetFloat(AIAction_Intro.spawnAnimID, (float)list[UnityEngine.Random.Range(0, list.Count)]);
		}
		ownerBrain.ownerAnim.SetTrigger(AIAction_Intro.animID_SpawnTrigger);
	}

	public override string ActionName()
	{
		return "AIAction_IntroPVP";
	}

	public override string ActionTokenName()
	{
		return "intropvp";
	}
}
