/*
 * Holds the single tuning object read from the server's tweak file and turns game quantities into
 * other quantities through piecewise-linear tables stored in it. LoadData asks ServerDataManager
 * for the file and passes ConfirmTweak, which fills metaConsts. Every conversion method reads its
 * table from metaConsts, so they can only run after a successful load; the integer conversions
 * round the interpolated value up.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

public static class MetaConstsManager 
{
	public static MetaConsts metaConsts;
	
	
	//This finds the tweak file - fairly important one really
	
	/// data load functions BEGIN ///
	
	public static void LoadData()
	{
		ServerDataManager.Instance.RequestDataFile("NewHeistTweak.JSON", ConfirmTweak);
	}
	
	//function to confirm the data has came back ok
	
	private static ServerDataManager.ServerResponseDataFile ConfirmTweak = (string data) =>
	{
		try
		{
			// The file is a JSON array and only its first element is used. An empty array throws
			// on the index and, like a parse error, makes the callback return false while any
			// earlier metaConsts stays in place.
			List<MetaConsts> metaConstsFile = JsonMapper.ToObject<List<MetaConsts>>(data);
			metaConsts = metaConstsFile[0];
		}
		catch (Exception)
		{
			return false;
		}
		return true;
	};
	
	/// data load functions END ///
	
	
	
	/// Maths functions BEGIN
	
	
	private static float Lerp(float valMin, float valMax, float numMin, float numMax, float value)
	{
		// Maps value from the span valMin..valMax onto numMin..numMax along a straight line. The
		// span may be given in either direction, so PieceWiseLinear can pass the upper point
		// first.
		float valRange = valMax - valMin;
		
		float valNorm = (value - valMin) / valRange;
		
		float numRange = (numMax - numMin) * valNorm;
		
		float result = numRange + numMin;
		
		return result;
	}
	
	/// <summary>
	/// Tables are flat pairs [t0, o0, t1, o1, ...] with rising thresholds. The first threshold
	/// strictly greater than value picks the segment, and values below t0 give o0. Values at or
	/// past the last threshold give -1. Example with [0,0, 60,10, 3600,100] and 1830: x stops at 4,
	/// and (1830-3600)/(60-3600) = 0.5, halfway from 100 to 10, so the result is 55.
	/// </summary>
	private static float PieceWiseLinear(int value, int[] ranges)
	{
		for (int x = 0; x < ranges.Length;
		     x += 2)
		{
			if (ranges[x] > value)
			{
				if (x == 0)
					return ranges[1];
				return Lerp(ranges[x], ranges[x - 2], ranges[x + 1], ranges[x - 1], value);
			}
		}
		
		return -1;
	}
	
	private static float PieceWiseLinear(float value, float[] ranges)
	{
		for (int x = 0; x < ranges.Length;
		     x += 2)
		{
			if (ranges[x] > value)
			{
				if (x == 0)
					return ranges[1];
				return Lerp(ranges[x], ranges[x - 2], ranges[x + 1], ranges[x - 1], value);
			}
		}
		
		return -1;
	}
	
	public static int TimeToGold(TimeSpan span)
	{
		// Partial seconds round up before lookup, so 59.2 s is looked up as 60.
		int seconds = Mathf.CeilToInt((float)span.TotalSeconds);
		float gold = PieceWiseLinear(seconds, metaConsts.timeToGold);
		int result = Mathf.CeilToInt(gold);
		
		return result;
	}
	
	public static int CashToGold(int cash)
	{
		float gold = PieceWiseLinear(cash, metaConsts.cashToGold);
		int result = Mathf.CeilToInt(gold);
		return result;
	}
	
	public static int TokenToGold(int tokens)
	{
		float gold = PieceWiseLinear(tokens, metaConsts.tokenToGold);
		int result = Mathf.CeilToInt(gold);
		return result;
	}
	
	public static int HealthRemap(int health)
	{
		float remap = PieceWiseLinear(health, metaConsts.playerHealthRemap);
		int result = Mathf.CeilToInt(remap);
		return result;
	}

	public static int BusinessRemap(int bus)
		{
			float remap = PieceWiseLinear(bus, metaConsts.playerBusinessRemap);
			int result = Mathf.CeilToInt(remap);
			return result;
		}

	public static int RecoveryRemap(int rec)
	{
		float remap = PieceWiseLinear(rec, metaConsts.playerRecoveryRemap);
		int result = Mathf.CeilToInt(remap);
		return result;
	}

	public static float AbilityWeaponScalingRemap(float mult)
	{
		float remap = PieceWiseLinear(mult, metaConsts.abilityWeaponScalingRemap);
		return remap;
	}
}
