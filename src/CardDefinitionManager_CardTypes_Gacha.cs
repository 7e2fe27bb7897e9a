/// <summary>
/// Gacha definitions add gachaDeck and type strings, both null until set; GachaCard adds no
/// members.
/// </summary>
public class GachaCardDefinition : CardDefinition
{
	public string gachaDeck = null;
	public string type = null;
}

public class GachaCard : CardTypeBase
{
}
