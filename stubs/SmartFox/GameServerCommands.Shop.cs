// Part of the game server stand-in (see GameServer.cs): the shop's commands (gems to resources, purchases, shields),
// the first-purchase gift and the share bonus.
using System;
using LitJson;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// The first-purchase gift: the hero and the two items the client's Award_001 row shows (FirstPayForm).
		static readonly string[] FirstPayHeroes = { "Hero004_3" };
		static readonly string[] FirstPayEquipments = { "Equipment01_1", "Equipment02_2" };

		void AddShopCommands()
		{
			commands.Add("treasureReq", TreasureReq);
			commands.Add("addProtectReq", AddProtectReq);
			commands.Add("getFirstPayAwardReq", GetFirstPayAwardReq);
			commands.Add("getAchieveBonusReq", GetAchieveBonusReq);
		}

		// userName, password, flag (the shop's item), gems, resourceCount. Gems turned into resources (Shop.SubmitData):
		// ba0006..ba0008 fill gold, ba0009..ba0011 elixir (Shop.GetMoney). A Google Play purchase (Map.SubmitSuccessByGooglePay)
		// also brings ProductId and the store's receipt (orginalJson, siginal): type 1 tells the client the purchase is
		// confirmed, and it adds the product's gems itself. How many gems a product brings was the real server's table:
		// the stand-in adds what the request says. The first purchase makes the first-purchase gift ready.
		void TreasureReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string productId = request.GetUtfString("ProductId");
			int gems = request.GetInt("gems");
			if (productId != null)
			{
				JsonData receipt;
				try
				{
					receipt = JsonMapper.ToObject(request.GetUtfString("orginalJson"));
				}
				catch (Exception)
				{
					receipt = null;
				}
				if (receipt == null || !receipt.IsObject || !receipt.ContainsKey("productId") || (string)receipt["productId"] != productId)
				{
					reply.PutInt("result", ERROR);
					return;
				}
				user.gems += gems;
				if (user.firstPayState <= 0)
				{
					user.firstPayState = 1;
				}
				reply.PutInt("type", 1);
			}
			else
			{
				if (gems > user.gems)
				{
					reply.PutInt("result", ERROR);
					return;
				}
				user.gems -= gems;
				string flag = request.GetUtfString("flag");
				if (flag == "ba0006" || flag == "ba0007" || flag == "ba0008")
				{
					user.gold += request.GetInt("resourceCount");
				}
				else
				{
					user.elixir += request.GetInt("resourceCount");
				}
				reply.PutInt("type", 0);
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, flag (the shield, "Protective01_0"...). The shield's length and price were the real
		// server's table (the client pays and counts down itself): acknowledged.
		void AddProtectReq(ISFSObject request, ISFSObject reply)
		{
			reply.PutInt("result", LoadUser(request.GetUtfString("userName")) != null ? DONE : ERROR);
		}

		// userName, GUID. Once the first purchase is made (firstPayState 1) the gift's hero and items join the
		// player's lists (room permitting) and the gift is taken (2). result = their new uids.
		void GetFirstPayAwardReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null || user.firstPayState != 1 || user.heroes.Count + FirstPayHeroes.Length > user.heroSlotNum
				|| user.equipments.Count + FirstPayEquipments.Length > user.equipmentSlotNum)
			{
				reply.PutUtfString("result", REQUEST_FAILED);
				return;
			}
			JsonData heroes = NewArray();
			for (int i = 0; i < FirstPayHeroes.Length; i++)
			{
				string[] idStar = FirstPayHeroes[i].Split('_');
				HeroState hero = new HeroState();
				hero.uid = NewUid();
				hero.heroID = idStar[0];
				hero.lv = 1;
				hero.starLv = int.Parse(idStar[1]);
				hero.onFight = "NONE";
				user.heroes.Add(hero);
				heroes.Add(AwardRow(hero.uid, FirstPayHeroes[i]));
			}
			JsonData equipments = NewArray();
			for (int i = 0; i < FirstPayEquipments.Length; i++)
			{
				EquipmentState equipment = new EquipmentState();
				equipment.uid = NewUid();
				equipment.equipmentID = FirstPayEquipments[i];
				equipment.lv = 1;
				equipment.masterUID = string.Empty;
				user.equipments.Add(equipment);
				equipments.Add(AwardRow(equipment.uid, FirstPayEquipments[i]));
			}
			user.firstPayState = 2;
			SaveUser(user);
			JsonData all = new JsonData();
			all["heroUIDList"] = heroes;
			all["equipUIDList"] = equipments;
			reply.PutUtfString("result", all.ToJson());
		}

		static JsonData AwardRow(string uid, string configID)
		{
			JsonData row = new JsonData();
			row["uid"] = uid;
			row["configID"] = configID;
			return row;
		}

		// userName, password, achieveId (2001 = a share). The bonus is the client's (Recharge.Button_Buy): acknowledged.
		void GetAchieveBonusReq(ISFSObject request, ISFSObject reply)
		{
			reply.PutInt("result", LoadUser(request.GetUtfString("userName")) != null ? DONE : ERROR);
		}
	}
}
