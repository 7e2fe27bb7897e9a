/*
 * A scheduled offer group that ends startTime plus duration hours after startDate.
 */
using System;

[Serializable]
public class OfferScheduleItem
{
	public string groupID;

	public DateTime startDate;

	public int startTime;

	public int duration;

	public string[] offerIDs;

	public DateTime FinishTime()
	{
		return startDate.AddHours(startTime + duration);
	}
}
