// Stand-in for the game's server: the HTTP side. POST /msg takes one message (form fields name,
// data = the request as JSON, nonce) and answers a JSON array of response lines; GET /data/hashes
// answers the MD5 of each data file, GET /data/<file> the file. State is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
	public partial class Server
	{
		public readonly string DataFolder;
		public string Url { get; private set; }

		/// <summary>
		/// The maintenance window (UTC; none by default): Connect reports it until it ends, and every other
		/// message inside it is answered with the ServerMaintenance error.
		/// </summary>
		public DateTime MaintenanceDown, MaintenanceUp;

		HttpListener listener;
		Thread thread;
		readonly object stateLock = new object();
		readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		public Server(string dataFolder)
		{
			DataFolder = dataFolder;
			foreach (MethodInfo method in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(Call))
				{
					handlers[method.Name] = method;
				}
			}
			LoadData();
		}

		/// <summary>
		/// The data/ folder beside Game.sln, looked for upwards from the working and the program's folder.
		/// </summary>
		public static string FindDataFolder()
		{
			foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
					{
						return Path.Combine(dir.FullName, "data");
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}

		/// <summary>
		/// Listens on 127.0.0.1 at the port, or at a free port when it is 0.
		/// </summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					try
					{
						context.Response.StatusCode = 500;
						Write(context, e.Message);
					}
					catch (Exception)
					{
						// stopped while answering: the response is gone with the listener
						return;
					}
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			if (path == "/msg" && context.Request.HttpMethod == "POST")
			{
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (string pair in body.Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						form[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
					}
				}
				lock (stateLock)
				{
					Write(context, Handle(form["name"], form["data"], int.Parse(form["nonce"])));
				}
			}
			else if (path == "/data/hashes")
			{
				StringBuilder json = new StringBuilder("{");
				foreach (string file in Directory.GetFiles(DataFolder))
				{
					if (json.Length > 1)
					{
						json.Append(',');
					}
					json.Append(Json.Quote(Path.GetFileName(file))).Append(':').Append(Json.Quote(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant()));
				}
				Write(context, json.Append('}').ToString());
			}
			else if (path.StartsWith("/data/") && File.Exists(Path.Combine(DataFolder, Path.GetFileName(Uri.UnescapeDataString(path.Substring(6))))))
			{
				byte[] bytes = File.ReadAllBytes(Path.Combine(DataFolder, Path.GetFileName(Uri.UnescapeDataString(path.Substring(6)))));
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			else
			{
				context.Response.StatusCode = 404;
				Write(context, "not found");
			}
		}

		static void Write(HttpListenerContext context, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>
		/// Runs one message: the Open line first (with the session's nonce, else the request's), then what its handler answers.
		/// </summary>
		string Handle(string name, string data, int nonce)
		{
			Call call = new Call(this, Request.Parse(data));
			call.Player = FindPlayer(call.Request.sessionID);
			if (call.Player != null && call.Player.Session == call.Request.sessionID)
			{
				nonce = call.Player.Nonce++;
			}
			call.Line(CardMessageResponseID.ResponseOpen, "nonce", nonce);
			MethodInfo handler;
			if (!handlers.TryGetValue(name, out handler))
			{
				call.Reject("unknown message " + name);
			}
			else if (call.Player == null && name != "Connect" && name != "Time" && name != "CreateProfile" && name != "LogIn" && name != "QueryGameCentre")
			{
				call.Error(ServerDataManager.ServerErrorType.ProfileError4, "no profile");
			}
			else if (name != "Connect" && Now().Time() >= MaintenanceDown && Now().Time() < MaintenanceUp)
			{
				call.Error(ServerDataManager.ServerErrorType.ServerMaintenance, "maintenance:" + new ServerTime(MaintenanceUp).SendString());
			}
			else
			{
				try
				{
					handler.Invoke(this, new object[] { call });
				}
				catch (TargetInvocationException e)
				{
					call.Reject(name + ": " + e.InnerException.Message);
				}
			}
			return call.ToJson();
		}
	}
}
