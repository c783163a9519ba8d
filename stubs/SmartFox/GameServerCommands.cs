// Part of the game server stand-in (see GameServer.cs): its commands, one method each, named after the request
// and listed in AddCommands. Each reads the request the client's scripts send, answers with the keys
// Connection.Extension_Response reads, from the stored state and the clock, and saves what changed.
using System;
using System.Collections.Generic;
using LitJson;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// Result codes, as Connection.cs names them.
		const int DONE = 1;
		const int ERROR = -1;
		const int SUCCESS = 200;
		const int USERNAME_EXISTS = 304;
		const int USERNAME_NOT_EMPTY = 400;
		const int PASSWORD_NOT_EQUALS = 401;
		const int PASSWORD_NOT_EMPTY = 402;
		const int LOGIN_ERROR = 404;

		// Reply strings the client compares with (SubmitString, StartGame.CheckoutShow).
		const string NO_DATA = "NO_DATA";
		const string REQUEST_FAILED = "REQUEST_FAILED";
		const string BIND_FINISH = "BIND_FINISH";

		// Guests sign in with the client's fixed password (StartGame.cs GUESTPASSWORD).
		const string GuestPassword = "guestpwd";

		// PVE energy comes back one point every 1800 s up to 20, as the client counts it (BattleMenu_JALVALIN.cs).
		const int EnergyRecoveryInterval = 1800;
		const int MaxEnergy = 20;

		void AddCommands()
		{
			// Account session
			commands.Add("getVersionReq", GetVersionReq);
			commands.Add("getGuestAccountNameReq", GetGuestAccountNameReq);
			commands.Add("registGuestReq", RegistGuestReq);
			commands.Add("loginReq", LoginReq);
			commands.Add("registNormalReq", RegistNormalReq);
			commands.Add("convertNormalReq", ConvertNormalReq);
			commands.Add("getAttackedStatusReq", GetAttackedStatusReq);
			// Village load
			commands.Add("getAttackedMessageListReq", GetAttackedMessageListReq);
			commands.Add("getUserArgumentReq", GetUserArgumentReq);
			commands.Add("getVisitArgumentReq", GetVisitArgumentReq);
			commands.Add("mapInfoReq", MapInfoReq);
			commands.Add("getDotaUserDataReq", GetDotaUserDataReq);
			commands.Add("getSelectHeroInfoReq", GetSelectHeroInfoReq);
			commands.Add("getSoldiersLevelReq", GetSoldiersLevelReq);
			commands.Add("getResourceProduceReq", GetResourceProduceReq);
			commands.Add("barracksReq", BarracksReq);
			commands.Add("getInternalStagesReq", GetInternalStagesReq);
			commands.Add("getTrainQueuesReq", GetTrainQueuesReq);
			// Saves
			commands.Add("addFreeMapsInfoReq", AddFreeMapsInfoReq);
			commands.Add("addMapInfoReq", AddMapInfoReq);
			commands.Add("addObstacleReq", AddObstacleReq);
			commands.Add("changeFreshmanReq", ChangeFreshmanReq);
			commands.Add("heartBeatsReq", HeartBeatsReq);
			AddBuildingCommands();
			AddArmyCommands();
			AddHeroCommands();
			AddBattleCommands();
			AddShopCommands();
		}

		#region New users
		// A new player starts with what the client's own tutorial gives one.
		UserState NewUser(string userName, string password, string guid)
		{
			UserState user = new UserState();
			user.userName = userName;
			user.password = password;
			user.guid = guid;
			// The tutorial clears the name and asks for one (DotaTutorial.Reset, Button_OK_Name); addFreeMapsInfoReq
			// brings it.
			user.nickname = string.Empty;
			// Tutorial.cs SetJson: UserLevel 1.
			user.level = 1;
			// DotaTutorial.SetJson: CurExp 0, TotalTrophys 0, TotalGems 500, and GetTotalGolds 1500 /
			// GetTotalElixirs 2500 added to the storages.
			user.exp = 0;
			user.cup = 0;
			user.gems = 500;
			user.gold = 1500;
			user.elixir = 2500;
			// The client plays the tutorial while this is 1 (DotaTutorial.CheckoutTheTutorialIsFinish).
			user.freshman = 1;
			// No shield: the tutorial's village starts with ShieldTime.Init(0) (Managers.ReadData).
			user.shieldEndTime = 0;

			// DotaTutorial.HeroData: its userData and its one hero (its reviverCD -1 means no countdown).
			user.heroSlotNum = 10;
			user.equipmentSlotNum = 20;
			user.type1FreeTimes = 0;
			user.firstPayState = -1;
			HeroState hero = new HeroState();
			hero.uid = NewUid();
			hero.heroID = "Hero004";
			hero.lv = 1;
			hero.starLv = 3;
			hero.starExp = 0;
			hero.exp = 0;
			hero.onFight = "NONE";
			user.heroes.Add(hero);

			// No research under way: every soldier at level 1 (Map.InitResearchData).
			user.researchId = "None";

			// DotaTutorial.BigLevelData / SmallLevelData, and the full 20 energy the tutorial opens the PVE menu with
			// (Managers.ReadData: InitBattleDatas(..., 20, 0, 0)).
			user.bigLevels.Add(NewBigLevel("Level_Big_1_1", "Level_Big_1_1_1"));
			user.bigLevels.Add(NewBigLevel("Level_Big_2_1", "None"));
			user.bigLevels.Add(NewBigLevel("Level_Big_2_2", "None"));
			user.bigLevels.Add(NewBigLevel("Level_Big_2_3", "None"));
			user.bigLevels.Add(NewBigLevel("Level_Big_3_3", "None"));
			SmallLevelState small = new SmallLevelState();
			small.id = "Level_Big_1_1_1";
			small.percent = 0;
			small.isFirst = 1;
			user.smallLevels.Add(small);
			user.stageHp = MaxEnergy;
			user.stageHpTime = Now();
			user.stageBuyCount = 0;
			return user;
		}

		static BigLevelState NewBigLevel(string id, string openLevelId)
		{
			BigLevelState level = new BigLevelState();
			level.id = id;
			level.openLevelId = openLevelId;
			level.canOpen = 0;
			level.award = 0;
			return level;
		}

		// Twelve hex digits, the form of the client's own hero uids.
		static string NewUid()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 12);
		}
		#endregion

		#region Account
		// "" : "" (VersionCheckout.GetVersionFromServer). The version names are the ids written out digit by digit,
		// as the client's own defaults pair 100 with "1.0.0".
		void GetVersionReq(ISFSObject request, ISFSObject reply)
		{
			string version = string.Join(".", versionId.ToString().ToCharArray());
			reply.PutUtfString("version_android", version);
			reply.PutInt("versionId_android", versionId);
			reply.PutUtfString("url_android", upgradeUrl);
			reply.PutUtfString("version_ios", version);
			reply.PutInt("versionId_ios", versionId);
			reply.PutUtfString("url_ios", upgradeUrl);
		}

		// uid = the device GUID. result = its guest's name, BIND_FINISH once that guest became an account, else NO_DATA.
		void GetGuestAccountNameReq(ISFSObject request, ISFSObject reply)
		{
			ServerIndex index = LoadIndex();
			string guest;
			string guid = request.GetUtfString("uid");
			if (guid == null || !index.guests.TryGetValue(guid, out guest))
			{
				guest = NO_DATA;
			}
			reply.PutUtfString("result", guest);
		}

		// GUID. Makes the device's guest (one a device) and answers its name.
		void RegistGuestReq(ISFSObject request, ISFSObject reply)
		{
			string guid = request.GetUtfString("GUID");
			ServerIndex index = LoadIndex();
			string guest;
			if (guid != null && index.guests.TryGetValue(guid, out guest) && guest != BIND_FINISH && LoadUser(guest) != null)
			{
				reply.PutUtfString("userName", guest);
				return;
			}

			do
			{
				index.guestCount++;
				guest = "guest" + index.guestCount;
			}
			while (LoadUser(guest) != null);

			SaveUser(NewUser(guest, GuestPassword, guid));
			if (guid != null)
			{
				index.guests[guid] = guest;
			}
			SaveIndex(index);
			reply.PutUtfString("userName", guest);
		}

		// userName, password (as typed), deviceToken. balanceIp = where the client's Logic session goes: this server.
		void LoginReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			reply.PutInt("result", user != null && user.password == request.GetUtfString("password") ? SUCCESS : LOGIN_ERROR);
			reply.PutUtfString("balanceIp", address);
		}

		// GUID, userName, password, rePassword.
		void RegistNormalReq(ISFSObject request, ISFSObject reply)
		{
			string userName = request.GetUtfString("userName");
			string password = request.GetUtfString("password");
			int result = CheckAccount(userName, password, request.GetUtfString("rePassword"));
			if (result == SUCCESS && LoadUser(userName) != null)
			{
				result = USERNAME_EXISTS;
			}
			if (result == SUCCESS)
			{
				SaveUser(NewUser(userName, password, request.GetUtfString("GUID")));
			}
			reply.PutInt("result", result);
		}

		// GUID, originalName (the guest), userName, password, rePassword. The guest's village becomes the account's;
		// the device's guest is then BIND_FINISH. level = the account's level.
		void ConvertNormalReq(ISFSObject request, ISFSObject reply)
		{
			string originalName = request.GetUtfString("originalName");
			string userName = request.GetUtfString("userName");
			string password = request.GetUtfString("password");
			int result = CheckAccount(userName, password, request.GetUtfString("rePassword"));
			UserState user = LoadUser(originalName);
			if (result == SUCCESS && user == null)
			{
				result = LOGIN_ERROR;
			}
			if (result == SUCCESS && userName != originalName && LoadUser(userName) != null)
			{
				result = USERNAME_EXISTS;
			}
			if (result != SUCCESS)
			{
				reply.PutInt("result", result);
				return;
			}

			user.userName = userName;
			user.password = password;
			SaveUser(user);
			if (userName != originalName)
			{
				DeleteUser(originalName);
			}
			string guid = request.GetUtfString("GUID");
			if (guid != null)
			{
				ServerIndex index = LoadIndex();
				index.guests[guid] = BIND_FINISH;
				SaveIndex(index);
			}
			reply.PutInt("result", SUCCESS);
			reply.PutInt("level", user.level);
		}

		static int CheckAccount(string userName, string password, string rePassword)
		{
			if (string.IsNullOrEmpty(userName))
			{
				return USERNAME_NOT_EMPTY;
			}
			if (string.IsNullOrEmpty(password))
			{
				return PASSWORD_NOT_EMPTY;
			}
			if (password != rePassword)
			{
				return PASSWORD_NOT_EQUALS;
			}
			return SUCCESS;
		}

		// userName, password. result 1 while someone's attack on this village goes on (the client waits and asks
		// again), else 0.
		void GetAttackedStatusReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			reply.PutInt("result", user != null && SecondsLeft(user.underAttackUntil) > 0 ? 1 : 0);
		}
		#endregion

		#region Village load
		// userName, password. The attacks on this village, newest first.
		void GetAttackedMessageListReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData rows = NewArray();
			for (int i = 0; i < user.attackLog.Count; i++)
			{
				AttackLogState attack = user.attackLog[i];
				JsonData row = new JsonData();
				row["id"] = attack.id;
				row["nickname"] = attack.nickname;
				row["level"] = attack.level;
				row["gold"] = attack.gold;
				row["elixir"] = attack.elixir;
				row["attackedSeconds"] = SecondsSince(attack.time);
				row["data"] = attack.data;
				row["warTotal"] = attack.warTotal;
				row["cup"] = attack.cup;
				row["userName"] = attack.userName;
				row["recordFlag"] = attack.recordFlag;
				rows.Add(row);
			}
			reply.PutUtfString("result", rows.Count > 0 ? DataList(rows) : NO_DATA);
		}

		// userName, password (+ newFeature from the tutorial check). A name with no account yet (the client asks
		// before it has signed in when it starts in local mode) gets a new player's values: the tutorial.
		// obstacleCount = obstacles the client should scatter: the stand-in grows none.
		void GetUserArgumentReq(ISFSObject request, ISFSObject reply)
		{
			string userName = request.GetUtfString("userName");
			UserState user = LoadUser(userName);
			if (user == null)
			{
				user = NewUser(userName, string.Empty, string.Empty);
			}
			JsonData row = new JsonData();
			row["gold"] = user.gold;
			row["elixir"] = user.elixir;
			row["gems"] = user.gems;
			row["nickname"] = user.nickname;
			row["level"] = user.level;
			row["exp"] = user.exp;
			row["cup"] = user.cup;
			row["freshman"] = user.freshman;
			row["shield"] = SecondsLeft(user.shieldEndTime);
			JsonData rows = NewArray();
			rows.Add(row);
			reply.PutUtfString("result", DataList(rows));
			reply.PutInt("obstacleCount", 0);
		}

		// userName = the player being visited.
		void GetVisitArgumentReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData row = new JsonData();
			row["gold"] = user.gold;
			row["elixir"] = user.elixir;
			row["nickname"] = user.nickname;
			row["level"] = user.level;
			row["exp"] = user.exp;
			row["cup"] = user.cup;
			JsonData rows = NewArray();
			rows.Add(row);
			reply.PutUtfString("result", DataList(rows));
		}

		// userName = own or visited village. Buildings in "result"; walls split over WALL_JSON_1 / WALL_JSON_2 (the real
		// server split them to keep each string under SmartFox's 32 KB); NO_DATA for an empty part. A new player
		// has none, and the client places a Town itself.
		void MapInfoReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				reply.PutUtfString("WALL_JSON_1", REQUEST_FAILED);
				reply.PutUtfString("WALL_JSON_2", REQUEST_FAILED);
				return;
			}
			JsonData buildings = NewArray();
			List<BuildingState> walls = new List<BuildingState>();
			for (int i = 0; i < user.buildings.Count; i++)
			{
				if (user.buildings[i].name.EndsWith(",Defense_02"))
				{
					walls.Add(user.buildings[i]);
				}
				else
				{
					buildings.Add(MapRow(user.buildings[i]));
				}
			}
			JsonData walls1 = NewArray();
			JsonData walls2 = NewArray();
			for (int i = 0; i < walls.Count; i++)
			{
				if (i < (walls.Count + 1) / 2)
				{
					walls1.Add(MapRow(walls[i]));
				}
				else
				{
					walls2.Add(MapRow(walls[i]));
				}
			}
			reply.PutUtfString("result", buildings.Count > 0 ? DataList(buildings) : NO_DATA);
			reply.PutUtfString("WALL_JSON_1", walls1.Count > 0 ? DataList(walls1) : NO_DATA);
			reply.PutUtfString("WALL_JSON_2", walls2.Count > 0 ? DataList(walls2) : NO_DATA);
		}

		static JsonData MapRow(BuildingState building)
		{
			JsonData row = new JsonData();
			row["name"] = building.name;
			row["data"] = building.data;
			row["leftUpgradeTime"] = LeftUpgradeTime(building);
			row["objectId"] = building.objectId;
			return row;
		}

		// A finished building has nothing left; otherwise what is left of the time saved with it. At 0 the client
		// finishes the work itself (Building.Init) and reports it with upgradeDoneMapInfoReq.
		static int LeftUpgradeTime(BuildingState building)
		{
			if (DataFlag(building.data, "IsFinish"))
			{
				return 0;
			}
			return SecondsLeft(building.startTime + building.upgradeTime);
		}

		// userName. The player's heroes and equipment (DotaUtils.InitDotaUserData); "null" for an empty list.
		void GetDotaUserDataReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData userData = new JsonData();
			userData["heroSlotNum"] = user.heroSlotNum;
			userData["equipmentSlotNum"] = user.equipmentSlotNum;
			userData["freeHuntCD"] = SecondsLeft(user.freeHuntEndTime);
			userData["recruitHeroCD1"] = SecondsLeft(user.recruitHero1EndTime);
			userData["recruitHeroCD2"] = SecondsLeft(user.recruitHero2EndTime);
			userData["recruitHeroCD3"] = SecondsLeft(user.recruitHero3EndTime);
			userData["type1FreeTimes"] = user.type1FreeTimes;
			userData["firstPayState"] = user.firstPayState;
			JsonData userDataRows = NewArray();
			userDataRows.Add(userData);

			JsonData heroes = NewArray();
			for (int i = 0; i < user.heroes.Count; i++)
			{
				HeroState hero = user.heroes[i];
				JsonData row = new JsonData();
				row["uid"] = hero.uid;
				row["heroID"] = hero.heroID;
				row["lv"] = hero.lv;
				row["starLv"] = hero.starLv;
				row["starExp"] = hero.starExp;
				row["exp"] = hero.exp;
				row["onFight"] = hero.onFight;
				row["reviverCD"] = SecondsLeft(hero.reviverEndTime);
				heroes.Add(row);
			}

			JsonData equipments = NewArray();
			for (int i = 0; i < user.equipments.Count; i++)
			{
				EquipmentState equipment = user.equipments[i];
				JsonData row = new JsonData();
				row["uid"] = equipment.uid;
				row["equipmentID"] = equipment.equipmentID;
				row["lv"] = equipment.lv;
				row["masterUID"] = equipment.masterUID;
				equipments.Add(row);
			}

			JsonData all = new JsonData();
			all["userData"] = userDataRows;
			all["heroData"] = heroes.Count > 0 ? heroes : new JsonData("null");
			all["equipData"] = equipments.Count > 0 ? equipments : new JsonData("null");
			reply.PutUtfString("result", all.ToJson());
		}

		// userName = own, visited or enemy player. The heroes standing in hero houses, with their equipment as
		// "<equipmentID>_<lv>," each (Map.DeserializationEquipInfo), or "null".
		void GetSelectHeroInfoReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData rows = NewArray();
			for (int i = 0; i < user.heroes.Count; i++)
			{
				HeroState hero = user.heroes[i];
				if (string.IsNullOrEmpty(hero.onFight) || hero.onFight == "NONE")
				{
					continue;
				}
				string equipmentID = string.Empty;
				for (int j = 0; j < user.equipments.Count; j++)
				{
					if (user.equipments[j].masterUID == hero.uid)
					{
						equipmentID += user.equipments[j].equipmentID + "_" + user.equipments[j].lv + ",";
					}
				}
				JsonData row = new JsonData();
				row["uid"] = hero.uid;
				row["houseObjectId"] = hero.onFight;
				row["lv"] = hero.lv;
				row["starLv"] = hero.starLv;
				row["heroID"] = hero.heroID;
				row["equipmentID"] = equipmentID != string.Empty ? equipmentID : "null";
				row["reviverCD"] = SecondsLeft(hero.reviverEndTime);
				rows.Add(row);
			}
			JsonData all = new JsonData();
			all["selectHeroData"] = rows;
			reply.PutUtfString("result", rows.Count > 0 ? all.ToJson() : NO_DATA);
		}

		// userName. Research levels as "Soldiers_01,..." / "2,...", and the research under way with its seconds left.
		void GetSoldiersLevelReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			string levelKey = string.Empty;
			string levelValue = string.Empty;
			foreach (KeyValuePair<string, int> level in user.soldierLevels)
			{
				levelKey += level.Key + ",";
				levelValue += level.Value + ",";
			}
			JsonData all = new JsonData();
			all["curResearchId"] = user.researchId;
			all["researchTime"] = SecondsLeft(user.researchEndTime);
			all["levelKey"] = levelKey;
			all["levelValue"] = levelValue;
			reply.PutUtfString("result", all.ToJson());
		}

		// userName = own, visited or enemy village. For each gold mine and elixir collector, the seconds it has been
		// filling since it was built or last collected (the client turns them into storage).
		void GetResourceProduceReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData rows = NewArray();
			for (int i = 0; i < user.buildings.Count; i++)
			{
				BuildingState building = user.buildings[i];
				if (!building.name.EndsWith(",Resource_01") && !building.name.EndsWith(",Resource_02"))
				{
					continue;
				}
				JsonData row = new JsonData();
				row["objectId"] = building.objectId;
				row["collectionTime"] = SecondsSince(building.collectTime);
				rows.Add(row);
			}
			reply.PutUtfString("result", rows.Count > 0 ? DataList(rows) : NO_DATA);
		}

		// userName = own or visited village. The soldiers housed in each army camp.
		void BarracksReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData rows = NewArray();
			for (int i = 0; i < user.soldiers.Count; i++)
			{
				if (user.soldiers[i].amount <= 0)
				{
					continue;
				}
				JsonData row = new JsonData();
				row["enumId"] = user.soldiers[i].enumId;
				row["amount"] = user.soldiers[i].amount;
				row["armyObjectId"] = user.soldiers[i].armyObjectId;
				rows.Add(row);
			}
			reply.PutUtfString("result", rows.Count > 0 ? DataList(rows) : NO_DATA);
		}

		// userName, password. The PVE maps and stages, and the energy grown back since it was last spent.
		void GetInternalStagesReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("JSON_BIG_DATA", REQUEST_FAILED);
				reply.PutUtfString("JSON_SMALL_DATA", REQUEST_FAILED);
				return;
			}
			JsonData bigRows = NewArray();
			for (int i = 0; i < user.bigLevels.Count; i++)
			{
				JsonData row = new JsonData();
				row["id"] = user.bigLevels[i].id;
				row["openLevelId"] = user.bigLevels[i].openLevelId;
				row["canOpen"] = user.bigLevels[i].canOpen;
				row["award"] = user.bigLevels[i].award;
				bigRows.Add(row);
			}
			JsonData smallRows = NewArray();
			for (int i = 0; i < user.smallLevels.Count; i++)
			{
				JsonData row = new JsonData();
				row["id"] = user.smallLevels[i].id;
				row["percent"] = user.smallLevels[i].percent;
				row["isFirst"] = user.smallLevels[i].isFirst;
				smallRows.Add(row);
			}

			int hp = user.stageHp;
			int recoverTime = 0;
			if (hp < MaxEnergy)
			{
				int since = SecondsSince(user.stageHpTime);
				hp = Math.Min(MaxEnergy, hp + since / EnergyRecoveryInterval);
				recoverTime = hp < MaxEnergy ? EnergyRecoveryInterval - since % EnergyRecoveryInterval : 0;
			}
			reply.PutUtfString("JSON_BIG_DATA", DataList(bigRows));
			reply.PutUtfString("JSON_SMALL_DATA", DataList(smallRows));
			reply.PutInt("internalStageHp", hp);
			reply.PutInt("buyCount", user.stageBuyCount);
			reply.PutInt("recoverTime", recoverTime);
		}

		// userName. Each barracks' queue as the client last saved it, with the seconds trained since its record
		// time (the clock stops while the queue is paused).
		void GetTrainQueuesReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData rows = NewArray();
			for (int i = 0; i < user.trainQueues.Count; i++)
			{
				TrainQueueState queue = user.trainQueues[i];
				JsonData row = new JsonData();
				row["flag"] = queue.flag;
				row["finishTime"] = queue.pausedSeconds + (queue.paused ? 0 : SecondsSince(queue.recordTime));
				row["operator"] = queue.queueOperator;
				row["data"] = queue.data;
				row["operator2"] = queue.finishOperator;
				row["finishData"] = queue.finishData;
				rows.Add(row);
			}
			reply.PutUtfString("result", rows.Count > 0 ? DataList(rows) : NO_DATA);
		}
		#endregion

		#region Saves
		// userName, password, uid, totalData, obstacleData, onFight, nickname: the end of the local tutorial uploads
		// its whole village (Managers.TutorialFinishAsync). Entries are split by '!', fields by '#':
		// type#objectId#data#flag#name; every '"' of totalData comes escaped as '\"'. The tutorial's hero stands in
		// the camp onFight names, and the tutorial is done: freshman 3, where the follow-up tutorials begin (the
		// client moves it on 3 -> 5 -> 0, and hides the equipment and chest buttons while it is 3).
		void AddFreeMapsInfoReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.buildings.Clear();
			string totalData = request.GetUtfString("totalData");
			if (totalData != null)
			{
				AddUploadedBuildings(user, totalData.Replace("\\\"", "\""));
			}
			AddUploadedBuildings(user, request.GetUtfString("obstacleData"));

			string onFight = request.GetUtfString("onFight");
			if (!string.IsNullOrEmpty(onFight) && user.heroes.Count > 0)
			{
				user.heroes[0].onFight = onFight;
			}
			user.nickname = request.GetUtfString("nickname");
			user.freshman = 3;
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		void AddUploadedBuildings(UserState user, string upload)
		{
			if (string.IsNullOrEmpty(upload))
			{
				return;
			}
			string[] entries = upload.Split('!');
			for (int i = 0; i < entries.Length; i++)
			{
				string[] fields = entries[i].Split('#');
				if (fields.Length < 5)
				{
					continue;
				}
				SaveBuilding(user, fields[1], fields[4], fields[3], fields[2], 0);
			}
		}

		// userName, password, objectId, uid, data, type, flag, operation, name, upgradeTime, townHallLevel,
		// resourceToGemsType: a building placed on the map (Building.SubmitData).
		void AddMapInfoReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			SaveBuilding(user, request.GetUtfString("objectId"), request.GetUtfString("name"), request.GetUtfString("flag"),
				request.GetUtfString("data"), request.GetInt("upgradeTime"));
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, uid, obstacleData: obstacles the client scattered (Map.SubmitInitObstacleData). Entries
		// end with '#', fields are split by '!': flag!objectId!name!data.
		void AddObstacleReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string obstacleData = request.GetUtfString("obstacleData");
			string[] entries = obstacleData != null ? obstacleData.Split('#') : new string[0];
			for (int i = 0; i < entries.Length; i++)
			{
				string[] fields = entries[i].Split('!');
				if (fields.Length < 4)
				{
					continue;
				}
				SaveBuilding(user, fields[1], fields[2], fields[0], fields[3], 0);
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// Adds the building or replaces the one with that objectId; its work (upgradeTime seconds) starts now, and a
		// resource building starts filling when that work is done.
		static void SaveBuilding(UserState user, string objectId, string name, string flag, string data, int upgradeTime)
		{
			BuildingState building = null;
			for (int i = 0; i < user.buildings.Count; i++)
			{
				if (user.buildings[i].objectId == objectId)
				{
					building = user.buildings[i];
					break;
				}
			}
			if (building == null)
			{
				building = new BuildingState();
				building.objectId = objectId;
				user.buildings.Add(building);
			}
			building.name = name;
			building.flag = flag;
			building.data = data;
			building.upgradeTime = upgradeTime;
			building.startTime = Now();
			building.collectTime = building.startTime + LeftUpgradeTime(building);
		}

		// userName, password, status: the follow-up tutorials move freshman 3 -> 5 -> 0 (DotaTutorial.ChangeTutorialStates).
		void ChangeFreshmanReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.freshman = request.GetInt("status");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// "HeartBeat" : "HeartBeat", every 60 s while the Logic session is logged in (MusicManagers).
		void HeartBeatsReq(ISFSObject request, ISFSObject reply)
		{
			reply.PutInt("result", DONE);
		}
		#endregion
	}
}
