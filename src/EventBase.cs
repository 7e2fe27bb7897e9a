/*
 * An event identified by a string ID.
 */
public class EventBase
{
	private readonly string id;

	public EventBase(string id)
	{
		this.id = id;
	}

	public string ID
	{
		get
		{
			return id;
		}
	}
}
