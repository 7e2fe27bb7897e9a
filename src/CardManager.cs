/*
 * Plain enums for card, message, chat, crew and mission data. Most take implicit values 0, 1, 2 in
 * declaration order, so reordering members changes their numbers.
 */
using System.Xml.Serialization;
using UnityEngine;

public enum DEPRECATEDPostBoxItemID
{
	DEPRECATEDCard,
}

public enum MetaMessageType
{
	MsgTypeCard,
	MsgTypeText,
	MsgTypeCartelInvite,
	MsgTypeCartelJoinAccept,
	MsgTypeCartelJoinDeny,
	MsgTypeRequestedCard,
	MsgTypeAdvertCard,
	MsgTypeInviteCard,
	MsgTypeNewCard,
	MsgTypeNewText,
}

public enum MetaChatType
{
	/// <summary>
	/// Old1 and Old3 take 0 and 3, which keeps CartelChat at 1 and GlobalChat at 4.
	/// </summary>
	Old1,
	CartelChat,
	CartelAutomatic,
	Old3,
	GlobalChat,
	CartelJoinRequest,
	CartelRequestCards,
	NewGlobal,
	NewCartel,
}

public enum CardMessageResponseID
{
	/// <summary>
	/// Values run from 0 to 27 in declaration order.
	/// </summary>
	ResponseFinished,
	ResponseTime,
	ResponsePlots,
	ResponseExperiment,
	ResponseError,
	ResponseProfile,
	ResponseGeneric,
	ResponseCard,
	ResponseRemoveCard,
	ResponseMessages,
	ResponseCartelOverview,
	ResponseCartel,
	ResponseCartelMembers,
	ResponseCards,
	ResponseChatMessage,
	ResponsePlot,
	ResponseRandomAbilities,
	ResponseChest,
	ResponseRemoveChest,
	ResponseOpen,
	ResponseRawRewards,
	ResponseBases,
	ResponsePvPShield,
	ResponseBattleLog,
	Response,
	ResponseCardRequest,
	ResponseActionStageRequest,
	ResponseActionStageUpgrade,
}

public enum MetaCartelRank
{
	Leader,
	Elder,
	Member,
	Banished,
	Unknown
}

public enum MetaCartelPermitIndex
{
	PromoteToLeader,
	PromoteToElder,
	DemoteToMember,
	KickElder,
	KickMember,
	Invite,
	ChangeCartelIcon,
	ChangeCartelDescription,
	ChangeCartelAccess
}

public enum MetaMissionType
{
	CrewHits,
	LootCollection,
	HiddenLoot,
	FatCat,
	EnemyType,
	CollateralDamage,
	AmmoLimit,
	AccuracyLimit,
	WeaponLimit,
	TimeLimit,
	CoverPointTimeLimit,
	DepositBoxLocal,
	DepositBoxSingle,
	BossHits,
	RaidBoss,
	SpecialEnemy,
	Destruction,
	RaidBossDestruction,
	Survival,
	AccumulateCrewHits,
	CartelDepositBox,
	CartelRaidBoss,
	CartelSpecialEnemy,
	CartelRaidBossDestruction,
	CartelAccumulateCrewHits,
	CartelRaidHiddenLoot,
	CartelRaidLootCollection,
	CartelRaidSurvival,
    /// <summary>
    /// None comes last, so its value is 28, the count of mission types before it.
    /// </summary>
    None
}

public enum MetaMissionTarget_CriteriaNames
{
	MaxBullets,
	MaxCivilians,
	MinAccuracy,
	PropertyDamage,
	None
}

public enum MetaPvPBaseState
{
	/// <summary>
	/// Undefined is 0, the default value of an unset field of this type.
	/// </summary>
	Undefined,
	Destroyed,
	Active,
	Conquerable
}
