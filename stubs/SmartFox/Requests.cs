// Stand-in for the SmartFox 2X client's requests (Sfs2X.Requests: IRequest, LoginRequest, ExtensionRequest):
// what SmartFox.Send hands to the game server stand-in.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}

	public class LoginRequest : IRequest
	{
		internal string userName;
		internal string password;
		internal string zoneName;

		public LoginRequest(string userName, string password, string zoneName)
		{
			this.userName = userName;
			this.password = password;
			this.zoneName = zoneName;
		}
	}

	// A command for the zone's extension (the game server's own code): its name and parameters.
	public class ExtensionRequest : IRequest
	{
		internal string extCmd;
		internal ISFSObject parameters;

		public ExtensionRequest(string extCmd, ISFSObject parameters)
		{
			this.extCmd = extCmd;
			this.parameters = parameters;
		}
	}
}
