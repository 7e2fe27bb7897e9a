using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyLoginManager : MonoSingletonAuto<DailyLoginManager>
{
    private static readonly string resultsCacheKey = "dlMIRRes_D";

	// ---------------------------------------------------------------
	// CALLBACKS

	public bool IsVisible()
	{
		bool ret = true;
		ret = MetaConstsManager.metaConsts.showPrintFactory_Android;
		ret &= (MonoSingletonAuto<ProfileManager>.Instance.Commodity("commodityProgression") >= MetaConstsManager.metaConsts.dailyLoginMinProgression);
		return ret;
	}

	public bool IsActive()
	{
		if (IsVisible())
		{
			DateTime firstLoginTime = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().FirstLogin.Time();
            DateTime now = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
			TimeSpan t = now - firstLoginTime;
			float hr = (float)t.TotalMinutes / 60.0f;
            return (hr >= MetaConstsManager.metaConsts.dailyLoginMinHours);
		}
		return false;
	}

	public DateTime GetOpenTime()
	{
		DateTime firstLoginTime = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().FirstLogin.Time();
		DateTime openTime = firstLoginTime.AddHours(MetaConstsManager.metaConsts.dailyLoginMinHours);
		return openTime;
	}

	// ---------------------------------------------------------------
	// MAKE IT RAIN TEST

	private List<MakeItRainData> makeItRainData;
	public bool debugTest = false;

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("DailyLogIn.JSON", (data) =>
		{
			try
			{
				makeItRainData = ZalleLix.ToObject<List<MakeItRainData>>(data, ZalleLix.JsonLib.FastJson);
			} 
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				return false;
			}
			return true;
		});
	}

	// ---------------------------------------------------------------
	// MAKE IT RAIN INTERNAL

	private MakeItRainData GetDayRainData(int day)
	{
		// find the entry by new day
		MakeItRainData mirdd = makeItRainData.Find(x => (x.day == day));
		if (mirdd != null)
		{
			return mirdd;
		}

		// get the entry before the requested day
		MakeItRainData mirdp = null;
		foreach (MakeItRainData mird in makeItRainData)
		{
			if (mird.day < day)
			{
				mirdp = mird;
			}

			// past what we need to work with on a straight loop
			if (mird.day > day)
			{
				break;
			}
		}

		// if we still didn't find the prev because we are over the size of the array, use the last entry in the sheet
		return new MakeItRainData(mirdp) { day = day };
	}

	// ---------------------------------------------------------------
	// MAKE IT RAIN API
	// visible for game

	public IList<DailyLoginDisplay> GetActiveRewards()
	{
		return GetActiveRewards(4);
	}

	public IList<DailyLoginDisplay> GetCompletedRewards()
	{
		return GetCompletedRewards(4);
	}

    // all rain entries have the start time and the time the player did the daily login reward

    // internal for game - this is now a list of DailyLoginDisplay
    private IList<DailyLoginDisplay> GetActiveRewards(int numDays)
	{
		ServerTime nextRainStartTime = GetRainNextStartTime();
		int nextRainStartDay = GetRainNextStartDay();
		var entries = new List<DailyLoginDisplay>();
		for (int i = 0; i < numDays; i++)
		{
			var d = GetDayRainData(nextRainStartDay + i);
			var displayData = new DailyLoginDisplay(nextRainStartTime, d);
			entries.Add(displayData);
			// add a day until the end and loop around it till we get to our total of 4
			nextRainStartTime = new ServerTime(nextRainStartTime.Time() + new TimeSpan(24, 0, 0));
		}
		return entries;
	}

    public IList<DailyLoginDisplay> GetCompletedRewards(int numDays)
    {
        var entries = new List<DailyLoginDisplay>();
        int rainStartDay = GetRainNextStartDay() - 1;
        for (int i = 0; i < numDays; i++)
        {
            // get the day to read in
            string prefKey = resultsCacheKey + rainStartDay;

            // did we click the reward for this day? 
            if (PlayerPrefsHelper.ContainsKey(prefKey))
            {
                // read the string
                string completedDisplayData = PlayerPrefsHelper.ReadString(prefKey, string.Empty);

                // create the entry
                DailyLoginDisplay displayData = new DailyLoginDisplay(completedDisplayData);
                entries.Add(displayData);   // might not be numDays entries if the player has gone many days without logging in.
            }
            rainStartDay--;    // if this days value does not exist, the previous day was not clicked

        }
        return entries;
    }

	// ---------------------------------------------------------------
	// MAKE IT RAIN DATA API
	// visible for game mode

	public ServerTime GetRainNextStartTime()
	{
		// convert where the server says we are running to a devServerTime
		ServerTime lastRainTime = MonoSingletonAuto<ProfileManager>.Instance.RainLastTime();
		DateTime lrt = lastRainTime.Time();

		// now lets round it down the local time
		int year = lrt.Year;
		int month = lrt.Month;
		int day = lrt.Day;
		int hr = lrt.Hour;
		int min = lrt.Minute;
		ServerTime truncatedTime = new ServerTime(new DateTime(year, month, day, hr, min, 0));

        // get where we are now
        DateTime rainTime = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();

        // to work out the time to count down to we take a last rain start time and figure out where it is in relation to now
        // if it is before a rain start -- add the time from the last rain stat to now

        DateTime rain = truncatedTime.Time();

		// count down to the start just of the day it did the reward, not the time it did the reward - so we get never ending 24hr periods
		DateTime rainLastStartTime = new DateTime(rain.Year, rain.Month, rain.Day);
        DateTime rainNextStartTime = new DateTime(rain.Year, rain.Month, rain.Day).AddDays(1);

		return new ServerTime(rainNextStartTime);

	}

    private int GetRainNextStartDay()
	{
		// get the day to reward
        int day = MonoSingletonAuto<ProfileManager>.Instance.RainDay();
        return day;
	}

	// ---------------------------------------------------------------
	// MAKE IT RAIN SERVER

	public void RequestStartMakeItRain(Action<bool> del)
	{
		// get the data for the next day to reward
		int day = GetRainNextStartDay();
		MakeItRainData dayData = GetDayRainData(day);

		// no ack cos profile local
		MonoSingleton<CashSwipe>.Instance.Initialise(dayData);

		// no ack cos profile local
		del(false);
	}

	public void RequestEndMakeItRain(int _day, int cash, int special, Action<bool> del)
	{
		// get the time we did the last rain
		DateTime serverTimeAdjusted = MonoSingletonAuto<ProfileManager>.Instance.GetServerTime();
        DateTime serverTimeAdjustedLocal = serverTimeAdjusted.ToLocalTime();

        // ...as an int
		int _year = serverTimeAdjustedLocal.Year;
		int _month = serverTimeAdjustedLocal.Month;
		int _date = serverTimeAdjustedLocal.Day;
		int _hr = serverTimeAdjustedLocal.Hour;
		int _min = serverTimeAdjustedLocal.Minute;

        // save that rain start time
		PlayerPrefsHelper.WriteInt("rainLastTimeYear", _year);
		PlayerPrefsHelper.WriteInt("rainLastTimeMonth", _month);
		PlayerPrefsHelper.WriteInt("rainLastTimeDay", _date);
		PlayerPrefsHelper.WriteInt("rainLastTimeHour", _hr);
		PlayerPrefsHelper.WriteInt("rainLastTimeMinute", _min);

		// save the rain day number
		PlayerPrefsHelper.WriteInt("rainLastDay", _day);

		// get the value of the hundy bonus, in case the player starts the rain pop up again to refresh the display
		MakeItRainData dayData = GetDayRainData(_day);

		// save the rain result
		string resultsKey = resultsCacheKey + _day;
		string resultsVal = _day + "|" + cash + "|" + special + "|" + dayData.cashValue;
		PlayerPrefsHelper.WriteString(resultsKey, resultsVal);

		// award the rain prize
        MonoSingletonAuto<ProfileManager>.Instance.RequestRainReward(cash, special, (error) =>
		{
			del(error);
		});
	}
}
