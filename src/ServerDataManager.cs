using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's client of its server. Requests (AddMessage, AddMessageQuick) and data files
/// (RequestDataFile) go with WWW to ServerURL, which the environment variable GAME_SERVER_URL
/// sets (default http://127.0.0.1:8087/). It keeps the last error, the connectivity state (Lost from a
/// request's network error or time-out until a request gets through), the message nonce and the stored profile id.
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
		Lost,
	}

	public const string DefaultServerURL = "http://127.0.0.1:8087/";

	/// <summary>
	/// Seconds a request may take before it fails with TimeOut.
	/// </summary>
	public const float RequestTimeOut = 30f;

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

	class Request
	{
		public string name;
		public CardMessageRequest message;
		public ServerResponseDel del;
		public ServerResponseMessageDel dataDel;
	}

	class DataFileRequest
	{
		public string fileName;
		public ServerResponseDataFile del;
	}

	private Queue<Request> requests = new Queue<Request>();
	private Request current;
	private WWW currentWWW;
	private float currentStart;
	private bool currentFailed;

	private List<DataFileRequest> requestedDataFiles = new List<DataFileRequest>();
	private Dictionary<string, string> dataFileHashes = new Dictionary<string, string>();
	private int loadedDataFiles;

	public void Initialise()
	{
		errorType = ServerErrorType.None;
		errorString = string.Empty;
		metaConnectivity = MetaConnectivity.OK;
		requests.Clear();
		current = null;
		currentWWW = null;
		currentFailed = false;
		msgNonce = 0;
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

	/// <summary>
	/// A reply's nonce must be the one that the request carried; the next request carries the next one.
	/// </summary>
	public bool CheckRecMsgNonce(int nonce)
	{
		if (nonce != msgNonce)
		{
			return false;
		}
		msgNonce++;
		return true;
	}

	public void RegisterNetworkErrorDel(NetworkErrorDel del)
	{
		networkErrorDel = del;
	}

	public void AddMessage(string messageName, CardMessageRequest message, ServerResponseDel del, ServerResponseMessageDel dataDel)
	{
		Request request = new Request();
		request.name = messageName;
		request.message = message;
		request.del = del;
		request.dataDel = dataDel;
		requests.Enqueue(request);
	}

	/// <summary>
	/// As AddMessage, for the requests whose name ends in Q (quick reads and writes).
	/// </summary>
	public void AddMessageQuick(string messageName, CardMessageRequest message, ServerResponseDel del, ServerResponseMessageDel dataDel)
	{
		AddMessage(messageName, message, del, dataDel);
	}

	void Update()
	{
		if (current == null)
		{
			if (requests.Count == 0)
			{
				return;
			}
			current = requests.Dequeue();
			Send();
		}
		if (currentFailed)
		{
			return;
		}
		if (!currentWWW.isDone)
		{
			if (Time.realtimeSinceStartup - currentStart > RequestTimeOut)
			{
				Fail(ServerErrorType.TimeOut, "time-out");
			}
			return;
		}
		if (currentWWW.error != null)
		{
			Fail(ServerErrorType.NetworkError, currentWWW.error);
			return;
		}
		Request done = current;
		string reply = currentWWW.text;
		current = null;
		currentWWW = null;
		metaConnectivity = MetaConnectivity.OK;
		HandleReply(done, reply);
	}

	// POST ServerURL + "msg": name, data (the request as JSON) and nonce, form-encoded
	void Send()
	{
		MonoSingletonAuto<ProfileManager>.Instance.FillCardMessageRequest(current.message);
		string form = "name=" + Uri.EscapeDataString(current.name)
			+ "&data=" + Uri.EscapeDataString(JsonMapper.ToJson(current.message))
			+ "&nonce=" + msgNonce;
		currentWWW = new WWW(ServerURL + "msg", Encoding.UTF8.GetBytes(form));
		currentStart = Time.realtimeSinceStartup;
		currentFailed = false;
	}

	void Fail(ServerErrorType type, string text)
	{
		SetServerError(type, text);
		metaConnectivity = MetaConnectivity.Lost;		// until a request gets through (Update)
		if (networkErrorDel != null)
		{
			currentFailed = true;				// held until RetryLastRequest or FailLastRequest
			networkErrorDel(type);
			return;
		}
		Request failed = current;
		current = null;
		currentWWW = null;
		if (failed.del != null)
		{
			failed.del(true);
		}
	}

	// The reply is a JSON array of response lines: ResponseGeneric lines answer the caller's dataDel,
	// a ResponseError line sets the error, every other line updates the profile.
	void HandleReply(Request request, string reply)
	{
		bool error = false;
		SetServerError(ServerErrorType.None, string.Empty);
		JsonData lines = JsonMapper.ToObject(reply);
		for (int i = 0; i < lines.Count; ++i)
		{
			JsonData line = lines[i];
			CardMessageResponseID cid = (CardMessageResponseID)(int)line["CID"];
			if (cid == CardMessageResponseID.ResponseError)
			{
				CardMessageResponseGeneric response = JsonMapper.ToObject<CardMessageResponseGeneric>(line.ToJson());
				SetServerError((ServerErrorType)response.Ints[0], response.Strs[0]);
				error = true;
			}
			else if (cid == CardMessageResponseID.ResponseGeneric)
			{
				if (request.dataDel != null)
				{
					request.dataDel(line);
				}
			}
			else
			{
				MonoSingletonAuto<ProfileManager>.Instance.HandleMessages(line);
			}
		}
		if (request.del != null)
		{
			request.del(error);
		}
	}

	// GET ServerURL + "data/hashes": a JSON object of file name to MD5 hash (hex)
	public void RequestDataFileHashes(ServerResponseDel del)
	{
		StartCoroutine(GetDataFileHashes(del));
	}

	IEnumerator GetDataFileHashes(ServerResponseDel del)
	{
		WWW www = new WWW(ServerURL + "data/hashes");
		yield return www;
		if (www.error != null)
		{
			SetServerError(ServerErrorType.NetworkError, www.error);
			del(true);
			yield break;
		}
		dataFileHashes = JsonMapper.ToObject<Dictionary<string, string>>(www.text);
		del(false);
	}

	public void RequestDataFile(string fileName, ServerResponseDataFile del)
	{
		DataFileRequest request = new DataFileRequest();
		request.fileName = fileName;
		request.del = del;
		requestedDataFiles.Add(request);
	}

	/// <summary>
	/// Sends the data file requests made since the last call; returns false when none were left.
	/// </summary>
	public bool DrainRequestedDataFiles(ServerResponseDel del)
	{
		if (requestedDataFiles.Count == 0)
		{
			return false;
		}
		List<DataFileRequest> drained = requestedDataFiles;
		requestedDataFiles = new List<DataFileRequest>();
		StartCoroutine(GetDataFiles(drained, del));
		return true;
	}

	// GET ServerURL + "data/" + file name; a file whose hash matches the cached copy is read from the cache
	IEnumerator GetDataFiles(List<DataFileRequest> files, ServerResponseDel del)
	{
		bool error = false;
		string cacheFolder = Path.Combine(Application.persistentDataPath, "DataFiles");
		Directory.CreateDirectory(cacheFolder);
		foreach (DataFileRequest file in files)
		{
			string cachePath = Path.Combine(cacheFolder, file.fileName);
			string hash;
			byte[] bytes = null;
			if (File.Exists(cachePath) && dataFileHashes.TryGetValue(file.fileName, out hash) && Hash(File.ReadAllBytes(cachePath)) == hash)
			{
				bytes = File.ReadAllBytes(cachePath);
			}
			else
			{
				WWW www = new WWW(ServerURL + "data/" + Uri.EscapeDataString(file.fileName));
				yield return www;
				if (www.error != null)
				{
					SetServerError(ServerErrorType.NetworkError, www.error);
					error = true;
					continue;
				}
				bytes = www.bytes;
				File.WriteAllBytes(cachePath, bytes);
			}
			if (!file.del(Encoding.UTF8.GetString(bytes)))
			{
				error = true;
			}
			loadedDataFiles++;
		}
		del(error);
	}

	public static string Hash(byte[] bytes)
	{
		return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
	}

	public int LoadedDataFiles()
	{
		return loadedDataFiles;
	}

	public void LoadUID(out MetaID profileID, out MetaID profileSecret)
	{
		profileID = new MetaID(PlayerPrefs.GetString("ProfileID", string.Empty));
		profileSecret = new MetaID(PlayerPrefs.GetString("ProfileSecret", string.Empty));
	}

	public void SaveUID(MetaID profileID, MetaID profileSecret)
	{
		PlayerPrefs.SetString("ProfileID", (string)profileID);
		PlayerPrefs.SetString("ProfileSecret", (string)profileSecret);
		PlayerPrefs.Save();
	}

	public void RetryConnectivity()
	{
		metaConnectivity = MetaConnectivity.Retrying;
		if (current != null && currentFailed)
		{
			RetryLastRequest();
		}
		else if (current == null && requests.Count == 0)
		{
			// nothing left to resend: the server is asked for its time, and the answer (or its failure) ends the retry
			MonoSingletonAuto<ProfileManager>.Instance.RequestServerTime(null);
		}
	}

	public void RetryLastRequest()
	{
		if (current == null || !currentFailed)
		{
			return;
		}
		SetServerError(ServerErrorType.None, string.Empty);
		Send();
	}

	public bool FailLastRequest()
	{
		if (current == null || !currentFailed)
		{
			return false;
		}
		Request failed = current;
		current = null;
		currentWWW = null;
		currentFailed = false;
		if (failed.del != null)
		{
			failed.del(true);
		}
		return true;
	}

	public static byte[] EncryptAes(byte[] data, byte[] key, byte[] iv)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			return aes.EncryptCbc(data, iv);
		}
	}

	public static byte[] DecryptAes(byte[] data, byte[] key, byte[] iv)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			return aes.DecryptCbc(data, iv);
		}
	}
}
