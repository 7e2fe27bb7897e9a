/// <summary>
/// Event with ID "SYS/LogicModeChanged" that carries the integer modes before and after a change,
/// both set at construction.
/// </summary>
public class LogicModeChangedEvent : EventBase
{
	
	public const string ID = "SYS/LogicModeChanged";
	
	
	private readonly int oldMode;
	
	private readonly int newMode;
	
	
	public LogicModeChangedEvent(int oldMode, int newMode) : base(ID)
	{
		this.oldMode = oldMode;
		
		this.newMode = newMode;
		
	}

	public int OldMode {
		get {
			return this.oldMode;
		}
	}

	public int NewMode {
		get {
			return this.newMode;
		}
	}
}
