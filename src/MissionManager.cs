using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission state and settings: the mission being played, the mission shown in the menus, the
/// active cover point, the server requests that enter and proceed missions, the mission limits
/// and timers, and the audio and handedness settings.
/// </summary>
public class MissionManager : MonoSingletonAuto<MissionManager>
{
	/// <summary>The mission being played (the one entered with RequestEnterMission).</summary>
	public class MissionInstance
	{
		public string missionUID;
		public string missionDescription;
		public string missionDifficulty;
		public string missionLocation;
		public string stageTypeName;
		public int missionPlays;
		public int healthLossPercent;
		public bool isPVPMission;
		public MetaID pvpOpponentID;

		public IEnumerable<EnemyCard> AllEnemyCards()
		{
			throw new NotImplementedException();
		}

		public bool IsBossMission()
		{
			throw new NotImplementedException();
		}

		public bool IsTutorialMission()
		{
			throw new NotImplementedException();
		}

		public bool MissionHasTimer()
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>The plays and wins counted on this device per mission UID.</summary>
	public class MissionStats
	{
		public int TotalPlays(string missionUID)
		{
			throw new NotImplementedException();
		}

		public int TotalWins(string missionUID)
		{
			throw new NotImplementedException();
		}
	}

	public static MissionInstance ActiveMissionInstance { get; private set; }

	public static MissionData ActiveUIMissionData { get; set; }

	public static CoverPoint ActiveCoverPoint { get; private set; }

	public static bool ShowDebugMenu { get; set; }

	public static float PlayerTimeOutOfCover { get; private set; }

	public static float MaxCoverTimeAllowed { get; private set; }

	public static int MaxCiviliansKillsAllowed { get; private set; }

	public static int MinPropertyDamageValue { get; private set; }

	public static float MinAccuracyRequired { get; private set; }

	public static int MaxShotsAllowed { get; private set; }

	public bool GameMusicOn
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool GameSfxOn
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool LeftHandOn
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool AimAboveOn
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public MetaMissionType CurrentMissionType
	{
		get { throw new NotImplementedException(); }
	}

	public LevelController.LevelExitReason ExitReason
	{
		get { throw new NotImplementedException(); }
	}

	public int NumMissions
	{
		get { throw new NotImplementedException(); }
	}

	public static float UpdateLevelTimer()
	{
		throw new NotImplementedException();
	}

	public static void ForceBossTimeLimitUp()
	{
		throw new NotImplementedException();
	}

	public static void ClearScoreMultiplier()
	{
		throw new NotImplementedException();
	}

	public static void UpdatePlayerTime()
	{
		throw new NotImplementedException();
	}

	public static void UpdatePlayerTimeOutOfCover()
	{
		throw new NotImplementedException();
	}

	public static void UpdatePlayerTimeInIdle()
	{
		throw new NotImplementedException();
	}

	public static bool IsTargetMission()
	{
		throw new NotImplementedException();
	}

	public void PreBoot()
	{
		throw new NotImplementedException();
	}

	public void OnBoot()
	{
		throw new NotImplementedException();
	}

	public MissionData Mission(string missionUID)
	{
		throw new NotImplementedException();
	}

	public MissionData Mission(int index)
	{
		throw new NotImplementedException();
	}

	public bool MissionsAvailable()
	{
		throw new NotImplementedException();
	}

	public MissionStats LocalMissionStats()
	{
		throw new NotImplementedException();
	}

	public void UpdateAudioState(bool musicOn, bool sfxOn)
	{
		throw new NotImplementedException();
	}

	public void RegisterPlayerDamage(float damage)
	{
		throw new NotImplementedException();
	}

	public void EnumerateAvailableMissions(ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public void RequestEnterMission(string missionUID, int stage, ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public void RequestProceedMission(string missionUID, int stage, bool skippedRequirements, int goldCost, ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public void RequestEnterPVPMission(int baseID, ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public void RequestProceedPVPMission(string missionUID, MetaID opponentID, MetaUTF8String opponentName, ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}

	public void RequestProceedPVPTestMission(string missionUID, MetaID opponentID, ServerDataManager.ServerResponseDel response)
	{
		throw new NotImplementedException();
	}
}
