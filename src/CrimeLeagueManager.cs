/*
 * Keeps the crime league schedule from a server data file and finds the last finished, current and
 * next season by comparing each entry's dates with the server clock. LoadData has to succeed
 * before the queries find anything. Dates are parsed from strings once per entry and then reused.
 */
using System;
using System.Collections.Generic;

public class CrimeLeagueManager : MonoSingletonAuto<CrimeLeagueManager>
{
	public sealed class Info
	{
		public string sDate;
		public string eDate;
		public string[] rewards;
		public string name;
		public int leagueSize;
		public int[] movePlaces;

		private ServerTime resolvedStartDate;
		private ServerTime resolvedEndDate;

		public ServerTime StartDate()
		{
			if (resolvedStartDate == null)
				resolvedStartDate = ServerTimeFromDate(sDate);
			return resolvedStartDate;
		}

		public ServerTime EndDate()
		{
			if (resolvedEndDate == null)
				resolvedEndDate = ServerTimeFromDate(eDate);
			return resolvedEndDate;
		}

		public ServerTime ServerTimeFromDate(string time)
		{
			// Only the first three dash-separated parts are read, as year, month and day. Extra
			// parts are ignored, and missing or non-numeric ones throw.
			string[] dateSeg = time.Split(new char[]{'-'});
			int year = int.Parse(dateSeg[0]);
			int month = int.Parse(dateSeg[1]);
			int day = int.Parse(dateSeg[2]);
	
			DateTime date = new DateTime(year, month, day);
			return new ServerTime (date);
		}
	}

	private List<Info> infoList;

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile(
			"CrimeLeague.JSON", 
			delegate(string data) {
				try
				{
					infoList = ZalleLix.ToObject<List<Info>> (data, ZalleLix.JsonLib.FastJson);
				}
				catch (System.Exception)
				{
					return false;
				}
				return true;
			});
	}

	public Info GetPrevious()
	{
		Info prev = null;
		if (infoList != null)
		{
			foreach (Info info in infoList)
			{
				// An entry counts only once its end date has passed. Among those, the latest end
				// is kept.
				if (info.EndDate().IsInThePast())
				{
					if (prev == null || info.EndDate().Time() > prev.EndDate().Time())
						prev = info;
				}
			}
		}
		return prev;
	}

	public Info GetActive()
	{
		if (infoList != null)
		{
			foreach (Info info in infoList)
			{
				if (info.StartDate().IsInThePast() && info.EndDate().IsInTheFuture())
					return info;
			}
		}
		return null;
	}

	public Info GetNext()
	{
		Info next = null;
		if (infoList != null)
		{
			foreach (Info info in infoList)
			{
				if (info.StartDate().IsInTheFuture())
				{
					// Strict less-than keeps the earliest start and, on a tie, the entry listed
					// first.
					if (next == null || info.StartDate().Time() < next.StartDate().Time())
						next = info;
				}
			}
		}
		return next;
	}
}
