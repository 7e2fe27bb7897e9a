
/// <summary>
/// Plain data holder for seven integer reward amounts plus a special-type value, with no logic of
/// its own.
/// </summary>
public class DEPRECATEDMetaRewardProfile {
	public int DEPRECATEDtimeMoney;
    public int DEPRECATEDskillMoney;
    public int DEPRECATEDciviliansMoney;
    public int DEPRECATEDfellowMoney;
    public int DEPRECATEDstarsRP;
    public int DEPRECATEDaccuracyMoney;
    public int DEPRECATEDmissionCompleteMoney;
    public DEPRECATEDPostBoxItemID DEPRECATEDspecialType;
}
