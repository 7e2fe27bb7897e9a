using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The VIP table: one Info per VIP level (reached by VIP tokens), and the player's token count
/// as last seen, to tell when the VIP level changed.
/// </summary>
public class MetaVIPManager : MonoSingletonAuto<MetaVIPManager>
{
	public class Info
	{
		public int tokens;
		public string badgeSprite;
		public float healthRestore;
		public int freeShuffle;
		public int freePvPConsume;
		public bool cartelAccess;
		public bool playerAccess;
	}

	List<Info> vipLevels = new List<Info>();
	int prevVIPToken;

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistVIP.JSON", (data) =>
		{
			try
			{
				vipLevels = JsonMapper.ToObject<List<Info>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}

	/// <summary>
	/// The highest VIP level that this many tokens reach; null when they reach none.
	/// </summary>
	public Info GetVIPLevel(int vipTokens)
	{
		Info level = null;
		foreach (Info info in vipLevels)
		{
			if (vipTokens >= info.tokens && (level == null || info.tokens > level.tokens))
			{
				level = info;
			}
		}
		return level;
	}

	public Info GetVIPInfo()
	{
		return GetVIPLevel(GetCurrVIPToken());
	}

	public void SetVIPToken()
	{
		prevVIPToken = GetCurrVIPToken();
	}

	public int GetCurrVIPToken()
	{
		return MonoSingletonAuto<ProfileManager>.Instance.VIPToken();
	}

	public int GetPrevVIPToken()
	{
		return prevVIPToken;
	}

	public bool HasVIPChanged()
	{
		return GetVIPLevel(GetCurrVIPToken()) != GetVIPLevel(prevVIPToken);
	}
}
