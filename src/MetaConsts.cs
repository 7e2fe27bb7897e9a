using UnityEngine;
using LitJson;

public class MetaConsts
{
	//---tweakFileVersion
	public int tweakVersion;                //stored here for easy reference
	
	
	//---Players
	public float crew1XPPercentage;
	public float crew2XPPercentage;
	
	public float playerHealthPerHour;		//health time qued up for (hours per dollar)
	public float playerHealthPerToken;		//health quede up in hours (per heist token)
	
	public int playerBaseAttack;
	public int playerBaseArmour;
	public int playerBaseHealth;
	public int playerBaseRecovery;
	public int playerBaseBusiness;
	public int playerAttackIncrement;
	public int playerArmourIncrement;
	public int playerHealthIncrement;
	public int playerRecoveryIncrement;
	public int playerBusinessIncrement;
	
	public int[] playerArmourRemapFrom;
	public int[] playerArmourRemapTo;
	
	public int[] playerHealthRemap;
	
	public int[] playerAttackRemapFrom;
	public int[] playerAttackRemapTo;
	
	public int[] playerRecoveryRemap;

	public int[] playerBusinessRemap;

	public float playerCarExplosionDamage;
	
	
	//---Helper Characters
	
	public int helperCharacterAggression;
	
	
	
	//---Text
	public string timeFormatDH;				//time between days and hours
	public string timeFormatHM;				//time between hours and minutes
	public string timeFormatM;				//just minutes
	public string timeFormatMS;				//time between minutes and seconds (seconds and milliseconds in one field)
	public string timeFormatS;				//just seconds
	
	public int languageTextEntryMaxWordLength;
	public string[] languageSortedAvailableList;
	
	
	
	//---UI
	public float uiElementGenericFadeInDuration;


	
	//--- anti bragging functions
	
	public int bragBlockerDuration;		//anti braggin' to crew members
	
	public float bragBlockerDuration_Gacha;				//zero means don't block
	public float bragBlockerDuration_Generic;
	public float bragBlockerDuration_Mission;
	public float bragBlockerDuration_Property;
	public float bragBlockerDuration_PVP;
	
	
	
	//---Cartels
	public int cartelMaxMembers;
	public bool[] cartelLeaderPermit;
	public bool[] cartelElderPermit;
	public bool[] cartelMemberPermit;
	public int cartelMaxNameLength;
	public int cartelMaxMottoLength;
	public int cartelMaxSearchLength;
	public int cartelCostToCreate;
	public int cartelMinMembersForMission;
	public int cartelCreateMinPlayerLevel;
	public int cartelCreateMaxPlayerLevel;
	public int cartelCreateMinPlayerTrophy;
	public int cartelCreateMaxPlayerTrophy;
	public int cartelCreateMinTrophyStep;
	public bool cartelLimitEntryByTrophy;
	
	//---Chat Inboxes
	public int chatCartelMessagesRefreshInterval;			//auto refresh interval for cartel inbox
	public int chatCartelMessagesRefresh_IntervalMin;
	public int chatCartelMessagesRefresh_IntervalMax;
	public int chatCartelMessagesRefresh_IntervalDelta;
	public int chatCartelMaxMessageCount;
	public int chatCartelMaxMessageCount_v2;
	public int chatGlobalMessagesRefreshInterval;			//for the broadcast inbox
	public int chatGlobalMessagesRefresh_IntervalMin;
	public int chatGlobalMessagesRefresh_IntervalMax;
	public int chatGlobalMessagesRefresh_IntervalDelta;
	public int chatGlobalMaxMessageCount;
	public int chatGlobalMaxMessageCount_v2;
	public int chatMaxMessageLength;		//in characters
	public int chatNewPostCheckInterval;
	public int chatNewPostCheck_IntervalMin;
	public int chatNewPostCheck_IntervalMax;
	public int chatNewPostCheck_IntervalDelta;
	public float chatDelayBeforeDeletion;//Seconds
	public float chatLifetimeOfVisibleCardRequests;
	public int chatLifetimeBanMinDays;
	
	public string[] chatAutoPositive;					//to allow autodespatch of pretty things
	public string[] chatAutoNegative;					//to allow autodespatch of less desirable content
	public string[] chatAutoUseParam1AsTitle;
	public string[] chatAutoHasNoTitle;
	public string[] chatAutoRequiresInboxCheck_v2;		//request messages that we need to check rewards for in the card inbox
	
	//------Insta-Ask based on grenadge count
	public bool chatCartelMissionPrompt_NowActive;		//for currently running missions
	public bool chatCartelMissionPrompt_Finished;		//if finished anad still have a boss left
	public bool chatCartelMissionPrompt_12Hour;			//ten minutes to 12 hours left
	public float chatCartelMissionPrompt_12Hour_min;	
	public float chatCartelMissionPrompt_12Hour_max;
	public bool chatCartelMissionPrompt_1Hour;			//ten minutes to 1 hour left
	public float chatCartelMissionPrompt_1Hour_min;
	public float chatCartelMissionPrompt_1Hour_max;
	
	public float chatCartelDelayBetweenHelpRequests;
	
	public int[] chatMessageColourUser;
	public int[] chatMessageColourSystem;
	public int[] chatMessageColourPlayerText;
	public int[] chatMessageColourPlayerOwnText;
	
	public bool gachaShowPurchaseConfirmation;
	
	public int healthTokensForRecovery;
	
	
	//---Inbox
	public int inboxNewPostCheckInterval;
	public int inboxNewPostCheck_IntervalMin;
	public int inboxNewPostCheck_IntervalMax;
	public int inboxNewPostCheck_IntervalDelta;
	public float inboxUnreadMessageLifetime;// unread messages expire after this
	public float inboxReadMessageLifetime;// read messages expire after this
	
	public int[] rankColours;
	public int[] abilityCardMasteryColours;

	public string jobListPromptCartelReward;
	public string jobListPromptSpecialReward;
	public int jobListLimitedCartelMissionsCount;
	public int jobListLimitedSpecialMissionsCount;
	public	string[] jobListRecommendedCartelMissionUIDs;
	public	string[] jobListRecommendedSpecialMissionUIDs;
	public	string[] jobListVIPMissionUIDs;

	public	int		 playerMaxNameLength;

    public  bool     showAdPromptHealthRestoreiOS;
    public  bool     showAdPromptHealthRestoreAndroid;
    public  bool     showAdPromptHealthRestoreOther;
    public  string   watchAdvertReward;

	public bool   enableAdAttributioniOS;
	public bool   enableAdAttributionAndroid;
	public bool   enableAdAttributionOther;

	public string fuseZone_exitLevel;

	public int analyticsLeveliOS;
	public int analyticsLevelAndroid;
	public int analyticsLevelOther;
	public string	analyticsCurrentExperiment;
	public string analyticsLevelCountryiOS;
	public string analyticsLevelCountryAndroid;
	public string analyticsLevelCountryOther;

	public long eventInhibitMask;
	
	//---------------
	//---Plot
	
	public string goldTiersA;
	
	public int[] VIPTokensPerGoldPack;
	
	public int applePurchaseChunkSize;

	public int[] timeToGold;
	public int[] cashToGold;
	public int[] tokenToGold;
	
	public int buttonMostPopular;
	public int buttonBestValue;
	
	
	//colours:
	public int[] colourBlockCommon;
	public int[] colourBorderCommon;
	
	public int[] colourBlockUncommon;
	public int[] colourBorderUncommon;
	
	public int[] colourBlockRare;
	public int[] colourBorderRare;
	
	public int[] colourBlockEpic;
	public int[] colourBorderEpic;
	
	public int[] colourBlockLegendary;
	public int[] colourBorderLegendary;

	public int nextPlotUnlockCost;

	public int minTreasureTime;
	public int maxTreasureTime;
	public int maxTreasureChests;

	public float architectSecondsToCash;

	public float architectUIPercentPerUnit;
	
	public float buildCancelRefund;
	
	
	//---Property Stuff
	public int delayBetweenSuccessiveCollects;
	
	
	public float safeExtortionThreshold;

	public int maxVisibleBuyStates;

	public int[] bottomStripRibbonOrder;

	public float delayToVisibleModeSwitch;
	
	public int costToShuffleAbilities;
	
	
	//---cards
	public string[] defaultDestructionDecks;
	public string[] filterRewardCards;
	public string[] characterStartingCards;
	
	public string[] tutorialBodyParts;
	
	//characters:
	public string[] availableCharacterTypes;		//config value used by the mission manager to populate version 106+ characters
	public string[] availableCharacterTypes_107;	//version 107 characters to switch to when the Mexico Plot unlock trigger event is fired
	public string[] availableCharacterTypes_109;	//version 109 characters to switch to when the Architect plot is unlocked
	
	public string 	defaultPlayerCard;
	public string 	defaultPlayerCard_107;
	
	public string[] defaultCharacterAssets;
	public string[] defaultCharacterAssets_107;	// version 107 character assets to switch to when the Mexico Plot unlock trigger event is fired
	public string[] defaultCharacterAssets_109;	// version 109 character assets to switch to when the Architect plot is unlocked
	
	public bool	 use107Characters;	// set to true by the trigger event when the Mexico Plot is unlocked
	public bool	 use109Characters;	// set to true by the trigger event when the Architect Plot is unlocked
	
	
	public int[] 	fallbackBodyParts;
	public string 	fallbackBodyType;
	public string[] allBodyTypes;
	public string[] baseBodyTypeMaps;
	
	//weapons:
	public string[] availableWeaponTypes;
	
	public string hydroShockDamageBonus;				//increased damage for hitting an object covered by hydro shock
	
	
	//---Game Thrive Push Notifications
	public bool 	enableGameThriveAndroid;
	public bool 	enableGameThriveiOS;
	
	//---Confirm Local Notification Settings
	public int healthFullNotifEnabled;
	public float healthFullNotifMinSeconds;
	public float healthFullNotifExtraSeconds;
	
	public int comeBackNotifEnabledSmall;
	public int comeBackNotifEnabledMedium;
	public int comeBackNotifEnabledLarge;
	public float comeBackNotifHoursSmall;
	public float comeBackNotifHoursMedium;
	public float comeBackNotifHoursLarge;
	
	public int plotReadyNotifEnabled;
	
	public int jobReadyNotifEnabled;
	
	public int cartelJobNotifEnabled;
	
	public int constRewardNoNotifLevel;
	
	public bool savePopupsEnabled;
	public bool savePopupAfterPurchase;
	public bool savePopupAfterLevelUp;
	public int[] savePopupAtLevelUps;
	public int savePopupLevelIncrement;
	public float savePopupMainMenuDelay;
	public float savePopupIntervalHours;
	
	//---Links
	public string	appUpdateURL_iOS;
	public string	appUpdateURL_Android;
	public string	appUpdateURL_Amazon;
	public string	appRateURL_iOS;
	public string	urlPrivacyPolicy;
	public string	urlTermsOfService;

	public bool		forumPage_isVisible;
	public string	forumPage_url_iOS;
	public string	forumPage_url_Android;
	
	public bool		faqPage_isVisible;
	public string	faqPage_url_iOS;
	public string	faqPage_url_Android;
	
	public bool		updatePage_isVisible;		//disables the start/update page
	public string	updatePage_url_iOS;
	public string	updatePage_url_Android;
	
	public bool		issueReport_isVisible;
	public string	issueReport_email_iOS;
	public string	issueReport_email_Android;
	
	public string	socialURL_Community;
	public string	socialURL_Facebook;
	public string	socialURL_Facebook_FBApp;
	public string	socialURL_Instagram;
	public string	socialURL_Twitch;
	public string	socialURL_Twitter;
	public string	socialURL_YouTube;

	
	//---------
	//---Raids
	
	public int raidSyncFrequency;
	
	
	//---------
	//---Tutorial
	public string tutorialMissionUID;

	public int specialMissionUnlockProgression;
	public int doMarmitePromptAtLevel;
	
	//---------
	//---Device
	
	public string[] devicesLoMemModel_iOS;				//for low level graphics/gameplay
	public string[] devicesNonResidentUI_iOS;				//for no resident memory asset loading (MapItemEx)
	public string[] devicesHiMemModel_Android;			//for low level graphics/gameplay
	public string[] devicesResidentUI_Android;			//for resident memory asset loading (MapItemEx)
	
	//---Device Settings
	
	public int deviceSettings_LowMemFSDivisor_iOS;
	
	
	//-----------
	//---UI Time
	
	public float uiSpinnerVisDelay;
	
	
	//----------
	//---GPGS
	
	
	public bool	 gameCenterAppPrompt;	//debug: make it ask for sign agin each time
	
	public float gameCenterPostScoreTimeout;
	public bool	 allowGoogleSignOut;

	public int amazonLoginStrategy;
	public float amazonToastTimeout;		//post login extra time
	public float amazonSignInTimeout;		//post login complete time

	public bool showProfileStatusDialogToConnect;
	public bool showProfileStatusDialogToDisconnect;
	
	//platform specific lists of id's for achievements and leader boards
	public string[] gameCenterAchievements;
	public string[] googlePlayAchievements;
	public string[] amazonAchievements;
	
	public string[] gameCenterLeaderboards;
	public string[] googlePlayLeaderboards;
	public string[] amazonLeaderboards;
	
	//----------------
	//---AssetManager
	public string loadPolicy_PC;
	public string loadPolicy_iOS;
	public string loadPolicy_Android;
	
	//when loading and testing normally: set to false (always check your local patch first if available)
	public bool assetManagerThrowOnNullBundle_FILE;
	//when testing a build that does not have a bundle file: set to true (will attempt WWW if neccesary)
	public bool assetManagerfallbackToWWWLoader;



	//--- PVP stuffs
	public	int pvpMinHoursDismiss;
	public	string[] pvpMissionUIDs;
	public	int pvpAttackStageIndex;
	public	int pvpTestDefendStageIndex;
	public	float pvpUpgradeCancelRefund;
	public	string[] pvpShieldCosts;
	public	int[] pvpShieldDays;
	public  int pvpUnlockAtLevel;
	public  int pvpShowAtLevel;
	public  int pvpMexicoPlotID;
	public	int[] pvpDefaultDefenderIDs;
	public string[] pvpLevelToBaseAssetSuffix;
	public bool pvpEnabled;
	public int pvpHeartbeatFrequency;
	public bool pvpUseDefenderOrder;

	//if a client is not supposed to run a mission use this to not crash the game
	public string[] excludeClientMissionVersions;


	//--- validations
	public	bool	bootVerifyReceipts;
	public 	bool	processConnectivity;
	public 	float	retryConnectivityDelay;
	
	public 	bool	checkTimeSync;
	public 	float 	maxTimeDrift;

	public int playerLevelToSilenceG;
	public int minCrewDeathNagInterval;
	public int minSwatDeathNagInterval;
	public int minBossDeathNagInterval;
	public int minArmourDeathNagInterval;
	public int minGachaDeathNagInterval;
	public int minNewClothesNagInterval;
	public int minAffordableWeaponNagInterval;

	public	string rewardForRedeem;
	public	string rewardForInvite;
	public	int inviteRewardAtLevel;
	public	int inviteRedeemByLevel;
	public	int inviteCodeLength;
	public	float inviteMediaWaitTimeout;
	public	int inviteEnabledSocialPlatformsMask;
	public	string inviteAppLink_iOS;
	public	string inviteAppLink_Android;
	public	string inviteAppLink_Amazon;
	public	string inviteFBPostImage;

	public bool enableDebugAdColonyAwards;	
	public bool enableVideoAd;
	public bool enableVideoAd_512;
	public bool dumpResourcesVideoAd_1Gb;
	public bool dumpResourcesVideoAd_512;
	public bool enableAdsOnWiFiOnly;


	//--- the armoured car
	public	string[] armouredCarMissionUIDs;
	public	int armouredCarMinWaitTime;
	public	int armouredCarMaxWaitTime;
	public	int armouredCarMinAppearTime;
	public	int armouredCarMaxAppearTime;

	public string[] mapModelPrefabs_v105;
	public string[] mapModelPrefabs_v108;

	public	string specialPurchaseFGmaterial;
	public	string specialPurchaseBGmaterial;

	public	float canExtortThresHold;

	public	int playerVIPTokensForPlatinumMissions;

	public	string[] pvpVIPFreeConsumables;

	public	string[] loadingScreens;

	public string beatTheBankMaterial1;
	public string beatTheBankMaterial2;
	public int beatTheBankNagInterval;

	public string[] cardCollectionFilterOut;

	public string[] hudWeaponRemap;

	public float baseShieldHealth;

	public float percentageShieldHealth;

	public int inactivityTimeOutSeconds;

	public string offerContentURL;

	//verification toggle for leaderboards
	public int leaderboardsValidHours_BestCriminals;
	public int leaderboardsValidHours_CartelKings;
	public int leaderboardsValidHours_CrimeLeague;
	public int leaderboardsValidHours_TopCartels;
	public int leaderboardsValidHours_HighestRank;
	public bool leaderboardsActive_BestCriminals;
	public bool leaderboardsActive_CartelKings;
	public bool leaderboardsActive_CrimeLeague;
	public bool leaderboardsActive_TopCartels;
	public bool leaderboardsActive_HighestRank;

	//hall of fame
	public bool leaderboardsActive_HallOfFame;
	public	string[] leaderboardsHOF_Content;
	public int leaderboardsNotifyVersion_HallOfFame;

	public string[] activeOffers;
	public string[] offerContent;
	public bool enableOffers;

	public int offerAnimationCountDownSeconds;

	public bool sdkEnableFuse;
	public bool sdkEnableTinyLoot;

	public bool debugTestDailyLogin;
	public bool showPrintFactory_iOS;
	public bool showPrintFactory_Android;


	public float dailyLoginMinHours;
	public float dailyLoginMinProgression;
	public float dailyLoginSwipeIncrement;
	public float dailyLoginSwipeDecrement;
	public float dailyLoginSwipeDistanceInches;

	public bool abilityWeaponScalingEnabled;
	public float[] abilityWeaponScalingRemap;

	public string[] customizeCharacterAllowedParts;	// only parts in this list will show up in the customize screen and can be changed

	public bool canadaEnabled;
	public int  canadaWaitCycle;
	public string[] canadaPremiumMissionUIDs;
	public string[] canadaNonPremiumMissionUIDs;

	public int  canadaPremiumBuildings;
	public int  canadaUnlockAtLevel;
	public int  canadaShowAtLevel;

	public bool constantRewardsActive;
	public string[] constantRewardsVisibilityCriteria;

	public float autoplayInaccuracy;
	public float autoplayInitialTargetDelay;
	public float autoplayDuckProjectileDistance;
	public float autoplayDuckThreshold;
	public float autoplayPinTime;
	public float autoplayPostPinnedFirebackTime;
}
