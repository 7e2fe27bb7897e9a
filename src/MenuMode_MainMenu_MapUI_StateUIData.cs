/*
 * Builds and updates the per-region pieces of the 3D territory map: building models and resource
 * icons on each plot, region colours, and pop-up notifications for chests, tributes and purchases.
 * StateUIData.Bind is called first for a region; it finds the region's trees, mountains, "Icon"
 * and "Resource" children and creates a NotificationItem and a ResourceItem under them. After
 * that, SetAccessType, InstallResourceUI and KillPlayingEffectsAndExtortion change state, and each
 * call to InstallStateUI advances the colour tween and refreshes the notification. The region
 * mesh, its trees and its mountains always share one material, so a colour change reaches all
 * three at once.
 */
using ZALVATIA;
using Facebook;
using Fabric;
using P31RestKit;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#pragma warning disable 0168

public sealed partial class MenuMode_MainMenu : MenuMode
{
	public sealed partial class MapUI
	{
		public partial class ResourceItemRaw
		{
			/// <summary>
			/// Spawns the plot's building model under go3DMapItem and keeps it in goBuildingModel,
			/// which CleanUp later destroys. It places, rotates and scales the model from
			/// UIManager.DefinitionScalar. On the PvP plot it also sets the safe-house variants.
			/// </summary>
			public void AssignMaterialToPlot(AssetRef aref)
			{
				goBuildingModel = (UnityEngine.Object.Instantiate(aref.Asset) as GameObject);
				UIPlotProperties.AddPlotProperties(goBuildingModel, stateID);
				goBuildingModel.transform.parent = go3DMapItem.transform;
				// The true argument includes inactive children, so a renderer that is hidden now
				// can still provide the material.
				Renderer[] componentsInChildren = goBuildingModel.GetComponentsInChildren<Renderer>(true);
				for (int i = 0; i < componentsInChildren.Count<Renderer>(); i++)
				{
					// Only the first renderer whose shared material has a "_Scale" property is
					// used. Reading .material gives that renderer its own material instance, so
					// later edits to buildingMaterial do not reach other objects that use the
					// shared asset. If no renderer matches, buildingMaterial stays unchanged.
					if ((UnityEngine.Object)componentsInChildren[i] != (UnityEngine.Object)null && componentsInChildren[i].sharedMaterial.HasProperty("_Scale"))
					{
						buildingMaterial = componentsInChildren[i].material;
						break;
					}
				}
				// Every offset and size here is multiplied by DefinitionScalar. With a scalar of
				// 2, the model sits 12 units down and is scaled by 100 × buildingModelScaleFactor.
				float num = UIManager.DefinitionScalar * -6f;
				goBuildingModel.transform.localPosition = new Vector3(0f, num, 0f);
				goBuildingModel.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
				float num2 = UIManager.DefinitionScalar * 50f * buildingModelScaleFactor;
				goBuildingModel.transform.localScale = new Vector3(num2, num2, num2);
				// Rotate works in local space after the 180° yaw is set, so the model ends up at a
				// yaw of 135°.
				goBuildingModel.transform.Rotate(new Vector3(0f, -45f, 0f));
				Helper.SetLayer(goBuildingModel, 0x1F, true);
				if (stateID == MetaConstsManager.metaConsts.pvpMexicoPlotID)
				{
					// The safe-house model needs its first state as soon as it is spawned. Without
					// this call all three variants would keep their prefab defaults until
					// UpdateSafeHouseModel is called from somewhere else.
					this.UpdateSafeHouseModel(MenuMode_MainMenu.GetPVPBattleLogState());
				}
			}

			/// <summary>
			/// Chooses which safe-house variant is visible for a battle-log state. Nothing happens
			/// if no model exists yet, or if any of the three named parts cannot be found among its
			/// children.
			/// </summary>
			public void UpdateSafeHouseModel(MenuMode_MainMenu.BattleLogState state)
			{
				if (goBuildingModel)
				{
					Component[] componentsInChildren = goBuildingModel.GetComponentsInChildren<Component>(true);
					GameObject gameObject = null;
					GameObject gameObject2 = null;
					GameObject gameObject3 = null;
					// Names are matched by substring and every component on an object is visited.
					// "MexicanCartelMansionDestroyed" also contains "MexicanCartelMansion", so the
					// last matching child in the list decides which object each variable holds.
					foreach (Component component in componentsInChildren)
					{
						if (component.name.Contains("MexicanCartelMansion"))
						{
							gameObject = component.gameObject;
						}
						if (component.name.Contains("MexicanCartelMansionDestroyed"))
						{
							gameObject2 = component.gameObject;
						}
						if (component.name.Contains("PF_MET_SafehouseMansionSuccess"))
						{
							gameObject3 = component.gameObject;
						}
					}
					if (!gameObject || !gameObject2 || !gameObject3)
					{
						return;
					}
					// Only the intact mansion's renderer is switched, while the other two objects
					// are activated or deactivated as a whole. Available and Attacked both show
					// the intact mansion, and Attacked also shows the success object.
					// AttackedAndDestroyed shows only the destroyed object. Any other state hides
					// all three.
					Renderer component2 = gameObject.GetComponent<Renderer>();
					component2.enabled = (state == MenuMode_MainMenu.BattleLogState.None || state == MenuMode_MainMenu.BattleLogState.Attacked);
					gameObject3.SetActive(state == MenuMode_MainMenu.BattleLogState.Attacked);
					gameObject2.SetActive(state == MenuMode_MainMenu.BattleLogState.AttackedAndDestroyed);
				}
			}

			/// <summary>
			/// Frees what AssignMaterialToPlot and the material loading took. It resets
			/// materialAsset after the release, so a second call skips the CardMaterialManager
			/// step.
			/// </summary>
			public void CleanUp()
			{
				if (this.goBuildingModel != null)
				{
					UnityEngine.Object.Destroy(this.goBuildingModel);
					this.goBuildingModel = null;
				}
				if (this.materialAsset != string.Empty)
				{
					CardMaterialManager.Instance.RemoveAsset(this.materialAsset);
				}
				this.materialAsset = string.Empty;
			}

			public void TrackWithTutorialArrow()
			{
				// Converts the button's local origin to world space, so the arrow's depth follows
				// the button's real z. For example, z = -3.2 gives FloorToInt(4.2) = 4.
				Vector3 vector = this.uiButton.transform.TransformPoint(Vector3.zero);
				UITutorialArrow.Track3D(this.uiButton, UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Absolute, Mathf.FloorToInt(1f - vector.z), 0.02f, new Vector2(0.5f, 0.99f), 14, new Vector3(25f, 0f, 0f));
			}

			/// <summary>
			/// Spawns a pooled effect under goEffectAttachRoot and points its particle attractors
			/// at goAttractorTarget. A null prefab, or a pool that returns null, does nothing.
			/// </summary>
			public void PlayEffect(GameObject goPrefab, GameObject goAttractorTarget)
			{
				List<UIRoot> activeModalRoots = UIRoot.GetActiveModalRoots();
				// The effect is skipped when any active modal root does not contain a
				// TutorialDialog. Tutorial dialogs do not block effects, but any other open modal
				// does.
				if (activeModalRoots.Count > 0 && (from uiRoot in activeModalRoots
				where !uiRoot.gameObject.GetComponentInChildren<TutorialDialog>()
				select uiRoot).FirstOrDefault<UIRoot>() != null)
				{
					return;
				}
				if (goPrefab != null)
				{
					GameObject gameObject = SceneManager.ObjectPools.Instantiate(goPrefab, false);
					if (gameObject != null)
					{
						Helper.SetParentLocal(gameObject, this.goEffectAttachRoot.transform);
						// Layer 13 is applied recursively, so every particle child renders on the
						// same layer as the effect root.
						Helper.SetLayer(gameObject, 13, true);
						ParticlePositionAttractor particlePositionAttractor = gameObject.GetComponent<ParticlePositionAttractor>();
						if (particlePositionAttractor != null)
						{
							particlePositionAttractor.Target = goAttractorTarget;
						}
						// GetComponentsInChildren also returns components on the object itself, so
						// this loop sets the target on every attractor in the effect tree.
						ParticlePositionAttractor[] componentsInChildren = gameObject.GetComponentsInChildren<ParticlePositionAttractor>();
						foreach (ParticlePositionAttractor particlePositionAttractor2 in componentsInChildren)
						{
							particlePositionAttractor2.Target = goAttractorTarget;
						}
						WorldToUISpace component = gameObject.GetComponent<WorldToUISpace>();
						if (component != null)
						{
							// WorldToUISpace needs the map camera and the item's effect root to
							// place the effect in UI space.
							component.MapCamera = this.mapCamera;
							component.GoEffectRoot = this.goEffectRoot;
						}
					}
				}
			}

			/// <summary>
			/// Sizes the visible resource icons for the current map zoom. The factor is
			/// scaleMultiplier × (1.4 − 0.6 × mapScale). For example, mapScale 1 and multiplier 1
			/// give 0.8, and mapScale 0 gives 1.4. The income icon uses 0.8 of that factor.
			/// </summary>
			public void ScaleAndRotateIcons(float mapScale, float scaleMultiplier)
			{
				float num = scaleMultiplier * (1.4f - 0.6f * mapScale);
				// All icons are tilted −52° about x, the same angle
				// StateUIData.ScaleAndRotateIcons uses for notifications.
				float num2 = -52f;
				if (this != null)
				{
					// Only active icons are changed. An icon that is shown later keeps its old
					// rotation and scale until the next call.
					if (this.uiElementHasIncome.gameObject.activeInHierarchy)
					{
						this.uiElementHasIncome.Rotation = new Vector3(num2, 0f, 0f);
						this.uiElementHasIncome.Scale = new Vector2(0.8f * num, 0.8f * num);
					}
					if (this.uiElementBankrupt.gameObject.activeInHierarchy)
					{
						this.uiElementBankrupt.Rotation = new Vector3(num2, 0f, 0f);
						this.uiElementBankrupt.Scale = new Vector2(num, num);
					}
					if (this.uiElementProgressRoot.gameObject.activeInHierarchy)
					{
						this.uiElementProgressRoot.Rotation = new Vector3(num2, 0f, 0f);
						this.uiElementProgressRoot.Scale = new Vector2(num, num);
					}
				}
			}

			public void KillPlayingEffects()
			{
				// Bind gives the notification item and the resource item the same
				// goEffectAttachRoot, so this removes every effect under that root, whichever item
				// spawned it.
				Helper.DestroyAllChildren(this.goEffectAttachRoot);
			}
		}
		
		public sealed partial class StateUIData
		{
			public StateUIData() {}
			
			/// <summary>
			/// Links this region to its scene objects and creates its two map items. It must run
			/// before the other methods, since they read goState, material3D and the item fields
			/// that are set here.
			/// </summary>
			public void Bind(GameObject go, GameObject goExtortionFist, GameObject goTreesMountains, int stateIndex, Camera mapCamera, GameObject goEffectAttachRoot, GameObject goUIEffectAttachRoot)
			{
				this.goState = go;
				this.mapCamera = mapCamera;
				this.goEffectAttachRoot = goEffectAttachRoot;
				this.goUIEffectAttachRoot = goUIEffectAttachRoot;
				this.goExtortionFist = goExtortionFist;
				// The region's current "_MapColor" becomes the starting colour for the retained
				// material. If the shader has no such property, white is used.
				Material sharedMaterial = this.goState.GetComponent<Renderer>().sharedMaterial;
				Color white = Color.white;
				if (sharedMaterial.HasProperty("_MapColor"))
				{
					white = sharedMaterial.GetColor("_MapColor");
				}
				this.material3D = UIMaterialManager.RetainSharedMaterial(sharedMaterial, 0, white);
				foreach (GameObject gameObject in Helper.FetchChildList(goTreesMountains.transform))
				{
					// Each child's name must carry a two-digit state index at characters 4–5 and a
					// five-character kind at 7–11. For example, a name whose characters 4–5 read
					// "03" and 7–11 read "Trees" becomes goTrees for state 3. Names that are too
					// short, or not numeric at 4–5, throw.
					int num = int.Parse(gameObject.name.Substring(4, 2));
					if (num == stateIndex)
					{
						string @string = gameObject.name.Substring(7, 5);
						if (@string == "Trees")
						{
							this.goTrees = gameObject;
						}
						if (@string == "Mount")
						{
							this.goMountains = gameObject;
						}
					}
				}
				// This divides by DefinitionScalar so that, together with the scalar-based sizes
				// inside the items, icons come out at one size. With a scalar of 2 the local scale
				// is 0.008.
				float num2 = 0.016f / UIManager.DefinitionScalar;
				GameObject gameObject2 = null;
				GameObject gameObject3 = null;
				// Direct children named "Icon" and "Resource" act as anchors. If either is
				// missing, its item stays null, which is why every later method checks the items
				// for null.
				foreach (GameObject gameObject4 in Helper.FetchChildList(go.transform))
				{
					if (gameObject4.name == "Icon")
					{
						gameObject2 = gameObject4;
					}
					if (gameObject4.name == "Resource")
					{
						gameObject3 = gameObject4;
					}
				}
				if (gameObject2 != null)
				{
					this.notificationItem = new MenuMode_MainMenu.MapUI.StateUIData.NotificationItem(stateIndex, this.mapCamera, this.goEffectAttachRoot, this.goUIEffectAttachRoot);
					this.notificationItem.go3DMapItem.transform.parent = gameObject2.transform;
					this.notificationItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.5f, 0f);
					// This sets eulerAngles, the world rotation, not local rotation, so the icon
					// faces 180° about y however the region is rotated.
					this.notificationItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.notificationItem.go3DMapItem.transform.localScale = new Vector3(num2, num2, num2);
				}
				if (gameObject3 != null)
				{
					this.resourceItem = new MenuMode_MainMenu.MapUI.StateUIData.ResourceItem(stateIndex, this.mapCamera, this.goEffectAttachRoot, this.goUIEffectAttachRoot);
					this.resourceItem.go3DMapItem.transform.parent = gameObject3.transform;
					this.resourceItem.go3DMapItem.transform.localPosition = new Vector3(0f, 0.1f, 0f);
					this.resourceItem.go3DMapItem.transform.eulerAngles = new Vector3(0f, 180f, 0f);
					this.resourceItem.go3DMapItem.transform.localScale = new Vector3(num2, num2, num2);
				}
			}

			public void ScaleAndRotateIcons(float mapScale)
			{
				float num = 1.4f - 0.6f * mapScale;
				float num2 = -52f;
				if (this.notificationItem != null)
				{
					this.notificationItem.RotateAndScale(new Vector3(num2, 0f, 0f), new Vector2(num, num));
				}
				if (this.resourceItem != null)
				{
					this.resourceItem.ScaleAndRotateIcons(mapScale, 1f);
				}
			}

			/// <summary>
			/// Changes the region colour only when the access type really changes. Two changes are
			/// animated: Inaccessible to Available tweens over 1 s, and Available to Friendly
			/// flashes to white in 0.1 s before InstallStateUI starts the second phase. All other
			/// changes snap at once.
			/// </summary>
			public void SetAccessType(MenuMode_MainMenu.MapUI.StateUIData.AccessType accessType)
			{
				if (accessType != this.lastGoodAccessType)
				{
					switch (accessType)
					{
					case MenuMode_MainMenu.MapUI.StateUIData.AccessType.Available:
						if (this.lastGoodAccessType == MenuMode_MainMenu.MapUI.StateUIData.AccessType.Inaccessible)
						{
							this.colourTransDuration = 1f;
							// The tween is timed with DateTime.Now, the wall clock, so Unity's
							// timeScale does not speed it up or slow it down.
							this.colourTransTimeout = DateTime.Now + TimeSpan.FromSeconds((double)this.colourTransDuration);
							this.colourTransBaseColourSet = this.colourSetInaccessible;
							this.colourTransFinalColourSet = this.colourSetAvailable;
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.InaccessibleToAvailable;
						}
						else
						{
							this.SetStateColour(this.colourSetAvailable);
						}
						break;
					case MenuMode_MainMenu.MapUI.StateUIData.AccessType.Friendly:
						if (this.lastGoodAccessType == MenuMode_MainMenu.MapUI.StateUIData.AccessType.Available)
						{
							this.colourTransDuration = 0.1f;
							this.colourTransTimeout = DateTime.Now + TimeSpan.FromSeconds((double)this.colourTransDuration);
							this.colourTransBaseColourSet = this.colourSetAvailable;
							this.colourTransFinalColourSet = this.colourSetWhite;
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.AvailableToWhite;
						}
						else
						{
							this.SetStateColour(this.colourSetFriendly);
						}
						break;
					case MenuMode_MainMenu.MapUI.StateUIData.AccessType.Inaccessible:
						this.SetStateColour(this.colourSetInaccessible);
						break;
					case MenuMode_MainMenu.MapUI.StateUIData.AccessType.Home:
						this.SetStateColour(this.colourSetHome);
						break;
					default:
						this.SetStateColour(this.colourSetInaccessible);
						break;
					}
					// This is recorded after the switch, so the next call compares against the
					// type just applied, including unknown values that fell to the default case.
					this.lastGoodAccessType = accessType;
				}
			}

			/// <summary>
			/// Asks UIMaterialManager for a shared material with this colour and assigns it to the
			/// region, its trees and its mountains. The three keep one shared material that is
			/// swapped together, so their colours stay matched.
			/// </summary>
			private void SetBatchedStateColour(Color col)
			{
				this.material3D = MonoSingletonAuto<UIMaterialManager>.Instance.ModifySharedMaterial(this.material3D, 0, col);
				this.goState.GetComponent<Renderer>().sharedMaterial = this.material3D;
				if (this.goTrees != null)
				{
					this.goTrees.GetComponent<Renderer>().sharedMaterial = this.material3D;
				}
				if (this.goMountains != null)
				{
					this.goMountains.GetComponent<Renderer>().sharedMaterial = this.material3D;
				}
				this.material3D.SetColor("_MapColor", col);
			}

			private void SetStateColour(MenuMode_MainMenu.MapUI.StateUIData.ColourSet colourSet)
			{
				this.SetBatchedStateColour(colourSet.state);
			}

			/// <summary>
			/// tween 0 gives the base colour and 1 gives the final colour. Values outside 0–1 are
			/// clamped by Color.Lerp.
			/// </summary>
			private void SetStateColour(MenuMode_MainMenu.MapUI.StateUIData.ColourSet csBase, MenuMode_MainMenu.MapUI.StateUIData.ColourSet csFinal, float tween)
			{
				this.SetBatchedStateColour(Color.Lerp(csBase.state, csFinal.state, tween));
			}

			/// <summary>
			/// Each call moves an active colour transition forward, then refreshes the notification
			/// item.
			/// </summary>
			public void InstallStateUI()
			{
				if (this.colourTransState != MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.None)
				{
					TimeSpan timeSpan = this.colourTransTimeout - DateTime.Now;
					if (timeSpan.TotalSeconds >= 0.0)
					{
						// Progress is the fraction of the duration already elapsed. For example,
						// with a 1 s duration and 0.25 s remaining, tween = 0.75.
						float tween = 1f - (float)timeSpan.TotalSeconds / this.colourTransDuration;
						this.SetStateColour(this.colourTransBaseColourSet, this.colourTransFinalColourSet, tween);
					}
					else
					{
						// Once the time is up, the final colour is applied exactly, so a skipped
						// frame cannot leave the colour part-way.
						this.SetStateColour(this.colourTransFinalColourSet);
						switch (this.colourTransState)
						{
						// The second phase of the Friendly flash starts here: a 0.4 s tween from
						// white to the friendly colour. Every other transition ends after one
						// phase.
						case MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.AvailableToWhite:
							this.colourTransDuration = 0.4f;
							this.colourTransTimeout = DateTime.Now + TimeSpan.FromSeconds((double)this.colourTransDuration);
							this.colourTransBaseColourSet = this.colourSetWhite;
							this.colourTransFinalColourSet = this.colourSetFriendly;
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.WhiteToFriendly;
							break;
						case MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.InaccessibleToAvailable:
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.None;
							break;
						case MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.WhiteToFriendly:
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.None;
							break;
						default:
							this.colourTransState = MenuMode_MainMenu.MapUI.StateUIData.ColourTransState.None;
							break;
						}
					}
				}
				if (this.notificationItem != null)
				{
					this.notificationItem.InstallUI();
				}
			}

			/// <summary>
			/// Forwards plot data to the resource item and updates the scenery. While the player
			/// map is not yet set up, the given tint is written straight to the shared material.
			/// Trees and mountains are shown only for regions with no plot data.
			/// </summary>
			public void InstallResourceUI(MetaPlot plotData, bool currentCashFull, Color tint, bool fullInstall)
			{
				if (this.resourceItem != null)
				{
					this.resourceItem.InstallUI(plotData, currentCashFull, fullInstall);
				}
				if (!PlayerMapManager.GetMapIsSetup())
				{
					this.SetBatchedStateColour(tint);
				}
				if (this.goTrees != null)
				{
					this.goTrees.SetActive(plotData == null);
				}
				if (this.goMountains != null)
				{
					this.goMountains.SetActive(plotData == null);
				}
			}

			public void KillPlayingEffectsAndExtortion()
			{
				if (this.notificationItem != null)
				{
					this.notificationItem.KillPlayingEffects();
				}
				if (this.resourceItem != null)
				{
					this.resourceItem.KillPlayingEffects();
					// Masks the extortion state so that only the ReadyForExtortion bits survive.
					// Any other extortion flags are cleared before the UI is refreshed.
					this.resourceItem.extortionState &= MenuMode_MainMenu.MapUI.StateUIData.ResourceItem.ExtortionState.ReadyForExtortion;
					this.resourceItem.UpdateExtortionUI(null, true);
				}
			}

			public GameObject goState;

			public GameObject goTrees;

			public GameObject goMountains;

			private GameObject goExtortionFist;

			private GameObject goEffectAttachRoot;

			private GameObject goUIEffectAttachRoot;

			private Camera mapCamera;

			public UIImage uiImage;

			public Vector2 corner;

			public Vector2 size;

			/// <summary>
			/// This is the material currently shared by the region, trees and mountains.
			/// SetBatchedStateColour replaces it with whatever UIMaterialManager returns.
			/// </summary>
			private Material material3D;

			/// <summary>
			/// Last applied access type. SetAccessType reads it both to skip repeated calls and to
			/// choose which transition to run.
			/// </summary>
			private MenuMode_MainMenu.MapUI.StateUIData.AccessType lastGoodAccessType;

			/// <summary>
			/// None means no tween is running. Any other value makes InstallStateUI keep
			/// interpolating until colourTransTimeout passes.
			/// </summary>
			private MenuMode_MainMenu.MapUI.StateUIData.ColourTransState colourTransState;

			private float colourTransDuration;

			/// <summary>
			/// Wall-clock moment the current colour phase ends. InstallStateUI turns the time left
			/// into tween progress.
			/// </summary>
			private DateTime colourTransTimeout = DateTime.Now;

			private MenuMode_MainMenu.MapUI.StateUIData.ColourSet colourTransBaseColourSet;

			private MenuMode_MainMenu.MapUI.StateUIData.ColourSet colourTransFinalColourSet;

			public MenuMode_MainMenu.MapUI.StateUIData.NotificationItem notificationItem;

			public MenuMode_MainMenu.MapUI.StateUIData.ResourceItem resourceItem;

			public float distanceToHomeState;

			private readonly ColourSet colourSetHome = new ColourSet(new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue));
			
			private readonly ColourSet colourSetFriendly = new ColourSet(new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue));
			
			private readonly ColourSet colourSetAvailable = new ColourSet(new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue));
			
			private readonly ColourSet colourSetInaccessible = new ColourSet(new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue));

			private readonly ColourSet colourSetWhite = new ColourSet(new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue), new Color32(128, 128, 128, byte.MaxValue));

			public sealed partial class NotificationItem
			{
				private Camera mapCamera;

				private UIElement uiRoot;

				private UIButton uiIconButton;

				private UIImage uiIconImage;

				private UIImage uiIconBadgeImage;

				private UITextBlock uiIconBadgeText;

				private UIButton uiValueButton;

				private UITextBlock uiValuePrompt;

				private UITextBlock uiValueText;

				private UITextBlock uiTextBlockIncomeValue;

				private GameObject goSafeModel;

				public GameObject goEffectRoot;

				public GameObject goEffectAttachRoot;

				public GameObject goUIEffectAttachRoot;

				public GameObject go3DMapItem;

				public int stateIndex;

				/// <summary>
				/// Starts as Unknown so that the first InstallUI always rebuilds. Resync and
				/// InstallPurchaseBoard set it back to Unknown to force a rebuild.
				/// </summary>
				private NotificationState lastGoodNotificationState = NotificationState.Unknown;

				/// <summary>
				/// Distance the floating income text has risen so far. InstallUI increases it while
				/// the text is active.
				/// </summary>
				private float incomeValueDistance;

				private int costToPurchase;

				private MetaChest metaChest;

				/// <summary>
				/// The time scaler and maximum distance are equal, so the floating text finishes
				/// after one second of summed deltaTime.
				/// </summary>
				private static float incomeValueTimeScaler = 40f;

				private static float incomeValueMaxDistance = 40f;

				private static Color incomeValueColourGold = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);

				/// <summary>
				/// Creates the item's prefab in a disabled state and looks up its named UI parts.
				/// The item stays hidden until the first InstallUI activates go3DMapItem.
				/// </summary>
				public NotificationItem(int _stateIndex, Camera mapCamera, GameObject goEffectAttachRoot, GameObject goUIEffectAttachRoot)
				{
					this.mapCamera = mapCamera;
					this.go3DMapItem = Helper.InstantiateDisabled(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabUIMap3DIconItem, null);
					PrefabLink[] componentsInChildren = this.go3DMapItem.GetComponentsInChildren<PrefabLink>(true);
					foreach (PrefabLink prefabLink in componentsInChildren)
					{
						// Unity does not run Awake on inactive objects, so each PrefabLink's Awake
						// is called by hand. That lets its content exist before the FindInChildren
						// lookups below.
						prefabLink.Awake();
					}
					this.uiRoot = Helper.FindInChildren<UIRoot>(this.go3DMapItem, "Root");
					this.stateIndex = _stateIndex;
					this.uiIconButton = Helper.FindInChildren<UIButton>(this.uiRoot, "IconButton");
					// Both buttons carry the state index as UserData, so a click handler can tell
					// which region was pressed.
					this.uiIconButton.UserData = this.stateIndex;
					this.uiIconButton.ZIndex = (int)(UIManager.DefinitionScalar * 90f);
					this.uiIconImage = Helper.FindInChildren<UIImage>(this.uiRoot, "Image:Icon");
					this.uiIconBadgeImage = Helper.FindInChildren<UIImage>(this.uiRoot, "Image:Badge");
					this.uiIconBadgeText = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:Badge");
					this.uiValueButton = Helper.FindInChildren<UIButton>(this.uiRoot, "ValueButton");
					this.uiValueButton.UserData = this.stateIndex;
					this.uiValuePrompt = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:Prompt");
					this.uiValueText = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:Value");
					this.goEffectRoot = Helper.FindInChildren(this.uiRoot.gameObject, "Particle Root");
					this.goEffectAttachRoot = goEffectAttachRoot;
					this.goUIEffectAttachRoot = goUIEffectAttachRoot;
					this.goSafeModel = Helper.FindInChildren(this.go3DMapItem, "PF_" + modelNameSafe);
					this.uiTextBlockIncomeValue = Helper.FindInChildren<UITextBlock>(this.uiRoot, "TextBlock:IncomeValue");
					// The income text is moved under the shared UI effect root, when one is given,
					// so it can be placed in screen space apart from the 3D item. It then starts
					// hidden.
					if (this.goUIEffectAttachRoot != null)
					{
						Helper.SetParentLocal(this.uiTextBlockIncomeValue.transform, this.goUIEffectAttachRoot.transform);
					}
					Helper.SetLayer(this.uiTextBlockIncomeValue.gameObject, 13, false);
					this.uiTextBlockIncomeValue.gameObject.SetActive(false);
					// Zero cost and no chest make GetNotificationState return Nothing until
					// something is installed.
					this.costToPurchase = 0;
					this.metaChest = null;
				}

				public void ShowUIValueItem(bool show)
				{
					this.uiValueButton.gameObject.SetActive(show);
				}

				public void Scale(Vector2 value)
				{
					this.uiRoot.Scale = value;
				}

				public void RotateAndScale(Vector3 rotation, Vector2 scale)
				{
					if (this.uiValueButton.gameObject.activeInHierarchy)
					{
						this.uiValueButton.Scale = scale;
						this.uiValueButton.Rotation = rotation;
					}
					if (this.uiIconButton.gameObject.activeInHierarchy)
					{
						this.uiIconButton.Scale = scale;
						this.uiIconButton.Rotation = rotation;
					}
				}

				public void Resync()
				{
					this.lastGoodNotificationState = NotificationState.Unknown;
					this.InstallUI();
				}

				/// <summary>
				/// Checked in priority order: a pending purchase cost beats a chest, and a chest
				/// counts only once its ActiveTime has passed. A chest record that is not a chest
				/// counts as a tribute.
				/// </summary>
				private NotificationState GetNotificationState()
				{
					if (this.costToPurchase > 0)
					{
						return NotificationState.ForPurchase;
					}
					if (this.metaChest != null && this.metaChest.ActiveTime.IsInThePast())
					{
						if (this.metaChest.IsChest())
						{
							return NotificationState.Chest;
						}
						return NotificationState.Tribute;
					}
					return NotificationState.Nothing;
				}

				/// <summary>
				/// Rebuilds the pop-up only when the computed state differs from the last one
				/// applied. Every call also moves the floating income text if it is showing.
				/// </summary>
				public void InstallUI()
				{
					NotificationState notificationState = this.GetNotificationState();
					if (notificationState != this.lastGoodNotificationState)
					{
						this.go3DMapItem.gameObject.SetActive(true);
						this.uiRoot.gameObject.SetActive(false);
						// After a Clicked state the safe model is left as it is. That stops the
						// code from hiding it or replaying its "Start" timeline.
						if (this.lastGoodNotificationState != NotificationState.Clicked)
						{
							this.goSafeModel.SetActive(false);
						}
						UIPlotProperties.AddPlotProperties(this.goSafeModel, this.stateIndex);
						switch (notificationState)
						{
						case NotificationState.Nothing:
							this.uiIconButton.gameObject.SetActive(false);
							this.uiValueButton.gameObject.SetActive(false);
							this.uiRoot.gameObject.SetActive(false);
							break;
						case NotificationState.Chest:
						{
							float definitionScalar = UIManager.DefinitionScalar;
							float num = 100f * definitionScalar;
							this.goSafeModel.transform.localScale = new Vector3(num, num, num);
							this.goSafeModel.transform.localPosition = new Vector3(-50f * definitionScalar, 40f * definitionScalar, 60f * definitionScalar);
							this.uiIconImage.Visibility = UIElement.VisibilityType.Hidden;
							this.uiIconBadgeImage.Visibility = UIElement.VisibilityType.Hidden;
							this.uiIconBadgeText.Visibility = UIElement.VisibilityType.Hidden;
							this.uiIconButton.gameObject.SetActive(false);
							this.uiValueButton.gameObject.SetActive(false);
							this.uiRoot.gameObject.SetActive(true);
							if (this.lastGoodNotificationState != NotificationState.Clicked)
							{
								this.goSafeModel.SetActive(true);
								TimelineController component = this.goSafeModel.GetComponent<TimelineController>();
								component.PlayRange("Start", false);
							}
							// The safe-appear sound is posted through Fabric's EventManager every
							// time the Chest state is entered, even when the model's animation is
							// skipped.
							EventManager.Instance.PostEvent("Hud/SafeAppear", EventAction.PlaySound);
							break;
						}
						case NotificationState.Tribute:
							this.uiIconImage.AtlasSprite = "MapIcon_Boss";
							this.uiIconImage.Visibility = UIElement.VisibilityType.Visible;
							// The "!" badge stays on until PlayerMapManager records this tribute
							// as seen.
							if (!PlayerMapManager.GetHasSeenTribute(this.metaChest.InternalID))
							{
								this.uiIconBadgeImage.Visibility = UIElement.VisibilityType.Visible;
								this.uiIconBadgeText.Text = "!";
								this.uiIconBadgeText.Visibility = UIElement.VisibilityType.Visible;
							}
							else
							{
								this.uiIconBadgeImage.Visibility = UIElement.VisibilityType.Hidden;
								this.uiIconBadgeText.Visibility = UIElement.VisibilityType.Hidden;
							}
							this.uiIconButton.gameObject.SetActive(true);
							this.uiValueButton.gameObject.SetActive(false);
							this.uiRoot.gameObject.SetActive(true);
							break;
						case NotificationState.ForPurchase:
							this.uiIconButton.gameObject.SetActive(false);
							this.uiValueButton.gameObject.SetActive(true);
							this.uiValuePrompt.TextManagerMessage = "MAP_PurchaseBoard_Buy";
							this.uiValueText.Text = string.Format("{0}", this.costToPurchase);
							this.uiRoot.gameObject.SetActive(true);
							// ForceUpdate makes the new prompt and cost text lay out at once
							// instead of waiting for a later update.
							this.uiRoot.ForceUpdate();
							break;
						default:
							this.uiIconButton.gameObject.SetActive(false);
							this.uiValueButton.gameObject.SetActive(false);
							this.uiRoot.gameObject.SetActive(false);
							break;
						}
						this.lastGoodNotificationState = notificationState;
					}
					if (this.uiTextBlockIncomeValue.gameObject.activeInHierarchy)
					{
						// The text rises by deltaTime × 40 per call, and progress is that distance
						// divided by 40. Alpha stays 1 until progress reaches 0.5, then falls in a
						// straight line. For example, progress 0.75 gives alpha 0.5.
						this.incomeValueDistance += Time.deltaTime * incomeValueTimeScaler;
						float num2 = this.incomeValueDistance / incomeValueMaxDistance;
						// The text is placed relative to the safe model's screen position and
						// shifted by the distance risen.
						Vector3 screenSpacePos = this.GetScreenSpacePos(this.goSafeModel.transform.position);
						this.uiTextBlockIncomeValue.Offset = new Vector2(screenSpacePos.x, screenSpacePos.y - this.incomeValueDistance);
						float a = (num2 > 0.5f) ? (1f - (num2 - 0.5f) * 2f) : 1f;
						this.uiTextBlockIncomeValue.FontColour = new Color(this.uiTextBlockIncomeValue.FontColour.r, this.uiTextBlockIncomeValue.FontColour.g, this.uiTextBlockIncomeValue.FontColour.b, a);
						this.uiTextBlockIncomeValue.FontSecondaryColour = new Color(this.uiTextBlockIncomeValue.FontSecondaryColour.r, this.uiTextBlockIncomeValue.FontSecondaryColour.g, this.uiTextBlockIncomeValue.FontSecondaryColour.b, a);
						// At full progress the text is hidden and its offset reset, which stops
						// further updates until it is activated again.
						if (num2 >= 1f)
						{
							this.uiTextBlockIncomeValue.gameObject.SetActive(false);
							this.uiTextBlockIncomeValue.Offset = Vector2.zero;
						}
					}
				}

				/// <summary>
				/// Sets a purchase offer and drops any chest. It forces a rebuild on the next
				/// InstallUI, which shows ForPurchase when cost is above zero and Nothing
				/// otherwise.
				/// </summary>
				public void InstallPurchaseBoard(int cost)
				{
					this.costToPurchase = cost;
					this.metaChest = null;
					this.lastGoodNotificationState = NotificationState.Unknown;
				}
			}
		}
	}
}
