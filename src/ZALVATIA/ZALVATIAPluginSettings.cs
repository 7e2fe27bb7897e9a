/*
 * Keeps per-service identifiers and keys as strings in a single ScriptableObject, reached only
 * through static properties backed by the lazily resolved Instance. Every field defaults to an
 * empty string. Every setter stores a new value and calls DirtyEditor only when the value differs
 * from the stored one. Values are split by platform and, for some services, by sandbox and
 * production, and nothing here chooses between those variants, so callers pick the property they
 * need.
 */
using UnityEngine;

namespace ZALVATIA
{
	public class ZALVATIAPluginSettings : ScriptableObject
	{
		private const string PluginSettingsAssetName = "ZALVATIAPluginSettings";
		private const string PluginSettingsPath = "Resources";
		private const string PluginSettingsAssetExtension = ".asset";

		private static ZALVATIAPluginSettings instance;

		/// <summary>
		/// On first access this loads the ZALVATIAPluginSettings asset from a Resources folder. If
		/// none is found, it creates a new instance with every field empty, which nothing here
		/// saves, so reads then return empty strings. The cached reference is reused until Unity
		/// reports the object destroyed, and then the lookup runs again.
		/// </summary>
		private static ZALVATIAPluginSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load(PluginSettingsAssetName) as ZALVATIAPluginSettings;

					if (instance == null)
					{
						// If not found, autocreate the asset object.
						instance = ScriptableObject.CreateInstance<ZALVATIAPluginSettings>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// SerializeField lets the private field be saved in the asset and edited in the Inspector,
		/// and other code reads it only through the matching static property.
		/// </summary>
		[SerializeField]
		private string keenSandboxProjectID = string.Empty;
		/// <summary>
		/// The change test uses string inequality, which compares by value. Assigning an equal
		/// string is ignored, but assigning null to an empty field counts as a change, and later
		/// reads return that null.
		/// </summary>
		public static string KeenSandboxProjectID
		{
			set
			{
				if (Instance.keenSandboxProjectID != value)
				{
					Instance.keenSandboxProjectID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenSandboxProjectID;
			}
		}

		/// <summary>
		/// The write key and the read key are separate fields, and the same pair repeats for the
		/// production project below.
		/// </summary>
		[SerializeField]
		private string keenSandboxProjectWriteKey = string.Empty;
		public static string KeenSandboxProjectWriteKey
		{
			set
			{
				if (Instance.keenSandboxProjectWriteKey != value)
				{
					Instance.keenSandboxProjectWriteKey = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenSandboxProjectWriteKey;
			}
		}

		[SerializeField]
		private string keenSandboxProjectReadKey = string.Empty;
		public static string KeenSandboxProjectReadKey
		{
			set
			{
				if (Instance.keenSandboxProjectReadKey != value)
				{
					Instance.keenSandboxProjectReadKey = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenSandboxProjectReadKey;
			}
		}

		/// <summary>
		/// These are the production counterparts of the three sandbox fields above, and both sets
		/// coexist independently.
		/// </summary>
		[SerializeField]
		private string keenProductionProjectID = string.Empty;
		public static string KeenProductionProjectID
		{
			set
			{
				if (Instance.keenProductionProjectID != value)
				{
					Instance.keenProductionProjectID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenProductionProjectID;
			}
		}

		[SerializeField]
		private string keenProductionProjectWriteKey = string.Empty;
		public static string KeenProductionProjectWriteKey
		{
			set
			{
				if (Instance.keenProductionProjectWriteKey != value)
				{
					Instance.keenProductionProjectWriteKey = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenProductionProjectWriteKey;
			}
		}

		[SerializeField]
		private string keenProductionProjectReadKey = string.Empty;
		public static string KeenProductionProjectReadKey
		{
			set
			{
				if (Instance.keenProductionProjectReadKey != value)
				{
					Instance.keenProductionProjectReadKey = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.keenProductionProjectReadKey;
			}
		}

		/// <summary>
		/// This group holds one game ID per platform and, unlike the AdColony and Chartboost
		/// groups, has no Amazon entry.
		/// </summary>
		[SerializeField]
		private string unityAdsAndroidGameID = string.Empty;
		public static string UnityAdsAndroidGameID
		{
			set
			{
				if (Instance.unityAdsAndroidGameID != value)
				{
					Instance.unityAdsAndroidGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.unityAdsAndroidGameID;
			}
		}

		[SerializeField]
		private string unityAdsIosGameID = string.Empty;
		public static string UnityAdsIosGameID
		{
			set
			{
				if (Instance.unityAdsIosGameID != value)
				{
					Instance.unityAdsIosGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.unityAdsIosGameID;
			}
		}

		/// <summary>
		/// Each AdColony block holds an app ID, a zone ID and a V4VCSecret, and the block is
		/// repeated for Android, Amazon, iOS and sandbox.
		/// </summary>
		[SerializeField]
		private string adColonyAndroidAppID = string.Empty;
		public static string AdColonyAndroidAppID
		{
			set
			{
				if (Instance.adColonyAndroidAppID != value)
				{
					Instance.adColonyAndroidAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAndroidAppID;
			}
		}

		[SerializeField]
		private string adColonyAndroidZoneID = string.Empty;
		public static string AdColonyAndroidZoneID
		{
			set
			{
				if (Instance.adColonyAndroidZoneID != value)
				{
					Instance.adColonyAndroidZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAndroidZoneID;
			}
		}

		[SerializeField]
		private string adColonyAndroidV4VCSecret = string.Empty;
		public static string AdColonyAndroidV4VCSecret
		{
			set
			{
				if (Instance.adColonyAndroidV4VCSecret != value)
				{
					Instance.adColonyAndroidV4VCSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAndroidV4VCSecret;
			}
		}

		[SerializeField]
		private string adColonyAmazonAppID = string.Empty;
		public static string AdColonyAmazonAppID
		{
			set
			{
				if (Instance.adColonyAmazonAppID != value)
				{
					Instance.adColonyAmazonAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAmazonAppID;
			}
		}

		[SerializeField]
		private string adColonyAmazonZoneID = string.Empty;
		public static string AdColonyAmazonZoneID
		{
			set
			{
				if (Instance.adColonyAmazonZoneID != value)
				{
					Instance.adColonyAmazonZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAmazonZoneID;
			}
		}

		[SerializeField]
		private string adColonyAmazonV4VCSecret = string.Empty;
		public static string AdColonyAmazonV4VCSecret
		{
			set
			{
				if (Instance.adColonyAmazonV4VCSecret != value)
				{
					Instance.adColonyAmazonV4VCSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyAmazonV4VCSecret;
			}
		}

		[SerializeField]
		private string adColonyIosAppID = string.Empty;
		public static string AdColonyIosAppID
		{
			set
			{
				if (Instance.adColonyIosAppID != value)
				{
					Instance.adColonyIosAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyIosAppID;
			}
		}

		[SerializeField]
		private string adColonyIosZoneID = string.Empty;
		public static string AdColonyIosZoneID
		{
			set
			{
				if (Instance.adColonyIosZoneID != value)
				{
					Instance.adColonyIosZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyIosZoneID;
			}
		}

		[SerializeField]
		private string adColonyIosV4VCSecret = string.Empty;
		public static string AdColonyIosV4VCSecret
		{
			set
			{
				if (Instance.adColonyIosV4VCSecret != value)
				{
					Instance.adColonyIosV4VCSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonyIosV4VCSecret;
			}
		}

		/// <summary>
		/// The sandbox block sits beside the platform blocks and does not replace any of them.
		/// </summary>
		[SerializeField]
		private string adColonySandboxAppID = string.Empty;
		public static string AdColonySandboxAppID
		{
			set
			{
				if (Instance.adColonySandboxAppID != value)
				{
					Instance.adColonySandboxAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonySandboxAppID;
			}
		}

		[SerializeField]
		private string adColonySandboxZoneID = string.Empty;
		public static string AdColonySandboxZoneID
		{
			set
			{
				if (Instance.adColonySandboxZoneID != value)
				{
					Instance.adColonySandboxZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonySandboxZoneID;
			}
		}

		[SerializeField]
		private string adColonySandboxV4VCSecret = string.Empty;
		public static string AdColonySandboxV4VCSecret
		{
			set
			{
				if (Instance.adColonySandboxV4VCSecret != value)
				{
					Instance.adColonySandboxV4VCSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.adColonySandboxV4VCSecret;
			}
		}

		/// <summary>
		/// Chartboost pairs an app ID with a secret for each of Android, Amazon and iOS.
		/// </summary>
		[SerializeField]
		private string chartboostAndroidAppID = string.Empty;
		public static string ChartboostAndroidAppID
		{
			set
			{
				if (Instance.chartboostAndroidAppID != value)
				{
					Instance.chartboostAndroidAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostAndroidAppID;
			}
		}

		[SerializeField]
		private string chartboostAndroidSecret = string.Empty;
		public static string ChartboostAndroidSecret
		{
			set
			{
				if (Instance.chartboostAndroidSecret != value)
				{
					Instance.chartboostAndroidSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostAndroidSecret;
			}
		}

		[SerializeField]
		private string chartboostAmazonAppID = string.Empty;
		public static string ChartboostAmazonAppID
		{
			set
			{
				if (Instance.chartboostAmazonAppID != value)
				{
					Instance.chartboostAmazonAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostAmazonAppID;
			}
		}

		[SerializeField]
		private string chartboostAmazonSecret = string.Empty;
		public static string ChartboostAmazonSecret
		{
			set
			{
				if (Instance.chartboostAmazonSecret != value)
				{
					Instance.chartboostAmazonSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostAmazonSecret;
			}
		}

		[SerializeField]
		private string chartboostIosAppID = string.Empty;
		public static string ChartboostIosAppID
		{
			set
			{
				if (Instance.chartboostIosAppID != value)
				{
					Instance.chartboostIosAppID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostIosAppID;
			}
		}

		[SerializeField]
		private string chartboostIosSecret = string.Empty;
		public static string ChartboostIosSecret
		{
			set
			{
				if (Instance.chartboostIosSecret != value)
				{
					Instance.chartboostIosSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.chartboostIosSecret;
			}
		}

		/// <summary>
		/// Vungle, Leadbolt and Fuse below each have only Android and iOS entries.
		/// </summary>
		[SerializeField]
		private string vungleAndroidGameID = string.Empty;
		public static string VungleAndroidGameID
		{
			set
			{
				if (Instance.vungleAndroidGameID != value)
				{
					Instance.vungleAndroidGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.vungleAndroidGameID;
			}
		}

		[SerializeField]
		private string vungleIosGameID = string.Empty;
		public static string VungleIosGameID
		{
			set
			{
				if (Instance.vungleIosGameID != value)
				{
					Instance.vungleIosGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.vungleIosGameID;
			}
		}

		[SerializeField]
		private string leadboltAndroidGameID = string.Empty;
		public static string LeadboltAndroidGameID
		{
			set
			{
				if (Instance.leadboltAndroidGameID != value)
				{
					Instance.leadboltAndroidGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.leadboltAndroidGameID;
			}
		}

		[SerializeField]
		private string leadboltIosGameID = string.Empty;
		public static string LeadboltIosGameID
		{
			set
			{
				if (Instance.leadboltIosGameID != value)
				{
					Instance.leadboltIosGameID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.leadboltIosGameID;
			}
		}

		[SerializeField]
		private string fuseAndroidZoneID = string.Empty;
		public static string FuseAndroidZoneID
		{
			set
			{
				if (Instance.fuseAndroidZoneID != value)
				{
					Instance.fuseAndroidZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.fuseAndroidZoneID;
			}
		}

		[SerializeField]
		private string fuseIosZoneID = string.Empty;
		public static string FuseIosZoneID
		{
			set
			{
				if (Instance.fuseIosZoneID != value)
				{
					Instance.fuseIosZoneID = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.fuseIosZoneID;
			}
		}

		/// <summary>
		/// The key and the secret are independent fields, and setting one does not touch the other.
		/// </summary>
		[SerializeField]
		private string twitterKey = string.Empty;
		public static string TwitterKey
		{
			set
			{
				if (Instance.twitterKey != value)
				{
					Instance.twitterKey = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.twitterKey;
			}
		}

		[SerializeField]
		private string twitterSecret = string.Empty;
		public static string TwitterSecret
		{
			set
			{
				if (Instance.twitterSecret != value)
				{
					Instance.twitterSecret = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.twitterSecret;
			}
		}

		/// <summary>
		/// The display name is the only Facebook value kept here.
		/// </summary>
		[SerializeField]
		private string facebookDisplayName = string.Empty;
		public static string FacebookDisplayName
		{
			set
			{
				if (Instance.facebookDisplayName != value)
				{
					Instance.facebookDisplayName = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.facebookDisplayName;
			}
		}

		/// <summary>
		/// This runs after each change made through a setter, and with an empty body a change
		/// affects only the in-memory object.
		/// </summary>
		static void DirtyEditor()
		{
		}
	}
}
