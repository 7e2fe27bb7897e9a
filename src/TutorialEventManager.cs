/*
 * Tracks which tutorials the player has finished and which should show now. LoadData fills the
 * definitions from a server JSON file, keyed by friendly ID; ReadStatus_Async then reads
 * "profileID:0/1" entries from the profile's client data into a completion map, and must run after
 * LoadData because it walks the definitions to default missing entries to false. Queries combine
 * completion, the current onboarding set and the profile's criteria check. Consume and Reset flip
 * a flag, mark it dirty and send the whole map back through WriteStatus_Async, while the nag
 * counters go to player prefs separately.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialEventManager : MonoSingletonAuto<TutorialEventManager> 
{
	/// <summary>
	/// One tutorial's definition; friendlyID is its lookup key here and profileID keys its
	/// completion flag, so definitions sharing a profileID share one flag.
	/// </summary>
	public class TutorialData
	{
		public int[] onBoardingSet;
		public string friendlyID;
		public string profileID;
		public string[] criteria;

		//variable data
		public string[] data;

	}

	/// <summary>
	/// friendlyID to definition, filled by LoadData.
	/// </summary>
	private Dictionary<string, TutorialData> 	tutorialDataMap 	= new Dictionary<string, TutorialData>();
	/// <summary>
	/// profileID to completion flag, filled by ReadStatus_Async and changed by Consume and Reset.
	/// </summary>
	private Dictionary<string, bool>			tutorialStatus		= new Dictionary<string, bool>();

	public List<TutorialData>					tutorialData
	{
		get;
		private set;
	}

	private bool								tutorialStatusDirty	= false;
	/// <summary>
	/// Counts writes in flight; WriteStatus_Async waits while it is above zero so writes do not
	/// overlap.
	/// </summary>
	private int									statusWriteRequests = 0;

	[HideInInspector]
	public bool									debugNewTutorial	= true;

	public string								weaponRarityUnlocked			= String.Empty;
	public string								weaponTypeUnlocked				= String.Empty;

	/// <summary>
	/// Matched against each definition's onBoardingSet; nothing in this class changes it from 0.
	/// </summary>
	private int									currentOnBoardingSet			= 0;
	public LevelController.LevelExitReason 		prevMissionExitReason			= LevelController.LevelExitReason.none;
	public int 									missionsSinceCrewDeathNag		= 0;
	public int 									missionsSinceSwatDeathNag		= 0;
	public int 									missionsSinceBossDeathNag		= 0;
	public int 									missionsSinceArmourDeathNag		= 0;
	public int 									missionsSinceGachaDeathNag		= 0;
	public int									missionsSinceNewClothesNag		= 0;
	public int 									missionsSinceAffordableWeaponNag= 0;

	void Awake()
	{
		// Defers to OnBeginBootFlow, which resets per-boot state.
		EventManager.AddListener("OnBeginBootFlow", (obj, args) =>
		{
			OnBeginBootFlow();
		});
	}

	public void LoadData()
	{
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("HeistTutorialData.JSON", (data)=>
		{
            bool success = true;
			try 
			{ 
				// The callback returns false if parsing throws or yields null; on success each
				// definition is indexed, and a repeated friendlyID keeps the last one.
				tutorialData = ZalleLix.ToObject<List<TutorialData>>(data, ZalleLix.JsonLib.FastJson);
				if (tutorialData == null) 
				{
                    success = false;
				} 
				else 
				{
					foreach(TutorialData td in tutorialData)
					{
						tutorialDataMap[td.friendlyID] = td;
					}
				}
			} 
			catch(Exception) 
			{ 
                success = false;
		    }

            return success;
		});
	}

	//---------------------------------------------------------------------------
	// should be called on the next frame after the player manager has been init
	//---------------------------------------------------------------------------
	public IEnumerator ReadStatus_Async()
	{
		bool requestDone  = false;
		bool requestError = false;

		MonoSingletonAuto<ProfileManager>.Instance.RequestGetClientData((error)=>
		{
			requestDone  = true;
			requestError = error;
		});

		// Polls once per frame until the profile request's callback fires.
		while(!requestDone)
			yield return 0;

		// On error the old flags are kept rather than cleared, and the method still goes on to
		// default missing entries and load prefs.
		if(requestError)
			ServerErrorHandler.ProcessServerError();
		else
			tutorialStatus.Clear();

		if(!requestError && MonoSingletonAuto<ProfileManager>.Instance.ClientData != null && MonoSingletonAuto<ProfileManager>.Instance.ClientData.Length > 0)
		{
			foreach(string field in MonoSingletonAuto<ProfileManager>.Instance.ClientData)
			{
				string[] parts = field.Split(':');

				// Entries need exactly one colon: "intro:1" sets intro to true, any value other
				// than "0" counts as true, and "a:b:c" is skipped.
				if(parts.Length == 2)
				{
					tutorialStatus[parts[0]] = (parts[1]=="0")? false:true;
				}
			}
		}

		foreach(TutorialData data in tutorialData)
		{
			// Gives every defined tutorial a flag so IsComplete can index by profileID without a
			// missing key.
			if(!tutorialStatus.ContainsKey(data.profileID))
				tutorialStatus[data.profileID] = false;
		}

        LoadPrefs();
	}

	public void SavePrefs()
	{
		// Nag counters persist on the device in player prefs, not in the server client data.
		PlayerPrefsHelper.WriteInt("CrewDeathMiss", missionsSinceCrewDeathNag);
		PlayerPrefsHelper.WriteInt("SwatDeathMiss", missionsSinceSwatDeathNag);
		PlayerPrefsHelper.WriteInt("BossDeathMiss",	missionsSinceBossDeathNag);
		PlayerPrefsHelper.WriteInt("ArmourDeathMiss", missionsSinceArmourDeathNag);
		PlayerPrefsHelper.WriteInt("CardsDeathMiss", missionsSinceGachaDeathNag);
		PlayerPrefsHelper.WriteInt("NewClothesMiss", missionsSinceNewClothesNag);
		PlayerPrefsHelper.WriteInt("AffordableWeaponMiss", missionsSinceAffordableWeaponNag);
	}

	public void LoadPrefs()
	{
		missionsSinceCrewDeathNag = PlayerPrefsHelper.ReadInt("CrewDeathMiss", 0);
		missionsSinceSwatDeathNag = PlayerPrefsHelper.ReadInt("SwatDeathMiss", 0);
		missionsSinceBossDeathNag = PlayerPrefsHelper.ReadInt("BossDeathMiss", 0);
		missionsSinceArmourDeathNag = PlayerPrefsHelper.ReadInt("ArmourDeathMiss", 0);
		missionsSinceGachaDeathNag = PlayerPrefsHelper.ReadInt("CardsDeathMiss", 0);
		missionsSinceNewClothesNag = PlayerPrefsHelper.ReadInt("NewClothesMiss", 0);
		missionsSinceAffordableWeaponNag = PlayerPrefsHelper.ReadInt("AffordableWeaponMiss", 0);
	}

	//---------------------------------------------------------------------------
	// call this manually when changing tutorial data, it will send the data to
	// the server, if the data hasn't changed it will return immediately
	//---------------------------------------------------------------------------
	public IEnumerator WriteStatus_Async()
	{
		// Returns at once when nothing has changed since the last write.
		if(!tutorialStatusDirty)
			yield break;

		while(statusWriteRequests > 0)
			yield return 0;

		statusWriteRequests++;

		List<string> writeList = new List<string>();

		// Sends the full map, one "profileID:0" or "profileID:1" string per flag, not just the
		// changed entry.
		foreach(KeyValuePair<string, bool> pair in tutorialStatus)
		{
			string data = pair.Key + ":" + ((pair.Value == false)? "0" : "1");

			writeList.Add(data);
		}

		bool requestComplete = false;
		bool requestError = false;

		MonoSingletonAuto<ProfileManager>.Instance.RequestSetClientData(writeList.ToArray(), (error)=>
		{
			requestComplete = true;
			requestError = error;
		});

		while(!requestComplete)
			yield return 0;

		// Cleared even when the request failed, so that state is sent again only after the next
		// change.
		tutorialStatusDirty = false;
		statusWriteRequests--;

		if(requestError)
		{
			ServerErrorHandler.ProcessServerError();
		}
	}

	public static String FirstCardShuffle()
	{
		// Fixed friendly ID of one tutorial, for callers to pass to the ID-based methods.
		return "firstCardShuffleNew";
	}

	public bool IsActive(string id)
	{
		if(!tutorialDataMap.ContainsKey(id))
			return false;

		return IsActive(tutorialDataMap[id]);
	}

	public TutorialData GetActive(string id)
	{
		if(!IsActive(id))
			return null;

		return tutorialDataMap[id];
	}
	
	public bool IsComplete(string friendlyID)
	{
		if(!tutorialDataMap.ContainsKey(friendlyID))
			return false;

		TutorialData data = tutorialDataMap[friendlyID];

		// Indexes the status map directly, so ReadStatus_Async must have run first; before that a
		// known ID throws.
		return tutorialStatus[data.profileID];
	}

	public bool IsPending(string friendlyID)
	{
		if(!tutorialDataMap.ContainsKey(friendlyID))
			return false;

		// Pending means defined but neither showing now nor done, for example when its criteria
		// are not yet met.
		if(IsActive(friendlyID))
			return false;

		if(IsComplete(friendlyID))
			return false;

		return true;
	}

	public TutorialData GetData(string id)
	{
		// Unlike the other lookups there is no guard, so an unknown id throws.
		return tutorialDataMap[id];
	}

	public List<TutorialData> GetActive()
	{
		List<TutorialData> ret = new List<TutorialData>();

		if(tutorialData != null)
		{
			foreach(TutorialData data in tutorialData)
			{
				if(IsActive(data))
					ret.Add(data);
			}

			// Reversed so the last-defined active tutorial comes first.
			ret.Reverse();			
		}

		return ret;
	}

	public void Consume(string id)
	{
		if(!tutorialDataMap.ContainsKey(id))
			return;

		TutorialData data = tutorialDataMap[id];
		tutorialStatus[data.profileID] = true;
		tutorialStatusDirty = true;

		// Does not wait; use Consume_Async to wait for the server write.
		StartCoroutine(WriteStatus_Async());
	}

	public IEnumerator Consume_Async(string id)
	{
		if(!tutorialDataMap.ContainsKey(id))
			yield break;

		TutorialData data = tutorialDataMap[id];
		tutorialStatus[data.profileID] = true;
		tutorialStatusDirty = true;

		yield return StartCoroutine(WriteStatus_Async());
	}

	public void Reset(string id)
	{
		if(!tutorialDataMap.ContainsKey(id))
			return;

		TutorialData data = tutorialDataMap[id];
		// Returns the tutorial to not-done and sends that to the server.
		tutorialStatus[data.profileID] = false;
		tutorialStatusDirty = true;
		
		StartCoroutine(WriteStatus_Async());
	}

	/// <summary>
	/// Active means not yet done, listed for the current onboarding set, and passing every profile
	/// criterion (CheckCriteria returns no errors); a profileID missing from the status map counts
	/// as not done.
	/// </summary>
	private bool IsActive(TutorialData data)
	{
		//if we'v already done it, don't show we we're using onBoardingSet restirction
		if(tutorialStatus.ContainsKey(data.profileID) && tutorialStatus[data.profileID])
		{
			return false;
		}

		bool valid = data.onBoardingSet.Contains(currentOnBoardingSet);

		if(!valid)
			return false;

		List<string> err = MonoSingletonAuto<ProfileManager>.Instance.CheckCriteria(data.criteria);

		return (err.Count == 0);
	}

	// we have to use this method instead of Awake because the tutorialEvent manager initialises before the playermanager
	public void OnBeginBootFlow()
	{
		// Clears the previous mission's exit reason and the tutorial arrow type at the start of
		// each boot flow.
		prevMissionExitReason = LevelController.LevelExitReason.none;
		UITutorialArrowHelpers.tutorialType = UITutorialArrowHelpers.TutorialType.None;
	}
}
