// Part of the game server stand-in (see GameServer.cs): the village's building saves (Building.SubmitData and the
// collectors, notes/network.md §3.3), listed in AddBuildingCommands, one method a command or one for commands that
// do the same. Costs, refunds and gem prices are the client's: the requests carry none, and the stand-in keeps no
// balance tables.
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		void AddBuildingCommands()
		{
			// As addMapInfoReq: a wall or trap placed while more of them follow (Managers.ContinueBuyBuilding), a
			// wall's upgrade (done at once, its upgradeTime is 0), a builder's hut with the building its builder now
			// works on (TargetId in data).
			commands.Add("addContinuedReq", AddMapInfoReq);
			commands.Add("upgradeContinuedReq", AddMapInfoReq);
			commands.Add("updateWorkerHouseDataReq", AddMapInfoReq);
			commands.Add("upgradeMapInfoReq", UpgradeMapInfoReq);
			commands.Add("upgradeDoneMapInfoReq", UpgradeDoneMapInfoReq);
			// As upgradeDoneMapInfoReq: the work finished at once with gems (the client pays them).
			commands.Add("timeToGemsReq", UpgradeDoneMapInfoReq);
			commands.Add("updateMapInfoDataReq", UpdateMapInfoDataReq);
			commands.Add("cancelStructureUpgradeReq", CancelStructureUpgradeReq);
			// userName, password, objectId, type, flag: a building still under construction is called off and goes
			// (the client takes it away when this is answered); a decoration sold.
			commands.Add("cancelStructureAddReq", RemoveBuilding);
			commands.Add("saleDecorateReq", RemoveBuilding);
			commands.Add("removeObstacleReq", RemoveObstacleReq);
			commands.Add("collectionResourceReq", CollectionResourceReq);
			commands.Add("addGoldReq", AddGoldReq);
		}

		// userName, password, uid, objectId, data, flag (the next level's), upgradeTime, townHallLevel, type: an
		// upgrade starts now and takes upgradeTime seconds.
		void UpgradeMapInfoReq(ISFSObject request, ISFSObject reply)
		{
			BuildingSave(request, reply, delegate(BuildingState building)
			{
				building.flag = request.GetUtfString("flag");
				building.upgradeTime = request.GetInt("upgradeTime");
				building.startTime = Now();
			});
		}

		// userName, password, objectId, uid, data, type, flag: the work is done (its time was up).
		void UpgradeDoneMapInfoReq(ISFSObject request, ISFSObject reply)
		{
			BuildingSave(request, reply, delegate(BuildingState building)
			{
				building.flag = request.GetUtfString("flag");
				building.upgradeTime = 0;
			});
		}

		// userName, password, objectId, uid, data, type, flag: the building moved (its new Raw and Column in data);
		// work under way goes on.
		void UpdateMapInfoDataReq(ISFSObject request, ISFSObject reply)
		{
			BuildingSave(request, reply, null);
		}

		// userName, password, objectId, uid, data, type, flag (the level it was going to): the upgrade is called off
		// and the building stays at its level.
		void CancelStructureUpgradeReq(ISFSObject request, ISFSObject reply)
		{
			BuildingSave(request, reply, delegate(BuildingState building)
			{
				building.upgradeTime = 0;
			});
		}

		// userName, password, objectId, flag: an obstacle cleared. gems = gems found under it, which the client
		// adds: the stand-in has none to give.
		void RemoveObstacleReq(ISFSObject request, ISFSObject reply)
		{
			RemoveBuilding(request, reply);
			reply.PutInt("gems", 0);
		}

		// userName, password, objectId (+ leftResourceCount on a collection): the collector starts filling again
		// now. What it kept back is the client's to show until the next load.
		void CollectionResourceReq(ISFSObject request, ISFSObject reply)
		{
			BuildingChange(request, reply, delegate(BuildingState building)
			{
				building.collectTime = Now();
			});
		}

		// userName, password, gold: what a gold mine's collection brought (an elixir collector's comes with addElixirReq,
		// the army's command).
		void AddGoldReq(ISFSObject request, ISFSObject reply)
		{
			UserChange(request, reply, delegate(UserState user)
			{
				user.gold += request.GetInt("gold");
			});
		}

		delegate void UserEdit(UserState user);
		delegate void BuildingEdit(BuildingState building);

		// Changes the requesting user and saves; result 1, or -1 when there is no such user.
		void UserChange(ISFSObject request, ISFSObject reply, UserEdit edit)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			edit(user);
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// Changes the user's building with the request's objectId; -1 when there is no such building.
		void BuildingChange(ISFSObject request, ISFSObject reply, BuildingEdit edit)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			BuildingState building = user != null ? FindBuilding(user, request.GetUtfString("objectId")) : null;
			if (building == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			edit(building);
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// The building's data as the client sends it now, and what else the command changes.
		void BuildingSave(ISFSObject request, ISFSObject reply, BuildingEdit edit)
		{
			BuildingChange(request, reply, delegate(BuildingState building)
			{
				building.data = request.GetUtfString("data");
				if (edit != null)
				{
					edit(building);
				}
			});
		}

		void RemoveBuilding(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			BuildingState building = user != null ? FindBuilding(user, request.GetUtfString("objectId")) : null;
			if (building == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.buildings.Remove(building);
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		static BuildingState FindBuilding(UserState user, string objectId)
		{
			for (int i = 0; i < user.buildings.Count; i++)
			{
				if (user.buildings[i].objectId == objectId)
				{
					return user.buildings[i];
				}
			}
			return null;
		}
	}
}
