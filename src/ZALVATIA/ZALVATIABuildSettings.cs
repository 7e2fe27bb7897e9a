/*
 * Stores build options in a single ScriptableObject that each static property reads and writes
 * through the lazily resolved Instance. Every setter compares the new value with the stored one
 * and only assigns it and calls DirtyEditor when they differ, so repeating a value has no effect.
 * Some setters change more than their own field. AmazonBuild rewrites the Android manifest on
 * disk, and BuildTypeIndex resets the debugging flags and applies a preset to the Final, Retail,
 * QA and AnalyticsProduction flags. Turning DeployToDevice off also turns GlobalCompress off.
 */
using System;
using System.IO;
using UnityEngine;

namespace ZALVATIA
{
	public class ZALVATIABuildSettings : ScriptableObject
	{
		private const string BuildSettingsAssetName = "ZALVATIABuildSettings";
		private const string BuildSettingsPath = "Resources";
		private const string BuildSettingsAssetExtension = ".asset";

		private static ZALVATIABuildSettings instance;

		/// <summary>
		/// On first access this loads the asset named ZALVATIABuildSettings from a Resources
		/// folder. If none exists, it creates a fresh in-memory object whose fields hold the
		/// declared defaults, and nothing here saves that object as an asset. Later accesses reuse
		/// the cached reference. If Unity has destroyed the object, its overloaded null check is
		/// true and the lookup runs again.
		/// </summary>
		private static ZALVATIABuildSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load(BuildSettingsAssetName) as ZALVATIABuildSettings;

					if (instance == null)
					{
						// If not found, autocreate the asset object.
						instance = ScriptableObject.CreateInstance<ZALVATIABuildSettings>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// SerializeField keeps the private field saved with the asset and editable in the
		/// Inspector, while code goes through the static property.
		/// </summary>
		[SerializeField]
		private bool isEnabled = false;
		public static bool IsEnabled
		{
			set
			{
				if (Instance.isEnabled != value)
				{
					Instance.isEnabled = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.isEnabled;
			}
		}

		/// <summary>
		/// The iOS, Android and Amazon groups each keep their own product name, identifier and
		/// version, and nothing here copies values between them.
		/// </summary>
		[SerializeField]
		private string iosProductName = "Game";
		public static string iOSProductName
		{
			set
			{
				if (Instance.iosProductName != value)
				{
					Instance.iosProductName = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.iosProductName;
			}
		}

		[SerializeField]
		private string iosBundleIdentifier = "com.fenleren.*";
		public static string iOSBundleIdentifier
		{
			set
			{
				if (Instance.iosBundleIdentifier != value)
				{
					Instance.iosBundleIdentifier = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.iosBundleIdentifier;
			}
		}

		[SerializeField]
		private string iosBundleVersion = "0.0";
		public static string iOSBundleVersion
		{
			set
			{
				if (Instance.iosBundleVersion != value)
				{
					Instance.iosBundleVersion = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.iosBundleVersion;
			}
		}

		[SerializeField]
		private string iosBuild = "0.0";
		public static string iOSBuild
		{
			set
			{
				if (Instance.iosBuild != value)
				{
					Instance.iosBuild = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.iosBuild;
			}
		}

		[SerializeField]
		private string androidProductName = "Game";
		public static string AndroidProductName
		{
			set
			{
				if (Instance.androidProductName != value)
				{
					Instance.androidProductName = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidProductName;
			}
		}

		[SerializeField]
		private string androidBundleIdentifier = "com.fenleren.*";
		public static string AndroidBundleIdentifier
		{
			set
			{
				if (Instance.androidBundleIdentifier != value)
				{
					Instance.androidBundleIdentifier = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidBundleIdentifier;
			}
		}

		[SerializeField]
		private string androidBundleVersion = "0.0";
		public static string AndroidBundleVersion
		{
			set
			{
				if (Instance.androidBundleVersion != value)
				{
					Instance.androidBundleVersion = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidBundleVersion;
			}
		}

		[SerializeField]
		private int androidBundleVersionCode = 1;
		public static int AndroidBundleVersionCode
		{
			set
			{
				if (Instance.androidBundleVersionCode != value)
				{
					Instance.androidBundleVersionCode = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidBundleVersionCode;
			}
		}

		[SerializeField]
		private bool useAPKExpansionFiles = false;
		public static bool UseAPKExpansionFiles
		{
			set
			{
				if (Instance.useAPKExpansionFiles != value)
				{
					Instance.useAPKExpansionFiles = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.useAPKExpansionFiles;
			}
		}

		[SerializeField]
		private bool amazonBuild = false;
		public static bool AmazonBuild
		{
			set
			{
				// The field is set before the manifest is touched. If reading or writing the file
				// throws, the flag has already changed and DirtyEditor is not reached.
				if (Instance.amazonBuild != value)
				{
					Instance.amazonBuild = value;

					// The manifest is located under Application.dataPath at
					// Plugins/Android/AndroidManifest.xml.
					string path = Path.Combine(Application.dataPath, "Plugins/Android/AndroidManifest.xml");
					string text = File.ReadAllText(path);

					if (Instance.amazonBuild)
					{
						// If the END marker is already preceded by an opening comment tag, the
						// block is already active and the edit is skipped. Example: "<!--
						// UNCOMMENT HERE FOR AMAZON START ... UNCOMMENT HERE FOR AMAZON END -->"
						// becomes "<!-- UNCOMMENT HERE FOR AMAZON START --> ... <!-- UNCOMMENT
						// HERE FOR AMAZON END -->". This closes the comment after START and opens
						// a new one before END, so the lines between become live XML.
						if (!text.Contains("<!-- UNCOMMENT HERE FOR AMAZON END -->"))
						{
							text = text	.Replace("UNCOMMENT HERE FOR AMAZON START", "UNCOMMENT HERE FOR AMAZON START -->")
										.Replace("UNCOMMENT HERE FOR AMAZON END -->", "<!-- UNCOMMENT HERE FOR AMAZON END -->");
						}
					}
					else
					{
						// This is the reverse edit. It removes the closing tag after START and the
						// opening tag before END, so the block is one comment again, and it is
						// skipped when the block is already commented.
						if (text.Contains("<!-- UNCOMMENT HERE FOR AMAZON END -->"))
						{
							text = text	.Replace("UNCOMMENT HERE FOR AMAZON START -->", "UNCOMMENT HERE FOR AMAZON START")
										.Replace("<!-- UNCOMMENT HERE FOR AMAZON END -->", "UNCOMMENT HERE FOR AMAZON END -->");
						}
					}

					// The whole file is written back even when neither marker was found and the
					// text is unchanged.
					File.WriteAllText(path, text);

					DirtyEditor();
				}
			}
			get
			{
				return Instance.amazonBuild;
			}
		}

		[SerializeField]
		private bool androidRelease = false;
		public static bool AndroidRelease
		{
			set
			{
				if (Instance.androidRelease != value)
				{
					Instance.androidRelease = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidRelease;
			}
		}

		[SerializeField]
		private string androidKeystore = string.Empty;
		public static string AndroidKeystore
		{
			set
			{
				if (Instance.androidKeystore != value)
				{
					Instance.androidKeystore = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidKeystore;
			}
		}

		[SerializeField]
		private string androidKeystorePassword = "password";
		public static string AndroidKeystorePassword
		{
			set
			{
				if (Instance.androidKeystorePassword != value)
				{
					Instance.androidKeystorePassword = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidKeystorePassword;
			}
		}

		[SerializeField]
		private string androidAlias = string.Empty;
		public static string AndroidAlias
		{
			set
			{
				if (Instance.androidAlias != value)
				{
					Instance.androidAlias = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidAlias;
			}
		}

		[SerializeField]
		private string androidAliasPassword = "password";
		public static string AndroidAliasPassword
		{
			set
			{
				if (Instance.androidAliasPassword != value)
				{
					Instance.androidAliasPassword = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.androidAliasPassword;
			}
		}

		[SerializeField]
		private string amazonProductName = "Game";
		public static string AmazonProductName
		{
			set
			{
				if (Instance.amazonProductName != value)
				{
					Instance.amazonProductName = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.amazonProductName;
			}
		}

		[SerializeField]
		private string amazonBundleIdentifier = "com.fenleren.*";
		public static string AmazonBundleIdentifier
		{
			set
			{
				if (Instance.amazonBundleIdentifier != value)
				{
					Instance.amazonBundleIdentifier = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.amazonBundleIdentifier;
			}
		}

		[SerializeField]
		private string amazonBundleVersion = "0.0";
		public static string AmazonBundleVersion
		{
			set
			{
				if (Instance.amazonBundleVersion != value)
				{
					Instance.amazonBundleVersion = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.amazonBundleVersion;
			}
		}

		[SerializeField]
		private int amazonBundleVersionCode = 1;
		public static int AmazonBundleVersionCode
		{
			set
			{
				if (Instance.amazonBundleVersionCode != value)
				{
					Instance.amazonBundleVersionCode = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.amazonBundleVersionCode;
			}
		}

		/// <summary>
		/// BuildTypeIndex presets also set this flag, so a later index change overwrites a value
		/// assigned here.
		/// </summary>
		[SerializeField]
		private bool finalBuild = false;
		public static bool FinalBuild
		{
			set
			{
				if (Instance.finalBuild != value)
				{
					Instance.finalBuild = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.finalBuild;
			}
		}

		[SerializeField]
		private bool retailBuild = false;
		public static bool RetailBuild
		{
			set
			{
				if (Instance.retailBuild != value)
				{
					Instance.retailBuild = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.retailBuild;
			}
		}

		/// <summary>
		/// Every BuildTypeIndex preset sets this to false, so a true value lasts only until the
		/// index next changes to one of 0 to 4.
		/// </summary>
		[SerializeField]
		private bool qaBuild = false;
		public static bool QABuild
		{
			set
			{
				if (Instance.qaBuild != value)
				{
					Instance.qaBuild = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.qaBuild;
			}
		}

		[SerializeField]
		private bool debugDefine = false;
		public static bool DebugDefine
		{
			set
			{
				if (Instance.debugDefine != value)
				{
					Instance.debugDefine = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.debugDefine;
			}
		}

		[SerializeField]
		private bool analyticsProduction = false;
		public static bool AnalyticsProduction
		{
			set
			{
				if (Instance.analyticsProduction != value)
				{
					Instance.analyticsProduction = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.analyticsProduction;
			}
		}

		/// <summary>
		/// Every BuildTypeIndex change resets this to true and resets DevelopmentBuild,
		/// ScriptDebugging and AutoConnectProfiler to false.
		/// </summary>
		[SerializeField]
		private bool autoRunPlayer = true;
		public static bool AutoRunPlayer
		{
			set
			{
				if (Instance.autoRunPlayer != value)
				{
					Instance.autoRunPlayer = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.autoRunPlayer;
			}
		}

		[SerializeField]
		private bool developmentBuild = false;
		public static bool DevelopmentBuild
		{
			set
			{
				if (Instance.developmentBuild != value)
				{
					Instance.developmentBuild = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.developmentBuild;
			}
		}

		[SerializeField]
		private bool scriptDebugging = false;
		public static bool ScriptDebugging
		{
			set
			{
				if (Instance.scriptDebugging != value)
				{
					Instance.scriptDebugging = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.scriptDebugging;
			}
		}

		[SerializeField]
		private bool autoConnectProfiler = false;
		public static bool AutoConnectProfiler
		{
			set
			{
				if (Instance.autoConnectProfiler != value)
				{
					Instance.autoConnectProfiler = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.autoConnectProfiler;
			}
		}

		/// <summary>
		/// This field is public, so assigning it directly skips the preset applied by the
		/// BuildTypeIndex setter.
		/// </summary>
		[SerializeField]
		public int buildTypeIndex = 0;
		public static int BuildTypeIndex
		{
			set
			{
				if (Instance.buildTypeIndex != value)
				{
					// The index is stored first because the switch below reads it back from
					// Instance.
					Instance.buildTypeIndex = value;

					// These four flags go through their own setters, each of which calls
					// DirtyEditor only if its value actually changes.
					AutoRunPlayer = true;
					DevelopmentBuild = false;
					ScriptDebugging = false;
					AutoConnectProfiler = false;

					// Preset 0 clears FinalBuild, RetailBuild, QABuild and AnalyticsProduction.
					// Presets 1, 2 and 3 set only FinalBuild, and preset 4 also sets RetailBuild
					// and AnalyticsProduction. Any other index matches no case and leaves those
					// four flags as they were. Example: changing 0 to 4 ends with FinalBuild,
					// RetailBuild and AnalyticsProduction true, QABuild false, AutoRunPlayer true
					// and the three debugging flags false.
					switch (Instance.buildTypeIndex)
					{
						case 0 :
							FinalBuild = false;
							RetailBuild = false;
							QABuild = false;
							AnalyticsProduction = false;
							break;

						case 1 :
							FinalBuild = true;
							RetailBuild = false;
							QABuild = false;
							AnalyticsProduction = false;
							break;

						case 2 :
							FinalBuild = true;
							RetailBuild = false;
							QABuild = false;
							AnalyticsProduction = false;
							break;

						case 3 :
							FinalBuild = true;
							RetailBuild = false;
							QABuild = false;
							AnalyticsProduction = false;
							break;

						case 4 :
							FinalBuild = true;
							RetailBuild = true;
							QABuild = false;
							AnalyticsProduction = true;
							break;
					}

					DirtyEditor();
				}
			}
			get
			{
				return Instance.buildTypeIndex;
			}
		}

		[SerializeField]
		private bool cleanData = true;
		public static bool CleanData
		{
			set
			{
				if (Instance.cleanData != value)
				{
					Instance.cleanData = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.cleanData;
			}
		}

		[SerializeField]
		private bool ignoreDependencies = false;
		public static bool IgnoreDependencies
		{
			set
			{
				if (Instance.ignoreDependencies != value)
				{
					Instance.ignoreDependencies = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.ignoreDependencies;
			}
		}

		[SerializeField]
		private bool deployToDevice = true;
		public static bool DeployToDevice
		{
			set
			{
				if (Instance.deployToDevice != value)
				{
					Instance.deployToDevice = value;

					// Only the change to false cascades: GlobalCompress is forced off, and
					// switching DeployToDevice back on leaves GlobalCompress as it is.
					if (!Instance.deployToDevice)
                    {
						GlobalCompress = false;
					}

					DirtyEditor();
				}
			}
			get
			{
				return Instance.deployToDevice;
			}
		}

		/// <summary>
		/// The DeployToDevice setter also writes this field, and setting it to true here does not
		/// change DeployToDevice.
		/// </summary>
		[SerializeField]
		private bool globalCompress = true;
		public static bool GlobalCompress
		{
			set
			{
				if (Instance.globalCompress != value)
				{
					Instance.globalCompress = value;
					DirtyEditor();
				}
			}
			get
			{
				return Instance.globalCompress;
			}
		}

		/// <summary>
		/// Each setter calls this after a change, and its body is empty, so nothing happens beyond
		/// the field assignment.
		/// </summary>
		static void DirtyEditor()
		{
		}
	}
}
