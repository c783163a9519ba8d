// Part of the game server stand-in (see GameServer.cs): the battle commands (PVE stages and energy, the random
// fight, revenge and replay, the fight's start and result, the attack log) and the leaderboard, listed in
// AddBattleCommands. Rewards and prices the real server took from its own tables are left alone.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// The stages of a difficulty: the client lays out five (BattleMenu_JALVALIN.OnEnterSmallMap).
		const int StagesPerDifficulty = 5;
		// Battle.BattleResult: the results that win a fight.
		const int DestroyTown = 6000;
		const int Destroy50Percent = 6001;
		const int BossDead = 6005;
		// The fight's clock (Battle.Update): while it runs the attacked village waits (AttackWait).
		const int FightSeconds = 180;

		void AddBattleCommands()
		{
			commands.Add("getInternalStageHPStatusReq", GetInternalStageHPStatusReq);
			commands.Add("updateInternalStageHpByGemsReq", UpdateInternalStageHpByGemsReq);
			commands.Add("updateBiginternalByGemsReq", UpdateBiginternalByGemsReq);
			commands.Add("updateBigInternalReq", UpdateBigInternalReq);
			commands.Add("updatePVEReq", UpdatePVEReq);
			commands.Add("addRandomFightReq", AddRandomFightReq);
			commands.Add("revengeFightReq", RevengeFightReq);
			commands.Add("replayReq", ReplayReq);
			commands.Add("addProgressRateFightReq", AddProgressRateFightReq);
			commands.Add("removeObjectsFightReq", RemoveObjectsFightReq);
			commands.Add("updateProgressRateFightReq", UpdateProgressRateFightReq);
			commands.Add("getRankingReq", GetRankingReq);
		}

		#region PVE
		// userName, password, smallId. internalStageHp = the energy there is (grown back with the clock); the
		// stage's price is the real server's table and is left alone. -1 when there is none.
		void GetInternalStageHPStatusReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			int hp = user != null ? Energy(user) : 0;
			reply.PutInt("internalStageHp", hp > 0 ? hp : -1);
		}

		// The energy at stageHpTime plus a point every EnergyRecoveryInterval since, up to MaxEnergy.
		static int Energy(UserState user)
		{
			if (user.stageHp >= MaxEnergy)
			{
				return user.stageHp;
			}
			return Math.Min(MaxEnergy, user.stageHp + SecondsSince(user.stageHpTime) / EnergyRecoveryInterval);
		}

		// userName, password: the energy bought with gems fills up, and the count of buys grows.
		void UpdateInternalStageHpByGemsReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.stageHp = MaxEnergy;
			user.stageHpTime = Now();
			user.stageBuyCount++;
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, parentId (Level_Big_<map>_1): the map is opened with gems.
		void UpdateBiginternalByGemsReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			BigLevelState level = user != null ? BigLevel(user, request.GetUtfString("parentId")) : null;
			if (level == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			level.canOpen = 0;
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, uid, parentId (Level_Big_<map>_<difficulty>): the difficulty's reward is taken once
		// (award 1), when its last stage has been won. The equipment it gives is the real server's table: none here.
		void UpdateBigInternalReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			BigLevelState level = user != null ? BigLevel(user, request.GetUtfString("parentId")) : null;
			if (level == null || level.award != 0 || level.openLevelId != level.id + "_" + StagesPerDifficulty
				|| SmallLevel(user, level.openLevelId).isFirst != 1)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			level.award = 1;
			SaveUser(user);
			reply.PutInt("result", DONE);
			reply.PutUtfString("equip1EntityId", string.Empty);
			reply.PutUtfString("equip2EntityId", string.Empty);
		}

		static BigLevelState BigLevel(UserState user, string id)
		{
			for (int i = 0; i < user.bigLevels.Count; i++)
			{
				if (user.bigLevels[i].id == id)
				{
					return user.bigLevels[i];
				}
			}
			return null;
		}

		// userName, password, smallId (Level_Big_<map>_<difficulty>_<stage>), percent, finishedMessage, uid,
		// heroesId, heroReduces. The stage keeps its best percent; a won stage is no longer a first clear and opens
		// the next one; the last stage of a difficulty, once won, makes its reward ready. The gold, elixir, experience
		// and equipment a stage gives are the real server's table: none here.
		void UpdatePVEReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			string smallId = request.GetUtfString("smallId");
			if (user == null || smallId == null || smallId.LastIndexOf('_') < 0)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			SmallLevelState stage = SmallLevel(user, smallId);
			stage.percent = Math.Max(stage.percent, request.GetInt("percent"));
			int result = request.GetInt("finishedMessage");
			if (result == DestroyTown || result == Destroy50Percent || result == BossDead)
			{
				stage.isFirst = 1;
				string parentId = smallId.Substring(0, smallId.LastIndexOf('_'));
				int number = int.Parse(smallId.Substring(smallId.LastIndexOf('_') + 1));
				BigLevelState level = BigLevel(user, parentId);
				if (level != null && level.openLevelId == smallId && number < StagesPerDifficulty)
				{
					level.openLevelId = parentId + "_" + (number + 1);
					SmallLevel(user, level.openLevelId);
				}
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
			reply.PutInt("golds", 0);
			reply.PutInt("elixirs", 0);
			reply.PutInt("exp", 0);
			reply.PutUtfString("equip", "None");
		}

		// The stage's progress, a new one (never played: isFirst 0) when there is none yet.
		static SmallLevelState SmallLevel(UserState user, string id)
		{
			for (int i = 0; i < user.smallLevels.Count; i++)
			{
				if (user.smallLevels[i].id == id)
				{
					return user.smallLevels[i];
				}
			}
			SmallLevelState stage = new SmallLevelState();
			stage.id = id;
			user.smallLevels.Add(stage);
			return stage;
		}
		#endregion

		#region Fights
		// userName, password, townHallLevel: another player's village to attack, one with a town, no shield and
		// no attack going on, the closest in town level, and not the one found last time when there is another.
		void AddRandomFightReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			UserState enemy = null;
			if (user != null)
			{
				int townLevel = request.GetInt("townHallLevel");
				foreach (UserState other in AllUsers())
				{
					if (other.userName == user.userName || TownLevel(other) == 0 || SecondsLeft(other.shieldEndTime) > 0
						|| SecondsLeft(other.underAttackUntil) > 0)
					{
						continue;
					}
					if (enemy == null || Better(other, enemy, townLevel, user.lastEnemy))
					{
						enemy = other;
					}
				}
			}
			if (enemy == null)
			{
				FightFailed(reply);
				return;
			}
			reply.PutUtfString("userName", enemy.userName);
			Fight(user, enemy, reply);
		}

		// Whether a is a better find than b: not the last one found, then the closer town level.
		static bool Better(UserState a, UserState b, int townLevel, string last)
		{
			if ((a.userName == last) != (b.userName == last))
			{
				return b.userName == last;
			}
			return Math.Abs(TownLevel(a) - townLevel) < Math.Abs(TownLevel(b) - townLevel);
		}

		// The level of the player's town, 0 when there is none.
		static int TownLevel(UserState user)
		{
			for (int i = 0; i < user.buildings.Count; i++)
			{
				if (user.buildings[i].name.EndsWith(",Town"))
				{
					JsonData data = JsonMapper.ToObject(user.buildings[i].data);
					return int.Parse((string)data["Level"]);
				}
			}
			return 0;
		}

		// userName, attackedUserName: the village of a player who attacked this one.
		void RevengeFightReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			UserState enemy = LoadUser(request.GetUtfString("attackedUserName"));
			if (user == null || enemy == null)
			{
				FightFailed(reply);
				return;
			}
			Fight(user, enemy, reply);
		}

		// The enemy's village and what can be taken from it, and the trophies won or lost: 30 each, moved by a
		// tenth of the difference in trophies, 1 to 59. The attacker keeps them for the fight's result.
		void Fight(UserState user, UserState enemy, ISFSObject reply)
		{
			MapInfoReply(enemy, reply);
			JsonData row = new JsonData();
			row["gold"] = enemy.gold;
			row["elixir"] = enemy.elixir;
			row["nickname"] = enemy.nickname;
			row["level"] = enemy.level;
			JsonData rows = NewArray();
			rows.Add(row);
			reply.PutUtfString("ATTACKED_USER_JSON", DataList(rows));
			user.lastEnemy = enemy.userName;
			user.fightGetCups = Math.Max(1, Math.Min(59, 30 + (enemy.cup - user.cup) / 10));
			user.fightLostCups = Math.Max(1, Math.Min(59, 30 - (enemy.cup - user.cup) / 10));
			SaveUser(user);
			reply.PutInt("selfGetCups", user.fightGetCups);
			reply.PutInt("selfLostCups", user.fightLostCups);
		}

		static void FightFailed(ISFSObject reply)
		{
			reply.PutUtfString("result", REQUEST_FAILED);
			reply.PutUtfString("WALL_JSON_1", REQUEST_FAILED);
			reply.PutUtfString("WALL_JSON_2", REQUEST_FAILED);
		}

		// userName = the attacker, attackedUserName = this player, id = the attack in this player's log: the
		// village as it stands and the attack's record.
		void ReplayReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("attackedUserName"));
			AttackLogState attack = null;
			for (int i = 0; user != null && i < user.attackLog.Count; i++)
			{
				if (user.attackLog[i].id == request.GetInt("id") && user.attackLog[i].userName == request.GetUtfString("userName"))
				{
					attack = user.attackLog[i];
				}
			}
			if (attack == null)
			{
				FightFailed(reply);
				return;
			}
			MapInfoReply(user, reply);
			reply.PutUtfString("recordData", attack.recordData);
		}

		// userName, password, attackedUserName: the first troops are down. Attacking drops the attacker's shield,
		// and the attacked village waits while the fight goes on.
		void AddProgressRateFightReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			UserState enemy = LoadUser(request.GetUtfString("attackedUserName"));
			if (user == null || enemy == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.shieldEndTime = 0;
			SaveUser(user);
			enemy.underAttackUntil = Now() + FightSeconds;
			SaveUser(enemy);
			reply.PutInt("result", DONE);
		}

		// userName, password, attackedUserName, removeDonateSoldierObjects, removeDefenseObjects,
		// removeSoldierObjects ("type:count:armyObjectId,..."): the troops lost in the fight leave their camps.
		void RemoveObjectsFightReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string lost = request.GetUtfString("removeSoldierObjects");
			foreach (string entry in (lost ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = entry.Split(':');
				if (fields.Length < 3)
				{
					continue;
				}
				for (int i = 0; i < user.soldiers.Count; i++)
				{
					SoldierState soldier = user.soldiers[i];
					if (soldier.enumId == int.Parse(fields[0]) && soldier.armyObjectId == fields[2])
					{
						soldier.amount = Math.Max(0, soldier.amount - int.Parse(fields[1]));
					}
				}
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, attackedUserName, finishedMessage, cityPercent, selfGetGold, selfGetElixir,
		// resourceProduceReduce, data (the troops lost), recordData (the attack's record, or "null"), heroReduces,
		// fightingHeroes, warTotal (stars). The loot of the storages moves from the attacked player to the attacker
		// and the collectors' goes to the attacker (what they hold is not kept here); with a star
		// the attacker wins the trophies the search gave and the attacked player loses them, else the attacker
		// loses and the attacked player wins. The attack goes into the attacked player's log. How long the
		// attacker's fallen heroes (heroReduces) take to revive is the real server's table: not kept here.
		void UpdateProgressRateFightReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			UserState enemy = LoadUser(request.GetUtfString("attackedUserName"));
			if (user == null || enemy == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			int gold = Math.Min(request.GetInt("selfGetGold"), enemy.gold);
			int elixir = Math.Min(request.GetInt("selfGetElixir"), enemy.elixir);
			// What the collectors held ("objectId:amount,"): gold from a mine, elixir from a collector.
			int collectedGold = 0;
			int collectedElixir = 0;
			string produce = request.GetUtfString("resourceProduceReduce");
			foreach (string entry in (produce ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = entry.Split(':');
				for (int i = 0; fields.Length == 2 && i < enemy.buildings.Count; i++)
				{
					if (enemy.buildings[i].objectId == fields[0] && enemy.buildings[i].name.EndsWith(",Resource_02"))
					{
						collectedGold += int.Parse(fields[1]);
					}
					else if (enemy.buildings[i].objectId == fields[0] && enemy.buildings[i].name.EndsWith(",Resource_01"))
					{
						collectedElixir += int.Parse(fields[1]);
					}
				}
			}
			int stars = request.GetInt("warTotal");
			int cup = stars >= 1 ? user.fightGetCups : -user.fightLostCups;
			user.gold += gold + collectedGold;
			user.elixir += elixir + collectedElixir;
			user.cup = Math.Max(0, user.cup + cup);
			enemy.gold -= gold;
			enemy.elixir -= elixir;
			enemy.cup = Math.Max(0, enemy.cup - cup);
			enemy.underAttackUntil = 0;

			AttackLogState attack = new AttackLogState();
			attack.id = enemy.attackLog.Count > 0 ? enemy.attackLog[0].id + 1 : 1;
			attack.userName = user.userName;
			attack.nickname = user.nickname;
			attack.level = user.level;
			attack.gold = gold + collectedGold;
			attack.elixir = elixir + collectedElixir;
			attack.time = Now();
			attack.data = request.GetUtfString("data");
			attack.warTotal = stars;
			attack.cup = -cup;
			attack.recordData = request.GetUtfString("recordData");
			attack.recordFlag = attack.recordData != null && attack.recordData != "null" ? 1 : 0;
			enemy.attackLog.Insert(0, attack);
			SaveUser(user);
			SaveUser(enemy);
			reply.PutInt("result", DONE);
			reply.PutInt("cup", cup);
		}
		#endregion

		#region Leaderboard
		// No parameters. Every player, the most trophies first.
		void GetRankingReq(ISFSObject request, ISFSObject reply)
		{
			List<UserState> users = AllUsers();
			users.Sort(delegate(UserState a, UserState b) { return b.cup.CompareTo(a.cup); });
			JsonData rows = NewArray();
			for (int i = 0; i < users.Count; i++)
			{
				JsonData row = new JsonData();
				row["username"] = users[i].userName;
				row["nickname"] = users[i].nickname;
				row["cup"] = users[i].cup;
				row["level"] = users[i].level;
				rows.Add(row);
			}
			reply.PutUtfString("result", DataList(rows));
		}
		#endregion

		// The village's parts as mapInfoReq gives them.
		void MapInfoReply(UserState user, ISFSObject reply)
		{
			SFSObject request = new SFSObject();
			request.PutUtfString("userName", user.userName);
			MapInfoReq(request, reply);
		}

		// Every stored player.
		List<UserState> AllUsers()
		{
			List<UserState> users = new List<UserState>();
			foreach (string file in Directory.GetFiles(folder, "user_*.json"))
			{
				users.Add(JsonMapper.ToObject<UserState>(File.ReadAllText(file)));
			}
			return users;
		}
	}
}
