using System;

/// <summary>
/// The VIP table: one Info per VIP level (reached by VIP tokens), and the player's token count
/// as last seen, to tell when the VIP level changed.
/// </summary>
public class MetaVIPManager : MonoSingletonAuto<MetaVIPManager>
{
	public class Info
	{
		public string badgeSprite;
		public float healthRestore;
		public int freeShuffle;
		public int freePvPConsume;
		public bool cartelAccess;
		public bool playerAccess;
	}

	public void LoadData()
	{
		throw new NotImplementedException();
	}

	public Info GetVIPLevel(int vipTokens)
	{
		throw new NotImplementedException();
	}

	public Info GetVIPInfo()
	{
		throw new NotImplementedException();
	}

	public void SetVIPToken()
	{
		throw new NotImplementedException();
	}

	public int GetCurrVIPToken()
	{
		throw new NotImplementedException();
	}

	public int GetPrevVIPToken()
	{
		throw new NotImplementedException();
	}

	public bool HasVIPChanged()
	{
		throw new NotImplementedException();
	}
}
