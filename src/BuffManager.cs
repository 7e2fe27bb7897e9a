using System;

/// <summary>
/// The profile's buffs, which the player's buildings give: ProfileManager feeds it each plot's
/// building buff and reads the best one back (a plot sent again does not add twice). The weapon
/// discount is read as the percentage of the price still paid (100 less the best percentage off).
/// </summary>
public class BuffManager
{
	public enum Buffs
	{
		PlotDiscountWeaponPrice,
		PlotHealthRestoreRate,
	}

	float[] plotBuffs = new float[Enum.GetValues(typeof(Buffs)).Length];

	public BuffManager()
	{
	}

	public float GetBuff(Buffs buff)
	{
		if (buff == Buffs.PlotDiscountWeaponPrice)
		{
			return 100f - plotBuffs[(int)buff];
		}
		return plotBuffs[(int)buff];
	}

	public void Reset()
	{
		ResetPlots();
	}

	public void ResetPlots()
	{
		Array.Clear(plotBuffs, 0, plotBuffs.Length);
	}

	public void UpdatePlotBuff(Buffs buff, float value)
	{
		plotBuffs[(int)buff] = Math.Max(plotBuffs[(int)buff], value);
	}
}
