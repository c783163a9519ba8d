// Stand-in for the SmartFox 2X client (Sfs2X.SmartFox) in its thread-safe mode: events are queued and handed to
// the listeners only in ProcessEvents. It reaches no network: Connect finds the game server stand-in started in
// this process at exactly that address and port (GameServerStandIn.GameServer); any other address fails like an
// unreachable server.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using GameServerStandIn;

namespace Sfs2X
{
	public class SmartFox
	{
		Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		Queue<BaseEvent> events = new Queue<BaseEvent>();
		GameSession session;

		// debug sets the real client's log level; this stand-in keeps no log of its own.
		public SmartFox(bool debug)
		{
		}

		public bool IsConnected
		{
			get { return session != null; }
		}

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			List<EventListenerDelegate> list;
			if (!listeners.TryGetValue(eventType, out list))
			{
				list = new List<EventListenerDelegate>();
				listeners.Add(eventType, list);
			}
			list.Add(listener);
		}

		public void RemoveAllEventListeners()
		{
			listeners.Clear();
		}

		public void Connect(string host, int port)
		{
			if (session != null)
			{
				return;
			}

			GameServer server = GameServer.Find(host, port);
			Hashtable args = new Hashtable();
			if (server == null)
			{
				args["success"] = false;
				args["errorMessage"] = "Connection failed: " + host + ":" + port + " is unreachable";
			}
			else
			{
				session = server.Open(this);
				args["success"] = true;
			}
			QueueEvent(new SFSEvent(SFSEvent.CONNECTION, args));
		}

		public void Disconnect()
		{
			HandleClientDisconnection("manual");
		}

		// Closes the session (if there is one) and reports why with CONNECTION_LOST.
		public void HandleClientDisconnection(string reason)
		{
			if (session == null)
			{
				return;
			}
			GameSession closing = session;
			session = null;
			closing.Close();

			Hashtable args = new Hashtable();
			args["reason"] = reason;
			QueueEvent(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
		}

		// Requests sent without a connection are dropped, as the real client drops them.
		public void Send(IRequest request)
		{
			if (session == null)
			{
				UnityEngine.Debug.LogWarning("SmartFox: not connected, request dropped");
				return;
			}

			LoginRequest login = request as LoginRequest;
			if (login != null)
			{
				session.Login(login.userName, login.password, login.zoneName);
				return;
			}

			ExtensionRequest extension = request as ExtensionRequest;
			if (extension != null)
			{
				SFSObject parameters = extension.parameters as SFSObject;
				session.Extension(extension.extCmd, parameters != null ? parameters.Copy() : new SFSObject());
			}
		}

		// Hands every event queued before this call to its listeners; events queued by the listeners wait for
		// the next call, as replies from a real server would.
		public void ProcessEvents()
		{
			List<BaseEvent> due;
			lock (events)
			{
				due = new List<BaseEvent>(events);
				events.Clear();
			}

			for (int i = 0; i < due.Count; i++)
			{
				List<EventListenerDelegate> list;
				if (!listeners.TryGetValue(due[i].Type, out list))
				{
					continue;
				}
				EventListenerDelegate[] current = list.ToArray();
				for (int j = 0; j < current.Length; j++)
				{
					current[j](due[i]);
				}
			}
		}

		internal void QueueEvent(BaseEvent evt)
		{
			lock (events)
			{
				events.Enqueue(evt);
			}
		}

		// The server has closed the session (it was stopped).
		internal void Dropped(GameSession closed)
		{
			if (session != closed)
			{
				return;
			}
			session = null;

			Hashtable args = new Hashtable();
			args["reason"] = "unknown";
			QueueEvent(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
		}
	}
}
