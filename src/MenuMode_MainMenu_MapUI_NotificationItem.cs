/*
 * Drives plot markers on the main menu map. Notification items record which chest they hold and,
 * when gold is gained, send a particle effect from the plot toward the top-strip gold counter,
 * show the amount and play a sound. Resource items work out a plot's build state from its metadata
 * and mirror extortion progress on a progress circle. The last-good fields hold the most recently
 * applied state, and InstallChest, HandleChestClick and FlagAsUpgrading overwrite them with values
 * such as Unknown, Clicked or InternalUpgrading. All spawned effects hang under
 * goEffectAttachRoot, so KillPlayingEffects can clear them in one call.
 */
using System;
using UnityEngine;
using Fabric;

public sealed partial class MenuMode_MainMenu : MenuMode
{
    public sealed partial class MapUI
    {
        public sealed partial class StateUIData
        {
            public sealed partial class NotificationItem
            {
                /// <summary>
                /// Unknown and Clicked are written by the chest methods below rather than read from
                /// any data.
                /// </summary>
                private enum NotificationState
                {
                    Nothing,
                    ForPurchase,
                    Tribute,
                    Chest,
                    Unknown,
                    Clicked
                }

                /// <summary>
                /// Stores the chest with a zero purchase cost and marks the cached state Unknown,
                /// so it matches none of the data-driven states.
                /// </summary>
                public void InstallChest(MetaChest metaChest)
                {
                    costToPurchase = 0;
                    this.metaChest = metaChest;
                    lastGoodNotificationState = NotificationState.Unknown;
                }

                /// <summary>
                /// Does the same as InstallChest but records Clicked, which separates a chest the
                /// player has tapped from one that was only installed.
                /// </summary>
                public void HandleChestClick(MetaChest metaChest)
                {
                    costToPurchase = 0;
                    this.metaChest = metaChest;
                    lastGoodNotificationState = NotificationState.Clicked;
                }

                public void TrackValueWithTutorialArrow()
                {
                    // Takes the button's world-space origin; its z sets the arrow depth as floor(1
                    // - z), so z = 0.4 gives floor(0.6) = 0.
                    Vector3 vector = uiValueButton.transform.TransformPoint(Vector3.zero);
                    UITutorialArrow.Track3D(uiValueButton, UITutorialArrow.Position.Above, UITutorialArrow.ZTrack.Absolute, Mathf.FloorToInt(1f - vector.z), 0.02f, new Vector2(0.5f, 1f), 14, new Vector3(25f, 0f, 0f));
                }

                private void PlayEffect(GameObject goPrefab, GameObject goAttractorTarget, Vector3 effectRootPosition)
                {
                    // No effect is spawned while a modal is open.
                    if (UIRoot.IsModalActive())
                    {
                        return;
                    }

                    // If the pool returns null, the whole setup is skipped.
                    GameObject gameObject = SceneManager.ObjectPools.Instantiate(goPrefab, false);
                    if (gameObject != null)
                    {
                        // Moves the screen origin to the centre. On a 1280x720 screen, the point
                        // (640, 360) becomes (0, 0), and z keeps the camera depth.
                        Vector3 vector = mapCamera.WorldToScreenPoint(effectRootPosition);
                        vector.x -= 0.5f * Screen.width;
                        vector.y -= 0.5f * Screen.height;
                        // The parent is set before the local transform values, so the position is
                        // measured from the attach root.
                        Helper.SetParentLocal(gameObject, goEffectAttachRoot.transform);
                        gameObject.transform.localPosition = vector;
                        gameObject.transform.localEulerAngles = Vector3.zero;
                        gameObject.transform.localScale = Vector3.one;
                        Helper.SetLayer(gameObject, 13, true);
                        ParticlePositionAttractor component = gameObject.GetComponent<ParticlePositionAttractor>();
                        if (component != null)
                        {
                            component.Target = goAttractorTarget;
                        }

                        // Aims every attractor in the hierarchy at the target, so the particles
                        // fly toward the gold counter.
                        ParticlePositionAttractor[] componentsInChildren = gameObject.GetComponentsInChildren<ParticlePositionAttractor>();
                        foreach (ParticlePositionAttractor particlePositionAttractor in componentsInChildren)
                        {
                            particlePositionAttractor.Target = goAttractorTarget;
                        }
                    }
                }

                private Vector3 GetScreenSpacePos(Vector3 pos)
                {
                    Vector3 vector = mapCamera.WorldToScreenPoint(pos);
                    vector.x -= 0.5f * Screen.width;
                    // Flips y so that down is positive from the centre. Point (840, 160) on
                    // 1280x720 gives x = 200 and y = -160 + 360 = 200, and a DefinitionScalar of 2
                    // turns that into (100, 100).
                    vector.y = (0f - vector.y) + 0.5f * Screen.height;
                    vector /= UIManager.DefinitionScalar;
                    return vector;
                }

                public void PlayEffectGold(int gainedGold)
                {
                    // A gain of zero or less does nothing: no effect, text or sound.
                    if (gainedGold > 0)
                    {
                        // HD uses the X2 prefab. The effect starts 0.3 up and right of the safe
                        // model and is drawn toward the gold root object.
                        PlayEffect((UIManager.Definition != UIDefinition.HD) ? MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectGold : MonoSingleton<MenuController>.Instance.uiPrefabs.prefabPlotEffectGoldX2, ModalTopStripDialog.GetGoldRootObject(), goSafeModel.transform.position + new Vector3(0.3f, 0.3f, 0f));
                        // Resets incomeValueDistance before the label is placed again at the
                        // safe's projected position.
                        incomeValueDistance = 0f;
                        Vector3 screenSpacePos = GetScreenSpacePos(goSafeModel.transform.position);
                        uiTextBlockIncomeValue.Text = gainedGold.ToString();
                        uiTextBlockIncomeValue.FontColour = incomeValueColourGold;
                        uiTextBlockIncomeValue.Offset = new Vector2(screenSpacePos.x, screenSpacePos.y);
                        uiTextBlockIncomeValue.gameObject.SetActive(true);
                        // The "End" range plays only when the safe model carries a
                        // TimelineController.
                        ZALVATIA.TimelineController component = goSafeModel.GetComponent<ZALVATIA.TimelineController>();
                        if ((bool)component)
                        {
                            component.PlayRange("End", false);
                        }

                        // Posts the collect sound through the Fabric event manager.
                        EventManager.Instance.PostEvent("Hud/CollectGold");
                    }
                }

                public void KillPlayingEffects()
                {
                    // Destroys everything under the attach root, including effects still playing.
                    Helper.DestroyAllChildren(goEffectAttachRoot);
                }
            }

            public sealed partial class ResourceItem : ResourceItemRaw
            {
                public int stateIndex;
                /// <summary>
                /// Starts as Unknown, which GetResourceState never returns, so it differs from any
                /// derived state.
                /// </summary>
                private ResourceState lastGoodResourceState = ResourceState.Unknown;
                private bool lastGoodCashFull;
                private bool lastGoodShieldState;
                private ExtortionState lastGoodExtortionState;
                private int lastGoodItemsToCollect = -1;
                private bool inPlotCollectReward;
                private bool showCollectionProgress;
                /// <summary>
                /// Set to the local time when the item is constructed.
                /// </summary>
                private DateTime lastCollectionTime = DateTime.Now;
                private float incomeValueDistance;

                public ExtortionState extortionState;

                private static float incomeValueTimeScaler = 40f;

                private static float incomeValueMaxDistance = 40f;

                private static Color incomeValueColourBankrupt = new Color32(255, 255, 255, 255);

                private static Color incomeValueColourCash = new Color32(255, 255, 255, 255);

                private static Color incomeValueColourGold = new Color32(255, 255, 255, 255);

                private static Color incomeValueColourXP = new Color32(255, 255, 255, 255);

                private static Color progressSpinnerColourRed = new Color32(230, 76, 60, 255);

                private static Color progressSpinnerColourGreen = new Color32(37, 173, 96, 255);

                /// <summary>
                /// The base class receives the index and both attach roots; the camera is kept for
                /// projecting plot positions to the screen.
                /// </summary>
                public ResourceItem(int stateIndex, Camera mapCamera, GameObject goEffectAttachRoot, GameObject goUIEffectAttachRoot)
                    : base(stateIndex, goEffectAttachRoot, goUIEffectAttachRoot)
                {
                    this.stateIndex = stateIndex;
                    this.mapCamera = mapCamera;
                }

                public void FlagAsUpgrading()
                {
                    // InternalUpgrading is never produced by GetResourceState, so this value can
                    // only come from here.
                    lastGoodResourceState = ResourceState.InternalUpgrading;
                }

                /// <summary>
                /// The checks run in order: null gives Nothing, an ExternalID of 0 gives EmptyPlot,
                /// an elapsed upgrade time gives Complete, and anything else gives InProgress.
                /// </summary>
                private ResourceState GetResourceState(MetaPlot plotData)
                {
                    if (plotData == null)
                    {
                        return ResourceState.Nothing;
                    }

                    if (plotData.ExternalID == 0)
                    {
                        return ResourceState.EmptyPlot;
                    }

                    if (plotData.TimeTillUpgrade.IsInThePast())
                    {
                        return ResourceState.Complete;
                    }

                    return ResourceState.InProgress;
                }

                public void UpdateExtortionUI(MetaPlot plotData, bool currentCashFull)
                {
                    float value;
                    string value2;
                    // The circle value changes only when a plot exists and GetResourceProgress
                    // succeeds.
                    if (plotData != null && PlayerMapManager.GetResourceProgress(plotData, out value, out value2))
                    {
                        progressCircle.SetValue(value);
                        progressCircle.Update();
                    }

                    // If either extortion flag bit is set, the circle is shown in white, whether
                    // or not progress was fetched above.
                    if ((extortionState & ExtortionState.ClickedBeforeExtortion) != 0 || (extortionState & ExtortionState.BeingExtorted) != 0)
                    {
                        progressCircle.SetActive(true);
                        progressCircle.SetValueBarColour(Color.white);
                    }
                }
            }
        }
    }
}
