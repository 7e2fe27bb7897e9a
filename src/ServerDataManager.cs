using System;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's client of its server. Requests (AddMessage, AddMessageQuick) and data files
/// (RequestDataFile) go with WWW to ServerURL, which the environment variable GAME_SERVER_URL
/// sets (default http://127.0.0.1:8087/). It keeps the last error, the connectivity state, the
/// message nonce and the stored profile id.
/// </summary>
public class ServerDataManager : MonoSingletonAuto<ServerDataManager>
{
	/// <summary>
	/// Called once a request has finished; error is true when it failed.
	/// </summary>
	public delegate void ServerResponseDel(bool error);

	/// <summary>
	/// Handles a data file's text; returns false when it could not be read.
	/// </summary>
	public delegate bool ServerResponseDataFile(string data);

	/// <summary>
	/// Handles one response line of a request's reply; returns true when it was taken.
	/// </summary>
	public delegate bool ServerResponseMessageDel(JsonData dataLine);

	public delegate void NetworkErrorDel(ServerErrorType errorType);

	public enum ServerErrorType
	{
		None,
		Success,
		NetworkError,
		TimeOut,
		UserCancel,
		AppStoreError,
		DeviceUnsupported,
		ForcedUpdate,
		ServerMaintenance,
		ProfileBlocked,
		ProfileError4,
		ProfileError5,
		ProfileError7,
	}

	public enum MetaServers
	{
		GAEExternalProduction,
	}

	public enum MetaConnectivity
	{
		OK,
		Retrying,
	}

	public const string DefaultServerURL = "http://127.0.0.1:8087/";

	/// <summary>
	/// The server's base URL: GAME_SERVER_URL, or DefaultServerURL when it is not set.
	/// </summary>
	public static string ServerURL = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")) ? DefaultServerURL : Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	public MetaConnectivity metaConnectivity = MetaConnectivity.OK;

	private MetaServers server;
	private ServerErrorType errorType = ServerErrorType.None;
	private string errorString = string.Empty;
	private int msgNonce;
	private NetworkErrorDel networkErrorDel;

	public void Initialise()
	{
		throw new NotImplementedException();
	}

	public void SetServer(MetaServers server)
	{
		this.server = server;
	}

	public ServerErrorType GetErrorType()
	{
		return errorType;
	}

	public string GetErrorString()
	{
		return errorString;
	}

	public void SetServerError(ServerErrorType errorType, string errorString)
	{
		this.errorType = errorType;
		this.errorString = errorString;
	}

	public void SetMsgNonce(int nonce)
	{
		msgNonce = nonce;
	}

	public bool CheckRecMsgNonce(int nonce)
	{
		throw new NotImplementedException();
	}

	public void RegisterNetworkErrorDel(NetworkErrorDel del)
	{
		networkErrorDel = del;
	}

	public void AddMessage(string messageName, CardMessageRequest message, ServerResponseDel del, ServerResponseMessageDel dataDel)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// As AddMessage, for the requests whose name ends in Q (quick reads and writes).
	/// </summary>
	public void AddMessageQuick(string messageName, CardMessageRequest message, ServerResponseDel del, ServerResponseMessageDel dataDel)
	{
		throw new NotImplementedException();
	}

	public void RequestDataFileHashes(ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	public void RequestDataFile(string fileName, ServerResponseDataFile del)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Sends the data file requests made since the last call; returns false when none were left.
	/// </summary>
	public bool DrainRequestedDataFiles(ServerResponseDel del)
	{
		throw new NotImplementedException();
	}

	public int LoadedDataFiles()
	{
		throw new NotImplementedException();
	}

	public void LoadUID(out MetaID profileID, out MetaID profileSecret)
	{
		throw new NotImplementedException();
	}

	public void SaveUID(MetaID profileID, MetaID profileSecret)
	{
		throw new NotImplementedException();
	}

	public void RetryConnectivity()
	{
		throw new NotImplementedException();
	}

	public void RetryLastRequest()
	{
		throw new NotImplementedException();
	}

	public bool FailLastRequest()
	{
		throw new NotImplementedException();
	}

	public static byte[] EncryptAes(byte[] data, byte[] key, byte[] iv)
	{
		throw new NotImplementedException();
	}

	public static byte[] DecryptAes(byte[] data, byte[] key, byte[] iv)
	{
		throw new NotImplementedException();
	}
}
