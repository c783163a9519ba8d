/*
 * Reads command-line options into an Options object, then builds a Session that writes to standard
 * output. The session is started, then runs one command per standard-input line, and is stopped
 * once input ends or a command asks to quit. Returns 0, or 2 for an unknown option.
 */
using System;
using UnityEngine;

namespace Player
{
	/// <summary>The start: `dotnet run --project player [options] [scene]`, then one command a line.</summary>
	public static class Program
	{
		const string Usage = @"usage: player [--save <folder>] [--server <address>] [--port <n>] [--server-version <n>]
              [--online] [--language English|Chinese] [--verbose] [scene]
commands: click <object> [<handler> [<text>]] | type <object> <text> | tap <collider> [right] | hold <collider> [<seconds>]
          | drag <collider> <to-collider> | drag <collider> <dx> <dy> | pinch <factor> | key <KeyCode> | wait <seconds> | show <object> | objects [<filter>] | scene
          | pause | resume | quit";

		public static int Main(string[] args)
		{
			Options options = new Options();
			for (int i = 0; i < args.Length; i++)
			{
				// The next argument, or null if this is the last one; options that take a value
				// consume it with i++.
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--save": options.SaveFolder = value; i++; break;
					case "--server": options.ServerAddress = value; i++; break;
					// int.Parse throws if the value is missing or not a number.
					case "--port": options.ServerPort = int.Parse(value); i++; break;
					case "--server-version": options.ServerVersion = int.Parse(value); i++; break;
					case "--online": options.Online = true; break;
					case "--language": options.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value); i++; break;
					case "--verbose": options.Verbose = true; break;
					case "--help": Console.WriteLine(Usage); return 0;
					default:
						// Any argument not starting with -- is the scene; a later one replaces an
						// earlier one.
						if (args[i].StartsWith("--")) { Console.Error.WriteLine(Usage); return 2; }
						options.Scene = args[i];
						break;
				}
			}
			Session session = new Session(options, Console.Out);
			session.Start();
			string line;
			// ReadLine returns null at end of input, which ends the loop just as a false from
			// Execute does.
			while ((line = Console.ReadLine()) != null)
				if (!session.Execute(line)) break;
			session.Stop();
			return 0;
		}
	}
}
