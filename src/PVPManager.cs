using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player-versus-player state: whether PvP is open and shown, which stages are PvP stages,
/// the enemy bases on the map (from the profile), the heartbeat to the server and the enemy
/// assets of an attack. Its data file holds the cost of attacking an enemy base.
/// </summary>
public class PVPManager : MonoSingletonAuto<PVPManager>
{
	class Data
	{
		public string attackCost;
	}

	/// <summary>
	/// The cost of attacking an enemy base, as "friendlyID:amount".
	/// </summary>
	public string attackCost = string.Empty;

	DateTime lastHeartBeat = DateTime.MinValue;
	string opponentBodyType;

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("PVPData.JSON", (data) =>
		{
			try
			{
				attackCost = JsonMapper.ToObject<Data>(data).attackCost;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	/// <summary>
	/// PvP is on, the player has reached its level and owns the PvP plot.
	/// </summary>
	public bool PVPIsPlayable()
	{
		MetaConsts consts = MetaConstsManager.metaConsts;
		return consts.pvpEnabled
			&& PlayerPromotionData.GetLevel() >= consts.pvpUnlockAtLevel
			&& MonoSingletonAuto<ProfileManager>.Instance.Plots.Exists(x => x.ID == consts.pvpMexicoPlotID);
	}

	public bool PVPIsShowing()
	{
		return MetaConstsManager.metaConsts.pvpEnabled && PlayerPromotionData.GetLevel() >= MetaConstsManager.metaConsts.pvpShowAtLevel;
	}

	public bool IsPVPStage(string missionUID)
	{
		return Array.IndexOf(MetaConstsManager.metaConsts.pvpMissionUIDs, missionUID) >= 0;
	}

	/// <summary>
	/// The enemy base in this slot of the map; null when there is none.
	/// </summary>
	public MetaPvPBase PVPEnemyBase(int index)
	{
		List<MetaPvPBase> bases = MonoSingletonAuto<ProfileManager>.Instance.PvpBases;
		return (bases != null && index < bases.Count) ? bases[index] : null;
	}

	public void ValidateOnBoot(ServerDataManager.ServerResponseDel del)
	{
		if (!UpdateProfile(del))
		{
			del(false);
		}
	}

	/// <summary>
	/// Requests the PvP state from the server when it is due; false when no request was made. A
	/// player with the map set up who has reached the PvP level without the PvP plot asks for the
	/// plot first.
	/// </summary>
	public bool UpdateProfile(ServerDataManager.ServerResponseDel del)
	{
		MetaConsts consts = MetaConstsManager.metaConsts;
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		DateTime now = profileManager.GetServerTime();
		bool unlockPlot = consts.pvpEnabled && PlayerPromotionData.GetLevel() >= consts.pvpUnlockAtLevel && PlayerMapManager.GetMapIsSetup()
			&& !profileManager.Plots.Exists(x => x.ID == consts.pvpMexicoPlotID);
		if ((!unlockPlot && !PVPIsPlayable()) || (now - lastHeartBeat).TotalSeconds < consts.pvpHeartbeatFrequency)
		{
			return false;
		}
		lastHeartBeat = now;
		if (unlockPlot)
		{
			profileManager.RequestPlotUnlockMexico(delegate(bool error)
			{
				if (error)
				{
					del(true);
					return;
				}
				profileManager.RequestPvPHeartBeat(del);
			});
			return true;
		}
		profileManager.RequestPvPHeartBeat(del);
		return true;
	}

	public void ForcePVPHeartBeat()
	{
		lastHeartBeat = DateTime.MinValue;
	}

	/// <summary>
	/// Loads the character of the opponent of a PvP mission (ProfileManager.ProfilePeek).
	/// </summary>
	public IEnumerator LoadPVPEnemyAssets_Async()
	{
		MissionManager.MissionInstance mission = MissionManager.ActiveMissionInstance;
		MetaProfilePeek opponent = MonoSingletonAuto<ProfileManager>.Instance.ProfilePeek;
		if (mission == null || !mission.isPVPMission || opponent == null)
		{
			yield break;
		}
		List<int> partIDs = new List<int>();
		foreach (MetaCard card in opponent.Cards)
		{
			CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(card.externalID);
			if (card.InternalID == opponent.BodyID && def is CharacterCardDefinition)
			{
				opponentBodyType = ((CharacterCardDefinition)def).bodyType;
			}
			else if (def is CharacterPartCardDefinition)
			{
				partIDs.Add(card.externalID);
			}
		}
		yield return StartCoroutine(PlayerManager.Instance.LoadOpponent_Async(opponentBodyType, partIDs.ToArray()));
	}

	public IEnumerator UnloadPVPEnemyAssets_Async()
	{
		if (opponentBodyType != null)
		{
			PlayerManager.Instance.CraftingCharacter(CraftCharacterContext.Opponent, opponentBodyType).Release();
			opponentBodyType = null;
		}
		yield break;
	}
}
