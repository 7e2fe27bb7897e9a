/*
 * One day of the daily login rewards as shown to the player: either an upcoming day (its start
 * time and its reward data) or a completed day read back from the string stored when it was
 * collected ("day|cash|special|cashValue", written by DailyLoginManager.RequestEndMakeItRain).
 */
using System;

public class DailyLoginDisplay
{
	public ServerTime startTime;
	public MakeItRainData rainData;
	public int cash;
	public int special;

	public DailyLoginDisplay(ServerTime startTime, MakeItRainData rainData)
	{
		this.startTime = startTime;
		this.rainData = rainData;
	}

	public DailyLoginDisplay(string completedDisplayData)
	{
		string[] values = completedDisplayData.Split('|');
		rainData = new MakeItRainData();
		rainData.day = int.Parse(values[0]);
		cash = int.Parse(values[1]);
		special = int.Parse(values[2]);
		rainData.cashValue = int.Parse(values[3]);
	}
}
