/*
 * Holds a player's profile fields and turns them into a text dump with one value per line.
 * ToString reads most values from its own fields. It asks the ProfileManager singleton for GetUID,
 * GetAnalID, current health and card lookups. It asks the CardDefinitionManager singleton to turn
 * card external IDs into friendly IDs, so both singletons must be usable whenever ToString runs.
 */
using UnityEngine;

public class Profile {

	/// <summary>
	/// Set to three, which matches the three DEPRECATEDCrewSlots values 0 to 2.
	/// </summary>
	public static readonly int DEPRECATEDMaxCrewMembers = 3;

	public MetaUTF8String Name;
	public string AdminID;
	public MetaID CartelUID;
	public MetaID ReqCartelMsg;
	public ServerTime FirstLogin;
	public string InviteID;
	public float Health;
	public ServerTime LastHealthUpdate;
	public string FaceBookID;
	public bool PendingPurchase = false;
	public MetaID WeaponInternalID;
	public MetaID BodyInternalID;
	public bool Specere;
	public int LastXPReward;
	public int LastIncomeReward;
	public bool InviteUsed;
	public bool BeatenTheBank;
	public int IconLeaguePersonal;
	public ServerTime HaloPersonal;
    public int NGC4826 = 0;
    public int RainDay = 0;
    public ServerTime RainLastTime;
	public int InitialRewardIndex;
	public ServerTime InitialRewardTime;
	public int ConstantRewardIndex;
	public ServerTime ConstantRewardTime;
	public string[] ConsumedOffers;
	public ServerTime ChatBanUntil; // null for the immediate future, otherwise the time until which the user is banned
	public string DEPRECATEDclientString;
	public enum DEPRECATEDCrewSlots 
    { 
		DEPRECATEDcrewSlot0 = 0,
		DEPRECATEDcrewSlot1 = 1,
		DEPRECATEDcrewSlot2 = 2
	}
	
	public override string ToString() {
		string s = string.Empty;
		// Each entry is followed by a newline; a null reference field adds empty text to the line
		// rather than throwing.
		s += Name+"\n";
		s += "ProfID "+ MonoSingletonAuto<ProfileManager>.Instance.GetUID()+"\n";
		s += "AnalID "+ MonoSingletonAuto<ProfileManager>.Instance.GetAnalID()+"\n";
		s += "AdminID "+AdminID+"\n";
		s += "InviteID "+InviteID+"\n";
		s += "InviteUsed "+InviteUsed+"\n";
		s += "BeatenTheBank "+BeatenTheBank+"\n";
		s += "Cartel "+CartelUID+"\n";
		s += "Cartel request "+ReqCartelMsg+"\n";
		s += "FirstLogin "+FirstLogin+"\n";
		s += "FaceBookID "+FaceBookID+"\n";
		s += "PendingPurchase "+PendingPurchase+"\n";
		s += "IconLeaguePersonal "+IconLeaguePersonal+"\n";
		s += "HaloPersonal "+HaloPersonal+"\n";
        s += "NGC4826 " + NGC4826 +"\n";
        s += "RainDay " + RainDay + "\n";
        s += "RainLastTime " + RainLastTime + "\n";
		s += "InitialRewardIndex "+InitialRewardIndex+"\n";
		s += "InitialRewardTime "+InitialRewardTime+"\n";
		s += "ConstantRewardIndex "+ConstantRewardIndex+"\n";
		s += "ConstantRewardTime "+ConstantRewardTime+"\n";
		// The ban line appears only when ChatBanUntil is set and still in the future, so a null or
		// past ban prints nothing.
		if ( ChatBanUntil != null && ChatBanUntil.IsInTheFuture() ) s += "Chat Ban "+ChatBanUntil.ToString()+"\n";
		
		// A null offer array is skipped; otherwise each consumed offer gets its own line.
		if (ConsumedOffers != null) {
			foreach(var offer in ConsumedOffers) {
				s += "ConsumedOffers "+offer+"\n";
			}
		}

		// Prints ProfileManager's Health() rather than this object's Health field.
		s += "Health "+MonoSingletonAuto<ProfileManager>.Instance.Health()+"\n";
		// The weapon line is added only when the ID is valid and the card is found; it shows the
		// friendly ID, not the external one.
		if (WeaponInternalID.Valid()) { 
			var weapon = MonoSingletonAuto<ProfileManager>.Instance.FindCard(WeaponInternalID);
			if( weapon != null ) {
				var tmp = MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(weapon.ExternalID);
				s += "Weapon "+tmp+"\n";
			}
		} 
		// Same rule as the weapon line: an invalid ID or a missing card leaves the body line out.
		if (BodyInternalID.Valid()) {
			var body = MonoSingletonAuto<ProfileManager>.Instance.FindCard(BodyInternalID);
			if( body != null ) {
				var tmp = MonoSingletonAuto<CardDefinitionManager>.Instance.ExternalIDToFriendlyID(body.ExternalID);
				s += "Body "+tmp+"\n";
			}
		}
		return s;
	}
}
