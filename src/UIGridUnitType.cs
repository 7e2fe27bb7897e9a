/*
 * Enum of unit kinds a UI grid size can be given in.
 */
using UnityEngine;

public enum UIGridUnitType
{
	Auto,
	Pixel,
	Star
};
