/*
 * Starts loading the tournament and league schedules and keeps per-leaderboard fetch timestamps
 * plus a hall of fame notification flag. The flag compares a version stored in PlayerPrefs with
 * the current meta-constants version. It shows until ResetNotify_HallOfFame stores the current
 * version.
 */
using System;
using UnityEngine;

public class LeaderboardUIManager : MonoSingletonAuto<LeaderboardUIManager>
{
	public DateTime lastServerFetch_BestCriminals = new DateTime (2000, 1, 1);
	public DateTime lastServerFetch_CartelKings = new DateTime (2000, 1, 1);
	public DateTime lastServerFetch_CrimeLeague = new DateTime (2000, 1, 1);
	public DateTime lastServerFetch_TopCartels = new DateTime (2000, 1, 1);
	public DateTime lastServerFetch_HighestRank = new DateTime (2000, 1, 1);

	public int lastNotifyVersion_HallOfFame = -1;

	public void LoadData()
	{
		MonoSingletonAuto<CartelTournamentManager>.Instance.LoadData();
		MonoSingletonAuto<CrimeLeagueManager>.Instance.LoadData();
		MonoSingletonAuto<CartelLeagueManager>.Instance.LoadData();
		
		// Puts every fetch timestamp back to the value it starts with, so a reload clears earlier
		// fetch times.
		lastServerFetch_BestCriminals = new DateTime (2000, 1, 1);
		lastServerFetch_CartelKings = new DateTime (2000, 1, 1);
		lastServerFetch_CrimeLeague = new DateTime (2000, 1, 1);
		lastServerFetch_TopCartels = new DateTime (2000, 1, 1);
		lastServerFetch_HighestRank = new DateTime (2000, 1, 1);
	}

	public bool GetShowNotify_HallOfFame()
	{
		// -1 means the stored version has not been read yet. With nothing stored, the default is
		// the current meta version, so a first run shows no notification, and writing it back
		// fixes that baseline. Example: a stored 3 against a meta value of 4 returns true until a
		// reset stores 4.
		if (lastNotifyVersion_HallOfFame == -1)
		{
			this.lastNotifyVersion_HallOfFame = this.lastNotifyVersion_HallOfFame = PlayerPrefsHelper.ReadInt(
				"Leaderboards_NV_HallOfFame",
				MetaConstsManager.metaConsts.leaderboardsNotifyVersion_HallOfFame);
			PlayerPrefsHelper.WriteInt("Leaderboards_NV_HallOfFame", lastNotifyVersion_HallOfFame);
		}

		return this.lastNotifyVersion_HallOfFame != MetaConstsManager.metaConsts.leaderboardsNotifyVersion_HallOfFame;
	}

	public void ResetNotify_HallOfFame()
	{
		this.lastNotifyVersion_HallOfFame = MetaConstsManager.metaConsts.leaderboardsNotifyVersion_HallOfFame;
		PlayerPrefsHelper.WriteInt("Leaderboards_NV_HallOfFame", lastNotifyVersion_HallOfFame);
	}
}
