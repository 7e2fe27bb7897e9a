/*
 * Holds card event definitions and schedule entries. CardEventItem looks up gold cost and pull
 * count per index through MetaPurchaseManager, and builds localization keys from friendlyID.
 * CardEventScheduleItem turns a year-month-day string and start hour into a cached ServerTime. The
 * comparer treats ServerTimes as equal when their strings match.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class CardEventItem {
	public string		friendlyID;
	public string		uid;
	public string[]		purchaseUIDs;
	public string[]		exampleRewards;
	public string[]		assetPath;

	public int			GoldCost( int index )
	{
		PurchaseItem purchase = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItem(PurchaseUID(index));
		// An unknown purchase UID yields 0 instead of throwing.
		if ( purchase == null ) {
			return 0;
		}

		return purchase.GoldCost;
	}

	public int			NumCardPulls( int index )
	{
		PurchaseItem purchase = MonoSingletonAuto<MetaPurchaseManager>.Instance.GetPurchaseItem(PurchaseUID(index));
		if ( purchase == null ) {
			return 0;
		}

		// The pull count is the number of items in the purchase.
		return purchase.items.Length;
	}

	public string		PurchaseUID( int index )
	{
		// An index outside purchaseUIDs throws.
		return purchaseUIDs[index];
	}

	public string		HeadingTextRaw()
	{
		return "CARDEVENT_HDR_" + friendlyID;
	}

	public string		HeadingText()
	{
		return( TextManager.Msg( HeadingTextRaw() ) );
	}

	public string		BodyText()
	{
		return( TextManager.Msg( "CARDEVENT_BODY_" + friendlyID ) );
	}
}

public class CardEventScheduleItem {
	public string 		friendlyID;
	public string		startDate;
	public int			startTime;
	public int			durationHours;
	public int			durationMinutes;

	private			ServerTime resolvedStartDate;	// Caches the ServerTime returned each time startDate is accessed.				

	public ServerTime	StartDate()
	{
		// The date is parsed on every call, but only the first result is kept, so later changes to
		// startDate or startTime are not returned.
		string[] s_array = startDate.Split('-');
		int year = int.Parse(s_array[0]);
		int day = int.Parse(s_array[2]);
		int month = int.Parse(s_array[1]);
		int hour = startTime;
		// startTime is a whole hour, so minutes and seconds are always zero.
		DateTime date = new DateTime(year, month, day, hour, 0, 0);

		if( resolvedStartDate == null )
		{
			resolvedStartDate = new ServerTime(date);	
		}

		return resolvedStartDate;
	}

	/// <summary>
	/// For example, 1 hour and 30 minutes gives 90.
	/// </summary>
	public int			TotalMinutes()
	{
		// return total duration minutes so total minutes doesn't have to be repeatedly calculated.
		return( durationHours*60 + durationMinutes );
	}
}

public class ServerTimeEqualityComparer : System.Collections.Generic.IEqualityComparer<ServerTime> {
	public bool Equals(ServerTime x, ServerTime y) {
		string xstring = x.ToString();
		string ystring = y.ToString();

		bool equal = ( xstring == ystring );

		return equal;
	}

	public int GetHashCode(ServerTime x) {
		// The hash is taken from the same string that Equals compares, so equal values hash alike.
		return( UnityEngine.Animator.StringToHash( x.ToString() ) );
	}
}
