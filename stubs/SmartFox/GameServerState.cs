// Part of the game server stand-in (see GameServer.cs): what the real game server kept for each player, here
// one JSON file per user (user_<name>.json) plus a small index of guests (users.json) in the server's folder.
// Times are Unix seconds; the values the client reads as "seconds left" or "seconds since" are worked out from
// them and the clock when a command asks.
using System.Collections.Generic;

// The fields are filled by the JSON reader from the stored files; some are written only by commands still to come.
#pragma warning disable 0649

namespace GameServerStandIn
{
	internal class ServerIndex
	{
		// Guest names handed out so far (a guest is "guest" + this count).
		public int guestCount;
		// Device GUID -> its guest's user name, or "BIND_FINISH" once the guest became an account.
		public Dictionary<string, string> guests = new Dictionary<string, string>();
	}

	internal class UserState
	{
		public string userName;
		public string password;
		public string guid;
		public string nickname;
		public int level;
		public int exp;
		public int cup;
		public int gold;
		public int elixir;
		public int gems;
		// 1 = the tutorial is not done (the client then plays it in local mode), 0 = done, 3 / 5 = a follow-up
		// tutorial is pending.
		public int freshman;
		public long shieldEndTime;
		// Set while another player's attack on this village is going on.
		public long underAttackUntil;

		public List<BuildingState> buildings = new List<BuildingState>();
		public List<SoldierState> soldiers = new List<SoldierState>();
		public List<TrainQueueState> trainQueues = new List<TrainQueueState>();

		public int heroSlotNum;
		public int equipmentSlotNum;
		public long freeHuntEndTime;
		public long recruitHero1EndTime;
		public long recruitHero2EndTime;
		public long recruitHero3EndTime;
		public int type1FreeTimes;
		public int firstPayState;
		public List<HeroState> heroes = new List<HeroState>();
		public List<EquipmentState> equipments = new List<EquipmentState>();

		// Soldier id (Soldiers_01, ...) -> research level; a soldier missing here is at level 1.
		public Dictionary<string, int> soldierLevels = new Dictionary<string, int>();
		public string researchId;
		public long researchEndTime;

		public List<BigLevelState> bigLevels = new List<BigLevelState>();
		public List<SmallLevelState> smallLevels = new List<SmallLevelState>();
		// PVE energy as it was at stageHpTime; it grows back with the clock.
		public int stageHp;
		public long stageHpTime;
		public int stageBuyCount;

		// Attacks on this village, newest first.
		public List<AttackLogState> attackLog = new List<AttackLogState>();
		// The village the last search or revenge found, and the trophies its fight wins or loses.
		public string lastEnemy;
		public int fightGetCups;
		public int fightLostCups;
	}

	// A building, wall, trap, decoration or obstacle on the village map.
	internal class BuildingState
	{
		public string objectId;
		// "<Prefix>_,<Class>", e.g. "Town_,Town".
		public string name;
		public string flag;
		// The building's JSON exactly as the client sent it (Raw, Column, Level, IsFinish, ...).
		public string data;
		// Seconds the construction or upgrade saved at startTime takes.
		public int upgradeTime;
		public long startTime;
		// When a resource building last started filling (built, or collected).
		public long collectTime;
	}

	internal class SoldierState
	{
		public string armyObjectId;
		public int enumId;
		public int amount;
	}

	// A barracks' training queue; flag is the barracks' objectId.
	internal class TrainQueueState
	{
		public string flag;
		// "Y" / "N": the queue has soldiers still training.
		public string queueOperator;
		public string data;
		// "Y" / "N": trained soldiers wait for room in a camp.
		public string finishOperator;
		public string finishData;
		// Training time counted before recordTime, and whether the clock runs for it since then.
		public int pausedSeconds;
		public long recordTime;
		public bool paused;
	}

	internal class HeroState
	{
		public string uid;
		public string heroID;
		public int lv;
		public int starLv;
		public int starExp;
		public int exp;
		// "NONE", or the objectId of the hero house (Army_04) it stands in.
		public string onFight;
		public long reviverEndTime;
	}

	internal class EquipmentState
	{
		public string uid;
		public string equipmentID;
		public int lv;
		public string masterUID;
	}

	internal class BigLevelState
	{
		public string id;
		public string openLevelId;
		public int canOpen;
		public int award;
	}

	internal class SmallLevelState
	{
		public string id;
		public int percent;
		public int isFirst;
	}

	internal class AttackLogState
	{
		public int id;
		public string userName;
		public string nickname;
		public int level;
		public int gold;
		public int elixir;
		public long time;
		public string data;
		public int warTotal;
		public int cup;
		public int recordFlag;
		// The attack's record (Battle.PlayVideo), "null" when there is none.
		public string recordData;
	}
}
