/*
 * The cash swipe mini-game of the daily login ("make it rain"), set up with one day's data.
 */
using System;
using UnityEngine;

public class CashSwipe : MonoSingleton<CashSwipe>
{
	public void Initialise(MakeItRainData dayData)
	{
		throw new NotImplementedException();
	}
}
