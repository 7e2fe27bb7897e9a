/// <summary>
/// Enum of character body part slots: head, torso, legs, accessory.
/// </summary>
public enum BodyPartType
{
	Head,
	Torso,
	Legs,
	Accessory,
}
