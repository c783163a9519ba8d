using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>The start's settings.</summary>
	public class Options
	{
		/// <summary>Where the game keeps its files and PlayerPrefs, and the server stand-in its users.</summary>
		public string SaveFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");
		/// <summary>The game server's address: the stand-in is started there and both connections dial it.</summary>
		public string ServerAddress = "127.0.0.1";
		public int ServerPort = 9933;
		/// <summary>The version the server stand-in announces; by default the build's own (First.versionId).</summary>
		public int ServerVersion = -1;
		/// <summary>First.isSaveLocal is false: accounts and the village go through the server.</summary>
		public bool Online;
		public string Scene = "First";
		public SystemLanguage Language = SystemLanguage.English;
		/// <summary>Print the game's log lines and warnings too, not only errors.</summary>
		public bool Verbose;
	}

	/// <summary>One run of the game: the engine's world, the scenes, the server stand-in and the typed commands.</summary>
	public class Session
	{
		public readonly Options Options;
		readonly TextWriter output;
		GameServerStandIn.GameServer server;

		public Session(Options options, TextWriter output)
		{
			Options = options;
			this.output = output;
		}

		/// <summary>Starts the game from a fresh world: the game's static state, the engine, the server and the first scene.</summary>
		public void Start()
		{
			Directory.CreateDirectory(Options.SaveFolder);
			Engine.SaveFolder = Options.SaveFolder;
			Engine.LogHandler = Log;
			Engine.Reset();
			UnityEngine.Application.systemLanguage = Options.Language;
			Scenes.Register(this);
			GameServerStandIn.GameServer.StopAll();
			int version = Options.ServerVersion >= 0 ? Options.ServerVersion : new First().versionId;
			server = GameServerStandIn.GameServer.Start(Options.ServerAddress, Options.ServerPort, System.IO.Path.Combine(Options.SaveFolder, "server"), version);
			Engine.LoadScene(Options.Scene);
			Engine.Frame();
		}

		public void Stop()
		{
			if (server != null) server.Stop();
			server = null;
		}

		void Log(LogType type, string text)
		{
			if (Options.Verbose || type == LogType.Error || type == LogType.Exception) output.WriteLine("[" + type + "] " + text);
		}

		public void Print(string line) { output.WriteLine(line); }

		/// <summary>Runs one typed command; false when the game is to end.</summary>
		public bool Execute(string line)
		{
			string[] words = Split(line);
			if (words.Length == 0) return true;
			string arg = words.Length > 1 ? words[1] : null;
			switch (words[0])
			{
				case "click": Click(arg, words.Length > 2 ? words[2] : null, words.Length > 3 ? words[3] : null); break;
				case "type": TypeText(arg, words.Length > 2 ? words[2] : ""); break;
				case "tap": if (words.Length > 2 && words[2] == "right") RightClick(arg); else Touch(arg, 0); break;
				case "hold": Touch(arg, (int)Math.Round(Number(words.Length > 2 ? words[2] : "1") / Engine.Step)); break;
				case "drag": Drag(words); break;
				case "pinch": Gesture(delegate { UnityEngine.Input.Pinch(Number(arg), 10); }); break;
				case "key": PressKey(arg); break;
				case "wait": Engine.Run(Number(arg ?? "1")); break;
				case "show": Show(arg); break;
				case "objects": Objects(arg); break;
				case "scene": Print(UnityEngine.Application.loadedLevelName); break;
				case "pause": Pause(true); break;
				case "resume": Pause(false); break;
				case "quit": return false;
				default: Print("unknown command: " + words[0] + " (click, type, tap, hold, drag, pinch, key, wait, show, objects, scene, pause, resume, quit)"); break;
			}
			return !Engine.QuitRequested;
		}

		/// <summary>A typed number (seconds, pixels, a factor); 1 when it is not one.</summary>
		static float Number(string s)
		{
			float f;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 1f;
		}

		/// <summary>Words split on spaces; "double quotes" keep spaces.</summary>
		static string[] Split(string line)
		{
			List<string> words = new List<string>();
			string word = null;
			bool quoted = false;
			foreach (char c in line.Trim())
			{
				if (c == '"') { quoted = !quoted; word = word ?? ""; continue; }
				if (c == ' ' && !quoted) { if (word != null) words.Add(word); word = null; continue; }
				word = (word ?? "") + c;
			}
			if (word != null) words.Add(word);
			return words.ToArray();
		}

		/// <summary>The active object with this name or path, or says it isn't there.</summary>
		public GameObject Find(string name)
		{
			GameObject go = name == null ? null : GameObject.Find(name);
			if (go == null) Print("no active object named " + name);
			return go;
		}

		/// <summary>What NGUI sends on a click: OnClick to the object (a UIButtonMessage passes on its
		/// functionName), or the named handler; with a text, what a native plug-in sends (UnitySendMessage).</summary>
		void Click(string name, string handler, string text)
		{
			GameObject go = Find(name);
			if (go == null) return;
			go.SendMessage(handler ?? "OnClick", text, SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}

		/// <summary>Typing into an input: its UIInput's text, else its UILabel's; on a pop-up list, the item picked.</summary>
		void TypeText(string name, string text)
		{
			GameObject go = Find(name);
			if (go == null) return;
			foreach (Component c in go.GetComponents<Component>())
				if (c.GetType().Name == "UIPopupList") { SetMember(c, "selection", text); Engine.Frame(); return; }
			Component input = go.GetComponent("UIInput") ?? go.GetComponent("UILabel");
			if (input == null) { Print(name + " takes no text"); return; }
			SetMember(input, "text", text);
			Engine.Frame();
		}

		void RightClick(string name)
		{
			GameObject go = Find(name);
			if (go != null) Gesture(delegate { UnityEngine.Input.RightClick(go); });
		}

		void Touch(string name, int heldFrames)
		{
			GameObject go = Find(name);
			if (go == null) return;
			Gesture(delegate { UnityEngine.Input.Touch(go, heldFrames); });
		}

		/// <summary>`drag <object> <to-object>` slides a finger from the one onto the other; `drag <object> <dx> <dy>`
		/// slides it that many pixels.</summary>
		void Drag(string[] words)
		{
			GameObject go = Find(words.Length > 1 ? words[1] : null);
			if (go == null) return;
			Vector2 from = UnityEngine.Input.ScreenPoint(go);
			if (words.Length > 3)
			{
				Vector2 to = from + new Vector2(Number(words[2]), Number(words[3]));
				Gesture(delegate { UnityEngine.Input.Drag(go, to, go, 10); });
				return;
			}
			GameObject end = Find(words.Length > 2 ? words[2] : null);
			if (end == null) return;
			Gesture(delegate { UnityEngine.Input.Drag(go, UnityEngine.Input.ScreenPoint(end), end, 10); });
		}

		/// <summary>Queues a gesture's frames and runs them, and one frame more.</summary>
		void Gesture(Action queue)
		{
			queue();
			while (UnityEngine.Input.Pending > 0) Engine.Frame();
			Engine.Frame();
		}

		void PressKey(string name)
		{
			KeyCode code;
			if (!Enum.TryParse(name, out code)) { Print("no key named " + name); return; }
			UnityEngine.Input.Press(code);
			Engine.Frame();
			Engine.Frame();
		}

		/// <summary>The player puts the game in the background (pause) or brings it back (resume).</summary>
		void Pause(bool paused)
		{
			foreach (GameObject go in Engine.AllObjects()) go.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}

		void Show(string name)
		{
			GameObject go = Find(name);
			if (go == null) return;
			Print(Describe(go));
		}

		/// <summary>An object's path, its state and what its widgets hold.</summary>
		public static string Describe(GameObject go)
		{
			List<string> parts = new List<string>();
			parts.Add(Path(go.transform) + (go.active ? " (active)" : " (inactive)"));
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Transform)
				{
					if (go.transform.localEulerAngles != Vector3.zero) parts.Add("rotation=" + go.transform.localEulerAngles);
					continue;
				}
				string state = "";
				foreach (string member in new[] { "text", "spriteName", "isChecked", "sliderValue", "fillAmount", "selection", "orthographicSize", "collection", "CurrentClip" })
				{
					object v = GetMember(c, member);
					if (v != null && !(v is string) && !v.GetType().IsPrimitive) v = v is UnityEngine.Object ? ((UnityEngine.Object)v).name : GetMember(v, "name");
					if (v != null) state += " " + member + "=" + (v is string ? "\"" + v + "\"" : Convert.ToString(v, CultureInfo.InvariantCulture));
				}
				// Where a camera looks, and where a walker stands.
				if (c is Camera || c is Movement) state += " position=" + c.transform.position;
				parts.Add(c.GetType().Name + state);
			}
			return string.Join(", ", parts);
		}

		static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

		void Objects(string filter)
		{
			foreach (GameObject go in Engine.AllObjects())
				if (go.active && (filter == null || go.name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
					Print(Path(go.transform));
		}

		static object GetMember(object o, string name)
		{
			PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p.GetValue(o);
			FieldInfo f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
			return f != null ? f.GetValue(o) : null;
		}

		static void SetMember(object o, string name, object value)
		{
			PropertyInfo p = o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.CanWrite) { p.SetValue(o, value); return; }
			FieldInfo f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
			if (f != null) f.SetValue(o, value);
		}
	}
}
