// Stand-in for the SmartFox 2X client's events (Sfs2X.Core: BaseEvent, SFSEvent, EventListenerDelegate): an
// event is a type name and its parameters, handed to the listeners added for that type.
using System.Collections;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		string type;
		IDictionary arguments;

		public BaseEvent(string type, IDictionary args)
		{
			this.type = type;
			arguments = args != null ? args : new Hashtable();
		}

		public string Type
		{
			get { return type; }
		}

		public IDictionary Params
		{
			get { return arguments; }
			set { arguments = value; }
		}
	}

	public class SFSEvent : BaseEvent
	{
		// Params: "success" (bool), and "errorMessage" (string) when it failed.
		public const string CONNECTION = "connection";
		// Params: "reason" (string).
		public const string CONNECTION_LOST = "connectionLost";
		// Params: "data" (SFSObject).
		public const string LOGIN = "login";
		// Params: "errorMessage" (string), "errorCode" (short).
		public const string LOGIN_ERROR = "loginError";
		// Params: "cmd" (string), "params" (SFSObject).
		public const string EXTENSION_RESPONSE = "extensionResponse";

		public SFSEvent(string type, IDictionary args) : base(type, args)
		{
		}
	}
}
