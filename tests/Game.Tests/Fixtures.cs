using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>What several test files set up the same way: a stored building, a fresh engine world.</summary>
	internal static class Fixtures
	{
		/// <summary>A building of a village as the server keeps it (its data as the client sends it), finished;
		/// extra adds to its data, time is its start and collect time.</summary>
		public static JsonObject Building(string objectId, string name, string flag, int raw, int column, string extra = "", int level = 1, long time = 0)
		{
			return new JsonObject { ["objectId"] = objectId, ["name"] = name, ["flag"] = flag,
				["data"] = "{\"Raw\":\"" + raw + "\",\"Column\":\"" + column + "\",\"Level\":\"" + level + "\",\"IsFinish\":true,\"IsUpgrade\":false" + extra + "}",
				["upgradeTime"] = 0, ["startTime"] = time, ["collectTime"] = time };
		}

		/// <summary>A fresh engine world (in the tests' own load context) on a new save folder.</summary>
		public static void World()
		{
			Engine.SaveFolder = Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N"));
			Engine.Reset();
		}
	}
}
