/// <summary>
/// Commodity definitions add a type string, null until set. FieldIndices names amount and type, and
/// dataSize equals 2, the count of the entries before it.
/// </summary>
public class CommodityCardDefinition : CardDefinition
{
	public string type = null;
}

public class CommodityCard : CardTypeBase
{
	// META DATA
	public enum FieldIndices
	{
		amount,
		type,
		dataSize,
	}
}
