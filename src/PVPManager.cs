using System;
using System.Collections;

/// <summary>
/// The player-versus-player state: whether PvP is open and shown, which stages are PvP stages,
/// the enemy bases on the map (from the profile), the heartbeat to the server and the enemy
/// assets of an attack.
/// </summary>
public class PVPManager : MonoSingletonAuto<PVPManager>
{
	public void LoadData()
	{
		throw new NotImplementedException();
	}

	public bool PVPIsPlayable()
	{
		throw new NotImplementedException();
	}

	public bool PVPIsShowing()
	{
		throw new NotImplementedException();
	}

	public bool IsPVPStage(string missionUID)
	{
		throw new NotImplementedException();
	}

	public MetaPvPBase PVPEnemyBase(int index)
	{
		throw new NotImplementedException();
	}

	public void ValidateOnBoot(ServerDataManager.ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Requests the PvP state from the server when it is due; false when no request was made.
	/// </summary>
	public bool UpdateProfile(ServerDataManager.ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	public void ForcePVPHeartBeat()
	{
		throw new NotImplementedException();
	}

	public IEnumerator LoadPVPEnemyAssets_Async()
	{
		throw new NotImplementedException();
	}

	public IEnumerator UnloadPVPEnemyAssets_Async()
	{
		throw new NotImplementedException();
	}
}
