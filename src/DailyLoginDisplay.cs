/*
 * One day of the daily login rewards as shown to the player: either an upcoming day (its start
 * time and its reward data) or a completed day read back from the string stored when it was
 * collected.
 */
using System;

public class DailyLoginDisplay
{
	public ServerTime startTime;
	public MakeItRainData rainData;

	public DailyLoginDisplay(ServerTime startTime, MakeItRainData rainData)
	{
		this.startTime = startTime;
		this.rainData = rainData;
	}

	public DailyLoginDisplay(string completedDisplayData)
	{
		throw new NotImplementedException();
	}
}
