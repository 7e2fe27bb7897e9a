/*
 * Runs the special buildings on the main menu map: a cinema, a print factory, PVP enemy bases and
 * Canada bases, each wrapping a ResourceItemRaw placed under its holder's "Resource" child, plus a
 * base class for the property option panels. Each building is bound to its map object, has
 * InstallUI load its building prefab, and is then updated per frame. The cinema polls video ad
 * availability and mirrors it in PlayerPrefs and its model's timeline, and the print factory plays
 * on or off ranges from the daily login state. Canada bases keep a mission UID, a start time and a
 * win count in PlayerPrefs, offering a new mission once per wait cycle.
 */
using UnityEngine;
using System;

public sealed partial class MenuMode_MainMenu : MenuMode
{
	public sealed partial class MapUI
	{
		/// <summary>
		/// Map building whose model, income icon and sparkles show whether a video ad can be
		/// watched; PlayAd opens the cinema mode or a closed prompt.
		/// </summary>
		private class CinemaUI
		{
			private GameObject goHolder;
			private GameObject goCinemaSparkles;
			private Camera mapCamera;
			public ResourceItemRaw resourceItem;
			private bool isBound;
			private bool inAvailableAdCheck;
			/// <summary>
			/// Starts at the current time, so the first availability check runs on the first Update
			/// after the frame that clears isBound.
			/// </summary>
			private DateTime timeUntilNextAvailableAdCheck = DateTime.Now;
			/// <summary>
			/// Seconds between availability checks.
			/// </summary>
			private double adCheckFrequency = 10.0;
			public void Bind(GameObject go, Camera mapCamera, GameObject goCinemaSparkles)
			{
				this.isBound = true;
				this.goHolder = go;
				this.mapCamera = mapCamera;
				// Dividing by DefinitionScalar keeps the model's size independent of the UI
				// definition scale. Example: with DefinitionScalar 2 the scale is 0.006.
				float num = 0.012f / UIManager.DefinitionScalar;
				GameObject gameObject = Helper.FindInChildren(go, "Resource");
				// Everything below, including resourceItem and the sparkles, is only set up when
				// the holder has a "Resource" child.
				if (gameObject != null)
				{
					this.resourceItem = new MenuMode_MainMenu.MapUI.ResourceItemRaw(MenuMode_MainMenu.specialStateCinema, null, null);
					this.resourceItem.go3DMapItem.transform.parent = gameObject.transform;
					this.resourceItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.1f, 0f);
					this.resourceItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.resourceItem.go3DMapItem.transform.localScale = new Vector3(num, num, num);
					this.resourceItem.buildingModelScaleFactor = 2f;
					this.resourceItem.go3DMapItem.gameObject.SetActive(true);
					// The income icon is reused as the ad-available marker; Update turns it on and
					// off.
					this.resourceItem.uiImageHasIncome.AtlasSprite = "TokensSmall_Icon";
					this.resourceItem.uiImageHasIncome.Width = 44f;
					this.goCinemaSparkles = goCinemaSparkles;
					this.goCinemaSparkles.transform.parent = this.resourceItem.go3DMapItem.transform;
					// The sparkles are parented to the model so they follow it. Their depth offset
					// scales with DefinitionScalar.
					this.goCinemaSparkles.transform.localPosition = new Vector3(0f, 110f, UIManager.DefinitionScalar * 40f);
					this.goCinemaSparkles.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.goCinemaSparkles.transform.localScale = new Vector3(1f, 1f, 1f);
					this.resourceItem.uiElementBankrupt.gameObject.SetActive(false);
					this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
					this.resourceItem.uiElementProgressRoot.gameObject.SetActive(false);
					this.resourceItem.uiIconImage.gameObject.SetActive(false);
					// Sparkles start hidden and appear only after a check finds an ad.
					this.goCinemaSparkles.SetActive(false);
					GameObject gameObject2 = Helper.FindInChildren(this.goHolder, "PF_MET_DriveIn_10(Clone)");
					if (gameObject2 != null)
					{
						ZALVATIA.TimelineController component = gameObject2.GetComponent<ZALVATIA.TimelineController>();
						// The drive-in model starts on its closed range; Update switches it to
						// Cinema_ON.
						component.PlayRange("Cinema_OFF", false);
					}
				}
			}
			public void InstallUI()
			{
				// isBound is true only from Bind until the next Update, so the prefab is loaded
				// only if InstallUI is called in that window.
				if (this.isBound)
				{
					string path = "Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_DriveIn_10.prefab";
					this.resourceItem.LoadMaterial(path);
				}
			}
			public void Update()
			{
				if (this.isBound)
				{
					// The first Update after Bind only clears isBound and skips the check.
					this.isBound = false;
					return;
				}
				if (!this.inAvailableAdCheck && this.timeUntilNextAvailableAdCheck < DateTime.Now)
				{
					this.inAvailableAdCheck = true;
					bool flag = MonoSingleton<MenuController>.Instance.VideoAdAvailable();
					// The last seen availability is kept in PlayerPrefs, so the open sound plays
					// only when the value changes, including across sessions. It plays only on a
					// change to available, with the model shown and the icon not already showing.
					bool flag2 = PlayerPrefsHelper.ReadBool("AdAvailable", false);
					if (flag2 != flag)
					{
						PlayerPrefsHelper.WriteBool("AdAvailable", flag);
						if (this.resourceItem.go3DMapItem.activeInHierarchy && flag && !this.resourceItem.uiElementHasIncome.gameObject.activeInHierarchy)
						{
							Fabric.EventManager.Instance.PostEvent("Hud/CinemaOpen", Fabric.EventAction.PlaySound);
						}
					}
					GameObject gameObject = Helper.FindInChildren(this.goHolder, "PF_MET_DriveIn_10(Clone)");
					// Cinema_ON is started when no range is active or a different one is; a
					// Cinema_ON range already playing is not restarted.
					if (this.resourceItem.go3DMapItem.activeInHierarchy && flag && gameObject != null)
					{
						ZALVATIA.TimelineController component = gameObject.GetComponent<ZALVATIA.TimelineController>();
						if (component.ActiveRange == null)
						{
							component.PlayRange("Cinema_ON", false);
						}
						else if (component.ActiveRange.identifier != "Cinema_ON")
						{
							component.PlayRange("Cinema_ON", false);
						}
					}
					// Icon and sparkles follow availability on every check.
					this.resourceItem.uiElementHasIncome.gameObject.SetActive(flag);
					this.goCinemaSparkles.SetActive(flag);
					// Example: a check at 12:00:00 sets the next one for 12:00:10.
					this.timeUntilNextAvailableAdCheck = DateTime.Now + TimeSpan.FromSeconds(this.adCheckFrequency);
					this.inAvailableAdCheck = false;
				}
			}
			public void Disable()
			{
				this.resourceItem.go3DMapItem.SetActive(false);
			}
			public void KillPlayingEffects()
			{
				if (this.resourceItem != null)
				{
					this.resourceItem.KillPlayingEffects();
				}
				if (this.goCinemaSparkles != null)
				{
					this.goCinemaSparkles.SetActive(false);
				}
			}
			public void PlayAd()
			{
				// The wish to watch is counted in analytics before availability is checked, so it
				// is recorded even when the closed prompt follows.
				MonoSingletonAuto<AnalyticsDataManager>.Instance.CinemaAdWanted();
				bool flag = MonoSingleton<MenuController>.Instance.VideoAdAvailable();
				if (flag)
				{
					MenuController.TransitionToMode(MenuController.MenuModes.cinema);
				}
				else
				{
					ModalDialog modalDialog = ModalDialog.FindDialogObject("UIRoot:Dialog");
					if (modalDialog != null && modalDialog.SetDialogCamera(MenuController.CurrentPrimaryMenuScene()))
					{
						modalDialog.SetActionHandler(null, true);
						modalDialog.SetCloseHandler(null, true);
						modalDialog.InvokeDialogForText(TextManager.Msg("CINEMA_ClosedPrompt_Title"), TextManager.Msg("CINEMA_ClosedPrompt_Desc"), TextManager.Msg("CINEMA_ClosedPrompt_ButtonText"));
					}
				}
			}
		}
		/// <summary>
		/// Map building whose model plays PrintFactory_ON or PrintFactory_OFF from the daily login
		/// state.
		/// </summary>
		private class PrintFactoryUI
		{
			private GameObject goHolder;
			private Camera mapCamera;
			public ResourceItemRaw resourceItem;
			private bool isBound;
			private ZALVATIA.TimelineController timeline;
			/// <summary>
			/// -1 matches neither 0 nor 1, so the first Update that finds a timeline always plays a
			/// range.
			/// </summary>
			private int currCombinedActive = -1;
			public void Bind(GameObject go, Camera mapCamera)
			{
				this.isBound = true;
				this.goHolder = go;
				this.mapCamera = mapCamera;
				float num = 0.01f / UIManager.DefinitionScalar;
				GameObject gameObject = Helper.FindInChildren(go, "Resource");
				if (gameObject != null)
				{
					this.resourceItem = new MenuMode_MainMenu.MapUI.ResourceItemRaw(MenuMode_MainMenu.specialStatePrintFactory, null, null);
					this.resourceItem.go3DMapItem.transform.parent = gameObject.transform;
					this.resourceItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.1f, 0f);
					this.resourceItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.resourceItem.go3DMapItem.transform.localScale = new Vector3(num, num, num);
					this.resourceItem.buildingModelScaleFactor = 2f;
					this.resourceItem.go3DMapItem.gameObject.SetActive(true);
					this.resourceItem.uiImageHasIncome.AtlasSprite = "TokensSmall_Icon";
					this.resourceItem.uiElementBankrupt.gameObject.SetActive(false);
					this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
					this.resourceItem.uiElementProgressRoot.gameObject.SetActive(false);
					this.resourceItem.uiIconImage.gameObject.SetActive(false);
					// Cleared on rebind so that Update looks up the new model's timeline and plays
					// its range again.
					this.timeline = null;
					this.currCombinedActive = -1;
				}
			}
			public void InstallUI()
			{
				if (this.isBound)
				{
					string path = "Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_PrintFactory_01.prefab";
					this.resourceItem.LoadMaterial(path);
				}
			}
			public void Update()
			{
				if (this.timeline == null && this.resourceItem != null && this.resourceItem.go3DMapItem != null)
				{
					// Looked up on each frame until found; until then nothing is played.
					this.timeline = this.resourceItem.go3DMapItem.GetComponentInChildren<ZALVATIA.TimelineController>();
				}
				if (this.timeline != null)
				{
					int num = Convert.ToInt32(MonoSingletonAuto<DailyLoginManager>.Instance.IsActive());
					int num2 = 0;
					if (MonoSingletonAuto<DailyLoginManager>.Instance.GetRainNextStartTime().IsInThePast())
					{
						num2 = 1;
					}
					// num3 is the product of two 0-or-1 values, so it is 1 only when daily login
					// is active and the rain's next start time is in the past. Example: active but
					// with a start time in the future gives 1 * 0 = 0, so the OFF range plays.
					int num3 = num * num2;
					// A range is played only when the state changes, not restarted every frame.
					if (num3 != this.currCombinedActive)
					{
						int num4 = num3;
						if (num4 != 0)
						{
							if (num4 == 1)
							{
								this.timeline.PlayRange("PrintFactory_ON", false);
							}
						}
						else
						{
							this.timeline.PlayRange("PrintFactory_OFF", false);
						}
						this.currCombinedActive = num3;
					}
				}
				// Unlike the cinema, the timeline logic above runs even on the frame that clears
				// isBound.
				if (this.isBound)
				{
					this.isBound = false;
					return;
				}
			}
			public void Disable()
			{
				this.resourceItem.go3DMapItem.SetActive(false);
			}
			public void KillPlayingEffects()
			{
				if (this.resourceItem != null)
				{
					this.resourceItem.KillPlayingEffects();
				}
				// Reset so the next Update plays the current state's range again.
				this.currCombinedActive = -1;
			}
		}
		private class PVPEnemyBaseUI
		{
			/// <summary>
			/// Kind of building prefab currently loaded; unknown at start so the first install
			/// loads one.
			/// </summary>
			private enum PrefabType
			{
				unknown,
				baseLevel,
				realLevel,
				destroyed
			}
			private MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType prefabType;
			/// <summary>
			/// Suffix of the loaded level prefab; a different suffix forces a reload.
			/// </summary>
			private string loadedAssetSuffix;
			private GameObject goHolder;
			private Camera mapCamera;
			private MetaPvPBase pvpEnemyBase;
			public MenuMode_MainMenu.MapUI.ResourceItemRaw resourceItem;
			public void Bind(GameObject go, Camera mapCamera)
			{
				this.goHolder = go;
				this.mapCamera = mapCamera;
				float num = 0.011f / UIManager.DefinitionScalar;
				GameObject gameObject = Helper.FindInChildren(go, "Resource");
				if (gameObject != null)
				{
					string text = go.name.Replace("pvpEnemyBase", string.Empty);
					// The holder's name gives the index. Example: "pvpEnemyBase3" becomes 2, and
					// the state ID becomes specialStatePVPEnemyStart - 2. int.Parse throws if the
					// rest of the name is not a number.
					int num2 = int.Parse(text) - 1;
					num2 = MenuMode_MainMenu.specialStatePVPEnemyStart - num2;
					this.resourceItem = new MenuMode_MainMenu.MapUI.ResourceItemRaw(num2, null, null);
					this.resourceItem.go3DMapItem.transform.parent = gameObject.transform;
					this.resourceItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.1f, 0f);
					this.resourceItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.resourceItem.go3DMapItem.transform.localScale = new Vector3(num, num, num);
					this.resourceItem.go3DMapItem.gameObject.SetActive(true);
					this.resourceItem.uiElementBankrupt.gameObject.SetActive(false);
					this.resourceItem.uiElementProgressRoot.gameObject.SetActive(false);
					this.resourceItem.uiIconImage.gameObject.SetActive(false);
					Helper.SetLayer(this.resourceItem.uiTextBlockHasIncome.gameObject, 14, false);
					this.resourceItem.uiImageHasIncome.gameObject.SetActive(false);
					this.resourceItem.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_ContainerLevel";
					this.resourceItem.uiImageHasIncomeBackground.Width = 42f;
					this.resourceItem.uiImageHasIncomeBackground.Margin.bottom = -2;
				}
			}
			public void InstallUI(MetaPvPBase enemyBase)
			{
				// Before the map is set up the holder is hidden and nothing else is done.
				if (!PlayerMapManager.GetMapIsSetup())
				{
					this.goHolder.SetActive(false);
					return;
				}
				// With no enemy base, the level badge is hidden. The holder is shown with the
				// base-level mansion only while PVP is showing; otherwise its visibility is left
				// as it was.
				if (enemyBase == null)
				{
					this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
					this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(false);
					if (!MonoSingletonAuto<PVPManager>.Instance.PVPIsShowing())
					{
						return;
					}
					this.goHolder.SetActive(true);
					if (this.prefabType != MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.baseLevel)
					{
						this.prefabType = MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.baseLevel;
						this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_MexicanCartelMansionEnemy_01.prefab");
					}
				}
				else
				{
					this.pvpEnemyBase = enemyBase;
					// A conquerable base shows the base-level mansion with no level badge.
					if (enemyBase.State == MetaPvPBaseState.Conquerable)
					{
						if (this.prefabType != MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.baseLevel)
						{
							this.prefabType = MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.baseLevel;
							this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_MexicanCartelMansionEnemy_01.prefab");
						}
						this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
						this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(false);
					}
					else
					{
						int level = PlayerPromotionData.GetLevel(enemyBase.XP);
						int rank = MenuMode_Helpers.GetRank(level);
						this.resourceItem.uiTextBlockHasIncome.Text = level.ToString();
						// Offset of the base's level from the PVP unlock level, used as an index
						// into the suffix table and clamped to its range. Example: unlock 10,
						// level 14 and 3 suffixes gives 4, clamped to 2; level 8 gives -2, clamped
						// to 0.
						int num = level - MetaConstsManager.metaConsts.pvpUnlockAtLevel;
						this.resourceItem.uiImageLevelBar.Width = 41f;
						this.resourceItem.uiImageLevelBar.Margin.bottom = 8;
						this.resourceItem.uiImageLevelBar.FillAmount = MenuMode_Helpers.GetNormalisedRankProgress(level);
						this.resourceItem.uiImageLevelBar.TintColour = MenuMode_Helpers.GetRankColor(rank);
						this.resourceItem.uiImageLevelBar.gameObject.SetActive(true);
						int num2 = MetaConstsManager.metaConsts.pvpLevelToBaseAssetSuffix.Length;
						int num3 = num;
						if (num3 < 0)
						{
							num3 = 0;
						}
						if (num3 >= num2)
						{
							num3 = num2 - 1;
						}
						string text = MetaConstsManager.metaConsts.pvpLevelToBaseAssetSuffix[num3];
						// A destroyed base loads the destroyed variant for its suffix and hides
						// the level text. Any other state loads the level variant and shows it.
						// The prefab type and suffix checks avoid reloading on every call.
						if (enemyBase.State == MetaPvPBaseState.Destroyed)
						{
							if (this.prefabType != MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.destroyed || this.loadedAssetSuffix != text)
							{
								this.prefabType = MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.destroyed;
								this.loadedAssetSuffix = text;
								this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_MexicanCartelMansionEnemyDestroyed" + text + ".prefab");
							}
							this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
							this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(false);
						}
						else
						{
							if (this.prefabType != MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.realLevel || this.loadedAssetSuffix != text)
							{
								this.prefabType = MenuMode_MainMenu.MapUI.PVPEnemyBaseUI.PrefabType.realLevel;
								this.loadedAssetSuffix = text;
								this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_MexicanCartelMansionEnemy" + text + ".prefab");
							}
							this.resourceItem.uiElementHasIncome.gameObject.SetActive(true);
							this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(true);
						}
					}
				}
			}
			public void Update()
			{
			}
			public void KillPlayingEffects()
			{
				if (this.resourceItem != null)
				{
					this.resourceItem.KillPlayingEffects();
				}
			}
			public MetaPvPBase PVPBase()
			{
				return this.pvpEnemyBase;
			}
		}
		private class CanadaBaseUI
		{
			/// <summary>
			/// Zero-based index from the holder's name; it keys this base's PlayerPrefs entries.
			/// </summary>
			private int baseIndex = -1;
			private GameObject goHolder;
			private GameObject goGodRays;
			private Camera mapCamera;
			private bool isBound;
			public MenuMode_MainMenu.MapUI.ResourceItemRaw resourceItem;
			/// <summary>
			/// Ticks at which the current wait cycle started.
			/// </summary>
			private long missionTicksStored;
			private string missionUID;
			/// <summary>
			/// Total wins of the held mission when it was chosen; a change means it has been won
			/// since.
			/// </summary>
			private int missionWonTimes;
			public void Bind(GameObject go, Camera mapCamera)
			{
				this.isBound = true;
				this.goHolder = go;
				this.mapCamera = mapCamera;
				float num = 0.011f / UIManager.DefinitionScalar;
				GameObject gameObject = Helper.FindInChildren(go, "Resource");
				if (gameObject != null)
				{
					string text = go.name.Replace("canadaBase", string.Empty);
					// Example: "canadaBase2" gives baseIndex 1 and state ID
					// specialStateCanadaStart - 1.
					int num2 = int.Parse(text) - 1;
					this.baseIndex = num2;
					num2 = MenuMode_MainMenu.specialStateCanadaStart - num2;
					this.resourceItem = new MenuMode_MainMenu.MapUI.ResourceItemRaw(num2, null, null);
					this.resourceItem.go3DMapItem.transform.parent = gameObject.transform;
					this.resourceItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.1f, 0f);
					this.resourceItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.resourceItem.go3DMapItem.transform.localScale = new Vector3(num, num, num);
					this.resourceItem.go3DMapItem.gameObject.SetActive(true);
					this.resourceItem.uiButton.gameObject.SetActive(false);
					this.resourceItem.uiElementBankrupt.gameObject.SetActive(false);
					this.resourceItem.uiElementProgressRoot.gameObject.SetActive(false);
					this.resourceItem.uiIconImage.gameObject.SetActive(false);
					Helper.SetLayer(this.resourceItem.uiTextBlockHasIncome.gameObject, 14, false);
					this.resourceItem.uiImageHasIncome.gameObject.SetActive(false);
					this.resourceItem.uiImageHasIncomeBackground.AtlasSprite = "MapIcons_ContainerLevel";
					this.resourceItem.uiImageHasIncomeBackground.Width = 42f;
					this.resourceItem.uiImageHasIncomeBackground.Margin.bottom = -2;
				}
			}
			public void InstallUI()
			{
				// Holder visibility follows the show level here; UpdateMissionAvailability sets it
				// again.
				if (PlayerPromotionData.GetLevel() >= MetaConstsManager.metaConsts.canadaShowAtLevel)
				{
					this.goHolder.SetActive(true);
				}
				else
				{
					this.goHolder.SetActive(false);
				}
				if (!PlayerMapManager.GetMapIsSetup())
				{
					return;
				}
				this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
				this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(false);
				this.resourceItem.uiElementHasIncome.gameObject.SetActive(false);
				this.resourceItem.uiTextBlockHasIncome.gameObject.SetActive(false);
				if (this.isBound)
				{
					// A state ID at or below specialStateCanadaNonPremiumStart gets tower 02, and
					// UpdateMissionAvailability gives it non-premium missions. A higher one gets
					// tower 01 and premium missions.
					if (this.resourceItem.stateID <= MenuMode_MainMenu.specialStateCanadaNonPremiumStart)
					{
						this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_CanadaTower_02.prefab");
					}
					else
					{
						this.resourceItem.LoadMaterial("Assets/Interface/MetaGame_Heist/MapBuildingModels/1/Prefab/PF_MET_CanadaTower_01.prefab");
					}
					// The god rays object is found only while isBound is set, that is, before the
					// first Update.
					this.goGodRays = Helper.FindInChildren(this.goHolder, "PF_MET_Mansion_Godrays2");
				}
				if (this.goGodRays != null)
				{
					this.goGodRays.gameObject.SetActive(false);
				}
			}
			public void Update()
			{
				if (this.isBound)
				{
					this.isBound = false;
					return;
				}
			}
			public void KillPlayingEffects()
			{
				if (this.resourceItem != null)
				{
					this.resourceItem.KillPlayingEffects();
				}
			}
			public void StartMission()
			{
				MenuMode_MainMenu.StartCanadaMission_Async(this.missionUID);
			}
			public void StoreMissionsPlayerPrefs(long ticks)
			{
				this.missionTicksStored = ticks;
				// Keys are a prefix plus baseIndex, for example "PPCMTS0" for the first base.
				// Ticks are stored as a string.
				PlayerPrefsHelper.WriteString("PPCMTS" + this.baseIndex, this.missionTicksStored.ToString());
				PlayerPrefsHelper.WriteString("PPCMUID" + this.baseIndex, this.missionUID);
				PlayerPrefsHelper.WriteInt("PPCMUIDWON" + this.baseIndex, this.missionWonTimes);
			}
			public void GetMissionPlayerPrefs()
			{
				string text = PlayerPrefsHelper.ReadString("PPCMTS" + this.baseIndex, "0");
				// An unreadable value leaves 0, which is handled like a first run.
				long.TryParse(text, out this.missionTicksStored);
				this.missionUID = PlayerPrefsHelper.ReadString("PPCMUID" + this.baseIndex, string.Empty);
				this.missionWonTimes = PlayerPrefsHelper.ReadInt("PPCMUIDWON" + this.baseIndex, 0);
				if (this.missionTicksStored == 0L)
				{
					// Backdates the start by one wait cycle, counted in seconds at 10,000,000
					// ticks each. Example: a 3600 s cycle subtracts 36,000,000,000 ticks. The next
					// UpdateMissionAvailability then finds more than a full cycle elapsed and
					// picks a mission at once.
					this.StoreMissionsPlayerPrefs(DateTime.Now.Ticks - MetaConstsManager.metaConsts.canadaWaitCycle * 10000000L);
				}
			}
			public void UpdateMissionAvailability()
			{
				if (PlayerPromotionData.GetLevel() >= MetaConstsManager.metaConsts.canadaUnlockAtLevel)
				{
					long ticks = DateTime.Now.Ticks;
					long num = ticks - this.missionTicksStored;
					this.goHolder.gameObject.SetActive(true);
					if (this.goGodRays != null)
					{
						// God rays show while a mission is held.
						if (this.missionUID != string.Empty)
						{
							this.goGodRays.gameObject.SetActive(true);
						}
						else
						{
							this.goGodRays.gameObject.SetActive(false);
						}
					}
					// Once more than a full cycle has passed, the next mission is picked, its
					// current win count is recorded, and the cycle restarts. Example: 3600 s
					// cycle, started two hours ago: 7200 s > 3600 s, so a new mission is chosen.
					if (num > MetaConstsManager.metaConsts.canadaWaitCycle * 10000000L)
					{
						if (this.goGodRays != null)
						{
							this.goGodRays.gameObject.SetActive(true);
						}
						int num2 = -1;
						string uid = string.Empty;
						if (this.resourceItem.stateID <= MenuMode_MainMenu.specialStateCanadaNonPremiumStart)
						{
							MenuMode_MainMenu menuMode_MainMenu = MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
							num2 = menuMode_MainMenu.mapUI.CanadaNextAvailableNonPremiumMission();
							// The index comes from the main menu's map UI and is used directly
							// into the non-premium UID table.
							uid = MetaConstsManager.metaConsts.canadaNonPremiumMissionUIDs[num2];
						}
						else
						{
							MenuMode_MainMenu menuMode_MainMenu2 = MonoSingleton<MenuController>.Instance.RawLogicMode(MenuController.MenuModes.mainMenu) as MenuMode_MainMenu;
							num2 = menuMode_MainMenu2.mapUI.CanadaNextAvailablePremiumMission();
							uid = MetaConstsManager.metaConsts.canadaPremiumMissionUIDs[num2];
						}
						this.missionUID = uid;
						this.missionWonTimes = MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().TotalWins(this.missionUID);
						this.StoreMissionsPlayerPrefs(DateTime.Now.Ticks);
					}
					else
					{
						int num3 = MonoSingletonAuto<MissionManager>.Instance.LocalMissionStats().TotalWins(this.missionUID);
						// Inside the cycle, a changed win count means the held mission was won. It
						// is cleared, the god rays go off, and the clock restarts, so a full cycle
						// must pass before the next one.
						if (num3 != this.missionWonTimes)
						{
							this.missionUID = string.Empty;
							this.missionWonTimes = num3;
							this.StoreMissionsPlayerPrefs(DateTime.Now.Ticks);
							this.goHolder.gameObject.SetActive(true);
							if (this.goGodRays != null)
							{
								this.goGodRays.gameObject.SetActive(false);
							}
							return;
						}
					}
				}
				else if (PlayerPromotionData.GetLevel() >= MetaConstsManager.metaConsts.canadaShowAtLevel)
				{
					this.goHolder.gameObject.SetActive(true);
				}
				else
				{
					this.goHolder.gameObject.SetActive(false);
				}
			}
			public bool IsMissionAvailable()
			{
				return this.missionUID != string.Empty;
			}
			public string MissionUID()
			{
				return this.missionUID;
			}
			public long TimeRemaining()
			{
				long ticks = DateTime.Now.Ticks;
				long num = ticks - this.missionTicksStored;
				// Remaining ticks, negative once the cycle has passed. Example: with a 3600 s
				// cycle and 600 s elapsed, 30,000,000,000 ticks (3000 s) remain.
				return MetaConstsManager.metaConsts.canadaWaitCycle * 10000000L - num;
			}
		}
		private class PropertyOptionsUIBase
		{
			protected readonly Color colourCircleRed = new Color32(192, 67, 43, 255);
			protected readonly Color colourCircleGreen = new Color32(48, 187, 85, 255);
			/// <summary>
			/// True while the panel is open and its back button delegate is pushed.
			/// </summary>
			protected bool isActive;
			public GameObject goRoot;
			public float highlightTime;
			public bool GetIsActive()
			{
				return this.isActive;
			}
			public virtual void Bind(GameObject goRoot)
			{
				this.goRoot = goRoot;
			}
			public virtual void ShowUI()
			{
				this.goRoot.SetActive(true);
				// The delegate is pushed only on the change from closed to open, so repeated
				// ShowUI calls do not push it twice. CloseUI pops it only while the panel is open.
				if (!this.isActive)
				{
					MonoSingleton<MenuController>.Instance.PushBackButtonDelegate(new MenuController.BackButtonDelegate(this.OnAndroidBackButton));
				}
				this.isActive = true;
			}
			public virtual void CloseUI()
			{
				if (!this.isActive)
				{
					return;
				}
				MonoSingleton<MenuController>.Instance.PopBackButtonDelegate(new MenuController.BackButtonDelegate(this.OnAndroidBackButton));
				this.goRoot.SetActive(false);
				this.isActive = false;
			}
			protected void OnAndroidBackButton()
			{
				// The device back button closes the panel through the same path as CloseUI.
				this.CloseUI();
			}
			public virtual void Shutdown()
			{
			}
			public virtual void Update()
			{
			}
			protected void ShowButton(XUIButton button, string managedText, string image, Color colour, Action<UIControl> onClick)
			{
				button.SetManagedText(managedText);
				button.SetImageAtlasSprite(image);
				// Tints the circle image inside the button and replaces its click handler, then
				// makes it visible.
				Helper.FindInChildren<UIImage>(button.GetUIButton(), "Image:Circle").TintColour = colour;
				button.SetEventHandler(onClick);
				button.SetVisibility(UIElement.VisibilityType.Visible);
			}
			protected void HideButton(XUIButton button)
			{
				button.SetVisibility(UIElement.VisibilityType.Collapsed);
			}
			protected void UpdateHighlight(Material theMaterial, UIImage theImage)
			{
				float num = 5f;
				// num2 = 0.5 - 0.5 * sin(5t) swings between 0 and 1, so the tint num5 swings
				// between 0.5 and 1.5. num3 = 1 / (1 + 4t) fades the squash: at t = 0, num4 is
				// 0.7, giving scale (1.3, 0.7, 1.3). At t = 1 the swing is only 0.06.
				float num2 = -Mathf.Sin(this.highlightTime * num) * 0.5f + 0.5f;
				num = 10f;
				float num3 = 1f / (1f + 4f * this.highlightTime);
				float num4 = 1f - num3 * 0.3f * Mathf.Cos(this.highlightTime * num);
				// The highlight sound plays only on the first frame after a reset, while
				// highlightTime is still 0.
				if (this.highlightTime == 0f)
				{
					Fabric.EventManager.Instance.PostEvent("Hud/Highlight");
				}
				float num5 = 0.5f + num2 * 1f;
				theImage.TintColour = new Color(num5, num5, num5, 1f);
				if (theMaterial != null)
				{
					theMaterial.SetColor("_TintColor", new Color(num5, num5, num5, 1f));
					theMaterial.SetVector("_Scale", new Vector4(2f - num4, num4, 2f - num4, 1f));
				}
				this.highlightTime += Time.deltaTime;
			}
			protected void ResetHighlight(Material theMaterial, UIImage theImage)
			{
				// The image goes back to white, and the material to a 0.5 grey tint and unit
				// scale. highlightTime returns to 0, so the next highlight plays its sound again.
				theImage.TintColour = Color.white;
				if (theMaterial != null)
				{
					theMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 1f));
					theMaterial.SetVector("_Scale", Vector4.one);
				}
				this.highlightTime = 0f;
			}
		}
		private sealed partial class PropertyOptionsUI : MenuMode_MainMenu.MapUI.PropertyOptionsUIBase
		{
			private UITextBlock uiTextBlockTitle;
			private UITextBlock uiTextBlockLevel;
			private XUIButton buttonOption1 = new XUIButton();
			private XUIButton buttonOption2 = new XUIButton();
			private XUIButton buttonOption3 = new XUIButton();
			private XUIButton buttonOption4 = new XUIButton();
			private int stateIndex;
			public MenuMode_MainMenu.MapUI.StateUIData stateUIData;
			private bool shownForBuildingInProgress;
			private MetaPlot plotData;
			private MapPlotBuildings.Info buildingInfo;
			private MapPlotBuildings.Info upgradedBuildingInfo;
			private int cachedCostToSkipBuild;
			private int onClickFinishBuild_GoldAmount;
			public override void Bind(GameObject goRoot)
			{
				base.Bind(goRoot);
				this.uiTextBlockTitle = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: Info");
				this.uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(this.goRoot, "TextBlock: InfoLevel");
				// Bound without a click handler; ShowButton sets each handler when the option is
				// shown.
				this.buttonOption1.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption1"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption2.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption2"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption3.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption3"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption4.Bind(Helper.FindInChildren<UIButton>(this.goRoot, "Button: PropertyOption4"), null, XUIButton.StateType.AnimateBorderColours);
				this.buttonOption1.InstallEventHandlers();
				this.buttonOption2.InstallEventHandlers();
				this.buttonOption3.InstallEventHandlers();
				this.buttonOption4.InstallEventHandlers();
				// The panel starts hidden until ShowUI opens it.
				this.goRoot.SetActive(false);
			}
			private void ColourButtonCircle(XUIButton button, Color color)
			{
				Helper.FindInChildren<UIImage>(button.GetUIButton(), "Image:Circle").TintColour = color;
			}
		}
	}
}
