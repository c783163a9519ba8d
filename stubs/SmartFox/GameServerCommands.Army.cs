// Part of the game server stand-in (see GameServer.cs): the army's commands, one method each, named after the
// request and listed in AddArmyCommands: the soldiers in the camps, each barracks' training queue, the elixir and
// gems that training takes and gives back, and soldier research.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		void AddArmyCommands()
		{
			commands.Add("addSoldierReq", AddSoldierReq);
			commands.Add("addBatchSoldierReq", AddBatchSoldierReq);
			commands.Add("addTrainQueuesReq", AddTrainQueuesReq);
			commands.Add("changeTotalTrainTimeReq", ChangeTotalTrainTimeReq);
			commands.Add("updateRecordTimeReq", UpdateRecordTimeReq);
			commands.Add("endPauseTrainQueueReq", EndPauseTrainQueueReq);
			commands.Add("trainFinishReq", TrainFinishReq);
			commands.Add("startPauseTrainQueueReq", StartPauseTrainQueueReq);
			commands.Add("removeElixirReq", RemoveElixirReq);
			commands.Add("addElixirReq", AddElixirReq);
			commands.Add("removeGemsReq", RemoveGemsReq);
			commands.Add("updateSoldierResearchStateReq", UpdateSoldierResearchStateReq);
			// The client's handler has the answer under this spelling (Connection.Extension_Response).
			replyNames.Add("updateSoldierResearchStateReq", "updateSoldierRsearchStateResp");
		}

		#region Soldiers
		// userName, password, enumId (AllSoldierNames), armyObjectId (the camp), flag: one trained soldier moved
		// into a camp.
		void AddSoldierReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			AddSoldiers(user, request.GetUtfString("armyObjectId"), request.GetInt("enumId"), 1);
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, updateSoldierObjects ("armyObjectId:enumId:count," each), gems (paid for them),
		// operator (1 trained now, 0 housed at load from a queue that finished while away).
		void AddBatchSoldierReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			string objects = request.GetUtfString("updateSoldierObjects");
			string[] entries = objects != null ? objects.Split(',') : new string[0];
			for (int i = 0; i < entries.Length; i++)
			{
				string[] fields = entries[i].Split(':');
				int enumId;
				int count;
				if (fields.Length < 3 || !int.TryParse(fields[1], out enumId) || !int.TryParse(fields[2], out count))
				{
					continue;
				}
				AddSoldiers(user, fields[0], enumId, count);
			}
			user.gems -= request.GetInt("gems");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		static void AddSoldiers(UserState user, string armyObjectId, int enumId, int count)
		{
			for (int i = 0; i < user.soldiers.Count; i++)
			{
				if (user.soldiers[i].armyObjectId == armyObjectId && user.soldiers[i].enumId == enumId)
				{
					user.soldiers[i].amount += count;
					return;
				}
			}
			SoldierState soldiers = new SoldierState();
			soldiers.armyObjectId = armyObjectId;
			soldiers.enumId = enumId;
			soldiers.amount = count;
			user.soldiers.Add(soldiers);
		}
		#endregion

		#region Train queues
		// Every train-queue command carries userName, password, flag (the barracks' objectId), operator ("Y" while
		// soldiers train), data (their kinds and counts), operator2 ("Y" while trained soldiers wait for room),
		// finishData and totalTrainTime; the queue keeps what it was last sent. The clock that getTrainQueuesReq
		// reads runs from the record time while the queue is not paused.

		// A barracks' queue is opened (the train panel's first opening): nothing trains yet.
		void AddTrainQueuesReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, delegate(TrainQueueState queue)
			{
				queue.pausedSeconds = 0;
				queue.recordTime = Now();
				queue.paused = true;
			});
		}

		// Soldiers were added to or taken from the queue; its clock goes on.
		void ChangeTotalTrainTimeReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, null);
		}

		// The first soldier of an empty queue starts: its clock starts from nothing.
		void UpdateRecordTimeReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, delegate(TrainQueueState queue)
			{
				queue.pausedSeconds = 0;
				queue.recordTime = Now();
			});
		}

		// Training goes on (again) from now.
		void EndPauseTrainQueueReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, delegate(TrainQueueState queue)
			{
				if (queue.paused)
				{
					queue.recordTime = Now();
				}
				queue.paused = false;
			});
		}

		// A soldier is done (or the queue was read back at load): the next one starts from now.
		void TrainFinishReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, delegate(TrainQueueState queue)
			{
				queue.pausedSeconds = 0;
				queue.recordTime = Now();
			});
		}

		// The queue has nothing left to train: its clock stops where it is.
		void StartPauseTrainQueueReq(ISFSObject request, ISFSObject reply)
		{
			SaveTrainQueue(request, reply, delegate(TrainQueueState queue)
			{
				if (!queue.paused)
				{
					queue.pausedSeconds += SecondsSince(queue.recordTime);
				}
				queue.paused = true;
			});
		}

		void SaveTrainQueue(ISFSObject request, ISFSObject reply, Action<TrainQueueState> clock)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			string flag = request.GetUtfString("flag");
			if (user == null || flag == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			TrainQueueState queue = null;
			for (int i = 0; i < user.trainQueues.Count; i++)
			{
				if (user.trainQueues[i].flag == flag)
				{
					queue = user.trainQueues[i];
					break;
				}
			}
			if (queue == null)
			{
				queue = new TrainQueueState();
				queue.flag = flag;
				queue.recordTime = Now();
				queue.paused = true;
				user.trainQueues.Add(queue);
			}
			queue.queueOperator = request.GetUtfString("operator");
			queue.data = request.GetUtfString("data");
			queue.finishOperator = request.GetUtfString("operator2");
			queue.finishData = request.GetUtfString("finishData");
			if (clock != null)
			{
				clock(queue);
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}
		#endregion

		#region Elixir and gems
		// userName, password, elixir: paid for soldiers put in a queue.
		void RemoveElixirReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.elixir -= request.GetInt("elixir");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, elixir: given back for soldiers taken out of a queue.
		void AddElixirReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.elixir += request.GetInt("elixir");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}

		// userName, password, gems: paid to finish a train queue now.
		void RemoveGemsReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			if (user == null)
			{
				reply.PutInt("result", ERROR);
				return;
			}
			user.gems -= request.GetInt("gems");
			SaveUser(user);
			reply.PutInt("result", DONE);
		}
		#endregion

		#region Research
		// userName, subMsg, soldierID: 1 a research starts, 2 its time is up, 3 it was finished with gems. Its
		// duration and cost are the client's table's, which the stand-in does not keep: it keeps which soldier is
		// researched and, once that is done, the soldier's new level. A research still under way at the next load
		// is reported with no time left (researchEndTime stays 0), and the client finishes it then.
		void UpdateSoldierResearchStateReq(ISFSObject request, ISFSObject reply)
		{
			UserState user = LoadUser(request.GetUtfString("userName"));
			string soldierID = request.GetUtfString("soldierID");
			if (user == null || string.IsNullOrEmpty(soldierID))
			{
				reply.PutInt("result", ERROR);
				return;
			}
			if (request.GetInt("subMsg") == 1)
			{
				user.researchId = soldierID;
			}
			else if (user.researchId == soldierID)
			{
				int level;
				user.soldierLevels.TryGetValue(soldierID, out level);
				user.soldierLevels[soldierID] = Math.Max(level, 1) + 1;
				user.researchId = "None";
			}
			SaveUser(user);
			reply.PutInt("result", DONE);
		}
		#endregion
	}
}
