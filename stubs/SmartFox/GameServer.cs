// Stand-in for the game's SmartFox server and its zone extension (the real game server, which is not rebuilt):
// in process, not a network server. The SmartFox client stand-in (Sfs2X.SmartFox) reaches it only at the address
// and port it was started on. It keeps each user's state in JSON files in its folder (GameServerState.cs) and
// answers each command from the request and the stored state (GameServerCommands.cs, one method a command).
// It keeps no balance tables: costs the real server took from its own tables are left alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		delegate void Command(ISFSObject request, ISFSObject reply);

		const string IndexFile = "users.json";

		static List<GameServer> running = new List<GameServer>();

		string address;
		int port;
		string folder;
		int versionId;
		string upgradeUrl;
		Dictionary<string, Command> commands = new Dictionary<string, Command>();
		// Answers the client expects under another name than "<name>Resp".
		Dictionary<string, string> replyNames = new Dictionary<string, string>();
		List<GameSession> sessions = new List<GameSession>();

		GameServer(string address, int port, string folder, int versionId, string upgradeUrl)
		{
			this.address = address;
			this.port = port;
			this.folder = folder;
			this.versionId = versionId;
			this.upgradeUrl = upgradeUrl;
			AddCommands();
		}

		/// <summary>
		/// Starts a server reachable at exactly address:port, keeping its users in folder. versionId is what
		/// getVersionReq reports as the newest client version (the client shows its upgrade panel when its own
		/// versionId is lower); upgradeUrl is where that panel sends the player.
		/// </summary>
		public static GameServer Start(string address, int port, string folder, int versionId)
		{
			return Start(address, port, folder, versionId, string.Empty);
		}

		public static GameServer Start(string address, int port, string folder, int versionId, string upgradeUrl)
		{
			lock (running)
			{
				if (Find(address, port) != null)
				{
					throw new InvalidOperationException("A game server is already running at " + address + ":" + port);
				}
				Directory.CreateDirectory(folder);
				GameServer server = new GameServer(address, port, folder, versionId, upgradeUrl);
				running.Add(server);
				return server;
			}
		}

		/// <summary>
		/// Stops the server; its connected clients lose their connection (CONNECTION_LOST).
		/// </summary>
		public void Stop()
		{
			lock (running)
			{
				running.Remove(this);
			}
			List<GameSession> open;
			lock (sessions)
			{
				open = new List<GameSession>(sessions);
				sessions.Clear();
			}
			for (int i = 0; i < open.Count; i++)
			{
				open[i].client.Dropped(open[i]);
			}
		}

		public static void StopAll()
		{
			List<GameServer> all;
			lock (running)
			{
				all = new List<GameServer>(running);
			}
			for (int i = 0; i < all.Count; i++)
			{
				all[i].Stop();
			}
		}

		internal static GameServer Find(string address, int port)
		{
			lock (running)
			{
				for (int i = 0; i < running.Count; i++)
				{
					if (running[i].address == address && running[i].port == port)
					{
						return running[i];
					}
				}
			}
			return null;
		}

		internal GameSession Open(SmartFox client)
		{
			GameSession session = new GameSession(this, client);
			lock (sessions)
			{
				sessions.Add(session);
			}
			return session;
		}

		internal void Close(GameSession session)
		{
			lock (sessions)
			{
				sessions.Remove(session);
			}
		}

		// The zone accepts every login, whatever the name (the client logs in with "" before it has an account);
		// the account itself is checked by loginReq.
		internal void Login(GameSession session, string userName, string password, string zoneName)
		{
			Hashtable args = new Hashtable();
			args["data"] = new SFSObject();
			session.client.QueueEvent(new SFSEvent(SFSEvent.LOGIN, args));
		}

		// Runs the command and answers with "<name>Resp" (the request's name with Req turned into Resp). A command
		// with no method gets no answer, as the real server ignored unknown commands.
		internal void Extension(GameSession session, string cmd, SFSObject request)
		{
			Command command;
			if (cmd == null || !commands.TryGetValue(cmd, out command))
			{
				UnityEngine.Debug.LogWarning("GameServer: no command " + cmd);
				return;
			}

			SFSObject reply = new SFSObject();
			lock (this)
			{
				try
				{
					command(request, reply);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError("GameServer: " + cmd + " failed: " + e);
					return;
				}
			}

			Hashtable args = new Hashtable();
			string name;
			args["cmd"] = replyNames.TryGetValue(cmd, out name) ? name : ReplyName(cmd);
			args["params"] = reply;
			session.client.QueueEvent(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args));
		}

		static string ReplyName(string cmd)
		{
			if (cmd.EndsWith("Req"))
			{
				return cmd.Substring(0, cmd.Length - 3) + "Resp";
			}
			return cmd + "Resp";
		}

		#region Store
		string UserFile(string userName)
		{
			// Names become file names: letters and digits stay, anything else is written as ~XXXX.
			StringBuilder file = new StringBuilder("user_");
			for (int i = 0; i < userName.Length; i++)
			{
				char c = userName[i];
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
				{
					file.Append(c);
				}
				else
				{
					file.Append('~').Append(((int)c).ToString("X4"));
				}
			}
			file.Append(".json");
			return Path.Combine(folder, file.ToString());
		}

		// The stored user, or null when there is none of that name.
		UserState LoadUser(string userName)
		{
			if (userName == null)
			{
				return null;
			}
			string file = UserFile(userName);
			if (!File.Exists(file))
			{
				return null;
			}
			return JsonMapper.ToObject<UserState>(File.ReadAllText(file));
		}

		void SaveUser(UserState user)
		{
			WriteJson(UserFile(user.userName), user);
		}

		void DeleteUser(string userName)
		{
			File.Delete(UserFile(userName));
		}

		ServerIndex LoadIndex()
		{
			string file = Path.Combine(folder, IndexFile);
			if (!File.Exists(file))
			{
				return new ServerIndex();
			}
			return JsonMapper.ToObject<ServerIndex>(File.ReadAllText(file));
		}

		void SaveIndex(ServerIndex index)
		{
			WriteJson(Path.Combine(folder, IndexFile), index);
		}

		static void WriteJson(string file, object value)
		{
			JsonWriter writer = new JsonWriter();
			writer.PrettyPrint = true;
			JsonMapper.ToJson(value, writer);
			File.WriteAllText(file, writer.ToString());
		}
		#endregion

		#region Helpers
		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// Seconds from now until time, or 0 once it has passed.
		static int SecondsLeft(long time)
		{
			long left = time - Now();
			return left > 0 ? (int)left : 0;
		}

		// Seconds from time until now, or 0 if time is still ahead.
		static int SecondsSince(long time)
		{
			long since = Now() - time;
			return since > 0 ? (int)since : 0;
		}

		static JsonData NewArray()
		{
			JsonData array = new JsonData();
			array.SetJsonType(JsonType.Array);
			return array;
		}

		// {"data":[rows]}, the shape of most list replies.
		static string DataList(JsonData rows)
		{
			JsonData list = new JsonData();
			list["data"] = rows;
			return list.ToJson();
		}

		// The (bool) field of a building's JSON, false when it is missing or the JSON is not readable.
		static bool DataFlag(string data, string field)
		{
			if (data == null)
			{
				return false;
			}
			JsonData json;
			try
			{
				json = JsonMapper.ToObject(data);
			}
			catch (JsonException)
			{
				return false;
			}
			if (!json.IsObject || !((IDictionary)json).Contains(field) || !json[field].IsBoolean)
			{
				return false;
			}
			return (bool)json[field];
		}
		#endregion
	}

	// One client's connection to the server.
	internal class GameSession
	{
		internal GameServer server;
		internal SmartFox client;

		internal GameSession(GameServer server, SmartFox client)
		{
			this.server = server;
			this.client = client;
		}

		internal void Login(string userName, string password, string zoneName)
		{
			server.Login(this, userName, password, zoneName);
		}

		internal void Extension(string cmd, SFSObject request)
		{
			server.Extension(this, cmd, request);
		}

		internal void Close()
		{
			server.Close(this);
		}
	}
}
