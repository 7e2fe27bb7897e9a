/// <summary>
/// Holds a value on the ammo, reload and raid-HUD paths. What the second constructor and Set
/// argument means is not known (callers pass 0, or the first value again); both val() and
/// valraw() return the first.
/// </summary>
public class CA
{
	private float value;
	private float second;

	public CA(float value, float second)
	{
		Set(value, second);
	}

	public void Set(float value, float second)
	{
		this.value = value;
		this.second = second;
	}

	public float val()
	{
		return value;
	}

	public float valraw()
	{
		return value;
	}
}
