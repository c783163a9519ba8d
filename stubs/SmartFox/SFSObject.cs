// Stand-in for the SmartFox 2X client's data object (Sfs2X.Entities.Data.ISFSObject / SFSObject): typed
// key-value pairs, with the two types the game sends and reads (Int and UtfString).
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		void PutInt(string key, int value);
		void PutUtfString(string key, string value);
		int GetInt(string key);
		string GetUtfString(string key);
	}

	public class SFSObject : ISFSObject
	{
		Dictionary<string, object> data = new Dictionary<string, object>();

		public void PutInt(string key, int value)
		{
			data[key] = value;
		}

		public void PutUtfString(string key, string value)
		{
			data[key] = value;
		}

		// A missing key gives 0, as the real client does; a key holding another type throws.
		public int GetInt(string key)
		{
			object value;
			if (!data.TryGetValue(key, out value))
			{
				return 0;
			}
			return (int)value;
		}

		// A missing key gives null; a key holding another type throws.
		public string GetUtfString(string key)
		{
			object value;
			if (!data.TryGetValue(key, out value))
			{
				return null;
			}
			return (string)value;
		}

		// What crosses the wire is a copy: later changes on one side don't reach the other.
		internal SFSObject Copy()
		{
			SFSObject copy = new SFSObject();
			copy.data = new Dictionary<string, object>(data);
			return copy;
		}
	}
}
