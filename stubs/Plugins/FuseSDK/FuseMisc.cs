// Stand-in for the Fuse Powered (Fuseboxx) ad SDK's FuseMisc types: option keys (distinct names; the SDK's own
// key strings are not known here) and the event argument types.
namespace FuseMisc
{
	public static class Constants
	{
		public const string RewardedAdOptionKey_ShowPreRoll = "RewardedAdOptionKey_ShowPreRoll";

		public const string RewardedAdOptionKey_ShowPostRoll = "RewardedAdOptionKey_ShowPostRoll";
	}

	public struct FuseError
	{
	}

	public struct RewardedInfo
	{
	}

	public struct IAPOfferInfo
	{
	}

	public struct VGOfferInfo
	{
	}
}
