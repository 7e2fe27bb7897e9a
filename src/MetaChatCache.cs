using System;

/// <summary>
/// The local copy of one chat (global or cartel): chatHash names the state the server last sent,
/// and DeltaChatMessages applies the changes the server sends since that state.
/// </summary>
public class MetaChatCache
{
	public string chatHash;

	private bool cartel;

	public MetaChatCache(bool cartel)
	{
		this.cartel = cartel;
	}

	public void DeltaChatMessages(MetaChatMessageAll messages)
	{
		throw new NotImplementedException();
	}
}
