/*
 * Drives one strand of a timeline. Animate takes a timeline time and finds the owning
 * TimelineController, then fetches this thread's baked animation by thread ID. It switches the
 * GameObject on or off as the time enters or leaves the thread's range, and the controller's
 * ThreadCallback may veto that change. While the thread is in range, curves are evaluated at local
 * time and written to transforms, particle emission, reflected fields and properties, or material
 * properties. Attached particle, audio, animator and object-reference components are then kept in
 * step. Curve arrays and reflection targets are built lazily on first use and cached on each
 * animation property.
 */
using UnityEngine;
using ZALVATIA;
using ZALVATIA.Utilities;
using System;
using System.Reflection;

namespace ZALVATIA {
	/// <summary>
	/// An "Thread" is a strand of an Animation, it grows outwards from a TimelineController.
	/// Animation threads are composed of animation properties which get generated via recorded Timeline Edit Actions.
	/// This class is responsible for reading in the baked animation property data and animating the Transform.
	/// </summary>
	[ExecuteInEditMode()]
	public sealed class TimelineThread:TimeModifier
	{
		#region Properties -------------------------------------------------------------------------------------------------
		/// <summary>
		/// Holds the value Animate last cached. It is true only while the thread was in range and
		/// its GameObject was active in the hierarchy.
		/// </summary>
		public bool IsActiveInHierarchy {
			get {return isActiveInHierarchy;}
		}
		public TimelineThreadAnimation ThreadAnimation {
			get {return threadAnimation;}
		}
		/// <summary>
		/// This getter and EndTime read the cached animation without resolving it, so both give 0
		/// until something has bound threadAnimation.
		/// </summary>
		public float StartTime {
			get {return (threadAnimation!=null)?threadAnimation.startTime:0;}
		}
		public float EndTime {
			get {return (threadAnimation!=null)?threadAnimation.endTime:0;}
		}
		/// <summary>
		/// Assigning lets the controller validate the ID, which may rewrite threadID through the
		/// ref, and rebinds threadAnimation to the result. Without a controller the animation is
		/// cleared.
		/// </summary>
		public int ThreadID {
			get {
				return threadID;
			}
			set {
				threadID=value;
				TimelineController timelineController=GetTimelineController();
				if (timelineController!=null) {
					threadAnimation=timelineController.ValidateThreadID(ref threadID, this);
				} else {
					threadAnimation = null;
				}
			}
		}
		#endregion
		#region Data -------------------------------------------------------------------------------------------------------
		[SerializeField] private int threadID; 																													// Thread ID associated with this thread edit
		/// <summary>
		/// Cached result of GetTimelineController. The search runs again only while this is null.
		/// </summary>
		[HideInInspector, PrefabLink.NonSerialized, SerializeField] public TimelineController controllerObject = null; 									// TimelineController that owns this component
		[NonSerialized] public TimelineEvent eventObject = null; 																								// Prevent TimelineThread from being registered as the "master" TimelineEvent when saving prefabs
		/// <summary>
		/// When set, BuildHasComponentsList adds HasObjectReference, so Animate sends it enable and
		/// disable calls and AnimateThreadComponents pushes time to it.
		/// </summary>
		[NonSerialized] public TimelineObjectReference timelineObjectReference = null;
		/// <summary>
		/// Cleared whenever the controller is searched for again, so GetThreadAnimation fetches it
		/// anew.
		/// </summary>
		private TimelineThreadAnimation threadAnimation = null;
		/// <summary>
		/// Bitmask of components found on this GameObject. It is rebuilt only when the cached
		/// hierarchy-active state changes, and zero skips AnimateThreadComponents.
		/// </summary>
		private HasComponentTypes hasComponents = 0;
		/// <summary>
		/// Last in-range state applied to the GameObject. Animate compares against it to detect
		/// entering or leaving the range.
		/// </summary>
		private bool isLocalActive = false;
		/// <summary>
		/// Reset to false in Awake and OnDisable, so the next Animate that finds the thread active
		/// counts that as a change and rebuilds hasComponents.
		/// </summary>
		private bool isActiveInHierarchy = false;													// Performance cache data for gameobject.activeInHierarchy
		#region Types ------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Each member has its own bit, so any combination can be held in hasComponents.
		/// </summary>
		[Flags] private enum HasComponentTypes {
			HasAnimator=1 << 0,
			HasAudioSource=1 << 1,
			HasParticleSystem=1 << 2,
			HasObjectReference=1 << 3
		}
		#endregion
		#region Static -----------------------------------------------------------------------------------------------------
		/// <summary>
		/// Shared by every thread. Curves with more than 8 keys are stored under their hash code,
		/// so threads with equal long curves reuse one AnimationCurve instance.
		/// </summary>
		private static WeakValueDictionary<int, AnimationCurve> animationCurveDictionary=new WeakValueDictionary<int, AnimationCurve>();
		#endregion
		#endregion
		#region -- Main Methods ----------- GetTimelineController() GetThreadAnimation() Animate(time, options) ------------------
		/// <summary>
		/// Keeps isLocalActive in step with the GameObject, so Animate compares against the state
		/// actually applied.
		/// </summary>
		public void SetActive(bool active) {
			isLocalActive=active;
			gameObject.SetActive(active);
		}
		/// <summary>
		/// Get this instance.  If parent is not defined, recurse up the look for TimelineController component.
		/// </summary>
		public TimelineController GetTimelineController() {
			// The search order is this object's ancestors, nearest first, then each ancestor's
			// whole subtree, then any TimelineController in the scene.
			if (controllerObject==null) {
				// Without a transform no search is possible. The log names this object, its parent
				// and its grandparent for context.
				if (thisTransform==null) {
					Debug.LogError("GetTimelineController: null Transform reference. "+name+" : "+(transform.parent?transform.parent.name:"")+" : "+((transform.parent && transform.parent.parent)?transform.parent.parent.name:""));
					return null;
				}
				Transform parent=thisTransform.parent;
				for (;parent && controllerObject==null;parent=parent.parent) {
					controllerObject = parent.GetComponent<TimelineController>();
				}
				parent=thisTransform.parent;
				// GetComponentInChildren on an ancestor also searches that ancestor itself and the
				// subtrees of this object's siblings.
				for (;parent && controllerObject==null;parent=parent.parent) {
					controllerObject = parent.GetComponentInChildren<TimelineController>();
				}
				if (controllerObject==null) {
					// Fallback when the hierarchy holds no controller; Unity returns one active
					// instance from the loaded scenes.
					controllerObject = GameObject.FindObjectOfType(typeof(TimelineController)) as TimelineController;
				}
				// Rejects a controller nested under this GameObject. The walk starts at the
				// controller's parent, so a controller on this same GameObject is kept.
				if (controllerObject) {
					parent=controllerObject.transform.parent;
					for (;parent && controllerObject;parent=parent.parent) {
						if (parent.gameObject==gameObject) {
							controllerObject=null;
						}
					}
				}
				// A new controller may number threads differently, so the old animation is
				// dropped.
				threadAnimation = null;
			}
			return controllerObject;
		}
		
		/// <summary>
		/// Resolves lazily and returns null while no controller exists, trying again on later
		/// calls. The validated ID is stored before the animation is fetched by that ID.
		/// </summary>
		public TimelineThreadAnimation GetThreadAnimation() {
			if (threadAnimation==null) {
				TimelineController timelineController=GetTimelineController();
				if (timelineController!=null) {
					int newThreadID=ThreadID;
					timelineController.ValidateThreadID(ref newThreadID, this);
					// Writing the field directly skips the ThreadID setter, which would validate
					// the ID a second time and overwrite threadAnimation.
					if (ThreadID!=newThreadID) {
						threadID=newThreadID;
					}
					threadAnimation = timelineController.GetThreadAnimation(ThreadID);
				}
			}
			return threadAnimation;
		}
		
		/// <summary>
		/// Returns true only when the thread is in range, not vetoed, and its curves were applied.
		/// The range is half open: with startTime 2 and endTime 5, time 2 animates but time 5 does
		/// not. A hidden animation counts as out of range.
		/// </summary>
		public bool Animate(float time, bool isSeeking) {
			GameObject go=gameObject;
			if (!go) return false;
			
			TimelineThreadAnimation threadAnim = GetThreadAnimation();
			if (threadAnim==null) return false;
			
		// Fire ThreadCallback events when the thread activates or deactivates
			bool isInTimeRange = !threadAnim.isHidden && time>=threadAnim.startTime && time<threadAnim.endTime;
			// Entered only on a change of state, so the callback fires once per transition rather
			// than every frame.
			if(isInTimeRange!=isLocalActive) {

				// If the callback returns false, neither the GameObject nor isLocalActive changes,
				// so the same transition is offered again on the next call.
				if(controllerObject && controllerObject.ThreadCallback != null) {
					// Action type 0 is used on entering the range and 1 on leaving it.
					TimelineThreadCallbackData.CallbackTypes actionType=(TimelineThreadCallbackData.CallbackTypes)(isInTimeRange?0:1);
					TimelineThreadCallbackData eventData = new TimelineThreadCallbackData(controllerObject, threadAnim, actionType);												// The event data contains the key pieces of information developers need when responding to an event trigger
					if(!controllerObject.ThreadCallback(eventData)) {
						return false;
					}
				}

				go.SetActive(isInTimeRange);
				isLocalActive=isInTimeRange;
				// The transform reference is refreshed after the GameObject's active state
				// changes.
				thisTransform = this.transform;
			}
			// Stays false while out of range or while any parent is inactive, even if this
			// GameObject itself is active.
			bool isParentActive=isInTimeRange && go.activeInHierarchy;					// Cached value version of go.activeInHierarchy
			// Components are listed again only on a change of this cached state, so components
			// added while it stays the same are not noticed until the next change.
			if (isParentActive!=isActiveInHierarchy) {
				BuildHasComponentsList();
				if ((hasComponents & HasComponentTypes.HasObjectReference)==HasComponentTypes.HasObjectReference) {
					TimelineObjectReference timelineObject=this.timelineObjectReference;
					if (timelineObject) {
						if (isInTimeRange) {
							timelineObject.OnEnableReference();
						} else {
							timelineObject.OnDisableReference();
						}
					}
				}
				isActiveInHierarchy=isParentActive;
			}
			// Out of range, only the bookkeeping above runs.
			if (!isInTimeRange) return false;
			
			// Local time counts from the thread's start. For example, time 3.5 with startTime 2
			// gives local time 1.5. The parent time modifier is taken from the controller on first
			// need.
			if (inheritMethod==InheritMethods.FromStart) {
				if (parentTimeModifier==null && controllerObject) {
					parentTimeModifier = controllerObject.GetTimeModifierComponent();
				}
				float laTime=time-threadAnim.startTime;
				SetLocalTime(laTime);
			}
			float objectTime=base.Time;		// Time after all possible speed updates, rather than the controller's time
			
			// Curves are applied first, then the attached components, which run only if any flag
			// is set.
			AnimateThread(threadAnim, objectTime);

			if(hasComponents!=0) {
				AnimateThreadComponents(objectTime, isSeeking);
			}
			return true;
		}
		#endregion
		#region Public Functions
		#region Threads
		/// <summary>
		/// For each animation property this builds animcurves and a bitmask of curves that have
		/// keys. Curves with hash code 0 are left as they are. Curves of up to 8 keys are shared
		/// only with the curve just before them in the same set. Longer curves are shared through
		/// the static dictionary, and a new hash is added there. Any shared curve is also written
		/// back into curves. For example, curve lengths [3,0,5] give validKeys 0b101, which is 5.
		/// </summary>
		internal void BuildThreadCurveArray(TimelineThreadAnimation threadAnim) {
			int apKeys=threadAnim.animationProperties.Length;
			for (int apKeysIndex=0;apKeysIndex<apKeys;++apKeysIndex) {	// Animation Property keys
				TimelineAnimationProperty curveSet=threadAnim.animationProperties[apKeysIndex];
				if (curveSet.curves!=null) {
					int curvesLength=curveSet.curves.Length;
					AnimationCurve[] setCurves=new AnimationCurve[curvesLength];
					AnimationCurve prevAnimationCurve=null;
					int prevHashCode=0;
					int validKeys=0;
					for (int setCurveKey=0;setCurveKey<curvesLength;++setCurveKey) {
						TimelineAnimationCurve animCurves=curveSet.curves[setCurveKey];	// This use of curveSet removes an expensive array copy.
						AnimationCurve animationCurve=animCurves.curve;
						int curveLength=animationCurve.length;
						int cachedHashCode=animCurves.GetHashCode();
						if (cachedHashCode!=0) {											// Invalid hashcodes are ignored
							if (curveLength<=8) {
								// Simple "Duplicate of last curve in a sequence check" so we don't hash if we have no dupes.
								if (cachedHashCode==prevHashCode) {
									animationCurve=prevAnimationCurve;
									curveSet.curves[setCurveKey].curve=animationCurve;
								}
							} else {
								// When the hash equals the previous one, TryGetValue is not
								// called, so prevAnimationCurve still holds the previous curve and
								// is reused. Otherwise a lookup hit leaves the stored curve in
								// prevAnimationCurve.
								if (cachedHashCode!=prevHashCode && !animationCurveDictionary.TryGetValue(cachedHashCode, out prevAnimationCurve)) {
									animationCurveDictionary.Add(cachedHashCode, animationCurve);
								} else {
									animationCurve=prevAnimationCurve;
									curveSet.curves[setCurveKey].curve=animationCurve;
								}
							}
						}
						setCurves[setCurveKey]=animationCurve;
						prevHashCode=cachedHashCode;		// Early exit optimization
						prevAnimationCurve=animationCurve;	// Early exit optimization
						// Bit i marks that curve i has keys. The index is masked with 31, so a
						// curve past the 32nd shares a bit with an earlier one.
						validKeys|=(curveLength>0)?1<<(setCurveKey & 31):0;
					}
					curveSet.animcurves = setCurves;
					curveSet.animcurvesValidKeys = validKeys;
				}
			}
		}
		/// <summary>
		/// Returns the next '.' separated part of the property path and advances startIndex past it.
		/// </summary>
		private string SplitPropertyPath(string propertyPath, int propertyPathLength, ref int startIndex, ref int splitIndex) {
			// For example, "renderer.material.color" from index 0 gives "renderer" and moves
			// startIndex to 9, then gives "material" with startIndex 18. Next it gives "color"
			// with splitIndex 23, the length. A path with no dot, read from index 0, comes back
			// whole. splitIndex equal to the length tells the caller this is the last segment.
			splitIndex = propertyPath.IndexOf('.',startIndex);
			if (startIndex>0 || splitIndex>=0) {
				if (splitIndex<0) splitIndex=propertyPathLength;
				string subString = propertyPath.Substring(startIndex,splitIndex-startIndex);
				startIndex=splitIndex+1;
				return subString;
			}
			
			splitIndex=propertyPathLength;
			startIndex=splitIndex+1;
			return propertyPath;
		}
		// Sets the animated values of the target (transform) to the values of each animated Threads property at the current time
		internal void AnimateThread(TimelineThreadAnimation threadAnim, float time)
		{
			// Each property with no curve array triggers BuildThreadCurveArray, which rebuilds
			// arrays for every property of the thread. A property that still has none is skipped.
			int apKeys=threadAnim.animationProperties.Length;
			for (int apKeysIndex=0;apKeysIndex<apKeys;++apKeysIndex) {	// Animation Property keys
				TimelineAnimationProperty curveSet=threadAnim.animationProperties[apKeysIndex];
				AnimationCurve[] setCurves=curveSet.animcurves;
				if (setCurves==null || setCurves.Length==0) {
					BuildThreadCurveArray(threadAnim);
					setCurves=curveSet.animcurves;
					if (setCurves==null || setCurves.Length==0) continue;
				}
				int curvesValidKeys=curveSet.animcurvesValidKeys;
				switch (curveSet.RefectedType)
				{
				// The target is propertyObject, cast to Transform, or else this thread's
				// transform. The current value is read first, so channels without keys keep their
				// value. The result is written back only when some curve reports a change.
				case TimelineAnimationProperty.RefectedTypes.LocalPosition:
					Transform tlp=(curveSet.propertyObject)?(Transform)curveSet.propertyObject:this.thisTransform;
					Vector3 localPosition=tlp.localPosition;
					if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref localPosition)!=0) {
						tlp.localPosition=localPosition;
					}
					break;
				case TimelineAnimationProperty.RefectedTypes.LocalEulerAngles:
					Transform tle=(curveSet.propertyObject)?(Transform)curveSet.propertyObject:this.thisTransform;
					Vector3 localEulerAngles=tle.localEulerAngles;
					if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref localEulerAngles)!=0) {
						tle.localEulerAngles=localEulerAngles;
					}
					break;
				case TimelineAnimationProperty.RefectedTypes.LocalScale:
					Transform tls=(curveSet.propertyObject)?(Transform)curveSet.propertyObject:this.thisTransform;
					Vector3 localScale=tls.localScale;
					if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref localScale)!=0) {
						tls.localScale=localScale;
					}
					break;
				case TimelineAnimationProperty.RefectedTypes.LocalRotation:
					Transform ltr=(curveSet.propertyObject)?(Transform)curveSet.propertyObject:this.thisTransform;
					// Rotation starts from identity rather than the current rotation, so
					// components with no curve take the identity's values.
					Quaternion localRotation=Quaternion.identity;
					if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref localRotation)!=0) {
						ltr.localRotation=localRotation;
					}
					break;
				// Only curve 0 is used, and the particle system is written only when the rate
				// actually differs.
				case TimelineAnimationProperty.RefectedTypes.ParticleSystem_EmissionRate:
					ParticleSystem pa=base.GetComponent<ParticleSystem>();
					if (pa && (curvesValidKeys & (int)(1<<0))!=0) {
						float emissionRate=curveSet.EvaluateCurve(0, time);
						if (emissionRate!=pa.emissionRate) {
							pa.emissionRate=emissionRate;
						}
					}
					break;
				case TimelineAnimationProperty.RefectedTypes.Reflected:
					// Property access will return a clone of the value type (struct), but accessing the Field gives access to the variable itself, so changes are applied directly.
					object valueTier=curveSet.valueTier;
					object propertyTier=curveSet.propertyTier;
					// Field or property targets are resolved on first use. A failed resolution
					// leaves this property unanimated for this call.
					if (propertyTier==null || valueTier==null) {
						if (!(GenCurveSetProperties(curveSet))) continue;
						valueTier=curveSet.valueTier;
						propertyTier=curveSet.propertyTier;
					}
					
					// The curve count selects the value type, and the target's declared type must
					// also match, or nothing is written. With one curve, a bool target becomes
					// true when the value is above 0, so 0.5 gives true and 0 gives false. Counts
					// above 4 are ignored.
					switch (setCurves.Length)		// Different curves can produce different property value types
					{
					case 1:	// Assume Float or Bool
						if ((curvesValidKeys & (int)(1<<0))!=0) {
							float value=curveSet.EvaluateCurve(0, time);
							if (curveSet.propertyType==typeof(float)) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							} else if (curveSet.propertyType==typeof(bool)) {
								bool valueBool=(value>0.0f);
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, valueBool);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{valueBool});
								}
							}
						}
						break;
					case 2:		// Assume Vector2
						if (curveSet.propertyType==typeof(Vector2)) {
							// The current value comes from the field, the getter, or a default
							// when there is no getter, so unkeyed channels keep that value.
							Vector2 value = (curveSet.propertyField) ? (Vector2)((FieldInfo)propertyTier).GetValue(valueTier) : (curveSet.methodGet!=null)?(Vector2)DelegateSupport.FastInvoke(curveSet.methodGet, valueTier, null):default(Vector2);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref value)!=0) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							}
						}
						break;
					case 3:		// Assume Vector3
						if (curveSet.propertyType==typeof(Vector3)) {
							Vector3 value = (curveSet.propertyField) ? (Vector3)((FieldInfo)propertyTier).GetValue(valueTier) : (curveSet.methodGet!=null)?(Vector3)DelegateSupport.FastInvoke(curveSet.methodGet, valueTier, null):default(Vector3);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref value)!=0) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							}
						}
						break;
					case 4:
						if (curveSet.propertyType==typeof(Quaternion)) {
							Quaternion value = Quaternion.identity;
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref value)!=0) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							}
						} else if (curveSet.propertyType==typeof(Vector4)) {
							Vector4 value = (curveSet.propertyField) ? (Vector4)((FieldInfo)propertyTier).GetValue(valueTier) : (curveSet.methodGet!=null)?(Vector4)DelegateSupport.FastInvoke(curveSet.methodGet, valueTier, null):default(Vector4);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref value)!=0) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							}
						}  else if (curveSet.propertyType==typeof(Color)) {
							Color value = (curveSet.propertyField) ? (Color)((FieldInfo)propertyTier).GetValue(valueTier) : (curveSet.methodGet!=null)?(Color)DelegateSupport.FastInvoke(curveSet.methodGet, valueTier, null):default(Color);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref value)!=0) {
								if (curveSet.propertyField) {
									((FieldInfo)propertyTier).SetValue(valueTier, value);
								} else {
									DelegateSupport.FastInvoke(curveSet.methodSet, valueTier, new object[]{value});
								}
							}
						}
						break;
					default: break;
					}
					break;
				case TimelineAnimationProperty.RefectedTypes.MaterialProperty:
					object valueTierMaterial=curveSet.valueTier;
					if (valueTierMaterial==null) {
						if (!GenCurveSetProperties(curveSet)) continue;
						valueTierMaterial=curveSet.valueTier;
					}
					Material mat=valueTierMaterial as Material;
					// Drops everything up to the first dot, so "material._Color" becomes "_Color".
					// With no dot, IndexOf gives -1, plus 1 is 0, and the whole name is kept.
					string materialPropertyName=curveSet.propertyName.Substring(curveSet.propertyName.IndexOf('.')+1);	// Required to strip out the tier which is for Reflection
					switch (curveSet.propertyReflectedType) {
						case TimelineAnimationProperty.PropertyReflectedTypes.MaterialFloat:
							if ((curvesValidKeys & (int)(1<<0))!=0) {
								float mpValue=curveSet.EvaluateCurve(0, time);
								mat.SetFloat(materialPropertyName, mpValue);
							}
							break;
						case TimelineAnimationProperty.PropertyReflectedTypes.MaterialVector:
							// When bits 0 to 3 are all set, the start value is negative infinity
							// in every channel and GetVector is not called. Otherwise unkeyed
							// channels keep the material's current value.
							Vector4 mvValue = ((curvesValidKeys & (1<<0|1<<1|1<<2|1<<3))==(1<<0|1<<1|1<<2|1<<3))?new Vector4(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity):mat.GetVector(materialPropertyName);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref mvValue)!=0) {
								mat.SetVector(materialPropertyName, mvValue);
							}
							break;
						case TimelineAnimationProperty.PropertyReflectedTypes.MaterialColor:
							Color mcValue = ((curvesValidKeys & (1<<0|1<<1|1<<2|1<<3))==(1<<0|1<<1|1<<2|1<<3))?new Color(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity):mat.GetColor(materialPropertyName);
							if (EvaluateCurveValue(curveSet, time, curvesValidKeys, ref mcValue)!=0) {
								mat.SetColor(materialPropertyName, mcValue);
							}
							break;
						// Curves 0 and 1 drive texture scale x and y, and curves 2 and 3 drive
						// offset x and y. Each pair is written only when one of its curves reports
						// a change.
						case TimelineAnimationProperty.PropertyReflectedTypes.MaterialTexEnv:
							Vector2 tvValue = ((curvesValidKeys & (1<<0|1<<1))==(1<<0|1<<1))?new Vector2(float.NegativeInfinity, float.NegativeInfinity):mat.GetTextureScale(materialPropertyName);
							int tvValueSetResult=0;
							if ((curvesValidKeys & (1<<0))!=0) {
								tvValueSetResult|=curveSet.EvaluateCurve(0, time, ref tvValue.x);
							}
							if ((curvesValidKeys & (1<<1))!=0) {
								tvValueSetResult|=curveSet.EvaluateCurve(1, time, ref tvValue.y);
							}
							if (tvValueSetResult!=0) {
								mat.SetTextureScale(materialPropertyName, tvValue);
							}
							Vector2 toValue = ((curvesValidKeys & (1<<2|1<<3))==(1<<2|1<<3))?new Vector2(float.NegativeInfinity, float.NegativeInfinity):mat.GetTextureOffset(materialPropertyName);
							tvValueSetResult=0;
							if ((curvesValidKeys & (1<<2))!=0) {
								tvValueSetResult|=curveSet.EvaluateCurve(2, time, ref toValue.x);
							}
							if ((curvesValidKeys & (1<<3))!=0) {
								tvValueSetResult|=curveSet.EvaluateCurve(3, time, ref toValue.y);
							}
							if (tvValueSetResult!=0) {
								mat.SetTextureOffset(materialPropertyName, toValue);
							}
							break;
					}
					break;
				default:
					break;
				}
			}
		}
		#endregion
		#region Overload Methods
		/// <summary>
		/// These overloads evaluate curve i into component i only where bit i is set, and OR
		/// together the curves' return codes. Zero means nothing changed. For example, validKeys
		/// 0b101 on a Vector3 sets x and z and leaves y alone.
		/// </summary>
		private int EvaluateCurveValue(TimelineAnimationProperty curveSet, float time, int animcurvesValidKeys, ref Vector2 v) {
			int result=0;
			if ((animcurvesValidKeys & (1<<0))!=0) {
				result|=curveSet.EvaluateCurve(0, time, ref v.x);
			}
			if ((animcurvesValidKeys & (1<<1))!=0) {
				result|=curveSet.EvaluateCurve(1, time, ref v.y);
			}
			return result;
		}
		private int EvaluateCurveValue(TimelineAnimationProperty curveSet, float time, int animcurvesValidKeys, ref Vector3 v) {
			int result=0;
			if ((animcurvesValidKeys & (1<<0))!=0) {
				result|=curveSet.EvaluateCurve(0, time, ref v.x);
			}
			if ((animcurvesValidKeys & (1<<1))!=0) {
				result|=curveSet.EvaluateCurve(1, time, ref v.y);
			}
			if ((animcurvesValidKeys & (1<<2))!=0) {
				result|=curveSet.EvaluateCurve(2, time, ref v.z);
			}
			return result;
		}
		private int EvaluateCurveValue(TimelineAnimationProperty curveSet, float time, int animcurvesValidKeys, ref Vector4 v) {
			int result=0;
			if ((animcurvesValidKeys & (1<<0))!=0) {
				result|=curveSet.EvaluateCurve(0, time, ref v.x);
			}
			if ((animcurvesValidKeys & (1<<1))!=0) {
				result|=curveSet.EvaluateCurve(1, time, ref v.y);
			}
			if ((animcurvesValidKeys & (1<<2))!=0) {
				result|=curveSet.EvaluateCurve(2, time, ref v.z);
			}
			if ((animcurvesValidKeys & (1<<3))!=0) {
				result|=curveSet.EvaluateCurve(3, time, ref v.w);
			}
			return result;
		}
		private int EvaluateCurveValue(TimelineAnimationProperty curveSet, float time, int animcurvesValidKeys, ref Quaternion q) {
			int result=0;
			if ((animcurvesValidKeys & (1<<0))!=0) {
				result|=curveSet.EvaluateCurve(0, time, ref q.x);
			}
			if ((animcurvesValidKeys & (1<<1))!=0) {
				result|=curveSet.EvaluateCurve(1, time, ref q.y);
			}
			if ((animcurvesValidKeys & (1<<2))!=0) {
				result|=curveSet.EvaluateCurve(2, time, ref q.z);
			}
			if ((animcurvesValidKeys & (1<<3))!=0) {
				result|=curveSet.EvaluateCurve(3, time, ref q.w);
			}
			return result;
		}
		private int EvaluateCurveValue(TimelineAnimationProperty curveSet, float time, int animcurvesValidKeys, ref Color c) {
			int result=0;
			if ((animcurvesValidKeys & (1<<0))!=0) {
				result|=curveSet.EvaluateCurve(0, time, ref c.r);
			}
			if ((animcurvesValidKeys & (1<<1))!=0) {
				result|=curveSet.EvaluateCurve(1, time, ref c.g);
			}
			if ((animcurvesValidKeys & (1<<2))!=0) {
				result|=curveSet.EvaluateCurve(2, time, ref c.b);
			}
			if ((animcurvesValidKeys & (1<<3))!=0) {
				result|=curveSet.EvaluateCurve(3, time, ref c.a);
			}
			return result;
		}
		#endregion
		/// <summary>
		/// Resolves the dotted propertyName to an object and its member, and caches both on
		/// curveSet. Resolution starts at the GameObject, or at this component when the path begins
		/// with '.', while propertyObject overrides either start. Each segment tries a public
		/// instance property, then a public instance or static field. A segment before the last
		/// moves into that member's value and declared type, and a null value fails. The last
		/// segment must be a writable property or any field. Returns false on failure.
		/// </summary>
		private bool GenCurveSetProperties(TimelineAnimationProperty curveSet) {
			
			string propertyPath=curveSet.propertyName;			// Shorthand so we don't read from property 50 times.
			int propertyPathLength=propertyPath.Length;
			if (propertyPathLength==0) return false;
			
			int startIndex=0;
			int splitIndex=0;
			object currentTier=gameObject;
			if (propertyPath[0]=='.') {
				currentTier=this;
				startIndex=1;
			}
			if (curveSet.propertyObject) {
				currentTier=curveSet.propertyObject;
			}
			bool resultFail=false;
			Type propertyType=currentTier.GetType();
			while (startIndex<propertyPathLength) {
				string localPropertyName=SplitPropertyPath(propertyPath, propertyPathLength, ref startIndex, ref splitIndex);
				PropertyInfo pi=propertyType.GetProperty(localPropertyName, BindingFlags.Instance | BindingFlags.Public);
				if (pi!=null) {				// Got Property
					if (splitIndex!=propertyPathLength) {
						currentTier=pi.GetValue(currentTier,null);
						if (currentTier==null) {resultFail=true; break;}		// Unable to find sub field
						propertyType=pi.PropertyType;
					} else {		// At End of Property path
						MethodInfo methodGet = pi.GetGetMethod();
						MethodInfo methodSet = pi.GetSetMethod();
						if (methodSet==null) {
							resultFail=true;		// Read only properties can't be animated
						} else {					// THIS IS THE SUCCESS CASE
							curveSet.methodGet=methodGet;
							curveSet.methodSet=methodSet;
							curveSet.propertyField=false;
							curveSet.propertyTier=pi;
							curveSet.valueTier=currentTier;
							curveSet.propertyType=pi.PropertyType;
						}
					}
				} else {
					// No success with Property method, trying Field Info
					FieldInfo fi=propertyType.GetField(localPropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
					if (fi!=null) {				// Got Field
						if (splitIndex!=propertyPathLength) {
							currentTier=fi.GetValue(currentTier);
							if (currentTier==null) {resultFail=true; break;}		// Unable to find sub field
							propertyType=fi.FieldType;
						} else {
							curveSet.propertyField=true;
							curveSet.propertyTier=fi;
							curveSet.valueTier=currentTier;
							curveSet.propertyType=fi.FieldType;
						}
					} else {
						// For material properties, a segment found as neither property nor field
						// does not fail. It records the current object as the value tier with a
						// float type, and resolution continues.
						if (curveSet.RefectedType==TimelineAnimationProperty.RefectedTypes.MaterialProperty) {
							curveSet.propertyField=false;
							curveSet.propertyTier=pi;
							curveSet.valueTier=currentTier;
							curveSet.propertyType=typeof(float);
						} else {
							resultFail=true;
						}
					}
				}
			}
			return (resultFail==false);
		}
		/// <summary>
		/// Syncs only the component kinds flagged in hasComponents, using this thread's modified
		/// time.
		/// </summary>
		private void AnimateThreadComponents(float objectTime, bool isSeeking) {

			GameObject go=gameObject;
			TimeModifier tm=this;
			// Particle Systems
			if ((hasComponents & HasComponentTypes.HasParticleSystem)==HasComponentTypes.HasParticleSystem) {
				ParticleSystem ps = go.GetComponent<ParticleSystem>();
				// Particles are driven only in play mode and not while seeking. A stopped system
				// is started at the thread's time, and a running one is moved only if it drifts
				// more than 0.25 s.
				if (ps && Application.isPlaying && !isSeeking) {
					if (ps.isStopped) {
						ps.time=objectTime;
						ps.Play();
					} else if (Math.Abs(ps.time-objectTime)>0.25f) {		// Keep things within 1/4 second; particle systems are only synced loosely.
						ps.time=objectTime;
					}
					// Playback speed is the ratio of thread delta to frame delta. For example,
					// 0.008 over 0.016 gives 0.5. A zero frame delta gives 0 rather than a
					// division by zero.
					ps.playbackSpeed=(UnityEngine.Time.deltaTime!=0.0f)?Mathf.Abs(tm.DeltaTime/UnityEngine.Time.deltaTime):0.0f;
				}
			}
			// Audio Source Components
			if ((hasComponents & HasComponentTypes.HasAudioSource)==HasComponentTypes.HasAudioSource) {
				AudioSource audio = go.GetComponent<AudioSource>();
				if (audio && audio.clip) {
					// Audio stops past the clip's end. Otherwise it restarts from the thread's
					// time when not playing or when off by more than 0.25 s. Math.Limit is given
					// bounds of 0 and the clip length minus 0.0166666675. While seeking the
					// position is set but the clip is not played.
					if (objectTime>=audio.clip.length) {
						if (audio.isPlaying) audio.Stop();
					} else if (!audio.isPlaying || Math.Abs(audio.time-objectTime)>0.25f) {
						audio.Stop();
						float clampedTimelineTime = Math.Limit(objectTime, 0.0f, audio.clip.length-0.0166666675f);
						audio.time = clampedTimelineTime;
						if (!isSeeking) {
							audio.Play();
						}
					}
				}
			}
			
			// Animator Speed Components
			if ((hasComponents & HasComponentTypes.HasAnimator)==HasComponentTypes.HasAnimator) {
				Animator animator = gameObject.GetComponent<Animator>();
				// Animator speed uses the same delta ratio as particles, and only in FromStart
				// mode.
				if (animator && inheritMethod==InheritMethods.FromStart) {
					animator.speed=(UnityEngine.Time.deltaTime!=0.0f)?Mathf.Abs(tm.DeltaTime/UnityEngine.Time.deltaTime):0.0f;
				}
			}
			
			// Object References..propagate timeline events
			if ((hasComponents & HasComponentTypes.HasObjectReference)==HasComponentTypes.HasObjectReference) {
				TimelineObjectReference timelineObject = this.timelineObjectReference;
				if (timelineObject) {
					GameObject referencedGameObject = timelineObject.ObjectInstance;
					// In FromStart mode, a referenced object's TimelineController receives this
					// thread's time, so nested timelines follow it.
					if (referencedGameObject && inheritMethod==InheritMethods.FromStart) {
						TimelineController timelineController = referencedGameObject.GetComponent<TimelineController>();
						if (timelineController!=null) {
							timelineController.Time=Time;
						}
					}
				}
			}
		}
		#endregion
		#region -- Init and Lifetime Methods ------ Stop() OnDisable() Awake() OnDestroy() ------------------------------------
		/// <summary>
		/// Stops media and resets the caches, so the next Animate treats the thread as newly
		/// activated and rebuilds the component list.
		/// </summary>
		private void OnDisable() {
			Stop();
			isActiveInHierarchy=false;
			isLocalActive=false;
			hasComponents=0;
		}
		
		/// <summary>
		/// Acts on every particle system, audio source and animator on this GameObject, whatever
		/// hasComponents holds. The Animator gets Play with state hash 0, layer 0 and normalized
		/// time 0.
		/// </summary>
		public void Stop() {
			GameObject go=gameObject;
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			if (ps) {
				ps.Stop();
			}
			AudioSource audio = go.GetComponent<AudioSource>();
			if (audio) {
				audio.Stop();
			}
			
			Animator animator = go.GetComponent<Animator>();
			if (animator) {
				animator.Play(0,0,0);
			}
		}
		
		/// <summary>
		/// Starts with empty caches, so the first in-range Animate counts as a change of state.
		/// </summary>
		public override void Awake() {
			base.Awake();
			hasComponents=0;
			isActiveInHierarchy=false;
			isLocalActive=false;
		}
		
		/// <summary>
		/// Cleanup effortfully to avoid memory leaks.
		/// </summary>
		protected override void OnDestroy()
		{
			// References are cleared before the base class's own cleanup runs.
			controllerObject=null;
			eventObject=null;
			timelineObjectReference=null;
			threadAnimation=null;
			base.OnDestroy();
		}
		/// <summary>
		/// Checks this GameObject only, not its children, plus whether an object reference is
		/// assigned.
		/// </summary>
		private void BuildHasComponentsList() {
			hasComponents=0;
			GameObject ourGameObject = this.gameObject;
			if (ourGameObject.GetComponent(typeof(ParticleSystem))) {
				hasComponents|=HasComponentTypes.HasParticleSystem;
			}
			if (ourGameObject.GetComponent(typeof(AudioSource))) {
				hasComponents|=HasComponentTypes.HasAudioSource;
			}
			if (ourGameObject.GetComponent(typeof(Animator))) {
				hasComponents|=(HasComponentTypes.HasAnimator);
			}
			if (timelineObjectReference) {
				hasComponents|=HasComponentTypes.HasObjectReference;
			}
		}
		#endregion
	}
}
