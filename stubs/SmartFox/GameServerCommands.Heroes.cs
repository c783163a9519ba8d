// Part of the game server stand-in (see GameServer.cs): the heroes' and equipment's commands, one method each,
// named after the request and listed in AddHeroCommands. What a hero or a piece of equipment costs, and the
// experience a fed hero gives, are the client's tables': the stand-in keeps what the requests say (who stands
// where, which piece a hero wears, the level asked for, which heroes are gone) and leaves those sums alone.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// Slots added by one expandSlotReq, as the client counts them (PlayerInfoForUI.ExtendCount).
		const int SlotExtendCount = 5;

		// Cool-downs of the tavern's three recruits after a free one, as the client starts them
		// (HeroRecreation.OnHeroRecreation1/2/3): 10 minutes, one day, three days.
		static readonly int[] RecruitCoolDowns = { 600, 24 * 60 * 60, 3 * 24 * 60 * 60 };

		// The free treasure chest comes back a day after it was opened.
		const int FreeTreasureCoolDown = 24 * 60 * 60;

		// What the stand-in's tavern and chest give: the one hero it knows (the starting hero,
		// DotaTutorial.HeroData), with as many stars as the recruit's type, and the one piece of equipment.
		const string RecruitHero = "Hero004";
		const string TreasureEquipment = "Eq001";

		// updateHeroInfoReq's subMsg (the client's SendMsgType and HeroFightMessage).
		const int HeroAddExp = 1;
		const int HeroFreeze = 2;
		const int HeroReviveAll = 3;
		const int HeroFightState = 4;

		void AddHeroCommands()
		{
			commands.Add("updateHeroInfoReq", UpdateHeroInfoReq);
			commands.Add("expandSlotReq", ExpandSlotReq);
			commands.Add("devourHeroReq", DevourHeroReq);
			commands.Add("changeEquipmentReq", ChangeEquipmentReq);
			commands.Add("sellEquipmentReq", SellEquipmentReq);
			commands.Add("addEquipmentLevelReq", AddEquipmentLevelReq);
			commands.Add("recruitHeroReq", RecruitHeroReq);
			commands.Add("getNoticeReq", GetNoticeReq);
			commands.Add("restoreHeroReq", RestoreHero);
			commands.Add("quicklyRestoreHeroReq", RestoreHero);
			commands.Add("hurtTreasureReq", HurtTreasureReq);
		}

		static HeroState FindHero(UserState user, string uid)
		{
			for (int i = 0; i < user.heroes.Count; i++)
			{
				if (user.heroes[i].uid == uid)
				{
					return user.heroes[i];
				}
			}
			return null;
		}

		static EquipmentState FindEquipment(UserState user, string uid)
		{
			for (int i = 0; i < user.equipments.Count; i++)
			{
				if (user.equipments[i].uid == uid)
				{
					return user.equipments[i];
				}
			}
			return null;
		}

		#region Heroes
		// userName, subMsg: 1 heroUID + value (level experience gained), 2 heroUID + reviverCD (the hero is down
		// that many seconds; 0 revives it), 3 every hero revives, 4 paramList ("uid,houseObjectId;..." where each
		// listed hero now stands, NONE for off the line-up).
		void UpdateHeroInfoReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			int subMsg = request.GetInt("subMsg");
			HeroState hero = FindHero(user, request.GetUtfString("heroUID"));
			if (subMsg == HeroAddExp && hero != null)
			{
				hero.exp += request.GetInt("value");
			}
			else if (subMsg == HeroFreeze && hero != null)
			{
				hero.reviverEndTime = Now() + request.GetInt("reviverCD");
			}
			else if (subMsg == HeroReviveAll)
			{
				for (int i = 0; i < user.heroes.Count; i++)
				{
					user.heroes[i].reviverEndTime = 0;
				}
			}
			else if (subMsg == HeroFightState)
			{
				string paramList = request.GetUtfString("paramList");
				string[] entries = paramList != null ? paramList.Split(';') : new string[0];
				for (int i = 0; i < entries.Length; i++)
				{
					string[] fields = entries[i].Split(',');
					HeroState listed = fields.Length == 2 ? FindHero(user, fields[0]) : null;
					if (listed != null)
					{
						listed.onFight = fields[1];
					}
				}
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, type: 1 more hero slots, 2 more equipment slots.
		void ExpandSlotReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			if (request.GetInt("type") == 1)
			{
				user.heroSlotNum += SlotExtendCount;
			}
			else
			{
				user.equipmentSlotNum += SlotExtendCount;
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, heroUID, targetList ("uid,uid"): the hero fed on the listed ones; they go, and what they
		// wore is left unworn.
		void DevourHeroReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			string targetList = request.GetUtfString("targetList");
			if (user == null || FindHero(user, request.GetUtfString("heroUID")) == null || string.IsNullOrEmpty(targetList))
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string[] targets = targetList.Split(',');
			for (int i = 0; i < targets.Length; i++)
			{
				HeroState target = FindHero(user, targets[i]);
				if (target == null)
				{
					continue;
				}
				user.heroes.Remove(target);
				for (int j = 0; j < user.equipments.Count; j++)
				{
					if (user.equipments[j].masterUID == target.uid)
					{
						user.equipments[j].masterUID = string.Empty;
					}
				}
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, flag (the hero's kind, AllSoldierNames): the hero of that kind is back on its feet, its time up
		// (restoreHeroReq) or revived at once with gems (quicklyRestoreHeroReq).
		void RestoreHero(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string heroID = request.GetUtfString("flag");
			for (int i = 0; i < user.heroes.Count; i++)
			{
				if (user.heroes[i].heroID == heroID)
				{
					user.heroes[i].reviverEndTime = 0;
				}
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}
		#endregion

		#region Tavern
		// userName, GUID, type (1, 2 or 3), costType (1 free, 2 paid). A free recruit starts its cool-down (the
		// first kind's only while free ones are left today). result, uid and heroID ("<hero>_<stars>").
		void RecruitHeroReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			int type = request.GetInt("type");
			if (user == null || type < 1 || type > 3 || user.heroes.Count >= user.heroSlotNum)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			if (request.GetInt("costType") == 1)
			{
				long end = Now() + RecruitCoolDowns[type - 1];
				if (type == 1)
				{
					user.type1FreeTimes++;
					user.recruitHero1EndTime = end;
				}
				else if (type == 2)
				{
					user.recruitHero2EndTime = end;
				}
				else
				{
					user.recruitHero3EndTime = end;
				}
			}
			HeroState hero = new HeroState();
			hero.uid = NewUid();
			hero.heroID = RecruitHero;
			hero.lv = 1;
			hero.starLv = type;
			hero.onFight = "NONE";
			user.heroes.Add(hero);
			SaveUser(user);
			reply.PutUtfString("result", DONE.ToString());
			reply.PutUtfString("uid", hero.uid);
			reply.PutUtfString("heroID", hero.heroID + "_" + hero.starLv);
		}

		// userName, type (1 recruits, 2 chests): what other players found lately; the stand-in keeps no such
		// list.
		void GetNoticeReq(ISFSObject request, ISFSObject reply)
		{
			reply.PutUtfString("result", NO_DATA);
			reply.PutInt("type", request.GetInt("type"));
		}
		#endregion

		#region Equipment
		// userName, heroUID, equipmentUID, op (1 put on, 2 take off).
		void ChangeEquipmentReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			EquipmentState equipment = user != null ? FindEquipment(user, request.GetUtfString("equipmentUID")) : null;
			string heroUID = request.GetUtfString("heroUID");
			if (equipment == null || FindHero(user, heroUID) == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			equipment.masterUID = request.GetInt("op") == 1 ? heroUID : string.Empty;
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, uid: the piece is sold (its price is the client's table's).
		void SellEquipmentReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			EquipmentState equipment = user != null ? FindEquipment(user, request.GetUtfString("uid")) : null;
			if (equipment == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.equipments.Remove(equipment);
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, uid, type (1 one level for coins, 2 one level with a gem, 3 / 4 up to targetLevel without /
		// with gems), targetLevel. The stand-in keeps no success rates: every strengthening succeeds. result 1
		// and the type back.
		void AddEquipmentLevelReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			EquipmentState equipment = user != null ? FindEquipment(user, request.GetUtfString("uid")) : null;
			reply.PutInt("type", request.GetInt("type"));
			if (equipment == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			equipment.lv = request.GetInt("targetLevel");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, GUID, costType (1 the free chest, 2 paid): a new piece of equipment. result, uid,
		// equipmentID and todayCD (the seconds until the next free chest).
		void HurtTreasureReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null || user.equipments.Count >= user.equipmentSlotNum)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			if (request.GetInt("costType") == 1)
			{
				user.freeHuntEndTime = Now() + FreeTreasureCoolDown;
			}
			EquipmentState equipment = new EquipmentState();
			equipment.uid = NewUid();
			equipment.equipmentID = TreasureEquipment;
			equipment.lv = 1;
			equipment.masterUID = string.Empty;
			user.equipments.Add(equipment);
			SaveUser(user);
			reply.PutUtfString("result", DONE.ToString());
			reply.PutUtfString("uid", equipment.uid);
			reply.PutUtfString("equipmentID", equipment.equipmentID);
			reply.PutInt("todayCD", SecondsLeft(user.freeHuntEndTime));
		}
		#endregion
	}
}
