/*
 * Unity property attribute that tags a serialized field to be drawn as an enum mask, carrying the
 * enum type and a horizontal indent offset; the single-argument constructor sets the offset to
 * zero.
 */
using UnityEngine;
using System;

// http://wiki.unity3d.com/index.php?title=EnumMaskFieldAttribute
// Like EnumFlagsAttribute, but allows for an optional indent offset
public class EnumMaskFieldAttribute : PropertyAttribute
{
    private Type enumType;
    private float xIndentOffset;

    public EnumMaskFieldAttribute(Type enumType)
    {
        this.enumType = enumType;
        this.xIndentOffset = 0f;
    }

    public EnumMaskFieldAttribute(Type enumType, float xIndentOffset)
    {
        this.enumType = enumType;
        this.xIndentOffset = xIndentOffset;
    }

    public Type EnumType
    {
        get { return enumType; }
    }

    public float XIndentOffset
    {
        get { return xIndentOffset; }
    }
}
