using System;

/// <summary>
/// The card events table (CardEventDB), loaded at boot.
/// </summary>
public class CardEventManager : MonoSingletonAuto<CardEventManager>
{
	public void LoadData()
	{
		throw new NotImplementedException();
	}
}
