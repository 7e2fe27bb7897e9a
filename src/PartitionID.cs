/// <summary>
/// Enum of pool partitions, numbered 0 to 9 in declaration order.
/// </summary>
public enum PartitionID
{
	WarmUpPool,
	SceneGroups,
	Enemy,
	Item,
	Misc,
	VFX,
	HUD,
	Allies,
	TempWarmUp,
	ScrollSections
}
