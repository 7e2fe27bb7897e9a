/*
 * Schedules one notification per plot whose upgrade finishes in the future. The notification text
 * names the card the plot needs and the plot's level. CanBeScheduled checks that the plot list and
 * card definitions exist, because Schedule reads both.
 */
using System;
using UnityEngine;

public sealed class PlotFinishedNotificationTask : ZALVATIANotificationTask
{
	public PlotFinishedNotificationTask() : base()
	{
	}
	
	public override bool CanBeScheduled()
	{
		if(!base.CanBeScheduled())
		{
			return false;
		}

		if(MonoSingletonAuto<ProfileManager>.Instance.Plots == null)
		{
			return false;
		}

		if(!MonoSingletonAuto<CardDefinitionManager>.ValidInstance())
		{
			return false;
		}

		if(MetaConstsManager.metaConsts.plotReadyNotifEnabled != 1)
		{
			return false;
		}

		return true;
	}

	public override void Schedule(ZALVATIANotificationManager mgr)
	{
		// For each Plot upgrade that is not in the past, create a notification
		foreach(MetaPlot p in MonoSingletonAuto<ProfileManager>.Instance.Plots)
		{
			{
				// Upgrades that have already finished get no notification.
				if(p.TimeTillUpgrade.IsInTheFuture())
				{
					MapPlotBuildings.Info plot = MapPlotBuildings.GetFromExternalID(p.ExternalID);
					if(plot != null)
					{
						// The delay is measured by the plot's own server-relative span, not by the
						// local clock.
						double secondsFromNow = p.TimeTillUpgrade.SpanToServer().TotalSeconds;
						string upgradeName = MonoSingletonAuto<CardDefinitionManager>.Instance.CardTitleText(plot.neededCard);
						string bodyTextFormat = TextManager.Msg("NOTIF_FinishBuild_Body");
						// Bust plots use a different message template, but the placeholders are
						// the same.
						if(p.Bust)
						{
							bodyTextFormat = TextManager.Msg("NOTIF_NotBankrupt_Body");
						}

						string bodyText = bodyTextFormat.Replace("<NAME>", upgradeName).Replace("<LEVEL>", plot.level.ToString());
						string actionText = TextManager.Msg("NOTIF_Default_Action");

						// The text is localised here, so true stops the handler from looking it up
						// again. The ID is keyed by the card title.
						mgr.ScheduleLocalNotification("PlotBuilt-" + upgradeName, secondsFromNow, bodyText, actionText, null, 1, true);
					}
				}
			}
		}
	}
}
