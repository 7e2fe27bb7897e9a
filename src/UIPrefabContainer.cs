/*
 * Holds prefab references, grouped by UI feature, for other code to instantiate. It is
 * [Serializable], so when it is embedded in a serialized Unity component its fields appear in the
 * inspector and the assigned prefabs are saved. It has no logic, so any field left unassigned
 * stays null.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class UIPrefabContainer
{
	/// <summary>
	/// Mission entry row variants: card, level, places, none and VIP.
	/// </summary>
	public GameObject prefabMissionEntryCardItem;
	public GameObject prefabMissionEntryLevelItem;
	public GameObject prefabMissionEntryPlacesItem;
	public GameObject prefabMissionEntryNoneItem;
	public GameObject prefabMissionEntryVIPItem;
	
	/// <summary>
	/// Chat list items: others' messages, own messages, buttons, join requests, card requests and
	/// system messages.
	/// </summary>
	public GameObject prefabChatMessageItem;
	public GameObject prefabChatOwnMessageItem;
	public GameObject prefabChatMessageButtonItem;
	public GameObject prefabChatJoinRequestItem;
	public GameObject prefabChatRequestCardsItem;
	public GameObject prefabChatSystemMessageItem;

	public GameObject prefabRewardCard;
	public GameObject prefabSmallRewardCard;
	public GameObject prefabRewardCardJigsaw;
	
	public GameObject prefabCartelPlayerItem;
	
	public GameObject prefabMapResourcePropertyInfoItem;
	
	public GameObject prefabJobPanelLite;
	public GameObject prefabJobListHeading;
	public GameObject prefabJobListSeparator;
	
	public GameObject prefabMysteryCard;
	
	public GameObject prefabInboxCardPanel;
	public GameObject prefabInboxTextPanel;
	public GameObject prefabInboxTwoButtonTextPanel;

	public GameObject prefabCartelInfoPanel;
	
	/// <summary>
	/// One card-reward animation per rarity tier, from Common to Legendary.
	/// </summary>
	public GameObject prefabCardRewardAnimCommon;	
	public GameObject prefabCardRewardAnimUncommon;	
	public GameObject prefabCardRewardAnimRare;	
	public GameObject prefabCardRewardAnimEpic;	
	public GameObject prefabCardRewardAnimLegendary;	
	
	/// <summary>
	/// Plot effects, each paired with an X2 variant.
	/// </summary>
	public GameObject prefabPlotEffectCollect;
	public GameObject prefabPlotEffectCollectX2;
	public GameObject prefabPlotEffectDemolish;
	public GameObject prefabPlotEffectDemolishX2;
	public GameObject prefabPlotEffectFinish;
	public GameObject prefabPlotEffectFinishX2;
	public GameObject prefabPlotEffectGold;
	public GameObject prefabPlotEffectGoldX2;
	public GameObject prefabPlotEffectBust;
	public GameObject prefabPlotEffectBustX2;	
	
	public GameObject prefabTributeRequestItem;
	public GameObject prefabEquipWeaponPart;
	public GameObject prefabUIMap3DIconItem;
	public GameObject prefabUIMap3DResourceItem;
	public GameObject prefabLanguageButton;

	/// <summary>
	/// Battle log and PVP defender assignment and upgrade items.
	/// </summary>
	public GameObject prefabBattleLogPanel;
	public GameObject prefabPVPAssignDefendersItem;
	public GameObject prefabPVPUpgradeDefencesItem;
	
	public GameObject prefabLeaderboardHallOfFameItem;

	public GameObject prefabOfferItemPanel;
	
	public GameObject prefabCanvasProxyNotificationIcon;
	public GameObject prefabUIPlayer;
}
