// Stand-in for Unity's static services: Time, Application, PlayerPrefs, Resources, Debug, Screen,
// SystemInfo, Security, and the attributes and enums the game names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Reset() { time = 0; deltaTime = 0; timeScale = 1f; realtimeSinceStartup = 0; frameCount = 0; }
		internal static void Advance(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
			frameCount++;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Chinese = 6, English = 10 }

	public static class Application
	{
		/// <summary>The device's language (a setting of the start).</summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever system runs it, where Unity reports the
		/// platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Both paths are the save folder here, while Unity gives data and persistent data as
		/// different folders.
		/// </summary>
		public static string dataPath { get { return Engine.SaveFolder; } }
		public static string persistentDataPath { get { return Engine.SaveFolder; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevel(int index) { Engine.RequestLoad(new List<string>(Engine.Scenes.Keys)[index], false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.RequestLoad(name, true); }
		public static void OpenURL(string url)
		{
			// Nothing is opened: the URL is recorded and logged, where Unity hands it to the
			// system.
			Engine.OpenedURLs.Add(url);
			Debug.Log("OpenURL " + url);
		}
		public static void Quit()
		{
			Engine.QuitRequested = true;
			foreach (GameObject go in Engine.AllObjects()) Engine.Send(go, "OnApplicationQuit", null);
		}
	}

	/// <summary>Key-value settings kept in a file in the save folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Engine.SaveFolder, "PlayerPrefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in values) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			Directory.CreateDirectory(Engine.SaveFolder);
			File.WriteAllText(FilePath, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each change rewrites the whole file at once, unlike Unity, which writes on Save or quit.
		/// </summary>
		static void Set(string key, string value) { values[key] = value; Save(); }

		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static void SetInt(string key, int value) { Set(key, "i" + value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : defaultValue;
		}
		public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
	}

	public static class Resources
	{
		/// <summary>A TextAsset from Resources/&lt;path&gt;.txt (the save folder's Resources first, as the
		/// editor's Assets/Resources), else a placeholder asset of the kind its folder holds
		/// (Engine.AssetFolders), else null.</summary>
		public static Object Load(string path) { return Engine.LoadAsset(path); }
		public static Object Load(string path, Type type)
		{
			Object o = Engine.LoadAsset(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// Empty here; Unity frees the asset.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.isDone = true; op.progress = 1f; return op; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(LogType type, string text)
		{
			if (type == LogType.Error || type == LogType.Exception) Engine.Errors.Add(text);
			// With no handler, only errors and exceptions are printed, to standard error, and logs
			// and warnings are dropped, unlike Unity, which logs every message.
			Action<LogType, string> handler = Engine.LogHandler;
			if (handler != null) handler(type, text);
			else if (type == LogType.Error || type == LogType.Exception) Console.Error.WriteLine(text);
		}
		public static void Log(object message) { Write(LogType.Log, message + ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message + ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, message + ""); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes that change only when code sets them, where Unity reports the real screen.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>Stable for a save folder, as a device's id is for the device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
					return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.SaveFolder)))).Replace("-", "").ToLowerInvariant();
			}
		}
	}

	public static class Security
	{
		/// <summary>Only the editor and web player ask for a socket policy; this player has no such check.</summary>
		public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout) { return true; }
	}

	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}
}
