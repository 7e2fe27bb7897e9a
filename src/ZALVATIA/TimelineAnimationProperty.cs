//
//	A property of a specific object the animation operates on.
//	Also holds curves for each axis
//


using System;
using System.Reflection;
using UnityEngine;

namespace ZALVATIA
{
[Serializable]
public sealed class TimelineAnimationProperty
{
	/// <summary>
	/// The Material entries must stay contiguous from MaterialColor to MaterialTexEnv, because
	/// DetectRefectedType tests membership with a range comparison.
	/// </summary>
	public enum PropertyReflectedTypes
	{
		NonDefined,
		MaterialColor,
		MaterialVector,
		MaterialFloat,
		MaterialRange,
		MaterialTexEnv
	}

	public enum CurveTypes
	{
		AnimCurve,
		EasingFunction
	}

	public enum RefectedTypes
	{
		Unassigned,
		Reflected,
		LocalPosition,
		LocalRotation,
		LocalEulerAngles,
		LocalScale,
		ParticleSystem_EmissionRate,
		MaterialProperty
	}

	[SerializeField]
	public string propertyName;
	[SerializeField]
	public Component propertyObject;

	[SerializeField]
	public PropertyReflectedTypes propertyReflectedType;

	[SerializeField]
	public TimelineAnimationCurve[] curves;

	[SerializeField]
	public CurveTypes curveType;

	/// <summary>
	/// Cast to EasingFunctions.EaseType when curveType is EasingFunction.
	/// </summary>
	[SerializeField]
	public int curvePropertyValue;

	[NonSerialized]
	public AnimationCurve[] animcurves;
	
	[NonSerialized]
	public int animcurvesValidKeys;

	[NonSerialized]
	public object valueTier;

	[NonSerialized]
	public object propertyTier;//either transform or material
	
	[NonSerialized]
	public bool propertyField;

	[NonSerialized]
	public Type propertyType;

	[NonSerialized]
	public MethodInfo methodGet;

	[NonSerialized]
	public MethodInfo methodSet;

	RefectedTypes reflectedType = RefectedTypes.Unassigned;

	/// <summary>
	/// Detects the kind lazily on first read. Detection never yields Unassigned, so it runs once
	/// per instance.
	/// </summary>
	public RefectedTypes RefectedType
	{
		get
		{
			if (reflectedType == RefectedTypes.Unassigned)
			{
				DetectRefectedType();
			}
			return reflectedType;
		}
	}

    /// <summary>
    /// Copies the serialized settings and deep-copies each curve. propertyObject is taken from the
    /// component of the same type on threadComponent's object, so the clone targets that object.
    /// Runtime-only fields and the cached kind are not copied, so the clone detects its kind on
    /// first use.
    /// </summary>
    public TimelineAnimationProperty DeepClone(TimelineThread threadComponent)
    {
        TimelineAnimationProperty clone = new TimelineAnimationProperty();
        clone.propertyType = propertyType;
        clone.propertyName = propertyName;
        clone.propertyReflectedType = propertyReflectedType;
        clone.curveType = curveType;
        clone.curvePropertyValue = curvePropertyValue;
        if (propertyObject)
        {
            clone.propertyObject = threadComponent.GetComponent(propertyObject.GetType());
        }
        clone.curves = new TimelineAnimationCurve[curves.Length];
        for (int i = 0; i < curves.Length; i++)
        {
            clone.curves[i] = curves[i].DeepClone();
        }
        return clone;
    }

	/// <summary>
	/// Maps known Transform and ParticleSystem property names to fixed kinds, and renderers holding
	/// a material property kind to MaterialProperty. Anything else stays Reflected. Only types
	/// whose direct base is Renderer match, so a class deriving from a Renderer subclass falls back
	/// to Reflected.
	/// </summary>
	public void DetectRefectedType()
	{
		RefectedTypes rtype = RefectedTypes.Reflected;

		if (propertyObject != null)
		{
			Type type = propertyObject.GetType ();
			if (type == typeof(Transform))
			{
				switch (propertyName)
				{
				case "localPosition":
					rtype = RefectedTypes.LocalPosition;
					break;
				case "localEulerAngles":
					rtype = RefectedTypes.LocalEulerAngles;
					break;
				case "localScale":
					rtype = RefectedTypes.LocalScale;
					break;
				case "localRotation":
					rtype = RefectedTypes.LocalRotation;
					break;
				}
			}
			else if (type == typeof(ParticleSystem))
			{
				switch (propertyName)
				{
				case "emissionRate":
					rtype = RefectedTypes.ParticleSystem_EmissionRate;
					break;
				}
			}
			else if (type.BaseType == typeof(Renderer))
			{
				if (propertyReflectedType >= PropertyReflectedTypes.MaterialColor && propertyReflectedType <= PropertyReflectedTypes.MaterialTexEnv)
				{
					rtype = RefectedTypes.MaterialProperty;
				}
			}
		}
		else//legacy support
		{
			// With no component, the name carries a type prefix and is matched case-insensitively,
			// e.g. "Transform.LocalScale" becomes LocalScale.
			string lown = propertyName.ToLower();
			switch (lown)
			{
			case "transform.localposition":
				rtype = RefectedTypes.LocalPosition;
				break;
			case "transform.localeulerangles":
				rtype = RefectedTypes.LocalEulerAngles;
				break;
			case "transform.localscale":
				rtype = RefectedTypes.LocalScale;
				break;
			case "transform.localrotation":
				rtype = RefectedTypes.LocalRotation;
				break;
			
			case "particlesystem.emissionrate":
				rtype = RefectedTypes.ParticleSystem_EmissionRate;
				break;
			}
		}
		reflectedType = rtype;
	}
	

	/// <summary>
	/// Returns the latest key time across all curves that is before time and later than the
	/// caller's starting nearestKeyFrame. The inner loop stops at the first key at or after time,
	/// relying on keys sorted by time. E.g. keys 0, 1, 3 with time 2 and start -1 give 1.
	/// </summary>
	public bool FindPrevKeyframe(float time, ref float nearestKeyFrame)
	{
		bool ret = false;
		for (int i = 0; i < curves.Length; i++)
		{
			for (int j = 0; j < curves[i].curve.length; j++)
			{
				Keyframe k = curves[i].curve[j];
				if (k.time >= time)
				{
					break;
				}
				if (k.time > nearestKeyFrame)
				{
					nearestKeyFrame = k.time;
					ret = true;
				}
			}
		}
		return ret;
	}
	

	/// <summary>
	/// Each curve contributes only its first key after time, kept if earlier than nearestKeyFrame,
	/// so the caller should start it high. E.g. curves with keys 0, 1, 3 and 2, 5, time 1.5 and
	/// start 10 give 3, then 2.
	/// </summary>
	public bool FindNextKeyframe(float time, ref float nearestKeyFrame)
	{
		bool ret = false;
		for (int i = 0; i < curves.Length; i++)
		{
			for (int j = 0; j < curves[i].curve.length; j++)
			{
				Keyframe k = curves[i].curve[j];
				if (k.time <= time)
				{
					continue;
				}
				if (k.time < nearestKeyFrame)
				{
					nearestKeyFrame = k.time;
					ret = true;
				}
				break;
			}
		}
		return ret;
	}


    /// <summary>
    /// One easing object is shared by all instances, so EvaluateEaseValue resets its type on every
    /// call.
    /// </summary>
    private static EaseValue staticEaseValueObject = new EaseValue();
	/// <summary>
	/// Writes the evaluated value into refValue and returns 1 only when it differs exactly from the
	/// old value, otherwise 0.
	/// </summary>
	public int EvaluateCurve (int index, float time , ref float refValue)
	{
		float newValue;

		if (curveType == CurveTypes.AnimCurve)
		{
			newValue = animcurves[index].Evaluate(time);
		}
		else//EasingFunction
		{
            newValue = EvaluateEaseValue(index, time);
		}

		if (refValue != newValue)
		{
			refValue = newValue;
			return 1;
		}
		return 0;
	}

    public float EvaluateCurve(int index, float time)
    {
        if (curveType == CurveTypes.AnimCurve)
        {
            return animcurves[index].Evaluate(time);
        }
        // EasingFunction
        return EvaluateEaseValue(index, time);
    }

    /// <summary>
    /// Eases between the first two keys of the curve at index, using key 1's time as the duration
    /// and passing time unchanged. The curve therefore needs at least two keys, and key 0's time is
    /// ignored. E.g. keys (0,2) and (4,5) call Calculate(time, 2, 3, 4).
    /// </summary>
    private float EvaluateEaseValue(int index, float time)
    {
        staticEaseValueObject.SetType((EasingFunctions.EaseType)curvePropertyValue);
        var c = animcurves[index];
        var k0 = c[0];
        var k1 = c[1];
        float from = k0.value;
        float to = k1.value;
        float duration = k1.time;
        float newValue = staticEaseValueObject.Calculate(time, from, to - from, duration);
        return newValue;
    }
}
}
