/*
 * Keeps the client's cached copy of the player's profile and drives the startup sequence against
 * the game server. WaitForInit runs as a coroutine: it clears local state, asks for server status
 * and data-file hashes, runs the two registered loader lists while draining requested data files,
 * hands login to the LoginHandler and finally asks for the profile. Between steps it waits on the
 * bootFlowResponse flag that HandleServerBoot sets, and Update turns the logInStatus it leaves
 * into Ended or Failed. After login, the Request methods queue named messages on
 * ServerDataManager, and HandleMessages applies each returned or pushed line to the cached cards,
 * posts, plots, chests, cartel, chat, PvP and timing data. Commodity totals and plot buffs are
 * derived through CommodityManager and BuffManager as cards and plots arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public partial class ProfileManager : MonoSingletonAuto<ProfileManager> 
{
	/// <summary>
	/// Loaders run in list order by LoadGameSpecificBootFiles; WaitForInit then drains the data
	/// files they requested before anything in the second list runs.
	/// </summary>
	List<System.Action> bootFileDelegates1 = new List<System.Action>();	
	/// <summary>
	/// Loaders for LoadGameSpecificBootFiles2, which WaitForInit calls only after the drain loop
	/// for the first list has ended.
	/// </summary>
	List<System.Action> bootFileDelegates2 = new List<System.Action>();		
	
	/// <summary>
	/// Login progress shared by WaitForInit, the login handlers and Update: WaitForInit sets
	/// InProgress and then Complete, a failing step sets ReportFailed, and Update moves Stopped to
	/// InProgress, Complete to Ended (after issuing the VIP token) and ReportFailed to Failed.
	/// SafeToRequest treats only Ended as logged in.
	/// </summary>
	public enum LogInStatus
	{
		Stopped,
		InProgress,	
		Complete,
		Ended,
		Failed,
		ForceUpdate,
		UserCancel,
		ReportFailed,
		NotStarted,
	}	

	/// <summary>
	/// Builds empty ID holders, collections and the commodity and buff managers, so queries made
	/// before the first login see empty data rather than null; ClearCards replaces most of these
	/// again at the start of each WaitForInit.
	/// </summary>
	public ProfileManager()
	{
		profileID = new MetaID(string.Empty);
		analID = new MetaID(string.Empty);		
		sessionID = new MetaID(string.Empty);
		profileSecret = new MetaID(string.Empty);
		ClientVersion = "G_WW_1801";
		profile = new Profile();
		cards = new List<MetaCard>();
		oldCards = new List<MetaCard>();
		newCards = new List<MetaCard>();
		deletedCards = new List<MetaCard>();
		modifiedCards = new List<MetaCard>();
		deltaCards = new List<MetaCard>();
		messages = new List<MetaMessage>();
		cartelOverviews = new List<MetaCartel>();
		commodity = new CommodityManager();
		buff = new BuffManager();
	}
	
	/// <summary>
	/// ClearCards calls this after creating and initialising ServerDataManager, so every boot
	/// targets the same production server.
	/// </summary>
	void SetServer()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.SetServer(ServerDataManager.MetaServers.GAEExternalProduction);
	}

	/// <summary>
	/// Registering here means the login handler and both loader lists exist before this object's
	/// Start runs.
	/// </summary>
	void Awake()
	{
		SetLoginHandler();
		RegisterGameBootFiles();
	}
	
	/// <summary>
	/// The placeholder character card is created first, so the DEPRECATED crew accessors return a
	/// non-null card; Stopped is turned into InProgress by the next Update.
	/// </summary>
	public void Start()
	{
		DEPRECATEDCreateStartingCharCard();
		logInStatus = LogInStatus.Stopped;
	}

	/// <summary>
	/// Per-frame step of the login state machine; most states are left unchanged here and are
	/// advanced by WaitForInit or the login handlers instead.
	/// </summary>
	public void Update()
	{
		switch (logInStatus) {
		case LogInStatus.Stopped:
			logInStatus = LogInStatus.InProgress;
			break;
		case LogInStatus.InProgress:
			break;
		case LogInStatus.Complete:
			// Runs on a single frame after WaitForInit marks the login Complete, because the state
			// is moved to Ended straight after.
			MonoSingletonAuto<MetaVIPManager>.Instance.SetVIPToken();
			logInStatus = LogInStatus.Ended;
			break;
		case LogInStatus.Ended:
			break;
		case LogInStatus.ForceUpdate:
			break;
		case LogInStatus.ReportFailed:				// if we use the bootflowresponse return we cannot though the network error
      			logInStatus = LogInStatus.Failed;
			break;
		case LogInStatus.Failed:
			break;
		}
	}			

	/// <summary>
	/// Returns how many of a card the player holds, chosen by card kind. Commodity cards give the
	/// CommodityManager total. Cards whose definition is exactly AccessCardDefinition sum the
	/// values of every matching card, since the GetType check excludes subclasses. Any other kind
	/// counts matching cards, so two copies of an item give 2. An unknown friendly ID throws
	/// ArgumentNullException.
	/// </summary>
	public int GetQuantityHeld(string friendlyID)
	{
		CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(friendlyID);
		
		if (def == null) throw new System.ArgumentNullException();

		// The commodity test comes first, so an ID known to CommodityManager is read from there
		// whatever its definition type.
		if (commodity.ValidExtID(def.externalID))
			return commodity.Get(def.externalID);
		
		if (def.GetType() == typeof(AccessCardDefinition))
		{
			int total = 0;

			foreach (MetaCard card in cards)
				if (card.ExternalID == def.externalID)
					total += card.GetValue();
			
			return total;
		}

		return CountCards(def.externalID);
	}

	/// <summary>
	/// Returns the quantity a friendly ID asks for, not what is held. A commodity ID must carry one
	/// ':' suffix, so X:25 yields 25. A missing or extra ':' part throws ArgumentNullException, and
	/// a non-numeric suffix makes int.Parse throw. Every non-commodity ID counts as 1.
	/// </summary>
	public int GetQuantity(string friendlyID)
	{
		CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(friendlyID);
		
		if (def == null) throw new System.ArgumentNullException();
		
		if (commodity.ValidExtID(def.externalID))
		{
			string[] bits = friendlyID.Split(':');			// GetQuantity requested with CommodityCardID:Quantity
			
			if (bits.Length != 2) throw new System.ArgumentNullException();
			
			int quantity = int.Parse(bits[1]);

			return quantity;
		}
		return 1;		// default
	}

	// NON-FULFILLED CRITERIA RETURNED, WITH QUANTITIES ADJUSTED FOR CURRENTLY HELD ITEMS
	public List<string> CheckCriteria(string[] criterias)
	{
		// Each criterion is a friendly ID, optionally followed by ':' and a number. The result
		// keeps input order and holds only the unmet criteria: commodities are rewritten with the
		// shortfall, other kinds are returned unchanged. An empty array returns an empty list, and
		// any ID without a definition throws ArgumentNullException.
		List<string> unfulfilled = new List<string>();
		
		foreach( string criterion in criterias)
		{
			CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(criterion);
			
			if (def == null) throw new System.ArgumentNullException();

			// Commodity criteria must have exactly one ':' part, and the request is compared with
			// the CommodityManager total.
			if (commodity.ValidExtID(def.externalID))		// Mostly commoditites
			{
				string[] bits = criterion.Split(':');		// GetQuantity requested with CommodityCardID:Quantity
				
				if (bits.Length != 2) throw new System.ArgumentNullException();
				
				int requestQuantity = int.Parse(bits[1]);
				// 18012 is the commodity ID that VIPToken() reads. A request for exactly 5 of it
				// is judged by VIP rules, not by balance. It is unmet when the player's tokens are
				// under the platinum-mission constant, when no cartel data is cached, or when
				// neither the cartel's MaxVIPToken nor the player's count reaches 5. It is then
				// reported with 5, whatever is held.
				if (def.externalID == 18012 && requestQuantity == 5)		// Hard Coded VIP exceptions
				{
					if (VIPToken() < MetaConstsManager.metaConsts.playerVIPTokensForPlatinumMissions || CartelData == null || Math.Max(CartelData.MaxVIPToken, VIPToken()) < requestQuantity)
					{
						int balance = 5;
						unfulfilled.Add(string.Format("{0}:{1}", bits[0], balance ));		// Return friendly with quantity adjusted
					}
				}
				else
				{
					// Plain shortfall: asking for 100 while holding 60 adds the ID with 40, and
					// holding 100 or more adds nothing.
					int balance = requestQuantity - commodity.Get(def.externalID);
					if ( balance > 0)
						unfulfilled.Add(string.Format("{0}:{1}", bits[0], balance ));		// Return friendly with quantity adjusted
				}
			}
			else if (IsAbilityCard(def))					// Ability Cards
			{
				// BASE NUMBER DEPENDENT ON REQUESTED LEVEL
				int numRequired = 0;
				// The suffix is optional here. With none, or a non-numeric one, TryParse leaves
				// numRequired at 0 and the definition's level alone sets the requirement.
				string[] bits = criterion.Split(':');			// GetQuantity requested with CommodityCardID:Quantity
				if (bits.Length == 2)
				{
					int.TryParse(bits[1], out numRequired);
				}
				AbilityCardDefinition abilityDef = def as AbilityCardDefinition;
				if (abilityDef != null)
				{
					// Example: a suffix of 2 on a definition of level 1 gives numRequired 3.
					numRequired += abilityDef.level;
				}

				// ONLY INCREASE CAP BASED ON CARD HELD, NOT VALUE, SINCE CAN ONLY HOLD 1 OF THE BASE CARD
				int numCards = 0;
				// Ability IDs are grouped in blocks of five, so the base is the ID rounded down to
				// a multiple of 5, and whichever level of that ability the player holds is found.
				int baseAbilityCard = BaseAbilityCard(def);
				MetaCard abilityCard = FindBaseAbilityCard(baseAbilityCard);
				if (abilityCard != null)
				{
					numCards = abilityCard.GetValue();
					AbilityCardDefinition abilityContained = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID(abilityCard.ExternalID) as AbilityCardDefinition;
					if (abilityContained != null)
					{
						// Held strength is the held card's value plus its own definition level.
						// Value 1 and level 1 make 2, which fails the requirement of 3 from the
						// example above. Holding no card of the group leaves it at 0.
						numCards += abilityContained.level;
					}
				}

				if (numCards < numRequired)
				{
					unfulfilled.Add(criterion);
				}
			}
			else											// Item Cards
			{
				// This is the int overload, so holding any card with this external ID meets the
				// criterion, whatever its value.
				if (FindCard(def.externalID) == null)
				{
					unfulfilled.Add(criterion);
				}
			}

		}
		
		return unfulfilled;
	}

	/// <summary>
	/// Resolves the player's current weapon type through MetaWeaponManager and returns that
	/// manager's craft weapon database ID for it.
	/// </summary>
	public int PlayerWeaponID()
	{
		string metaType = MonoSingletonAuto<MetaWeaponManager>.Instance.PlayerMetaWeaponType();
		return MonoSingletonAuto<MetaWeaponManager>.Instance.CraftWeaponDBidFromType(metaType);
	}


	/// <summary>
	/// Clearing first means repeated calls rebuild the lists instead of doubling each loader. Each
	/// entry binds to the singleton instance fetched at the moment it is added, and entries run in
	/// the order added.
	/// </summary>
	public void RegisterGameBootFiles()
	{
		bootFileDelegates1.Clear ();
		bootFileDelegates2.Clear ();
		
		// 1st set loaded this frame
		bootFileDelegates1.Add(MonoSingletonAuto<LanguageManager>.Instance.LoadData1);			
		bootFileDelegates1.Add(MetaMissionsGlobalManager.LoadData);						// GENERATE MISSIONS FROM MASTER CSV
		bootFileDelegates1.Add(MonoSingletonAuto<CardDefinitionManager>.Instance.LoadData);		// GENERATE CARD DEFINS
		bootFileDelegates1.Add(MonoSingletonAuto<MetaVIPManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<ItemManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<MetaAbilityManager>.Instance.LoadData);
		bootFileDelegates1.Add(MetaConstsManager.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<ObjectiveManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<MetaWeaponManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<CharacterManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<MetaPurchaseManager>.Instance.LoadData);
		bootFileDelegates1.Add(MonoSingletonAuto<ActionStageManager>.Instance.LoadData1);
		bootFileDelegates1.Add(MonoSingletonAuto<DailyLoginManager>.Instance.LoadData);
		
		// 2nd set loaded next frame, after above have completed
		bootFileDelegates2.Add(MonoSingletonAuto<LanguageManager>.Instance.LoadData2);
		bootFileDelegates2.Add(MonoSingletonAuto<TutorialEventManager>.Instance.LoadData);
		bootFileDelegates2.Add(WeaponDatabase.LoadData);
		bootFileDelegates2.Add(MapPlotData.LoadData);
		bootFileDelegates2.Add(MapPlotBuildings.LoadData);
		bootFileDelegates2.Add(PlayerPromotionData.LoadData);
		bootFileDelegates2.Add(PlayerMoneyMilestoneData.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<EnemyManager>.Instance.LoadData);
		bootFileDelegates2.Add(MetaGachaManager.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<ActionStageManager>.Instance.LoadData2);
		bootFileDelegates2.Add(MonoSingletonAuto<PVPManager>.Instance.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<CardEventManager>.Instance.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<OfferContentManager>.Instance.LoadData2);
		bootFileDelegates2.Add(MonoSingletonAuto<LeaderboardUIManager>.Instance.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<ConstantRewardManager>.Instance.LoadData);
		bootFileDelegates2.Add(MonoSingletonAuto<OfferManager>.Instance.LoadData);
	}

	/// <summary>
	/// Total of both loader lists; it counts loader delegates, not data files.
	/// </summary>
	public int BootFileCount()
	{
		return bootFileDelegates1.Count + bootFileDelegates2.Count;
	}

	/// <summary>
	/// Runs the whole first set synchronously in one call; an exception from one loader stops the
	/// loaders after it.
	/// </summary>
	public void LoadGameSpecificBootFiles()
	{
		foreach (System.Action del in bootFileDelegates1)
		{
			del();
		}
	}

	/// <summary>
	/// WaitForInit calls this only after the first set's data-file drain loop has finished.
	/// </summary>
	public void LoadGameSpecificBootFiles2()
	{
		foreach (System.Action del in bootFileDelegates2)
		{
			del();
		}
	}

	// SERVER DATA DOWNLOAD AND MANIPULATION
	//	====================================	

	public LogInStatus logInStatus;
	/// <summary>
	/// Saved by ServerDataManager.SaveUID when a profile is created and read back by LoadUID in the
	/// login handlers. FillCardMessageRequest falls back to it when there is no session.
	/// </summary>
	MetaID profileID;
	/// <summary>
	/// Set from the second string of a LogIn reply or the fourth of a CreateProfile reply;
	/// ClearCards leaves it as it is.
	/// </summary>
	MetaID analID;
	
	/// <summary>
	/// Set from the first string of a LogIn reply or the second of a CreateProfile reply. While it
	/// is empty, ResponseOpen skips the nonce check and FillCardMessageRequest sends profileID or
	/// NewUser instead.
	/// </summary>
	MetaID sessionID;
	/// <summary>
	/// Sent as the only MetaID in LogIn messages, and stored with profileID through SaveUID after a
	/// profile is created.
	/// </summary>
	MetaID profileSecret;
	/// <summary>
	/// A random number from 0 to 10000 as a string. ClearCards draws a new one each time, and
	/// FillCardMessageRequest attaches it to outgoing requests.
	/// </summary>
	string sessionRandom;
	string ClientVersion;
	/// <summary>
	/// UTC send time of the last Connect or Time request; the ResponseTime case measures the round
	/// trip from it.
	/// </summary>
	DateTime requestTimeStart;
	Profile profile;
	/// <summary>
	/// The local card list. AddCard and RemoveCard keep CommodityManager totals and the change
	/// lists in step with it; because the field is public, edits made directly on it skip that
	/// bookkeeping.
	/// </summary>
	public List<MetaCard> cards;
	List<MetaCard> oldCards;		// Cards before last change
	List<MetaCard> newCards;		// Cards added since last change
	List<MetaCard> deletedCards;	// Cards removed since last change
	List<MetaCard> modifiedCards;	// Cards added or with different value since last change
	List<MetaCard> deltaCards;		// Cards modified, with value the difference since last change (adjustment)
	List<MetaMessage> messages;
	List<MetaCartel> cartelOverviews;
	/// <summary>
	/// Set to -1 by ClearCards and replaced by the count in a PostBoxNumQ reply.
	/// </summary>
	int numPostBox;
	MetaCartel cartelData;
	List<MetaCartelMember> cartelMembers;
	MetaCartelMember cartelMember;
	List<MetaChatMessage> chatMessages;	
	
	public MetaChatCache globalChat;
	public MetaChatCache cartelChat;
	
	public List<MetaNewMission> missions;
	List<MetaStage> stages;
	MetaStage lastStageStats;
	MetaProceedPlayStage proceedPlayStage;

	string boxContent;
	List<MetaBoxStatus> boxStatuses;
	int totalDamage;
	List<MetaStageResults> stageResults;
	
	List<MetaPlot> plots;
	List<MetaChest> chests;
	List<MetaID> randomAbilities;
	MetaConnectData serverConnectData;
	List<MetaExperiment> experiments;
	/// <summary>
	/// Set to -1 (ProfilePermutationEnum.Unknown) by ClearCards and to 0 by the login handlers
	/// before they log in; QueryGameCentre replies replace it with the server's value.
	/// </summary>
	int profilePermutation;
	string[] analyticData;
	string[] clientData;
	
	MetaID chatRoomID;
	
	MetaProfilePeek profilePeek;
	
	MetaID requestCardsMsgID;

	List<string> rawRewards;

	List<MetaPvPBase> pvpBases;
	MetaPvPData pvpData;
	List<MetaPvPBattleLog> pvpBattleLog;
	MetaPersonalLB lbPersonal;
	MetaPersonalLeague leaguePersonal;
	MetaCartelLB lbCartel;
	MetaCartelLeague leagueCartel;
	MetaPersonalLB lbRank;
	
	CommodityManager commodity;
	BuffManager buff;

	/// <summary>
	/// Recorded together on each ResponseTime: serverTime is the server clock adjusted by half the
	/// round trip, and localTime is the local UTC moment it was taken. GetServerTime adds the time
	/// elapsed since then.
	/// </summary>
	DateTime serverTime;
	DateTime localTime;

	/// <summary>
	/// Analytics counters, zeroed before the profile request in WaitForInit. analMissionCash grows
	/// by the cash change across successful CloseResults and EndStage calls, and analTotalCash by
	/// every cash rise that AddCard sees.
	/// </summary>
	public int analMissionCash;
	public int analTotalCash;
	/// <summary>
	/// Handshake flag for WaitForInit: HandleServerBoot sets it on success, and each wait loop
	/// clears it afterwards so a stale true cannot end the next wait.
	/// </summary>
	public bool bootFlowResponse;

	LoginHandler loginHandler;
	/// <summary>
	/// Optional UI for login dialogs; while it is null, LoginHandler falls back to NativeDialog.
	/// </summary>
	ILoginDialogHandler dialogHandler;

	public Profile GetProfile() { return profile; }
	public List<MetaCard> OldCards { get { return oldCards; } internal set { oldCards = value; } }
	public List<MetaCard> NewCards { get { return newCards; } internal set { newCards = value; } }
	public List<MetaCard> DeletedCards { get { return deletedCards; } internal set { deletedCards = value; } }
	public List<MetaCard> ModifiedCards { get { return modifiedCards; } internal set { modifiedCards = value; } }
	public int NumPostBox { get { return numPostBox; } internal set { numPostBox = value; } }
	public MetaCartel CartelData { get { return cartelData; } internal set { cartelData = value; } }		// phasing out for server push updates - could remove this if BaseTab could request cached data
	public List<MetaCartelMember> CartelMembers { get { return cartelMembers; } internal set { cartelMembers = value; } }
	public MetaCartelMember CartelMember { get { return cartelMember; } internal set { cartelMember = value; } }
	public List<MetaChatMessage> ChatMessages { get { return chatMessages; } internal set { chatMessages = value; } }
	public List<MetaNewMission> Missions { get { return missions; } internal set { missions = value; } }
	public List<MetaStage> Stages { get { return stages; } internal set { stages = value; } }			// DEPRECATED: USE MetaMissionsGlobalManager.GetMissionStages INSTEAD
	public MetaStage LastStageStats { get { return lastStageStats; } internal set { lastStageStats = value; } }		// USE PlayStage and stages data if you need - only here debriefing stats
	public MetaProceedPlayStage ProceedPlayStage { get { return proceedPlayStage; } internal set { proceedPlayStage = value; } }
	public string BoxContent { get { return boxContent; } internal set { boxContent = value; } }
	public List<MetaBoxStatus> BoxStatuses { get { return boxStatuses; } internal set { boxStatuses = value; } }
	public int TotalDamage { get { return totalDamage; } internal set { totalDamage = value; } }
	public List<MetaStageResults> StageResults { get { return stageResults; } internal set { stageResults = value; } }
	public List<MetaPlot> Plots { get { return plots; } internal set { plots = value; } }
	public List<MetaChest> Chests { get { return chests; } internal set { chests = value; } }
	public List<MetaID> RandomAbilities { get { return randomAbilities; } internal set { randomAbilities = value; } }
	public MetaConnectData ServerConnectData { get { return serverConnectData; } internal set { serverConnectData = value; } }
	public List<MetaExperiment> Experiments { get { return experiments; } internal set { experiments = value; } }
	public int ProfilePermutation { get { return profilePermutation; } internal set { profilePermutation = value; } }
	public string[] AnalyticData { get { return analyticData; } internal set { analyticData = value; } }
	public string[] ClientData { get { return clientData; } internal set { clientData = value; } }
	public MetaID ChatRoomID { get { return chatRoomID; } internal set { chatRoomID = value; } }
	public MetaProfilePeek ProfilePeek { get { return profilePeek; } internal set { profilePeek = value; } }
	public MetaID RequestCardsMsgID { get { return requestCardsMsgID; } internal set { requestCardsMsgID = value; } }
	public List<string> RawRewards { get { return rawRewards; } internal set { rawRewards = value; } }
	public List<MetaPvPBase> PvpBases { get { return pvpBases; } internal set { pvpBases = value; } }
	public MetaPvPData PvpData { get { return pvpData; } internal set { pvpData = value; } }
	public List<MetaPvPBattleLog> PvpBattleLog { get { return pvpBattleLog; } internal set { pvpBattleLog = value; } }
	public MetaPersonalLB LBPersonal { get { return lbPersonal; } internal set { lbPersonal = value; } }
	public MetaPersonalLeague LeaguePersonal { get { return leaguePersonal; } internal set { leaguePersonal = value; } }
	public MetaCartelLB LBCartel { get { return lbCartel; } internal set { lbCartel = value; } }
	public MetaCartelLeague LeagueCartel { get { return leagueCartel; } internal set { leagueCartel = value; } }
	public MetaPersonalLB LBRank { get { return lbRank; } internal set { lbRank = value; } }	
	

	/// <summary>
	/// Returns the profile to a logged-out state at the start of every WaitForInit. Identities,
	/// cards and change lists, commodity and buff data, posts, cartel, chat, mission, plot, PvP and
	/// leaderboard caches are emptied or nulled, and a new sessionRandom is drawn. It ends by
	/// creating and initialising ServerDataManager and selecting the server, so WaitForInit's first
	/// request goes through a freshly initialised manager.
	/// </summary>
	public void ClearCards()
	{
		profileID = new MetaID(string.Empty);
		sessionID = new MetaID(string.Empty);
		profileSecret = new MetaID(string.Empty);
		profile = new Profile();
		cards = new List<MetaCard>();
		oldCards = new List<MetaCard>();
		newCards = new List<MetaCard>();
		deletedCards = new List<MetaCard>();
		modifiedCards = new List<MetaCard>();
		deltaCards = new List<MetaCard>();

		// both the whole commodity manager and the buff manager maintain derived data by observing the raw data
		// at present, these are only updated from the raw card data, so the whole "struct" needs to be replaced 
		// rather than modified in place (because we run into circular dependancies if the caller can't tell that 
		// the whole thing has been recreated and therefore doesn't need to be "cleaned"
		commodity.Reset();
		buff.Reset();
		
		messages = new List<MetaMessage>();
		cartelOverviews = new List<MetaCartel>();
		cartelMembers = null;
		cartelMember = null;
		chatMessages = null;
		cartelChat = new MetaChatCache(false);
		globalChat = new MetaChatCache(false);
		// -1 rather than 0, so a server-reported empty post box reads differently from no count
		// received yet.
		NumPostBox = -1;
		CartelData = null;
		Missions = null;
		stages = null;
		lastStageStats = null;
		stageResults = null;
		proceedPlayStage = null;
		plots = new List<MetaPlot>();
		chests = new List<MetaChest>();
		analyticData = null;
		clientData = null;
		chatRoomID = null;
		
		profilePeek = null;
		
		requestCardsMsgID = null;
		
		boxContent = null;
		boxStatuses = null;
		totalDamage = 0;
		
		randomAbilities = null;
		experiments = null;
		// -1 casts to ProfilePermutationEnum.Unknown, so IsProfileSecured and
		// DoesProfilePermutationInferSocialAccount both return false until the server answers.
		profilePermutation = -1;
		rawRewards =new List<string>();
		pvpBases = new List<MetaPvPBase>();
		pvpData = null;
		pvpBattleLog = new List<MetaPvPBattleLog>();
		lbPersonal = null;
		leaguePersonal = null;
		lbCartel = null;
		leagueCartel = null;
		lbRank = null;

		// UnityEngine.Random.value lies in 0 to 1 inclusive, so this gives 0 to 10000; for
		// example, 0.12345 gives 1234.
		sessionRandom = ((int)(UnityEngine.Random.value * 10000.0f)).ToString();
		MonoSingletonAuto<ServerDataManager>.Create();
		MonoSingletonAuto<ServerDataManager>.Instance.Initialise();
		
		SetServer();
	}
	
	/// <summary>
	/// Completion callback for the ServerDataManager requests in WaitForInit. It ignores its error
	/// argument and reads the manager's error type instead. No error releases the waiting step.
	/// NetworkError leaves both flags alone, so the step keeps waiting. Any other error sets
	/// ReportFailed, which ends WaitForInit at its next check.
	/// </summary>
	public void HandleServerBoot(bool error)
	{
		ServerDataManager.ServerErrorType errType = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType();
		switch (errType)
		{
		case ServerDataManager.ServerErrorType.None:
			bootFlowResponse = true;
			break;
		case ServerDataManager.ServerErrorType.NetworkError:
			// retry behaviour should be in the server data manager				
			break;
		default:
			logInStatus = LogInStatus.ReportFailed;
			break;
		}
	}
	
	/// <summary>
	/// Overload used as the LoginDelegate for LoginAsync: only Success releases the wait, while
	/// Cancel and Error both become ReportFailed.
	/// </summary>
	public void HandleServerBoot(LoginHandler.LoginResult result)
	{
		switch (result)
		{
		case LoginHandler.LoginResult.Success:
			bootFlowResponse = true;
			break;
		default:
			logInStatus = LogInStatus.ReportFailed;
			break;
		}
	}
	
	/// <summary>
	/// Boot coroutine, meant to be run with StartCoroutine. Each step issues one request with
	/// HandleServerBoot as callback, then yields one frame at a time until bootFlowResponse is true
	/// or logInStatus is ReportFailed. On ReportFailed the coroutine stops without setting
	/// Complete. On success it leaves Complete, which Update turns into Ended.
	/// </summary>
	public IEnumerator WaitForInit()
	{
		ClearCards ();
		logInStatus = LogInStatus.InProgress;
		bootFlowResponse = false;

		// STEP 0: REQUEST SERVER STATUS!
		RequestServerStatus(HandleServerBoot);
		while (bootFlowResponse == false)
		{
			if (logInStatus == LogInStatus.ReportFailed)
				yield break;
			yield return 0;
		}
		// Clearing after each wait matters because the flag is shared; without it the next step's
		// loop would exit at once.
		bootFlowResponse = false;
		
		// STEP 1: GET LATEST DATA FILE
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFileHashes(HandleServerBoot);
		while (bootFlowResponse == false)
		{
			if (logInStatus == LogInStatus.ReportFailed)
				yield break;
			yield return 0;
		}
		bootFlowResponse = false;

		// STEP 2: LOAD ALL CLIENT DEFINES, GOBJECTS AND RESOURCES
		LoadGameSpecificBootFiles();
		while (MonoSingletonAuto<ServerDataManager>.Instance.DrainRequestedDataFiles(HandleServerBoot))
		{
			while (bootFlowResponse == false)
			{
				if (logInStatus == LogInStatus.ReportFailed)
					yield break;
				yield return 0;
			}
			bootFlowResponse = false;
		}
		bootFlowResponse = false;
		// The second loaders start only after the drain loop above ends, and the data files they
		// request are drained the same way.
		LoadGameSpecificBootFiles2();
		while (MonoSingletonAuto<ServerDataManager>.Instance.DrainRequestedDataFiles(HandleServerBoot))
		{
			while (bootFlowResponse == false)
			{
				if (logInStatus == LogInStatus.ReportFailed)
					yield break;
				yield return 0;
			}
			bootFlowResponse = false;
		}
		bootFlowResponse = false;

		// STEP 4: REQUEST LOGIN
		LoginAsync(HandleServerBoot);

		// The login handler reports through HandleServerBoot(LoginResult). The handlers also set
		// ReportFailed themselves on server errors, and this loop catches that.
		while (bootFlowResponse == false)
		{
			if (logInStatus == LogInStatus.ReportFailed)
				yield break;
			yield return 0;
		}
		bootFlowResponse = false;

		// STEP 5: GET PROFILE (containing cards)
		analTotalCash = analMissionCash = 0;
		RequestProfile(HandleServerBoot);
		while (bootFlowResponse == false)
		{
			if (logInStatus == LogInStatus.ReportFailed)
			{
				yield break;
			}
			yield return 0;
		}
		
		// ALL DONE
		logInStatus = LogInStatus.Complete;
		yield break;
	}

	/// <summary>
	/// Stamps an outgoing request with the best identity available: the session ID after login,
	/// else the saved profile ID, else the literal NewUser, together with this boot's
	/// sessionRandom.
	/// </summary>
	public void FillCardMessageRequest(CardMessageRequest cardMessageRequest)
	{
		if (sessionID.Valid())
		{
			cardMessageRequest.sessionID = (string)sessionID;
		}
		else if (profileID.Valid())
		{
			cardMessageRequest.sessionID = (string)profileID;
		}
		else
		{
			cardMessageRequest.sessionID = "NewUser";
		}
		cardMessageRequest.sessionRandom = sessionRandom;
	}
	
	// SERVER RESPONSES
	//	================

	public void HandleMessages(JsonData dataLine)
	{
		// Applies one server line, dispatching on its integer CID field. Most cases read the
		// DataObject string with LitJson; the cartel, time and open cases read their response
		// types from the whole line. Card, post, plot and chest cases merge into existing caches
		// through the helpers below, and the other cases replace their field outright. A CID not
		// listed has no effect.
		CardMessageResponseID responseMessage;
		responseMessage = (CardMessageResponseID)(int)dataLine["CID"];
		switch(responseMessage)
		{
		case CardMessageResponseID.Response:
		case CardMessageResponseID.ResponseCardRequest:					// nothing sent back
		case CardMessageResponseID.ResponseActionStageRequest:			// nothing sent back
		case CardMessageResponseID.ResponseActionStageUpgrade:			// nothing sent back
			break;
		case CardMessageResponseID.ResponseBattleLog:
			// The battle log, shield data, raw rewards and bases are each replaced wholesale by
			// the deserialized value.
			pvpBattleLog = JsonMapper.ToObject<List<MetaPvPBattleLog>>((string)dataLine["DataObject"]);
			break;
		case CardMessageResponseID.ResponsePvPShield:
			pvpData = JsonMapper.ToObject<MetaPvPData>((string)dataLine["DataObject"]);
			break;
		case CardMessageResponseID.ResponseRawRewards:
			rawRewards = JsonMapper.ToObject<List<string>>((string)dataLine["DataObject"]);
			break;
		case CardMessageResponseID.ResponseBases:
			pvpBases = JsonMapper.ToObject<List<MetaPvPBase>>((string)dataLine["DataObject"]);
			break;
		case CardMessageResponseID.ResponseCard:
			MetaCard card = JsonMapper.ToObject<MetaCard>((string)dataLine["DataObject"]);
			// AddCard merges by InternalID and records the card as new or modified for DeltaCards.
			AddCard(card);
			break;
		case CardMessageResponseID.ResponseCards:
			List<MetaCard> cards1 = JsonMapper.ToObject<List<MetaCard>>((string)dataLine["DataObject"]);
			foreach (MetaCard card1 in cards1)
			{
				AddCard(card1);
			}
			break;
		case CardMessageResponseID.ResponseMessages:
			string message = (string)dataLine["DataObject"];
			// Each post goes through AddMessage, so a repeat updates the cached post instead of
			// adding a duplicate.
			List<MetaMessage> messyList = JsonMapper.ToObject<List<MetaMessage>>(message);
			foreach (MetaMessage newMessage in messyList)
			{
				AddMessage(newMessage);
			}
			break;
		case CardMessageResponseID.ResponseRemoveCard:		// deleted or consumed
			CardMessageInternalID cardMessageRemove = JsonMapper.ToObject<CardMessageInternalID>((string)dataLine["DataObject"]);
			// Removal goes through RemoveCard, so commodity totals drop and the card is listed as
			// deleted.
			RemoveCard((MetaID)cardMessageRemove.InternalID);
			break;
		case CardMessageResponseID.ResponseCartelOverview:
			CardMessageResponseCartelOverview cardMessageResponseCartelOverview = JsonMapper.ToObject<CardMessageResponseCartelOverview>(dataLine.ToJson());
			// A null Cartels array stores null rather than an empty list, so readers of
			// GetCartelOverviews must allow for null.
			if (cardMessageResponseCartelOverview.Cartels == null)
			{
				cartelOverviews = null;
			}
			else
			{
				cartelOverviews = cardMessageResponseCartelOverview.Cartels.ToList();
			}
			break;
		case CardMessageResponseID.ResponseCartel:					// requested response (not overview) - push when cartel details change
			CardMessageResponseCartel cardMessageResponseCartel1 = JsonMapper.ToObject<CardMessageResponseCartel>(dataLine.ToJson());
			cartelData = cardMessageResponseCartel1.CartelData;
			break;
		case CardMessageResponseID.ResponseCartelMembers:
			CardMessageResponseCartelMembers cardMessageResponseCartelMembers = JsonMapper.ToObject<CardMessageResponseCartelMembers>(dataLine.ToJson());
			cartelMembers = cardMessageResponseCartelMembers.Members.ToList();
			break;
		case CardMessageResponseID.ResponseChatMessage:							// requested - not pushed
			chatMessages = JsonMapper.ToObject<List<MetaChatMessage>>((string)dataLine["DataObject"]);
			break;
		case CardMessageResponseID.ResponseProfile:
			profile = JsonMapper.ToObject<Profile>((string)dataLine["DataObject"]);		
			break;
		case CardMessageResponseID.ResponsePlot:							// directed response to single plot get
			UpdatePlot(JsonMapper.ToObject<MetaPlot>((string)dataLine["DataObject"]));		
			break;
		case CardMessageResponseID.ResponsePlots:							// directed response to all plots get
			// The list and the plot buffs are cleared before each plot is replayed through
			// UpdatePlot, so buffs from plots no longer sent do not stay.
			plots = new List<MetaPlot>();
			buff.ResetPlots();
			List<MetaPlot> responsePlot = JsonMapper.ToObject<List<MetaPlot>>((string)dataLine["DataObject"]);
			foreach (MetaPlot deserialisedPlot in responsePlot)
				UpdatePlot(deserialisedPlot);
			break;	
		case CardMessageResponseID.ResponseChest:							// directed response to single chest get
			UpdateChest(JsonMapper.ToObject<MetaChest>((string)dataLine["DataObject"]));
			break;
		case CardMessageResponseID.ResponseRemoveChest:
			CardMessageID cardMessageChestRemove = JsonMapper.ToObject<CardMessageID>((string)dataLine["DataObject"]);
			RemoveChest(cardMessageChestRemove.ID);
			break;
		case CardMessageResponseID.ResponseRandomAbilities:
			string abilities = (string)dataLine["DataObject"];
			randomAbilities = JsonMapper.ToObject<List<MetaID>>(abilities);
			break;
		case CardMessageResponseID.ResponseTime:
			TimeSpan secondsToGo = DateTime.UtcNow - requestTimeStart;		// this is the total round trip, so half this is from request to response
			CardMessageResponseServerTime cardMessageResponse = JsonMapper.ToObject<CardMessageResponseServerTime>(dataLine.ToJson());
			serverTime = new ServerTime(cardMessageResponse.Time).Time();
			localTime = DateTime.UtcNow;
			// Example: a reply 400 ms after the request adds 200 ms to the server's stamp, and
			// GetServerTime then counts forward from localTime.
			serverTime += TimeSpan.FromTicks(secondsToGo.Ticks / 2);
			break;
		case CardMessageResponseID.ResponseExperiment:
			string test = (string)dataLine["DataObject"];
			experiments = JsonMapper.ToObject<List<MetaExperiment>>(test);
			break;

			// ALWAYS RECEIVED WITH THE "OPEN" MESSAGE SUCESS
		case CardMessageResponseID.ResponseOpen:

			// FIRST MESSAGE SENT FROM THE SERVER - WE CHECK TO ENSURE THE NONCE IS CORRECT 
			CardMessageResponseOpen cardMessageResponseOpen = JsonMapper.ToObject<CardMessageResponseOpen>(dataLine.ToJson());

			// The nonce is checked only while a session ID is held; a mismatch throws out of
			// HandleMessages to its caller.
			if (sessionID != new MetaID(string.Empty))
			{
				if (!MonoSingletonAuto<ServerDataManager>.Instance.CheckRecMsgNonce(cardMessageResponseOpen.nonce))
				{
					throw new System.Exception();
				}
			}
			break;
		}
	}

	// REQUESTS
	
	void RequestServerStatus(ServerDataManager.ServerResponseDel del)
	{
		// Sends Connect with the client version, device model and country, and stores the reply as
		// serverConnectData. The send time is stamped so a ResponseTime line can measure the round
		// trip from it.
		requestTimeStart = DateTime.UtcNow;
		string[] strings = new string[] { ClientVersion, ZALVATIAAnalyticsManager.GetDeviceModel(), ZALVATIAAnalyticsManager.GetCountry() };
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("Connect", new CardMessageMulti(strings), del,
		                    delegate(JsonData dataLine)
		{
			string responseObject = (string)dataLine["DataObject"];
			serverConnectData = JsonMapper.ToObject<MetaConnectData>(responseObject);
			
			return true;
		} );
	}

	/// <summary>
	/// The strings carry the client version, an empty slot, device model, country and game-centre
	/// ID, with the tweak version and profileSecret alongside. The reply sets sessionID and analID
	/// from its first two strings and passes its first int to ServerDataManager as the message
	/// nonce.
	/// </summary>
	void RequestLogIn(string GameCentreID, ServerDataManager.ServerResponseDel del)
	{
		string[] strings = new string[] { ClientVersion, string.Empty, ZALVATIAAnalyticsManager.GetDeviceModel(), ZALVATIAAnalyticsManager.GetCountry(), GameCentreID};
		int[] ints = new int[] { MetaConstsManager.metaConsts.tweakVersion};
		MetaID[] MIDs = new MetaID[]  { profileSecret };
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("LogIn", new CardMessageMulti(strings, ints, MIDs), del,
			                    delegate(JsonData dataLine)
		{
			// BACK IN HERE LOGIN
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			sessionID = new MetaID(cardMessageResponse.Strs[0]);
			analID = new MetaID(cardMessageResponse.Strs[1]);
			MonoSingletonAuto<ServerDataManager>.Instance.SetMsgNonce(cardMessageResponse.Ints[0]);
			
			return true;
		} );
	}

	/// <summary>
	/// Same as RequestLogIn with the auth provider appended as a sixth string; both login handlers
	/// use this form.
	/// </summary>
	void RequestLogIn2(string GameCentreID, string provider, ServerDataManager.ServerResponseDel del)
	{
		string[] strings = new string[] { ClientVersion, string.Empty, ZALVATIAAnalyticsManager.GetDeviceModel(), ZALVATIAAnalyticsManager.GetCountry(), GameCentreID, provider};
		int[] ints = new int[] { MetaConstsManager.metaConsts.tweakVersion};
		MetaID[] MIDs = new MetaID[]  { profileSecret };
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("LogIn", new CardMessageMulti(strings, ints, MIDs), del,
		                    delegate(JsonData dataLine)
		{
			// BACK IN HERE LOGIN
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			sessionID = new MetaID(cardMessageResponse.Strs[0]);
			analID = new MetaID(cardMessageResponse.Strs[1]);
			MonoSingletonAuto<ServerDataManager>.Instance.SetMsgNonce(cardMessageResponse.Ints[0]);
			return true;
		} );
	}

	/// <summary>
	/// Sends the device name, encoded through MetaUTF8String, in the second string slot. The
	/// reply's four strings become profileID, sessionID, profileSecret and analID in that order.
	/// The new ID and secret are saved through SaveUID, so the handlers' LoadUID finds a valid ID
	/// next time and logs in instead of creating.
	/// </summary>
	void RequestCreateProfile(string GameCentreID, ServerDataManager.ServerResponseDel del)
	{
		MetaUTF8String mUTF = new MetaUTF8String(SystemInfo.deviceName);
		string[] strings = new string[] { ClientVersion, mUTF.SendString(), ZALVATIAAnalyticsManager.GetDeviceModel(), ZALVATIAAnalyticsManager.GetCountry(), GameCentreID};
		int[] ints = new int[] { MetaConstsManager.metaConsts.tweakVersion};

		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CreateProfile", new CardMessageMulti(strings, ints), del, 
			                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			profileID = new MetaID(cardMessageResponse.Strs[0]);
			sessionID = new MetaID(cardMessageResponse.Strs[1]);
			profileSecret = new MetaID(cardMessageResponse.Strs[2]);
			analID = new MetaID(cardMessageResponse.Strs[3]);
			MonoSingletonAuto<ServerDataManager>.Instance.SetMsgNonce(cardMessageResponse.Ints[0]);
			MonoSingletonAuto<ServerDataManager>.Instance.SaveUID(profileID, profileSecret);
			return true;
		} );
	}

	/// <summary>
	/// Provider-aware form of RequestCreateProfile; both handlers use it to create profiles, and
	/// LoginHandlerUnitySocial also uses it to recover one.
	/// </summary>
	void RequestCreateProfile2(string GameCentreID, string provider, ServerDataManager.ServerResponseDel del)
	{
		MetaUTF8String mUTF = new MetaUTF8String(SystemInfo.deviceName);
		string[] strings = new string[] { ClientVersion, mUTF.SendString(), ZALVATIAAnalyticsManager.GetDeviceModel(), ZALVATIAAnalyticsManager.GetCountry(), GameCentreID, provider};
		int[] ints = new int[] { MetaConstsManager.metaConsts.tweakVersion};

		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CreateProfile", new CardMessageMulti(strings, ints), del, 
		                    					delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			profileID = new MetaID(cardMessageResponse.Strs[0]);
			sessionID = new MetaID(cardMessageResponse.Strs[1]);
			profileSecret = new MetaID(cardMessageResponse.Strs[2]);
			analID = new MetaID(cardMessageResponse.Strs[3]);
			MonoSingletonAuto<ServerDataManager>.Instance.SetMsgNonce(cardMessageResponse.Ints[0]);
			MonoSingletonAuto<ServerDataManager>.Instance.SaveUID(profileID, profileSecret);
			return true;
		} );
	}

	// QUERY STATUS OF GAMECENTRE, RELATIONSHIP TO EXISTING PROFILE
	public void RequestQueryGameCentre(string GameCentreID, ServerDataManager.ServerResponseDel del)
	{
		// The reply's first int becomes profilePermutation, which GetProfilePermutationEnum reads
		// back.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("QueryGameCentre", new CardMessageMulti(GameCentreID), del, 
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			profilePermutation = cardMessageResponse.Ints[0];
			return true;
		} );
	}

	/// <summary>
	/// Provider-aware form; LoginHandlerUnitySocial calls it after a successful login to learn the
	/// permutation.
	/// </summary>
	public void RequestQueryGameCentre2(string GameCentreID, string provider, ServerDataManager.ServerResponseDel del)
	{
		string[] strings = new string[]{ GameCentreID, provider };
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("QueryGameCentre", new CardMessageMulti(strings), del, 
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			profilePermutation = cardMessageResponse.Ints[0];
			return true;
		} );
	}

	/// <summary>
	/// The timestamp taken here is what the ResponseTime case in HandleMessages measures the round
	/// trip against.
	/// </summary>
	public void RequestServerTime(ServerDataManager.ServerResponseDel del)
	{
		requestTimeStart = DateTime.UtcNow;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("Time", new CardMessageEmpty(), del, null);
	}

	public void RequestProfile(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("Profile", new CardMessageEmpty(), del, null);
	}

	/// <summary>
	/// The name is sent in MetaUTF8String's SendString form, as the chat texts are.
	/// </summary>
	public void RequestProfileRename(string name, ServerDataManager.ServerResponseDel del)
	{
		MetaUTF8String mUTF = new MetaUTF8String(name);
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ProfileRename", new CardMessageMulti(mUTF.SendString()), del, null);
	}

	public void RequestProfileRegisterFB(string FBID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("RegisterFB", new CardMessageMulti(FBID), del, null);
	}

	// XP : LEVEL UP		---------------------------------------------------
	public void RequestCheckXPReward(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CheckXPReward", new CardMessageEmpty(), del, null);
	}
	/// <summary>
	/// The amount and the external ID go as two ints, in that order.
	/// </summary>
	public void RequestSpendAttribute(int amount, int externalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("SpendAttribute", new CardMessageMulti(new int[] { amount, externalID }), del, null);
	}
	// ------------------------------ XP : LEVEL UP ---------------------------


	public void RequestGetCards(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("GetCards", new CardMessageEmpty(), del, null);
	}
	
	/// <summary>
	/// profile.WeaponInternalID changes as soon as the message is queued, without waiting for the
	/// server's reply.
	/// </summary>
	public void RequestUseWeapon(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("UseWeapon", new CardMessageMulti(internalID), del, null);
		profile.WeaponInternalID = internalID;
	}

	/// <summary>
	/// The body ID goes first and the parts follow it, all in one MetaID array; RequestUseCraft
	/// builds its array the same way.
	/// </summary>
	public void RequestUseBodyPart(MetaID internalID, MetaID[] bodyParts, ServerDataManager.ServerResponseDel del)
	{
		List<MetaID> ids = new List<MetaID>();
		ids.Add(internalID);
		ids.AddRange(bodyParts);
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("UseBodyPart", new CardMessageMulti(ids.ToArray()), del, null);
	}

	public void RequestUseBody(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("UseBody", new CardMessageMulti(internalID), del, null);
	}

	public void RequestUseCraft(MetaID internalID, MetaID[] craftParts, ServerDataManager.ServerResponseDel del)
	{
		List<MetaID> ids = new List<MetaID>();
		ids.Add(internalID);
		ids.AddRange(craftParts);
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("UseCraft", new CardMessageMulti(ids.ToArray()), del, null);
	}

	public void RequestPeekProfile(MetaID profileID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ProfilePeek", new CardMessageMulti(profileID), del,
		                    delegate(JsonData dataLine)
		{
			profilePeek = JsonMapper.ToObject<MetaProfilePeek>((string)dataLine["DataObject"]);
			return true;
		} );
	}

	// USED FOR MIGRATING OLD PROFILES TO THE CLIENT DATA - DEPRECATED ONLY TEMP
	public void RequestGetClientData(ServerDataManager.ServerResponseDel del)
	{
		// Stores the reply's string array as clientData, unchanged.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("GetClientData2Q", new CardMessageEmpty(), del, 
                    delegate(JsonData dataLine)
      		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			clientData = cardMessageResponse.Strs;		// assume 5 strings in order
			return true;	// its ready but do we get a message?
		} );
	}
	
	// USED FOR MIGRATING OLD PROFILES TO THE CLIENT DATA - DEPRECATED ONLY TEMP
	public void RequestSetClientData(string[] data, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("SetClientData2Q", new CardMessageMulti(data), del, null);
	}
	
	public void RequestRedeemInvite(string inviteCode, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("RedeemInvite", new CardMessageMulti(inviteCode), del, null);
	}

	public void RequestPurchaseHealth(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseHealth", new CardMessageEmpty(), del, null);
	}
	public void RequestPurchaseHealthSegment(int tokens, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseHealthSegment", new CardMessageMulti(tokens), del, null);
	}
	public void RequestCashForGold(int cash, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CashForGold", new CardMessageMulti(cash), del, null);
	}
	/// <summary>
	/// rawRewards is emptied before sending, so the rewards read afterwards come from this
	/// purchase's ResponseRawRewards line and not from an earlier one.
	/// </summary>
	public void RequestPurchaseItem (string itemID, ServerDataManager.ServerResponseDel del)
	{
		rawRewards = new List<string>();
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseItem", new CardMessageMulti(itemID), del, null);
	}
	/// <summary>
	/// The product ID, currency and formatted price travel as three strings, with the quantity as a
	/// single int.
	/// </summary>
	public void RequestPurchasePreValidate(string productId, string currency, string formattedPrice, int quantity, ServerDataManager.ServerResponseDel del)
	{
		string[] strings = new string[3] { productId, currency, formattedPrice };

		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchasePreValidate", new CardMessageMulti(strings, quantity), del, null);
	}
	/// <summary>
	/// Sends a receipt in indexed chunks of applePurchaseChunkSize characters, and each success
	/// sends the rest of the string recursively. Example: chunk size 1000 and a 2500-character
	/// receipt send segments 0, 1 and 2 of 1000, 1000 and 500 characters, then the empty remainder
	/// sends PurchaseValidateApple with the offer UID. The caller's callback runs once, either on
	/// the first failed segment or on the final message.
	/// </summary>
	public void RequestPurchaseValidateAppleSegment(string segment, int index, string offerUID, ServerDataManager.ServerResponseDel del)
	{
		int attemptSegmentSendSize = MetaConstsManager.metaConsts.applePurchaseChunkSize;
		if (segment.Length > 0)
		{
			int sendSize = Math.Min(attemptSegmentSendSize, segment.Length);
			
			MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseValidateAppleSegment", new CardMessageMulti(segment.Substring(0, sendSize), index), 
		                    delegate(bool error)
			{
				if (error)
				{
					del(error);
				}
				else
				{
					RequestPurchaseValidateAppleSegment(segment.Substring(sendSize), index + 1, offerUID, del);
				}
			}, null);
		}
		else
		{
			MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseValidateApple", new CardMessageMulti(offerUID), del, null);
		}
	}
	public void RequestPurchaseValidateApple(string receipt, string offerUID, ServerDataManager.ServerResponseDel del)
	{
		RequestPurchaseValidateAppleSegment(receipt, 0, offerUID, del);
	}
	/// <summary>
	/// Sends PurchaseValidateApple with an empty message: no segments and no offer UID.
	/// </summary>
	public void RequestRetryPurchaseValidateApple(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseValidateApple", new CardMessageEmpty(), del, null);
	}
	public void RequestPurchaseValidateGoogle(string sig, string msg, string offerUID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseValidateGoogle", new CardMessageMulti(new string[3] { sig, msg, offerUID }), del, null);
	}
	public void RequestPurchaseValidateAmazon(string userId, string receiptId, string offerUID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PurchaseValidateAmazon", new CardMessageMulti(new string[3] { userId, receiptId, offerUID }), del, null);
	}

	public void RequestPostBox(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PostBox", new CardMessageEmpty(), del, null);
	}

	public void RequestGlobalPost(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("GlobalPostBoxQ", new CardMessageEmpty(), del, null);
	}

	// NOT FOR LIVE - DEVELOPMENT ONLY
	public void RequestPostBoxNum(ServerDataManager.ServerResponseDel del)
	{
		// Replaces NumPostBox, -1 after ClearCards, with the reply's first int.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("PostBoxNumQ", new CardMessageEmpty(), del, 
			                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			NumPostBox = cardMessageResponse.Ints[0];		// update
			return true;	// its ready but do we get a message?
		} );
	}

	/// <summary>
	/// Wraps the callback. On success the posts are first removed from the local post cache and
	/// then the caller's callback runs, because combined delegates run in the order added. On error
	/// only the caller's callback acts.
	/// </summary>
	public void RequestActionPost(MetaID[] internalIDs, ServerDataManager.ServerResponseDel del)
	{
		// New delegate in case we need to remove the message if successfull
		ServerDataManager.ServerResponseDel delActionPost = delegate(bool err)
		{
			if (!err)
			{
				foreach(MetaID ID in internalIDs)
					RemoveMessage(ID);					// remove post from our cache
			}
		};
		
		// Append user final behaviours
		delActionPost += del;
		
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ActionPost", new CardMessageMulti(internalIDs), delActionPost, null);
	}
	
	/// <summary>
	/// Same wrapping as RequestActionPost, here for dismissed posts.
	/// </summary>
	public void RequestDismissPost(MetaID[] internalIDs, ServerDataManager.ServerResponseDel del)
	{
		// New delegate in case we need to remove the message if successfull
		ServerDataManager.ServerResponseDel delDismissPost = delegate(bool err)
		{
			if (!err)
			{
				foreach(MetaID ID in internalIDs)
					RemoveMessage(ID);					// remove post from our cache
			}
		};
		
		// Append user final behaviours
		delDismissPost += del;

		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DismissPost", new CardMessageMulti(internalIDs), delDismissPost, null);
	}
	
	/// <summary>
	/// On success each listed post in the cache gets OpenedDate set to the estimated server time
	/// from GetServerTime; each ID is looked up with FindMessage, which returns null for posts that
	/// are not cached.
	/// </summary>
	public void RequestReadPost(MetaID[] internalIDs, ServerDataManager.ServerResponseDel del)
	{
		// New delegate so we can make the change to the cached Message
		ServerDataManager.ServerResponseDel delReadPost = delegate(bool err) 
		{
			if (!err)
			{
				foreach(MetaID ID in internalIDs)
					FindMessage(ID).OpenedDate = new ServerTime(GetServerTime());
			}
		};

		// Append user final behaviours
		delReadPost += del;
		
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ReadPost", new CardMessageMulti(internalIDs), delReadPost, null);
	}

	
	public void RequestCartelChatPut(string message, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatPut", new CardMessageMulti(new MetaUTF8String(message).SendString()), del, null); 
	}
	/// <summary>
	/// Each string is encoded on its own, and all of them go in one CartelChatPut2 message.
	/// </summary>
	public void RequestCartelChatPutNew(string[] strs, ServerDataManager.ServerResponseDel del)
	{
		List<string> sends = new List<string>();
		foreach (string str in strs)
		{
			sends.Add(new MetaUTF8String(str).SendString());
		}
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatPut2", new CardMessageMulti(sends.ToArray()), del, null); 
	}

	// YOU ALSO NEED TO CALL UPDATE CHAT WITH THE MESSAGES IT RETURNS.
	public void RequestCartelChatGetN(int numMessages, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatGet", new CardMessageMulti(numMessages), del, null); 
	}

	public void RequestCartelChatGetAll(int numMessages, ServerDataManager.ServerResponseDel del)
	{
		// Sends the cartel chat cache's current hash with the count, and applies the reply to that
		// cache through DeltaChatMessages.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("CartelChatGetAllQ", new CardMessageMulti(cartelChat.chatHash, numMessages), del, 
                    delegate(JsonData dataLine)
   	   	{
			MetaChatMessageAll mcma = JsonMapper.ToObject<MetaChatMessageAll>((string)dataLine["DataObject"]);
			cartelChat.DeltaChatMessages(mcma);			
			return true;	// its ready but do we get a message?
		} );
	}


	// PULL MESSAGES FROM POINT IN TIME
	public void RequestCartelChatGetSince(ServerTime fromTime, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatGetFrom", new CardMessageMulti(fromTime.SendString()), del, null); 
	}
	
	public void RequestCartelUpdateChat(MetaID[] messageInternalIDs, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatGetItems", new CardMessageMulti(messageInternalIDs), del, null); 
	}

	/// <summary>
	/// The name and motto are encoded with MetaUTF8String.Encode; the icon, access and minimum
	/// level go as ints in that order. CreateCartel2 differs only in sending minimum trophies as
	/// the third int.
	/// </summary>
	public void RequestCreateCartel(string name, string motto, int icon, MetaCartel.Accessibility access, int minLevel, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CreateCartel", new CardMessageMulti(new string[2] { MetaUTF8String.Encode(name), MetaUTF8String.Encode(motto) }, 
		                                                  new int[3]  {icon, (int)access, minLevel }), del, null); 
	}
	public void RequestCreateCartel2(string name, string motto, int icon, MetaCartel.Accessibility access, int minTrophies, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CreateCartel2", new CardMessageMulti(new string[2] { MetaUTF8String.Encode(name), MetaUTF8String.Encode(motto) }, 
			new int[3]  {icon, (int)access, minTrophies }), del, null); 
	}

	public void RequestChangeCartelDetails(string motto, int icon, MetaCartel.Accessibility access, int minLevel, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChangeCartelDetails", new CardMessageMulti(MetaUTF8String.Encode(motto), new int[3]  {icon, (int)access, minLevel }), del, null); 
	}
	public void RequestChangeCartelDetails2(string motto, int icon, MetaCartel.Accessibility access, int minTrophies, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChangeCartelDetails2", new CardMessageMulti(MetaUTF8String.Encode(motto), new int[3]  {icon, (int)access, minTrophies }), del, null); 
	}

	public void RequestFindRandomCartels(int numToReturn, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("RandomCartels", new CardMessageMulti(numToReturn), del, null); 
	}
	
	public void RequestSearchCartel(string name, int numToReturn, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelSearch2", new CardMessageMulti(MetaUTF8String.Encode(name), numToReturn), del, null); 
	}
	
	public void RequestLeaveCartel(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("LeaveCartel", new CardMessageEmpty(), del, null); 
	}
	
	public void RequestJoinCartel(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("JoinCartel", new CardMessageMulti(internalID), del, null); 
	}
	
	public void RequestRequestJoinCartel(MetaID internalID, string requestMessage, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelChatRequestJoin", new CardMessageMulti(internalID, MetaUTF8String.Encode(requestMessage)), del, null); 
	}
	
	public void RequestCartelData(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("CartelDataQ", new CardMessageMulti(internalID), del, null); 
	}
	
	public void RequestCartelMembers(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelMembers", new CardMessageMulti(internalID), del, null); 
	}

	public void RequestCartelMember(ServerDataManager.ServerResponseDel del)
	{
		// Both member requests replace cartelMember with the reply's DataObject; they differ only
		// in message name and send method.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("CartelMemberQ", new CardMessageEmpty(), del, 
                    delegate(JsonData dataLine)
		{
			cartelMember = JsonMapper.ToObject<MetaCartelMember>((string)dataLine["DataObject"]);
			return true;	// its ready but do we get a message?
		} );
	}

	public void RequestCartelMemberUpdate(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelMemberUpdate", new CardMessageEmpty(), del, 
                    delegate(JsonData dataLine)
		{
			cartelMember = JsonMapper.ToObject<MetaCartelMember>((string)dataLine["DataObject"]);
			return true;	// its ready but do we get a message?
		} );
	}
	
	public void RequestChangeCartelMemberRank(MetaID internalID, MetaCartelRank rank, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChangeCartelMemberRank", new CardMessageMulti(internalID, (int)rank), del, null); 
	}

	public void RequestCartelInviteMember(MetaID profileID, string inviteMessage, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelInviteMember", new CardMessageMulti(profileID, MetaUTF8String.Encode(inviteMessage)), del, null); 
	}
	public void RequestActionJoinCartelRequest(MetaID internalID, bool accept, ServerDataManager.ServerResponseDel del)
	{
		// Acceptance is sent as 1 and refusal as 0.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelActionRequest", new CardMessageMulti(internalID, accept?1:0), del, null); 
	}

	/// <summary>
	/// requestCardsMsgID is cleared before sending and set from the reply's first string, so null
	/// means no reply has been parsed yet.
	/// </summary>
	public void RequestCartelCards(string[] requestCards, ServerDataManager.ServerResponseDel del)
	{
		requestCardsMsgID = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelRequestCards", new CardMessageMulti(requestCards), del,
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			requestCardsMsgID = new MetaID(cardMessageResponse.Strs[0]);
			return true;
		} ); 
	}

	// TRIGGER SENDING OF THE CARD CONTRIBUTION
	public void RequestFillCardRequest(MetaID internalID, int requestIndex, ServerDataManager.ServerResponseDel del)
	{
		// delX starts empty and the caller's callback is appended, so completion runs only the
		// caller's code.
		ServerDataManager.ServerResponseDel delX = delegate(bool err)
		{
		};
		
		// Append user final behaviours
		delX += del;
		
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CartelFillCardRequest", new CardMessageMulti(internalID, requestIndex), delX, null);
	}

	/// <summary>
	/// Builds missions locally without any server message, and reports success at once by calling
	/// the callback with false.
	/// </summary>
	public void RequestGetAvailableMissions(ServerDataManager.ServerResponseDel del) 
	{
		MetaMissionsGlobalManager.BuildData();
		del(false);
	}
		
	public void RequestPendingStageResults(ServerDataManager.ServerResponseDel del)
	{
		// Replaces the whole stageResults list with the pending results.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PendingStageResults", new CardMessageEmpty(), del, 
		                    delegate(JsonData dataLine)
		{
			string msg = (string)dataLine["DataObject"];
			stageResults = JsonMapper.ToObject<List<MetaStageResults>>(msg);
			return true;	// a message set is sent with the response message
		} );
	}

	public void RequestStageResults(string UID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("StageResults", new CardMessageMulti(UID), del, 
		                    delegate(JsonData dataLine)
		{
			string msg = (string)dataLine["DataObject"];
			MetaStageResults result = JsonMapper.ToObject<MetaStageResults>(msg);
			
			// Find and replace in correct order
			for (int i = 0; i < stageResults.Count; ++i)
			{
				// Every entry with the same UID is replaced in place, which keeps list order; a
				// result with no match is dropped.
				if (stageResults[i].UID == result.UID)
				{
					stageResults[i] = result;
				}
			}
			
			return true;	// a message set is sent with the response message
		} );
	}
	
	public void RequestCloseStageResults(string UID, ServerDataManager.ServerResponseDel del)
	{
		// Cash before the request. On success the wrapper adds the change to analMissionCash, so
		// 300 before and 450 after adds 150, and a drop lowers it.
		int analOldCash = Cash();	// analytics

		ServerDataManager.ServerResponseDel delX = delegate(bool err)
		{
			if(!err)
			{
				analMissionCash += (Cash() - analOldCash); // analytics
			}
		};
		delX += del;
		
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CloseResults", new CardMessageMulti(UID), delX, 
		                    delegate(JsonData dataLine)
		{
			for (int i = 0; i < stageResults.Count; ++i)
			{
				// Removes only the first entry with this UID; the parser returns true whether or
				// not one was found.
				if(stageResults[i].UID == UID)
				{
					stageResults.RemoveAt(i);
					return true;	// its ready but do we get a message?
				}
			}
			
			return true;	// its ready but do we get a message?
		} );
	}

	public void RequestStagesData(string UID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("StagesDataQ", new CardMessageMulti(UID), del, 
		                    delegate(JsonData dataLine)
		{
			string stgs = (string)dataLine["DataObject"];
			// The stages list is replaced wholesale.
			stages = JsonMapper.ToObject<List<MetaStage>>(stgs);
			return true;
		} );
	}

	public void RequestPlayStage(string UID, int stageIndex, ServerDataManager.ServerResponseDel del)
	{
		// Cleared before sending, so a non-null proceedPlayStage comes from this request's reply;
		// RequestPvPAttack does the same.
		proceedPlayStage = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlayStage", new CardMessageMulti(UID, stageIndex), del, 
		                    delegate(JsonData dataLine)
		{
			string check = (string)dataLine["DataObject"];
			proceedPlayStage = JsonMapper.ToObject<MetaProceedPlayStage>(check);
			return true;
		} );
	}

	public void RequestPlayStageStart(ServerDataManager.ServerResponseDel del)		// snapshot profile for delta after usage after mission
	{
		// The snapshot is taken before the stage starts, so DeltaCards afterwards reports changes
		// relative to this moment.
		SnapshotCards();
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("PlayStageStartQ", new CardMessageEmpty(), del, null);
	}

	// MISSIONS - USED TO BE > BOX - ARE ALSO USED FOR PVP DEFENDER WEAPON TIMERS
	public void RequestBoxStatuses (string UID, int stageIndex, ServerDataManager.ServerResponseDel del)
	{
		// Replaces boxStatuses with the reply list for this mission UID and stage index.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("BoxStatuses", new CardMessageMulti(UID, stageIndex), del, 
		                    delegate(JsonData dataLine)
		{
			string msg = (string)dataLine["DataObject"];
			boxStatuses = JsonMapper.ToObject<List<MetaBoxStatus>>(msg);
			return true;
		} );
	}
	
	public void RequestEndStage(bool won, int score, int cash, int healthLost , int finishReason, string[] dataValidation, ServerDataManager.ServerResponseDel del)
	{
		int analOldCash = Cash();	// analytics
		
		// START JUST WANTS TO KNOW IF THE SESSION IS VALID - DON'T CARE WHAT IT HAS TO SAY
		lastStageStats = null;
		
		// lastStageStats was nulled before sending. The parser rebuilds it with only Completed,
		// Played, Score and Won copied from the reply, and the wrapper adds the cash change to
		// analMissionCash on success.
		ServerDataManager.ServerResponseDel delX = delegate(bool err)
		{
			if(!err)
			{
				analMissionCash += (Cash() - analOldCash);		// analytics
			}
		};
		
		delX += del;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("EndStage", 
		                            new CardMessageMulti(dataValidation, new int[] { won?1:0, score, cash, healthLost, finishReason}),
		                            delX, 
		                            delegate(JsonData dataLine)
		{
			string msg = (string)dataLine["DataObject"];
			MetaStage stageStatsUpdate = JsonMapper.ToObject<MetaStage>(msg);
			lastStageStats = new MetaStage();
			lastStageStats.Completed = stageStatsUpdate.Completed;
			lastStageStats.Played = stageStatsUpdate.Played;
			lastStageStats.Score = stageStatsUpdate.Score;
			lastStageStats.Won = stageStatsUpdate.Won;
			
			return true;			// a message set is sent with the response message
		} );
	}

	public void RequestAbilityRandomShuffle(MetaID[] changeIDs, ServerDataManager.ServerResponseDel del )
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("AbilityRandomShuffle", new CardMessageMulti(changeIDs), del, null );
	}


	// switch forward requires that the boxes status has been checked, then requested
	// currently in, but maybe should be taken on get, especially if server push required
	public void RequestRequestTakeBox(int boxID, ServerDataManager.ServerResponseDel del)
	{
		// boxContent is nulled before sending and set to the reply's first string.
		boxContent = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("RequestTakeBox", new CardMessageMulti(boxID), del, 
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			boxContent = cardMessageResponse.Strs[0];
			return true;
		} );
	}

	public void RequestRegisterDamage(int damageAmount, ServerDataManager.ServerResponseDel del)			// requires at leas the byte array to be consumed
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("RegisterDamage", new CardMessageMulti(damageAmount), del, null);
	}

	public void RequestTotalDamage(string UID, int stageIndex, ServerDataManager.ServerResponseDel del)
	{
		// totalDamage takes the reply's first int.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("TotalDamageQ", new CardMessageMulti(UID, stageIndex), del, 
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			totalDamage = cardMessageResponse.Ints[0];
			return true;
		} );
	}
	
	public void RequestPlotGetAll(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotGetAll", new CardMessageEmpty(), del, null);
	}
	
	public void RequestChestGetAll(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChestGetAll", new CardMessageEmpty(), del, null);
	}

	public void RequestCheckIncomeReward(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("CheckIncomeReward", new CardMessageEmpty(), del, null);
	}

	public void RequestChestCollect(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChestCollect", new CardMessageMulti(plotID), del, null);
	}
	
	public void RequestChestDismiss(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChestDismiss", new CardMessageMulti(plotID), del, null);
	}
	

	public void RequestPlotUnlockFirst(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotUnlockFirst", new CardMessageMulti(plotID), del, null);
	}

	public void RequestPlotUnlockMexico(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotUnlockMexico", new CardMessageEmpty(), del, null);
	}

	public void RequestPlotUnlock(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotUnlock", new CardMessageMulti(plotID), del, null);
	}
	
	/// <summary>
	/// The plot ID, external ID and immediate flag go as three ints, with immediate sent as 1 or 0.
	/// </summary>
	public void RequestPlotBuild(int plotID, int externalID, bool immediate, ServerDataManager.ServerResponseDel del)		// external ID is the internal card
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotBuild", new CardMessageMulti(new int[] { plotID, externalID, immediate?1:0 }), del, null);
	}
	
	public void RequestPlotUpgrade(int plotID, bool immediate, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotUpgrade", new CardMessageMulti(new int[] { plotID, immediate?1:0 }), del, null);
	}
	
	public void RequestPlotCancelBuild(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotCancelBuild", new CardMessageMulti(plotID), del, null);
	}
	
	public void RequestPlotSell(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotSell", new CardMessageMulti(plotID), del, null);
	}
	
	public void RequestPlotCollect(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotCollect", new CardMessageMulti(plotID), del, null);
	}
	public void RequestPlotCollectReward(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotCollectReward", new CardMessageMulti(plotID), del, null);
	}

	// IMMEDIATE UPGRADE FUNCTION : JUST HURRY IT
	public void RequestPlotFinishBuild(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotFinishBuild", new CardMessageMulti(plotID), del, null);
	}

	public void RequestPlotSkipBuild(int plotID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PlotSkipBuild", new CardMessageMulti(plotID), del, null);
	}

	public void RequestPvPHeartBeat(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPHeartBeat", new CardMessageEmpty(), del, null);
	}
	
	public void RequestPvPUpgrade(MetaID internalID, bool immediate, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPUpgrade", new CardMessageMulti(internalID, immediate?1:0), del, null);
	}
	
	public void RequestPvPFinishUpgrade(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPFinishUpgrade", new CardMessageMulti(internalID), del, null);
	}
	
	public void RequestPvPCancelUpgrade(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPCancelUpgrade", new CardMessageMulti(internalID), del, null);
	}
	
	public void RequestPvPPlaceDefenders(MetaID internalID, MetaID[] defenders, int[] counts, ServerDataManager.ServerResponseDel del)
	{
		// Defender IDs and counts are sent as parallel arrays; the 2 version adds the order
		// string.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPPlaceDefenders", new CardMessageMulti(internalID, defenders, counts), del, null);
	}

	public void RequestPvPPlaceDefenders2(MetaID internalID, MetaID[] defenders, int[] counts, string defenderOrder, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPPlaceDefenders2", new CardMessageMulti(internalID, defenders, counts, defenderOrder), del, null);
	}

	public void RequestPvPPurchaseDefender(MetaID internalID, MetaID defInternalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPPurchaseDefender", new CardMessageMulti(internalID, defInternalID), del, null);
	}
	
	public void RequestPvPDismissBase(int internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPDismissBase", new CardMessageMulti(internalID), del, null);
	}
	
	public void RequestPvPAttack(int internalID, ServerDataManager.ServerResponseDel del)
	{
		proceedPlayStage = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPAttack", new CardMessageMulti(internalID), del, 
		                    delegate(JsonData dataLine)
		{
			string check = (string)dataLine["DataObject"];
			proceedPlayStage = JsonMapper.ToObject<MetaProceedPlayStage>(check);
			return true;
		} );
	}
	
	public void RequestPvPAttackStart(ServerDataManager.ServerResponseDel del)		// snapshot profile for delta after usage after pvp
	{
		// Same snapshot as RequestPlayStageStart, taken before a PvP attack.
		SnapshotCards();
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPAttackStart", new CardMessageEmpty(), del, null);
	}
	
	public void RequestPvPAttackEnd(bool won, int stageReached, int healthLost, int finishReason, string[] dataValidation, ServerDataManager.ServerResponseDel del)
	{
		// won becomes 1 or 0, followed by stage reached, health lost and finish reason, with
		// dataValidation sent as the strings.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPAttackEnd", new CardMessageMulti(dataValidation, new int[] { won?1:0, stageReached, healthLost, finishReason}), del, null);
	}

	// SHIELD OPERATIONS
	public void RequestPvPBuyShield(int days, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("PvPBuyShield", new CardMessageMulti(days), del, null);
	}

	public void RequestGetAnalyticData(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("GetAnalyticDataQ", new CardMessageEmpty(), del, 
                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			analyticData = cardMessageResponse.Strs;		// assume X strings in order
			return true;
		} );
	}
	
	public void RequestSetAnalyticData(string[] data, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("SetAnalyticDataQ", new CardMessageMulti(data), del, null);
	}

	public void RequestFindChatRoom(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChatFindChatRoom", new CardMessageEmpty(), del,
		                    delegate(JsonData dataLine)
		{
			CardMessageResponseGeneric cardMessageResponse = JsonMapper.ToObject<CardMessageResponseGeneric>(dataLine.ToJson());
			chatRoomID = new MetaID(cardMessageResponse.Strs[0]);
			return true;
		} );
	}

	public void RequestChatPut(MetaID chatRoom, string message, ServerDataManager.ServerResponseDel del)
	{
		// The room ID goes first and the encoded text second.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChatPut", new CardMessageMulti(chatRoom, new MetaUTF8String(message).SendString()), del, null); 
	}

	public void RequestGlobalChatPutNew(MetaID chatRoom, string[] strs, ServerDataManager.ServerResponseDel del)
	{
		List<string> sends = new List<string>();
		foreach (string str in strs)
		{
			sends.Add(new MetaUTF8String(str).SendString());
		}
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChatPut2", new CardMessageMulti(chatRoom, sends.ToArray()), del, null); 
	}

	// YOU ALSO NEED TO CALL UPDATE CHAT WITH THE MESSAGES IT RETURNS.
	public void RequestChatGetN(MetaID chatRoom, int numMessages, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChatGetN", new CardMessageMulti(chatRoom, numMessages), del, null); 
	}

	// PULL MESSAGES FROM POINT IN TIME
	public void RequestChatGetSince(MetaID chatRoom, ServerTime fromTime, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ChatGetFrom", new CardMessageMulti(chatRoom, fromTime.SendString()), del, null); 
	}

	public void RequestChatGetAll(MetaID chatRoom, int numMessages, ServerDataManager.ServerResponseDel del)
	{
		
		// Unlike the cartel version, the hash, count and room travel as separate string, int and
		// MetaID arrays, and the reply updates globalChat.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("ChatGetAllQ", 
			new CardMessageMulti(new string[] { globalChat.chatHash }, new int[] { numMessages }, new MetaID[] { chatRoom } ), del, 

							delegate(JsonData dataLine)
						   	{
								MetaChatMessageAll mcma = JsonMapper.ToObject<MetaChatMessageAll>((string)dataLine["DataObject"]);
								globalChat.DeltaChatMessages(mcma);
				
								return true;	// its ready but do we get a message?
							} );
	}

	public void RequestPersonalLB(ServerDataManager.ServerResponseDel del)
	{
		// Each leaderboard request nulls its cache first, so null means no reply has been applied
		// since the request; the two league replies are sorted after deserializing.
		lbPersonal = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("PersonalLBQ", new CardMessageEmpty(), del, 
             		       delegate(JsonData dataLine)
		{
			lbPersonal = JsonMapper.ToObject<MetaPersonalLB>((string)dataLine["DataObject"]);
			return true;	// its ready but do we get a message?
		} );
	}

	public void RequestPersonalLeague(ServerDataManager.ServerResponseDel del)
	{
		leaguePersonal = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("PersonalLQ", new CardMessageEmpty(), del, 
		                       delegate(JsonData dataLine)
				{
					leaguePersonal = JsonMapper.ToObject<MetaPersonalLeague>((string)dataLine["DataObject"]);
					leaguePersonal.Sort();
					return true;	// its ready but do we get a message?
				} );
	}

	public void RequestCartelLB(ServerDataManager.ServerResponseDel del)
	{
		lbCartel = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("PersonalCTQ", new CardMessageEmpty(), del, 
		                       delegate(JsonData dataLine)
		{
			lbCartel = JsonMapper.ToObject<MetaCartelLB>((string)dataLine["DataObject"]);
			return true;	// its ready but do we get a message?
		} );
	}

	public void RequestCartelLeague(ServerDataManager.ServerResponseDel del)
	{
		leagueCartel = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("CartelLQ", new CardMessageEmpty(), del, 
	                  	 delegate(JsonData dataLine)
				{
					leagueCartel = JsonMapper.ToObject<MetaCartelLeague>((string)dataLine["DataObject"]);
					leagueCartel.Sort();
					return true;	// its ready but do we get a message?
				} );
	}
	
	public void RequestRankLB(ServerDataManager.ServerResponseDel del)
	{
		lbRank = null;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessageQuick("RankLBQ", new CardMessageEmpty(), del, 
              	 delegate(JsonData dataLine)
				{
					lbRank = JsonMapper.ToObject<MetaPersonalLB>((string)dataLine["DataObject"]);
					return true;	// its ready but do we get a message?
				} );
	}
	
	public void RequestRainReward(int cashTotal, int specialTotal, ServerDataManager.ServerResponseDel del)
	{
		int[] cashValues = new int[] { cashTotal, specialTotal };
		// The cash and special totals are sent together as two ints.
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DailyReward", new CardMessageMulti(cashValues), del, null);
	}

	public void RequestConstantReward(int rewardTypeIndex, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ConstantReward", new CardMessageMulti(rewardTypeIndex), del, null);
	}

	public void RequestConsumeOffer(string offerUID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("ConsumeOffer", new CardMessageMulti(offerUID), del, null);
	}

	
	// ---------- DEBUG REQUESTS - ALL DISABLED ON SERVER FOR LIVE -------
	public void DebugRequestAddPost(bool card, string title, string body, string urlOrFriendly, string[] extras, bool autoAction, ServerDataManager.ServerResponseDel del)
	{
		// Title, body and URL-or-friendly string come first, then the extras; card and autoAction
		// go as 1 or 0.
		List<string> strings = new List<string>();
		strings.Add(title);
		strings.Add(body);
		strings.Add(urlOrFriendly);
		strings.AddRange(extras);
		
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugAddPost", new CardMessageMulti(strings.ToArray(), new int[] { card?1:0, autoAction?1:0 }), del, null);
	}

	public void DebugRequestAddReward(string rewardString, ServerDataManager.ServerResponseDel del)
	{
		// This overload snapshots cards first, so the reward's effect shows in DeltaCards; the
		// array overload below does not take a snapshot.
		SnapshotCards();

		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugAddReward", new CardMessageMulti(rewardString), del, null);
	}

	public void DebugRequestTestFunction(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugTestFunction", new CardMessageEmpty(), del, null);
	}

	public void DebugRequestAddReward(string[] rewardStrings, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugAddReward", new CardMessageMulti(rewardStrings), del, null);
	}

	public void DebugRequestSpendCommodity(int amount, int externalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugSpendCommodity", new CardMessageMulti(new int[] { amount, externalID }), del, null);
	}

	public void DebugRequestDeleteCard(MetaID internalID, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugRemoveCard", new CardMessageMulti(internalID), del, null);
	}

	public void DebugRequestRemoveAllCards(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugRemoveAllCards", new CardMessageEmpty(), del, null);
	}
	
	public void DebugRequestRemoveAllMissionStats(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugRemoveAllMissionStats", new CardMessageEmpty(), del, null);
	}

	public void DebugRequestTestAbilityRandomInitial(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugTestAbilityRandomInitial", new CardMessageEmpty(), del, null);
	}

	public void DebugRequestResetPlots(ServerDataManager.ServerResponseDel del)
	{
		// Local plots are emptied before the server reset is even sent.
		plots = new List<MetaPlot>();
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugNukeItFromOrbit", new CardMessageEmpty(), del, null);
	}

	public void DebugRequestMissionCheat(bool cheatOn, ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugMissionCheat", new CardMessageMulti(cheatOn?1:0), del, null);
	}
	
	public void DebugRequestResetGameCentre(ServerDataManager.ServerResponseDel del)
	{
		// Resets profilePermutation to -1 (Unknown) locally.
		profilePermutation = -1;
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugResetGameCentre", new CardMessageEmpty(), del, null);
	}
	
	public void DebugRequestAddBase(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugAddBase", new CardMessageEmpty(), del, null);
	}
	
	public void DebugRequestPutAllLBAndLeague(ServerDataManager.ServerResponseDel del)
	{
		MonoSingletonAuto<ServerDataManager>.Instance.AddMessage("DebugPutAllLBAndLeague", new CardMessageEmpty(), del, null);
	}
	
	
	// ---------------- DEBUG REQUESTS - ALL DISABLED ON SERVER FOR LIVE ------------------
	
	
	// FUNCTIONS
	//	=========	

	public DateTime GetServerTime()
	{
		// Estimated server time: the last measured server time plus the local time elapsed since.
		// Example: measured as 10:00:00 at local 09:59:58 and asked at local 10:00:28, it gives
		// 10:00:30. Before any ResponseTime both fields hold DateTime's default, so the result
		// equals local UTC now.
		TimeSpan timePassed = DateTime.UtcNow - localTime;
		return serverTime + timePassed;
	}
	
	public string GetName()
	{
		return profile.Name.ToString();
	}
	
	public MetaID GetUID()
	{
		return profileID;
	}

	public MetaID GetAnalID()
	{
		return analID;
	}	

	public string GetFacebookID()
	{
		return profile.FaceBookID;
	}
	
	public string InviteID()
	{
		return profile.InviteID;
	}

	public string AdminID()
	{
		return profile.AdminID;
	}
	
	public bool InviteUsed()
	{
		return profile.InviteUsed;
	}
	
	public bool HasBeatenTheBank()
	{
		return profile.BeatenTheBank;
	}

	public int IconLeaguePersonal()
	{
		return profile.IconLeaguePersonal;
	}

	public ServerTime HaloPersonal()
	{
		return profile.HaloPersonal;	
	}

	// DAILY REWARDS
	//  ---------------------------------------------
	public int RainDay()
	{
		return profile.RainDay;		
	}
	
	public ServerTime RainLastTime()
	{
		return profile.RainLastTime;
	}
	// ---------------------------------------------
	
	public int InitialRewardIndex()
	{
		return profile.InitialRewardIndex;
	}
	
	public ServerTime InitialRewardTime()
	{
		return profile.InitialRewardTime;
	}

	public int ConstantRewardIndex()
	{
		return profile.ConstantRewardIndex;
	}

	public ServerTime ConstantRewardTime()
	{
		return profile.ConstantRewardTime;
	}

	public string[] ConsumedOffers()
	{
		return profile.ConsumedOffers;
	}

	
	/// <summary>
	/// Health regained per hour: the base rate plus the plot restore buff, scaled by the recovery
	/// remap and the VIP health restore, each read as a percentage. Example: base 10, buff 2,
	/// recovery remap 150 and VIP 100 give 12 × 1.5 × 1.0 = 18.
	/// </summary>
	public float HealthPerHour()
	{
		float bias = AttributeRecoveryRemapValue() / 100f;
		float scalingMod = MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPLevel(VIPToken()).healthRestore / 100f;
		return (MetaConstsManager.metaConsts.playerHealthPerHour + PlotBuffHealthRestoreRate()) * bias * scalingMod;
	}
	/// <summary>
	/// Current health is computed on demand: the stored health plus recovery since
	/// LastHealthUpdate, capped at the remapped maximum. Example: 20 stored and 2 hours at 18 per
	/// hour give 56, or the maximum if that is lower. No lower bound is applied.
	/// </summary>
	public float Health()
	{
		float maxHealth = AttributeHealthRemapValue();
		
		TimeSpan disTime = profile.LastHealthUpdate.SpanFromServer();
		float recovery = (float)disTime.TotalHours * HealthPerHour();
		float healthCount = (profile.Health + recovery);
		
		return Math.Min(healthCount, maxHealth);
	}

	
	public MetaID GetWeapon()
	{
		return profile.WeaponInternalID;
	}

	public MetaID GetBody()
	{
		return profile.BodyInternalID;
	}

	
	// Ideally we should make all sends via this?
	public bool SafeToRequest()
	{
		// True only when ServerDataManager reports no error and login has reached Ended, which
		// Update sets one frame after Complete.
		if (MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() != ServerDataManager.ServerErrorType.None)
			return false;
		
		if (logInStatus != LogInStatus.Ended)
			return false;
		
		return true;
	}

	public List<MetaMessage> GetMessages()
	{
		return messages;
	}
	
	/// <summary>
	/// Update-or-insert by InternalID: a cached post is replaced at its current position, and a new
	/// one is appended.
	/// </summary>
	void AddMessage(MetaMessage msg)
	{
		// so far posts are the only messages received pusing
		for (int i = 0; i < messages.Count; ++i)
		{
			if (messages[i].InternalID == msg.InternalID)
			{
				messages[i] = msg;
				
				return;
			}
		}	
		messages.Add(msg);
	}
	
	/// <summary>
	/// Removes the first post with this ID; an unknown ID is ignored.
	/// </summary>
	void RemoveMessage(MetaID uid)
	{
		for (int i = 0; i < messages.Count; ++i)
		{
			if (messages[i].InternalID == uid)
			{
				messages.RemoveAt(i);
				
				return;
			}				
		}		
	}
	
	MetaMessage FindMessage(MetaID uid)
	{
		foreach (MetaMessage msg in messages)
		{
			if (msg.InternalID == uid)
				return msg;
		}
		return null;
	}

	/// <summary>
	/// Linear search in the given chat list; a null list returns null instead of throwing.
	/// </summary>
	MetaChatMessage FindChatMessage(List<MetaChatMessage> msgs, MetaID uid)
	{
		if (msgs == null)
			return null;

		foreach (MetaChatMessage msg in msgs)
		{
			if (msg.InternalID == uid)
				return msg;
		}
		return null;
	}

	public List<MetaCard> GetCards()
	{
		return cards;
	}
	
	/// <summary>
	/// Update-or-insert by InternalID. A known card is subtracted from the commodity totals,
	/// replaced and added back, so the totals follow its new value, and a copy goes to
	/// modifiedCards. A new card is appended, copied to newCards and added to the totals. Either
	/// way, any rise in Cash() since entry is added to analTotalCash: cash going from 500 to 700
	/// adds 200, and a fall adds nothing.
	/// </summary>
	void AddCard(MetaCard card)
	{
		// for analytics
		int oldTotal = Cash();	
		
		for (int i = 0; i < cards.Count; ++i)
		{
			if (cards[i].InternalID == card.InternalID)
			{
				commodity.Sub(cards[i]);
				cards[i] = card;
				commodity.Add(card);
				modifiedCards.Add(new MetaCard(card));
				
				// for analytics
				if (Cash() - oldTotal > 0)
				{
					analTotalCash += Cash() - oldTotal;
				}

				return;
			}
		}	
		cards.Add(card);
		newCards.Add (new MetaCard(card));
		commodity.Add(card);
		
		// for analytics
		if (Cash() - oldTotal > 0)
		{
			analTotalCash += Cash() - oldTotal;
		}
	}

	/// <summary>
	/// Removes the first card with this InternalID, first recording a copy in deletedCards and
	/// taking it out of the commodity totals; an unknown ID does nothing.
	/// </summary>
	void RemoveCard(MetaID internalID)
	{
		for (int i = 0; i < cards.Count; ++i)
		{
			if (cards[i].InternalID == internalID)
			{
				deletedCards.Add (new MetaCard(cards[i]));
				commodity.Sub(cards[i]);
				cards.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Starts a new change period: oldCards gets a new MetaCard built from each current card, and
	/// the new, deleted, modified and delta lists are emptied. AddCard and RemoveCard fill those
	/// lists until the next snapshot.
	/// </summary>
	public void SnapshotCards()
	{
		oldCards = new List<MetaCard>();
		foreach (MetaCard card in cards)
		{
			oldCards.Add(new MetaCard(card));
		}
		newCards = new List<MetaCard>();
		deletedCards = new List<MetaCard>();
		modifiedCards = new List<MetaCard>();
		deltaCards = new List<MetaCard>();
	}
	
	/// <summary>
	/// Rebuilds deltaCards from modifiedCards since the last snapshot. Only commodity, ability,
	/// jigsaw and access cards that also appear in oldCards by ExternalID are kept, each with its
	/// value set to new minus old. Example: cash of 100 at the snapshot and 250 now gives a delta
	/// card of 150. A card updated twice appears twice, because modifiedCards gets one entry per
	/// update.
	/// </summary>
	public List<MetaCard> DeltaCards()
	{
		deltaCards = new List<MetaCard>();
		foreach (MetaCard newCard in modifiedCards)
		{
			if (	!newCard.IsCommodityCard() && !newCard.IsAbilityCard() && !newCard.IsJigsawCard()
      				&& !newCard.IsAccessCard()
				)
      			{
				continue;	// added or deleted normally
      			}
			// Matched by ExternalID, not InternalID, so when several old cards share a kind the
			// first one found is used.
			MetaCard oldCard = FindExtIDInList(oldCards, newCard.ExternalID);
			if (oldCard == null)
				continue;

			MetaCard delta = new MetaCard(newCard);
			delta.SetValue(newCard.GetValue() - oldCard.GetValue());
			deltaCards.Add(delta);
		}
		return deltaCards;
	}

	public MetaCard FindCard(MetaID internalID)
	{
		for (int i = 0; i < cards.Count; ++i)
		{
			if (cards[i].InternalID == internalID)
				return cards[i];
		}
		return null;
	}

	/// <summary>
	/// Counts cards by external ID, whatever their values.
	/// </summary>
	public int CountCards(int externalID)
	{
		int count = 0;
		foreach (MetaCard card in cards)
		{
			if (card.ExternalID == externalID)
			{
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the first card with this external ID, or null; int arguments select this overload,
	/// and MetaID arguments select the internal-ID one above.
	/// </summary>
	public MetaCard FindCard(int externalID)
	{
		for (int i = 0; i < cards.Count; ++i)
		{
			if (cards[i].ExternalID == externalID)
			{
				return cards[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Throws ArgumentNullException for an unknown friendly ID, as the other definition lookups in
	/// this class do.
	/// </summary>
	public bool GetIsCommodity(string friendlyID)
	{
		CardDefinition def = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromFriendlyID(friendlyID);
		
		if (def == null) throw new System.ArgumentNullException();

		return commodity.ValidExtID(def.externalID);
	}

	/// <summary>
	/// Finds the first held ability card whose ID rounds down to the given base. Example: a held
	/// 10007 has base 10005, so it matches when called with 10005.
	/// </summary>
	public MetaCard FindBaseAbilityCard(int externalID)
	{
		for (int i = 0; i < cards.Count; ++i)
		{
			if (!cards[i].IsAbilityCard())
			{
				continue;
			}
			int baseExtID = cards[i].ExternalID - (cards[i].ExternalID % 5);	// ABILITY LEVELS MULTIPLES OF 5 OFFSET
			if (baseExtID == externalID)
			{
				return cards[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same rounding from a definition: 10007 gives 10005, and 10005 gives itself.
	/// </summary>
	int BaseAbilityCard(CardDefinition def)
	{
		return def.externalID - (def.externalID % 5);			// ABILITY LEVELS MULTIPLES OF 5 OFFSET
	}
	
	/// <summary>
	/// Ability cards are recognised only by an external ID between 10000 and 11999 inclusive.
	/// </summary>
	bool IsAbilityCard(CardDefinition def)
	{
		if (def.externalID < 10000) return false;
		if (def.externalID > 11999) return false;
		return true;
	}

	/// <summary>
	/// The parameter shadows the cards field, so this searches the list passed in.
	/// </summary>
	MetaCard FindExtIDInList(List<MetaCard> cards, int externalID)
	{
		foreach (MetaCard card in cards)
		{
			if (card.ExternalID == externalID )
			{
				return card;
			}
		}
		return null;
	}

	// PvP CODE
	//	========

	string PvPGetBaseFriendly(MetaCard card)
	{
		// Base of a PvP card: its external ID rounded down to a multiple of 100, turned into a
		// friendly ID. Example: 30417 is looked up as 30400.
		return MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(card.ExternalID - (card.ExternalID % 100));
	}

	/// <summary>
	/// Each pvpVIPFreeConsumables entry is read as a stage base friendly ID, a ':', and a
	/// comma-separated list of defender base friendly IDs. The result is true when an entry for
	/// this stage's base lists the defender's base, using exact string comparison.
	/// </summary>
	public bool PvPPossibleFreeSlot(MetaCard stage, MetaCard defender)
	{
		string stageFriendly = PvPGetBaseFriendly(stage);
		string defenderFriendly = PvPGetBaseFriendly(defender);

		foreach (string str in MetaConstsManager.metaConsts.pvpVIPFreeConsumables)
		{
			string[] stage_specs = str.Split(':');
			if (stage_specs[0] == stageFriendly)
			{
				string[] cons_specs = stage_specs[1].Split(',');
				foreach (string cons in cons_specs)
				{
					if (cons == defenderFriendly)
					{
						return true;
					}
				}
			}
		}

		return false;
	}


	
	/// <summary>
	/// Adds the F counts from the JSON in Data[0] of every PvP stage card; a card with no data
	/// array, an empty array or an empty first string adds nothing.
	/// </summary>
	public int PvPUsedFreeSlots()
	{
		List<MetaCard> cards = MonoSingletonAuto<ProfileManager>.Instance.GetCards();			// returns reference
		
		if (cards == null)
		{
			return 0;
		}
		
		int used = 0;
		
		foreach (MetaCard card in cards)
		{
			if (!card.IsPVPStageCard()) continue;
			
			if (card.Data == null) continue;							// nothing on stage
			if (card.Data.Length == 0) continue;
			if (card.Data[0].Length == 0) continue;				// nothing on stage
			
			MetaPvPDataStruct pvpData = JsonMapper.ToObject<MetaPvPDataStruct>(card.Data[0]);
			
			used += pvpData.F;
		}

		return used;
	}

	/// <summary>
	/// All three checks must pass: the VIP level allows free slots, the stage and defender pairing
	/// is listed, and the slots already used are below the VIP maximum. Example: a maximum of 3
	/// with 3 used gives false.
	/// </summary>
	public bool PvPDefenderIsFree(MetaCard stage, MetaCard defender)
	{
		int maxFreeSlots = MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPLevel(VIPToken()).freePvPConsume;
		// A VIP level without free slots ends the check before the config scan and card count run.
		if (maxFreeSlots == 0)
		{
			return false;
		}
		
		if (!PvPPossibleFreeSlot(stage, defender))
		{
			return false;
		}
		
		int used = PvPUsedFreeSlots();
		
		if (used >= maxFreeSlots)
		{
			return false;
		}
		
		return true;
	}


	/// <summary>
	/// Commodity totals by fixed external ID; CheckCriteria's VIP rule uses the same ID that
	/// VIPToken reads.
	/// </summary>
	public int Gold(){ return commodity.Get(18000); }
	public int Cash(){ return commodity.Get(18001); }
	public int XP(){ return commodity.Get(18002); }
	public int Progression(){ return commodity.Get(18009); }
	public int Token(){ return commodity.Get(18011); }
	public int VIPToken(){ return commodity.Get(18012); }
	public int Trophies(){ return commodity.Get(18013); }

	public int AttributeAny(){ return commodity.Get(18003); }
	public int AttributeAttack(){ return commodity.Get(18004); }
	public int AttributeArmour(){ return commodity.Get(18005); }
	public int AttributeHealth(){ return commodity.Get(18006); }
	public int AttributeRecovery(){ return commodity.Get(18007); }
	public int AttributeBusiness(){ return commodity.Get(18008); }

	/// <summary>
	/// Each attribute value is base plus level times increment. Example: base 100, three attack
	/// levels and an increment of 10 give 130.
	/// </summary>
	public int AttributeAttackValue(){ return MetaConstsManager.metaConsts.playerBaseAttack + AttributeAttack() * MetaConstsManager.metaConsts.playerAttackIncrement; }
	public int AttributeArmourValue(){ return MetaConstsManager.metaConsts.playerBaseArmour + AttributeArmour() * MetaConstsManager.metaConsts.playerArmourIncrement; }
	public int AttributeHealthValue(){ return MetaConstsManager.metaConsts.playerBaseHealth + AttributeHealth() * MetaConstsManager.metaConsts.playerHealthIncrement; }
	public int AttributeRecoveryValue(){ return MetaConstsManager.metaConsts.playerBaseRecovery + AttributeRecovery() * MetaConstsManager.metaConsts.playerRecoveryIncrement; }
	public int AttributeBusinessValue(){ return MetaConstsManager.metaConsts.playerBaseBusiness + AttributeBusiness() * MetaConstsManager.metaConsts.playerBusinessIncrement; }

	/// <summary>
	/// Increment per level for an attribute, or 0 for any value outside the enum's five members.
	/// </summary>
	public int GetAttributeIncrement(Attribute att)
	{
		switch (att)
		{
		case Attribute.Attack: return MetaConstsManager.metaConsts.playerAttackIncrement;
		case Attribute.Armour: return MetaConstsManager.metaConsts.playerArmourIncrement;
		case Attribute.Health: return MetaConstsManager.metaConsts.playerHealthIncrement;
		case Attribute.Recovery: return MetaConstsManager.metaConsts.playerRecoveryIncrement;
		case Attribute.Business: return MetaConstsManager.metaConsts.playerBusinessIncrement;
		default: return 0;
		}
	}

	/// <summary>
	/// Piecewise-linear integer remap. The first half-open range from[i-1]..from[i] that contains
	/// raw is mapped onto to[i-1]..to[i], using only as many points as the shorter array has.
	/// Example: from {0,100,200}, to {0,50,150} and raw 150 give 50 + 50 × 100 / 100 = 100. Raw
	/// outside every range, including raw equal to the last from point, returns unchanged, as do
	/// arrays with fewer than two common points; integer division truncates.
	/// </summary>
	public int AttributeRemapValue(int raw, int[] from, int[] to)
	{
		int remapped = raw;
		int arrayMin = Mathf.Min(from.Length, to.Length);
		if (arrayMin >= 2)
		{
			for (int i = 1; i < arrayMin; ++i)
			{
				if (raw >= from[i-1] && raw < from[i])
				{
					remapped = to[i-1] + (raw - from[i-1]) * (to[i] - to[i-1]) / (from[i] - from[i-1]);
					break;
				}
			}
		}
		return remapped;
	}

	public int AttributeAttackRemapValue() { return AttributeRemapValue(AttributeAttackValue(), MetaConstsManager.metaConsts.playerAttackRemapFrom, MetaConstsManager.metaConsts.playerAttackRemapTo); }
	public int AttributeArmourRemapValue() { return AttributeRemapValue(AttributeArmourValue(), MetaConstsManager.metaConsts.playerArmourRemapFrom, MetaConstsManager.metaConsts.playerArmourRemapTo); }
	/// <summary>
	/// Health, recovery and business are remapped by MetaConstsManager rather than by
	/// AttributeRemapValue.
	/// </summary>
	public int AttributeHealthRemapValue() { return MetaConstsManager.HealthRemap(AttributeHealthValue()); }
	public int AttributeRecoveryRemapValue() { return MetaConstsManager.RecoveryRemap(AttributeRecoveryValue()); }
	public int AttributeBusinessRemapValue() { return MetaConstsManager.BusinessRemap(AttributeBusinessValue()); }

	/// <summary>
	/// Maps the four weapon type names to their jigsaw piece commodities; matching is
	/// case-sensitive, and any other name gives 0.
	/// </summary>
	public int GetJigsawPiecesForType (string wepType)
	{
		switch (wepType)
		{
		case "Automatic":
			return AutomaticJigsawPieces();
		case "Pistol":
			return PistolJigsawPieces();
		case "Shotgun":
			return ShotgunJigsawPieces();
		case "Rifle":
			return RifleJigsawPieces();
		default:
			return 0;
		}	
	}
	
	public int PistolJigsawPieces()
	{
		return commodity.Get(4000);
	}
	
	public int ShotgunJigsawPieces()
	{
		return commodity.Get(4001);
	}
	
	public int RifleJigsawPieces()
	{
		return commodity.Get(4002);
	}
	
	public int AutomaticJigsawPieces()
	{
		return commodity.Get(4003);
	}

	/// <summary>
	/// Overloads look a commodity up in CommodityManager by friendly ID or by external ID.
	/// </summary>
	public int Commodity(string friendlyID)
	{
		return commodity.Get(friendlyID);
	}

	public int Commodity( int externalID)
	{
		return commodity.Get(externalID);
	}
    
	/// <summary>
	/// Buff values are those BuffManager derives from plots through UpdatePlot.
	/// </summary>
	public float GetBuff(BuffManager.Buffs buffIndex)
	{
		return buff.GetBuff( buffIndex );
	}

	public float PlotBuffHealthRestoreRate()
	{
		return buff.GetBuff( BuffManager.Buffs.PlotHealthRestoreRate );
	}
	
	public float PlotBuffDiscountWeaponPrice()
	{
		return buff.GetBuff( BuffManager.Buffs.PlotDiscountWeaponPrice );
	}

	public List<MetaCartel> GetCartelOverviews()
	{
		return cartelOverviews;
	}

	/// <summary>
	/// Applies one plot: its building's buff goes to BuffManager, and the plot replaces the entry
	/// with the same ID or is appended. A plot with ExternalID 0 adds no buff.
	/// </summary>
	void UpdatePlot(MetaPlot plot)
	{
    		if (plots == null)    // JUST IN CASE NO PLOT CARDS EXIST
    		{
			plots = new List<MetaPlot>();
		}
		
		if (plot.ExternalID != 0)
		{
			MapPlotBuildings.Info buildingInfo = null;
			
			// When no upgrade is pending, the current building's buff applies. While one is in
			// progress, the ID minus one is used, so the buff stays at the level already finished:
			// ExternalID 205 that is still upgrading uses 204's buff.
			if (plot.TimeTillUpgrade.IsInThePast())
			{
					// MAX LEVEL : ignore building in progress
					buildingInfo = MapPlotBuildings.GetFromExternalID(plot.ExternalID);
			}
			else
			{
					// IN PROGRESS:
					buildingInfo = MapPlotBuildings.GetFromExternalID(plot.ExternalID - 1);
			}
			// An ID with no building info adds no buff.
			if (buildingInfo != null )
			{
				buff.UpdatePlotBuff(buildingInfo.buffType, buildingInfo.buffValue);
			}
		}
		
		
		for (int i = 0; i < plots.Count; ++i)
		{
			if (plots[i].ID == plot.ID )
			{
				// Replacing keeps the plot's position in the list.
				plots[i] = plot;				
				return;
			}
		}
		
		plots.Add(plot);
	}

	// only used on non server defined value: purchase of cash (no userlevel multiplier only businesslevel multiplier)
	public int CalulateCashCap()
	{
    	// Sums storedCash over plots that have a building. A plot still building, or whose reward
    	// is not yet taken, counts at the previous level, and IDs with no building info are
    	// skipped. Example: a finished plot at 204 and one still building at 301 add storedCash
    	// for 204 and 300.
    	int cap = 0;
		
		foreach (MetaPlot plot in plots)
		{
			// sort out base values for different status plots
			if (plot.ExternalID == 0) 
			{
				continue;		// ignore empty
			}

			int extID = plot.ExternalID;
			// ignore incomplete values from server
			if (plot.IsBuilding() || plot.RewardTaken == false)		
			{       
				extID = plot.ExternalID - 1;
			}
			MapPlotBuildings.Info buildingInfo = MapPlotBuildings.GetFromExternalID(extID);

			if (buildingInfo  == null)
			{
				continue;
			}

			cap += buildingInfo.storedCash;
		}
		return cap;
	}
	
	/// <summary>
	/// Update-or-insert of a chest by ID, creating the list first if it is null.
	/// </summary>
	void UpdateChest(MetaChest chest)
	{
		if (chests == null)    // JUST IN CASE NO PLOT CARDS EXIST
		{
			chests = new List<MetaChest>();
		}
		
		for (int i = 0; i < chests.Count; ++i)
		{
			if (chests[i].ID == chest.ID)
			{
				chests[i] = chest;
				return;
			}
		}
		
		chests.Add (chest);
	}

	/// <summary>
	/// Removes the first chest with this ID; an unknown ID is ignored.
	/// </summary>
	void RemoveChest(int ID)
	{
		for (int i = 0; i < chests.Count; ++i)
		{
			if (chests[i].ID == ID)
			{
				chests.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Login handler flags that suppress the ProfileError4 and ProfileError7 prompts while true;
	/// they are set to false when the handler is created and after each successful social login.
	/// </summary>
	public bool ProfileError4Notified { get; set; }
	public bool ProfileError7Notified { get; set; }

	public enum Attribute
	{
		Attack, Armour, Health, Recovery, Business
	}

	/// <summary>
	/// Meaning of the profilePermutation int returned by QueryGameCentre; -1 is the local
	/// not-yet-known value that ClearCards sets.
	/// </summary>
	public enum ProfilePermutationEnum
	{
		Unknown = -1,
		
		Unknown0 = 0,

		// Unlinked unsecured profiles (social account not linked)
		NoAuthAccountProfNotLinked = 1,

		// Linked unsecured profiles (social account linked but not secured)
		NoAuthAccountProfLinked = 2,
		
		// Social profile just secured
		AuthAccountJustLinkedToThisProf = 3,
		
		// User switching to new social profile (profile no longer secured)
		AuthAccountNotLinkedProfLinked = 4,
		
		// User switching to unlinked profile (no longer using social account for profile)
		AuthAccountLinkedProfNotLinked = 5,
		
		// User switching to secured profile that they logged in before
		AuthAccountLinkedToThisProf = 6,
		
		// A (P1) secured profile, then the user switches social account to profile (P2) linked to a different social account.
		AuthAccountLinkedProfLinkedToOther = 7,
	}

	/// <summary>
	/// Creates the login handler only once, so later calls keep the existing one.
	/// </summary>
	void SetLoginHandler()
	{
		if ( loginHandler == null )
		{
			loginHandler = new LoginHandlerUnitySocial(this, LoginHandlerUnitySocial.GoogleParams);
			this.ProfileError4Notified = false;
			this.ProfileError7Notified = false;
		}
	}

	/// <summary>
	/// Falls back to A, the provider that LoginHandlerBasic uses, when no handler exists.
	/// </summary>
	public string GetLoginHandlerAuthProvider()
	{
		if ( loginHandler != null )
		{
			return loginHandler.AuthProvider;
		}
		return "A";
	}

	public bool IsLoginHandlerExecuting()
	{
		if ( loginHandler != null )
		{
			return loginHandler.IsExecuting;
		}
		return false;
	}

	public void SetDialogHandler( ILoginDialogHandler handler )
	{
		this.dialogHandler = handler;
	}

	/// <summary>
	/// A plain cast; a server value outside the declared members still casts, and the checks below
	/// treat it as not secured.
	/// </summary>
	public ProfilePermutationEnum GetProfilePermutationEnum()
	{
		return (ProfilePermutationEnum) this.ProfilePermutation;
	}

	/// <summary>
	/// Secured means permutations 2, 3, 4, 6 and 7; 0, 1, 5 and -1 are not.
	/// </summary>
	public bool IsProfileSecured()
	{
		ProfilePermutationEnum prof = GetProfilePermutationEnum();
		switch ( prof )
		{
		case ProfilePermutationEnum.NoAuthAccountProfLinked:
		case ProfilePermutationEnum.AuthAccountJustLinkedToThisProf:
		case ProfilePermutationEnum.AuthAccountNotLinkedProfLinked:
		case ProfilePermutationEnum.AuthAccountLinkedToThisProf:
		case ProfilePermutationEnum.AuthAccountLinkedProfLinkedToOther:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the two permutations in which the current social account is linked to this profile
	/// count.
	/// </summary>
	public bool IsProfileSecuredAgainstCurrentSocialAccount()
	{
		ProfilePermutationEnum prof = GetProfilePermutationEnum();

		return (prof == ProfilePermutationEnum.AuthAccountJustLinkedToThisProf ||
		        prof == ProfilePermutationEnum.AuthAccountLinkedToThisProf);
	}

	/// <summary>
	/// True for the permutations from 3 to 7, whose names all begin with AuthAccount.
	/// </summary>
	public bool DoesProfilePermutationInferSocialAccount()
	{
		ProfilePermutationEnum prof = GetProfilePermutationEnum();
		switch (prof)
		{
		case ProfilePermutationEnum.AuthAccountJustLinkedToThisProf:
		case ProfilePermutationEnum.AuthAccountNotLinkedProfLinked:
		case ProfilePermutationEnum.AuthAccountLinkedProfNotLinked:
		case ProfilePermutationEnum.AuthAccountLinkedToThisProf:
		case ProfilePermutationEnum.AuthAccountLinkedProfLinkedToOther:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the handler's Login coroutine on this object; with no handler the callback gets Error
	/// at once, which HandleServerBoot turns into ReportFailed.
	/// </summary>
	void LoginAsync(LoginHandler.LoginDelegate del)
	{
		if (loginHandler != null)
		{
			StartCoroutine( loginHandler.Login(del) );
		}
		else if ( del != null )
		{
			del(LoginHandler.LoginResult.Error);
		}
	}

	private CharacterCard DEPRECATEDtempCharCard;
	
	public CharacterCard DEPRECATEDCrewMemberCard(int crewSlot)			// DEPRECATED
	{
		return DEPRECATEDtempCharCard;
	}
	
	public string DEPRECATEDCrewCharacterAsset(CharacterCard card)		// DEPRECATED
	{
		return string.Empty;
	}
	
	public string DEPRECATEDCrewCharacterAsset(int crewSlot)
	{
		return string.Empty;
	}

	public CharacterCard[] DEPRECATEDCharacterCards()
	{
		return new CharacterCard[]{DEPRECATEDtempCharCard};
	}

	public string DEPRECATEDClientData() {
		return string.Empty;
	}

	public Profile DEPRECATEDGetProfileDelta()
	{
		return null;		// the server no longer sends a profile delta
	}
	
	// Until we migrate the server
	public void ForceRestart()
	{
		// Only sets Stopped, which Update moves to InProgress on the next frame; Update does not
		// start WaitForInit.
		logInStatus = LogInStatus.Stopped;
	}

	// DEPRECATED (used only within the server now)
	static ServerDataManager.ServerResponseDel momento;
	static Dictionary<string, int> inventory;

	internal void DEPRECATEDRemoveTemporaryWeapon()
	{
	}

	/// <summary>
	/// Placeholder card that the DEPRECATED crew accessors return.
	/// </summary>
	public void DEPRECATEDCreateStartingCharCard()
	{
		DEPRECATEDtempCharCard = new CharacterCard ();
	}
}
