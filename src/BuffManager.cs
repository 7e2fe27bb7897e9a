using System;

/// <summary>
/// The profile's buffs, which the player's buildings give: ProfileManager feeds it each plot's
/// building buff and reads the total back.
/// </summary>
public class BuffManager
{
	public enum Buffs
	{
		PlotDiscountWeaponPrice,
		PlotHealthRestoreRate,
	}

	public BuffManager()
	{
	}

	public float GetBuff(Buffs buff)
	{
		throw new NotImplementedException();
	}

	public void Reset()
	{
		throw new NotImplementedException();
	}

	public void ResetPlots()
	{
		throw new NotImplementedException();
	}

	public void UpdatePlotBuff(Buffs buff, float value)
	{
		throw new NotImplementedException();
	}
}
