/*
 * Requests CardEvents.JSON from ServerDataManager and parses it with LitJson into the cardEvents
 * list. A parse that throws leaves the previous list in place and makes the callback return false.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The card events table (CardEventDB), loaded at boot.
/// </summary>
public class CardEventManager : MonoSingletonAuto<CardEventManager>
{
	List<CardEventItem> cardEvents = new List<CardEventItem>();

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("CardEvents.JSON", (data) =>
		{
			try
			{
				cardEvents = JsonMapper.ToObject<List<CardEventItem>>(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		});
	}
}
