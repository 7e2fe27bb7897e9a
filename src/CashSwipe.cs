/*
 * The cash swipe mini-game of the daily login ("make it rain"), set up with one day's data: for
 * the day's seconds each upward swipe throws a note worth the day's cash value, times a
 * multiplier that rises over the time played to the day's maximum, and may bring a special (the
 * day's chance); both totals stop at the day's caps. When the time is up the results go to
 * DailyLoginManager.RequestEndMakeItRain and then to onRainEnded.
 */
using System;
using UnityEngine;

public class CashSwipe : MonoSingleton<CashSwipe>
{
	public Action<bool> onRainEnded;

	private MakeItRainData dayData;
	private float timeLeft;
	private int cash;
	private int special;
	private bool playing;
	private bool dragging;
	private Vector3 dragStart;

	public bool Playing
	{
		get { return playing; }
	}

	public int Cash
	{
		get { return cash; }
	}

	public int Special
	{
		get { return special; }
	}

	public void Initialise(MakeItRainData dayData)
	{
		this.dayData = dayData;
		timeLeft = dayData.seconds;
		cash = 0;
		special = 0;
		dragging = false;
		playing = true;
	}

	private void Update()
	{
		if (!playing)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			dragging = true;
			dragStart = Input.mousePosition;
		}
		else if (dragging && Input.GetMouseButtonUp(0))
		{
			dragging = false;
			if (Input.mousePosition.y - dragStart.y > UIUtility.AdjustForDefinition(25.0f))
			{
				Swipe();
			}
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0.0f)
		{
			playing = false;
			MonoSingletonAuto<DailyLoginManager>.Instance.RequestEndMakeItRain(dayData.day, cash, special, delegate(bool error)
			{
				if (onRainEnded != null)
				{
					onRainEnded(error);
				}
			});
		}
	}

	private void Swipe()
	{
		float multiplier = Mathf.Lerp(1.0f, dayData.maxMultiplier, 1.0f - timeLeft / dayData.seconds);
		cash = Mathf.Min(dayData.cashCap, cash + (int)(dayData.cashValue * multiplier));
		if (special < dayData.specialCap && UnityEngine.Random.value < dayData.specialChance)
		{
			special++;
		}
	}
}
