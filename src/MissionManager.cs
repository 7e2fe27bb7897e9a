/*
 * Holds static state for the one mission being played. A RequestProceed method asks ProfileManager
 * to start a stage or a PvP attack, and on success StartMission builds the MissionInstance, sets
 * each limit from the mission type and target value, and zeroes the timers. The level then ticks
 * those timers each frame through the static Update methods. Menu MissionData objects are built on
 * demand from ProfileManager's missions table, which MissionTable fills when it is still empty.
 * Local mission stats and the audio and handedness toggles live in PlayerPrefs, and each setter
 * saves at once.
 */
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
		public MetaMissionType missionType;
		public bool bossMission;
		public bool tutorialMission;
		public float timeLimit;
		public string[] enemyProfile;

		public IEnumerable<EnemyCard> AllEnemyCards()
		{
			// An absent profile yields no cards rather than throwing; each enumeration makes new
			// EnemyCard objects.
			if (enemyProfile == null)
			{
				yield break;
			}
			foreach (string enemy in enemyProfile)
			{
				yield return new EnemyCard(enemy);
			}
		}

		public bool IsBossMission()
		{
			return bossMission;
		}

		public bool IsTutorialMission()
		{
			return tutorialMission;
		}

		public bool MissionHasTimer()
		{
			// A limit of zero or less means no timer; StartMission starts levelTimeRemaining from
			// this same value.
			return timeLimit > 0.0f;
		}
	}

	/// <summary>The plays and wins counted on this device per mission UID.</summary>
	public class MissionStats
	{
		public int TotalPlays(string missionUID)
		{
			// Counts are keyed by mission UID in PlayerPrefs, so they are per device and survive
			// restarts; an unseen UID reads 0.
			return PlayerPrefs.GetInt("MissionPlays_" + missionUID, 0);
		}

		public int TotalWins(string missionUID)
		{
			return PlayerPrefs.GetInt("MissionWins_" + missionUID, 0);
		}

		public void RecordPlay(string missionUID, bool won)
		{
			// Plays go up on every call and wins only when won, and Save writes both at once.
			PlayerPrefs.SetInt("MissionPlays_" + missionUID, TotalPlays(missionUID) + 1);
			if (won)
			{
				PlayerPrefs.SetInt("MissionWins_" + missionUID, TotalWins(missionUID) + 1);
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Static so the level can tick these timers without the instance; StartMission resets each of
	/// them for every mission.
	/// </summary>
	private static float levelTimeRemaining;
	private static float playerTime;
	private static float playerTimeInIdle;
	private static int scoreMultiplier = 1;
	private MissionStats missionStats = new MissionStats();
	private float playerDamage;
	private LevelController.LevelExitReason exitReason = LevelController.LevelExitReason.none;


	/// <summary>
	/// Set only by StartMission and cleared by PreBoot, so it is null before the first mission
	/// starts.
	/// </summary>
	public static MissionInstance ActiveMissionInstance { get; private set; }

	/// <summary>
	/// StartMission uses this instead of a fresh table lookup when its UID matches the mission
	/// being started.
	/// </summary>
	public static MissionData ActiveUIMissionData { get; set; }

	public static CoverPoint ActiveCoverPoint { get; internal set; }

	public static bool ShowDebugMenu { get; set; }

	public static float PlayerTimeOutOfCover { get; private set; }

	/// <summary>
	/// Each limit below is set by StartMission from the target value only for its own mission type,
	/// and is 0 for any other type.
	/// </summary>
	public static float MaxCoverTimeAllowed { get; private set; }

	public static int MaxCiviliansKillsAllowed { get; private set; }

	public static int MinPropertyDamageValue { get; private set; }

	public static float MinAccuracyRequired { get; private set; }

	public static int MaxShotsAllowed { get; private set; }

	/// <summary>
	/// When never stored, music and sfx default to on (1), and left hand and aim above default to
	/// off (0).
	/// </summary>
	public bool GameMusicOn
	{
		get { return PlayerPrefs.GetInt("GameMusicOn", 1) != 0; }
		set { PlayerPrefs.SetInt("GameMusicOn", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public bool GameSfxOn
	{
		get { return PlayerPrefs.GetInt("GameSfxOn", 1) != 0; }
		set { PlayerPrefs.SetInt("GameSfxOn", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public bool LeftHandOn
	{
		get { return PlayerPrefs.GetInt("LeftHandOn", 0) != 0; }
		set { PlayerPrefs.SetInt("LeftHandOn", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public bool AimAboveOn
	{
		get { return PlayerPrefs.GetInt("AimAboveOn", 0) != 0; }
		set { PlayerPrefs.SetInt("AimAboveOn", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public MetaMissionType CurrentMissionType
	{
		// Reads ActiveMissionInstance without a null check, so it is only valid after
		// StartMission; IsTargetMission is the null-safe test.
		get { return ActiveMissionInstance.missionType; }
	}

	public LevelController.LevelExitReason ExitReason
	{
		get { return exitReason; }
		internal set { exitReason = value; }
	}

	public float PlayerDamage
	{
		get { return playerDamage; }
	}

	public int NumMissions
	{
		// The first call may build the table through MissionTable.
		get { return MissionTable().Count; }
	}

	public static float UpdateLevelTimer()
	{
		// Clamped at zero: with 0.3 left and a 0.5 frame, the result is 0, not -0.2.
		levelTimeRemaining = Mathf.Max(0.0f, levelTimeRemaining - Time.deltaTime);
		return levelTimeRemaining;
	}

	public static void ForceBossTimeLimitUp()
	{
		// With nothing left, the next UpdateLevelTimer returns 0, as if the limit had run out.
		levelTimeRemaining = 0.0f;
	}

	public static void ClearScoreMultiplier()
	{
		scoreMultiplier = 1;
	}

	public static void UpdatePlayerTime()
	{
		playerTime += Time.deltaTime;
	}

	public static void UpdatePlayerTimeOutOfCover()
	{
		PlayerTimeOutOfCover += Time.deltaTime;
	}

	public static void UpdatePlayerTimeInIdle()
	{
		playerTimeInIdle += Time.deltaTime;
	}

	public static bool IsTargetMission()
	{
		if (ActiveMissionInstance == null)
		{
			return false;
		}
		// These are the seven types to which StartMission gives a limit value; with no mission it
		// returns false.
		switch (ActiveMissionInstance.missionType)
		{
		case MetaMissionType.AccuracyLimit:
		case MetaMissionType.CollateralDamage:
		case MetaMissionType.AmmoLimit:
		case MetaMissionType.CoverPointTimeLimit:
		case MetaMissionType.Destruction:
		case MetaMissionType.RaidBossDestruction:
		case MetaMissionType.CartelRaidBossDestruction:
			return true;
		}
		return false;
	}

	/// <summary>Forgets the mission of the last profile before the game boots again.</summary>
	public void PreBoot()
	{
		ActiveMissionInstance = null;
		ActiveUIMissionData = null;
		ActiveCoverPoint = null;
		// The limits and timers are left as they are; the next StartMission resets them.
		exitReason = LevelController.LevelExitReason.none;
	}

	/// <summary>Sets the audio groups to the stored settings once the game has booted.</summary>
	public void OnBoot()
	{
		UpdateAudioState(GameMusicOn, GameSfxOn);
	}

	/// <summary>The mission of the missions table with this UID; null when the table has none.</summary>
	public MissionData Mission(string missionUID)
	{
		MetaNewMission mission = MissionTable().Find(x => x.UID == missionUID);
		// Each call builds a new MissionData, so changes to a returned object reach neither the
		// table nor later calls.
		return (mission == null) ? null : MakeMissionData(mission);
	}

	public MissionData Mission(int index)
	{
		List<MetaNewMission> missions = MissionTable();
		// An out-of-range index gives null rather than throwing.
		return (index < 0 || index >= missions.Count) ? null : MakeMissionData(missions[index]);
	}

	/// <summary>True when a mission of the table is running now.</summary>
	public bool MissionsAvailable()
	{
		// Builds a MissionData for each entry until one is active.
		return MissionTable().Exists(x => MakeMissionData(x).Active());
	}

	// The missions that RequestGetAvailableMissions built from the missions table; built here when
	// a mission is asked for before the menus have listed them (the first-play tutorial at boot).
	private List<MetaNewMission> MissionTable()
	{
		if (MonoSingletonAuto<ProfileManager>.Instance.Missions == null)
		{
			MetaMissionsGlobalManager.BuildData();
		}
		return MonoSingletonAuto<ProfileManager>.Instance.Missions;
	}

	private MissionData MakeMissionData(MetaNewMission mission)
	{
		MissionData data = new MissionData();
		data.uid = mission.UID;
		data.name = mission.Name;
		data.levelName = mission.LevelName;
		data.location = mission.Location;
		data.description = mission.Description;
		data.missionType = mission.MissionType;
		// The enum's own name serves as the stage type name.
		data.stageTypeName = mission.MissionType.ToString();
		data.targetValue = mission.TargetValue;
		data.timeLimit = mission.TimeLimit;
		data.boss = mission.Boss;
		// Only the Cartel flag picks Cartel; every other mission shows as Normal.
		data.displayType = mission.Cartel ? MissionData.DisplayType.Cartel : MissionData.DisplayType.Normal;
		data.entryRequirementsGoldCost = mission.EntryGoldCost;
		data.startTime = mission.StartTime;
		data.endTime = mission.EndTime;
		data.enemyProfile = mission.EnemyProfile;
		return data;
	}

	public MissionStats LocalMissionStats()
	{
		return missionStats;
	}

	public void UpdateAudioState(bool musicOn, bool sfxOn)
	{
		// Volume is 1 or 0 on each Fabric group, so the toggles mute rather than scale.
		Fabric.EventManager.Instance.PostEvent("Group_Music", Fabric.EventAction.SetVolume, musicOn ? 1.0f : 0.0f);
		Fabric.EventManager.Instance.PostEvent("Group_Sfx", Fabric.EventAction.SetVolume, sfxOn ? 1.0f : 0.0f);
	}

	public void RegisterPlayerDamage(float damage)
	{
		// Adds up over the mission; StartMission sets it back to 0.
		playerDamage += damage;
	}

	public void EnumerateAvailableMissions(ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestGetAvailableMissions(response);
	}

	public void RequestEnterMission(string missionUID, int stage, ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlayStage(missionUID, stage, response);
	}

	public void RequestProceedMission(string missionUID, int stage, bool skippedRequirements, int goldCost, ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlayStageStart(delegate(bool error)
		{
			// StartMission runs only on success and before response, so the caller's handler
			// already sees the new ActiveMissionInstance.
			if (!error)
			{
				StartMission(missionUID, false, null);
			}
			response(error);
		});
	}

	public void RequestEnterPVPMission(int baseID, ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestPvPAttack(baseID, response);
	}

	public void RequestProceedPVPMission(string missionUID, MetaID opponentID, MetaUTF8String opponentName, ServerDataManager.ServerResponseDel response)
	{
		MonoSingletonAuto<ProfileManager>.Instance.RequestPvPAttackStart(delegate(bool error)
		{
			// Same order as RequestProceedMission, but the instance is marked PvP and keeps the
			// opponent's ID.
			if (!error)
			{
				StartMission(missionUID, true, opponentID);
			}
			response(error);
		});
	}

	public void RequestProceedPVPTestMission(string missionUID, MetaID opponentID, ServerDataManager.ServerResponseDel response)
	{
		// Uses the normal stage-start request and is not marked PvP, yet it keeps the opponent ID.
		MonoSingletonAuto<ProfileManager>.Instance.RequestPlayStageStart(delegate(bool error)
		{
			if (!error)
			{
				StartMission(missionUID, false, opponentID);
			}
			response(error);
		});
	}

	/// <summary>
	/// Makes the mission instance that the level plays (its details from the mission shown in the
	/// menus when it is this one, else from the missions table) and clears the level's counters.
	/// </summary>
	internal void StartMission(string missionUID, bool isPVP, MetaID opponentID)
	{
		MissionInstance instance = new MissionInstance();
		instance.missionUID = missionUID;
		// This is the local count before this play; nothing here calls RecordPlay.
		instance.missionPlays = missionStats.TotalPlays(missionUID);
		instance.isPVPMission = isPVP;
		instance.pvpOpponentID = opponentID;
		TutorialEventManager.TutorialData tutorial = MonoSingletonAuto<TutorialEventManager>.Instance.GetActive("firstPlay");
		// A tutorial mission is one whose UID is the first data entry of the active firstPlay
		// tutorial; any missing piece gives false.
		instance.tutorialMission = tutorial != null && tutorial.data != null && tutorial.data.Length > 0 && tutorial.data[0] == missionUID;
		// The table lookup may return null, which leaves the details at their defaults and the
		// mission type at its default value.
		MissionData data = (ActiveUIMissionData != null && ActiveUIMissionData.UID() == missionUID) ? ActiveUIMissionData : Mission(missionUID);
		if (data != null)
		{
			instance.missionDescription = data.description;
			instance.missionDifficulty = data.difficulty;
			instance.missionLocation = data.location;
			instance.stageTypeName = data.stageTypeName;
			instance.missionType = data.missionType;
			instance.bossMission = data.IsBoss();
			instance.timeLimit = data.timeLimit;
			instance.enemyProfile = data.enemyProfile;
			// Only a non-empty level name changes LevelToLoad; otherwise the earlier value stays.
			if (!string.IsNullOrEmpty(data.levelName))
			{
				GameFlowController.LevelToLoad = data.levelName;
			}
		}
		// For example, a CollateralDamage mission with target 3.7 gives MaxCiviliansKillsAllowed 3
		// (truncated) and 0 for every other limit.
		float target = (data != null) ? data.targetValue : 0.0f;
		MaxCoverTimeAllowed = (instance.missionType == MetaMissionType.CoverPointTimeLimit) ? target : 0.0f;
		MaxCiviliansKillsAllowed = (instance.missionType == MetaMissionType.CollateralDamage) ? (int)target : 0;
		// The three destruction types share MinPropertyDamageValue.
		MinPropertyDamageValue = (instance.missionType == MetaMissionType.Destruction || instance.missionType == MetaMissionType.RaidBossDestruction || instance.missionType == MetaMissionType.CartelRaidBossDestruction) ? (int)target : 0;
		MinAccuracyRequired = (instance.missionType == MetaMissionType.AccuracyLimit) ? target : 0.0f;
		MaxShotsAllowed = (instance.missionType == MetaMissionType.AmmoLimit) ? (int)target : 0;

		// Published only once it is filled; untimed missions get levelTimeRemaining 0, so
		// UpdateLevelTimer returns 0 for them from the first frame.
		ActiveMissionInstance = instance;
		ActiveCoverPoint = null;
		exitReason = LevelController.LevelExitReason.none;
		levelTimeRemaining = instance.timeLimit;
		playerTime = 0.0f;
		playerTimeInIdle = 0.0f;
		PlayerTimeOutOfCover = 0.0f;
		playerDamage = 0.0f;
		scoreMultiplier = 1;
	}
}
