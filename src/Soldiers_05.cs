/*
 * Drives a ground unit that picks the nearest building or defender, walks a path cell by cell, and
 * after its first completed strike deals area damage and removes itself. SearchTarget sets
 * targetBuilding or targetEnemy and writes the attack cell. UpdateMovement then consumes
 * mWayFinding.MyPath from a high index down to 0. On arrival, or when close to a defender, it sets
 * IsAttack so UpdateAttackTarget takes over. UpdateAttackTarget times the strike, damages
 * everything within M_AttackRange of the target and starts PlayBombAnim, which shows a pooled
 * effect, marks the unit dead and calls Dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_05")]
public class Soldiers_05 : ArmyMan {
	
	/// <summary>
	/// Seconds the bomb effect stays visible before it goes back to the pool and Dead is called.
	/// </summary>
	public float bombAnimDuration = 0.3f; 
	
	/// <summary>
	/// Half-width, in cells, of the row and column bands SearchTarget prefers; with 1, a building
	/// qualifies when its row or its column is within one of the unit's own.
	/// </summary>
	public int searchSideRange = 1;
	
	/// <summary>
	/// Indices into targetBuildingList of existing buildings inside those bands; cleared and
	/// refilled on each search.
	/// </summary>
	List<int> targetHeap;
	GameObject tempBombAnim;
	
	/// <summary>
	/// Where PlayBombAnim places the effect; it is set just before that coroutine starts.
	/// </summary>
	Transform targetTrans;
	
	/// <summary>
	/// Multiplier for building damage: DamageFactor while walls are the chosen targets, 1 when the
	/// wall search falls back to all buildings. Only the wall branch of SearchTarget assigns it.
	/// </summary>
	float tempDamageFactor;
	/// <summary>
	/// True when no wall target is available, so a strike also damages the target building itself
	/// instead of only the walls around it.
	/// </summary>
	bool isNoWall;
	
	#region 重寫父類
	/// <summary>
	/// originScale is cached so clips can be mirrored by flipping x, and targetHeap must be
	/// allocated before any SearchTarget call clears it.
	/// </summary>
	public override void StartMovement () {
		originScale = mAnimation.scale;
		headName = MType; 
		targetHeap = new List<int>();
		Movement();
	}
	
	/// <summary>
	/// Damage is truncated to int after applying tempDamageFactor and GetAttackFactor; the bool
	/// from EnemyAttacks is passed on, and the caller treats true as the building being destroyed.
	/// </summary>
	protected override bool AttackTargetBuilding (Building building) {
		if(building.EnemyAttacks((int)(Damage*tempDamageFactor*GetAttackFactor()))){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Defenders take Damage times GetAttackFactor only, without tempDamageFactor.
	/// </summary>
	protected override bool AttackTargetEnemy (ArmyMan enemy) {
		if(enemy.ByEnemyAttack((int)(Damage*GetAttackFactor()))){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Picks the target by Manhattan distance, preferring existing buildings in the row or column
	/// band and letting a strictly closer live defender win when allowed. Example with
	/// searchSideRange 1 at (10,10): a building at (11,30) is in the band and beats one at (3,3),
	/// although 21 is farther than 14. Writes the attack cell to tempRaw/tempColumn and returns
	/// false when nothing is left.
	/// </summary>
	protected override bool SearchTarget (ref byte tempRaw ,ref byte tempColumn) {
		
		int tempTargetBuilding = 0;
		int tempTargetDistance = 0;
		int bulidingNumber =0;
		bool isDesignTargetType = true;
		
		TargetIsHuman = false;
		
		// Falls back to Map.BuildingList when the preferred list is empty or SearchBuildingExists
		// reports none of that kind.
		if(targetBuildingType == BuildingType.Resource){
			targetBuildingList = ( Map.ResourceBuildingList.Count > 0 && SearchBuildingExists("Resource")) ? Map.ResourceBuildingList : Map.BuildingList;
		}
		else if(targetBuildingType == BuildingType.Defense){
			targetBuildingList = ( Map.DefenseBuildingList.Count > 0 && SearchBuildingExists("Defense")) ? Map.DefenseBuildingList : Map.BuildingList;
		}
		else if(targetBuildingType == BuildingType.Wall){
			// Choosing walls keeps defenders out of the search (isDesignTargetType false) unless
			// no wall is available, in which case the unit acts as a general attacker with factor
			// 1.
			if(Map.WallsList.Count > 0){ //Map.WallsList 牆壁數為大於0
				isDesignTargetType = false;
				tempDamageFactor = DamageFactor;
				isNoWall = false;
				if(SearchBuildingExists("Wall")){ // 尋找地圖中是否有牆壁存在
					targetBuildingList = Map.WallsList;
				}
				else{
					targetBuildingList = Map.BuildingList;
					tempDamageFactor = 1;
					isNoWall = true;
					isDesignTargetType = true;
				}
			}
			else{
				targetBuildingList = Map.BuildingList;
				tempDamageFactor = 1;
				isNoWall = true;
				isDesignTargetType = true;
			}
		}
		else{
			targetBuildingList = Map.BuildingList;
		}
		
		// With an empty list and defenders allowed, tempTargetDistance stays 0, so no defender can
		// be closer, and the count check below ends the search with -1.
		if(targetBuildingList.Count == 0){
			if(!isDesignTargetType){
				Debug.LogWarning("Line 120 ---< "+gameObject.name+" >--- | Map.targetBuildingList.Count == 0");
				tempTargetBuilding = -1;
				return false;
			}
		}
		else{
			// Seeds the running minimum with the first existing building so the fallback scan has
			// a real distance to beat.
			for (int i = 0; i != targetBuildingList.Count; i++) {
				if(targetBuildingList[i].IsExist){
					tempTargetDistance = Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column - Column);
					tempTargetBuilding = i;
					break;
				}
			}
		}
		
		// Collects existing buildings in the cross-shaped band around the unit: row within
		// searchSideRange OR column within it.
		targetHeap.Clear();
		for (int i = 0; i != targetBuildingList.Count; i++) {
			if(targetBuildingList[i].IsExist == false){
				bulidingNumber++;
				continue;
			}
			else if(targetBuildingList[i].Raw >= Raw-searchSideRange && targetBuildingList[i].Raw <= Raw+searchSideRange 
					|| targetBuildingList[i].Column >= Column-searchSideRange && targetBuildingList[i].Column <= Column+searchSideRange){
				targetHeap.Add(i);
			}
		}
		
		// No building in the band: take the nearest existing building anywhere, restarting the
		// gone-count so buildings are not counted twice.
		if(targetHeap.Count == 0){
			bulidingNumber = 0;
			for (int i = 0; i != targetBuildingList.Count; i++) {
				if(targetBuildingList[i].IsExist == false){
					bulidingNumber++;
					continue;
				}
				else if(tempTargetDistance > Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column-Column)){
					tempTargetDistance = Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column-Column);
					tempTargetBuilding = i;
				}
			}
		}
		else{
			// Otherwise the nearest entry in the band wins, starting from its first index.
			tempTargetDistance = Mathf.Abs(targetBuildingList[targetHeap[0]].Raw - Raw) + Mathf.Abs(targetBuildingList[targetHeap[0]].Column-Column);
			tempTargetBuilding = targetHeap[0];
			
			for(int i = 1; i != targetHeap.Count; i++){
				if(tempTargetDistance > Mathf.Abs(targetBuildingList[targetHeap[i]].Raw - Raw) + Mathf.Abs(targetBuildingList[targetHeap[i]].Column-Column)){
					tempTargetDistance = Mathf.Abs(targetBuildingList[targetHeap[i]].Raw - Raw) + Mathf.Abs(targetBuildingList[targetHeap[i]].Column-Column);
					tempTargetBuilding = targetHeap[i];
				}
			}
		}
		
		
		// A defender replaces the building only when strictly closer; tempTargetBuilding then
		// indexes Map.AllDefenseArmyMan, flagged by TargetIsHuman. The type filter compares enum
		// names as strings.
		if(isDesignTargetType){
			for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++) {
				if(Map.AllDefenseArmyMan[i].IsDead){
					continue;	
				}
				else if(M_TargetType != TargetType.All && M_TargetType.ToString() != Map.AllDefenseArmyMan[i].M_ArmyTpye.ToString()){
					continue;	
				}
				else if(tempTargetDistance > Mathf.Abs(Map.AllDefenseArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllDefenseArmyMan[i].Column-Column)){
					tempTargetDistance = Mathf.Abs(Map.AllDefenseArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllDefenseArmyMan[i].Column-Column);
					tempTargetBuilding = i;
					TargetIsHuman = true;
				}
			}
		}
		
		// bulidingNumber equal to the list size means every building has IsExist false; with no
		// defender chosen there is nothing to attack.
		if(TargetIsHuman == false && bulidingNumber == targetBuildingList.Count){
			tempTargetBuilding = -1;
		}
		
		if(tempTargetBuilding == -1){
			mAnimation.Stop();
			return false;
		}
		
		// Distance tracking is reset so the chase counter in UpdateMovement starts fresh for this
		// defender.
		if(TargetIsHuman){
			targetEnemy = Map.AllDefenseArmyMan[tempTargetBuilding];
			SetSoldierAttackPosByHuman(ref tempRaw, ref tempColumn);
			
			distanceByHuman 	 = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
			preDistanceByHuman = distanceByHuman;
			enemyFarWayTimes   = 0;
		}
		else{
			targetBuilding = targetBuildingList[tempTargetBuilding];
			SetSoldierAttackPos(ref tempRaw, ref tempColumn);
		}
		
		return true;
	}
	
	/// <summary>
	/// Advances one path cell per call while not stopped; the path runs from a high index toward 0,
	/// so moveIndex-1 is the next cell.
	/// </summary>
	protected override void UpdateMovement () {
		if(IsMovement == true && movement.IsStop == false){
			
			// A target that vanished mid-walk stops the walk and hands control to Wait.
			if((targetBuilding != null && targetBuilding.IsExist == false) ||
					(targetEnemy != null && targetEnemy.IsDead == true)				){
				IsMovement = false;
				
				targetBuilding = null;
				targetEnemy = null;
				StartCoroutine(Wait());
				
				return ;
			}
			
			preMoveIndex = (short)(moveIndex-1);
			preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);
			MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw , Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
			
			if(TargetIsHuman == true && targetEnemy != null){
				distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
				
				// Counts steps where the defender moved farther away. After three such steps the route is
				// rebuilt so the unit does not chase a stale path.
				if(preDistanceByHuman < distanceByHuman){
					enemyFarWayTimes ++;
				}
				
				preDistanceByHuman = distanceByHuman;
				
				if(enemyFarWayTimes == 3){
					enemyFarWayTimes = 0;
					IsMovement = false;
					Movement();
					return ;
				}
				
				// Within Manhattan distance 2 of the defender the walk ends; Attack and Defense
				// start striking with the timer preloaded to BeginAttackEnemySpeed, other statuses
				// just stop.
				if(Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column) < 3){
					IsMovement = false;
					
					switch(M_SoldierStatus){
					case SoldierStatus.Attack:
						IsAttack = true;
						isCalculateAttackDirection = true;
						curTime_attack = BeginAttackEnemySpeed;
						break;
					case SoldierStatus.Defense:
						IsAttack = true;
						isCalculateAttackDirection = true;
						curTime_attack = BeginAttackEnemySpeed;
						break;
					}
					
					return ;
				}
			}
			
			// With jump mode on, a wall on the next cell turns this step into a jump aimed at
			// moveIndex-4, and the index then skips four cells.
			if(OpenJumpMode && Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall){
				IsJump = true;
			}
			
			tempPreMoveIndex = IsJump == true ? (short)(preMoveIndex-3) : preMoveIndex;
			tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);
			
			mPlayAnimDir = CalculationAnimPlayDir(Raw, Column, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw, 
															Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);
			// Clips restart only when the direction changes; right-facing directions reuse the
			// left clips with x scale negated.
			if(prePlayAnimDir != mPlayAnimDir){
				switch(mPlayAnimDir){
				case PlayAnimDirection.LeftTop:
					mAnimation.Play(headName+"_1_Run_LeftTop");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Left:
					mAnimation.Play(headName+"_1_Run_Left");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.LeftBottom:
					mAnimation.Play(headName+"_1_Run_LeftBottom");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Top:
					mAnimation.Play(headName+"_1_Run_Top");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Bottom:
					mAnimation.Play(headName+"_1_Run_Bottom");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.RightTop:
					mAnimation.Play(headName+"_1_Run_LeftTop");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Right:
					mAnimation.Play(headName+"_1_Run_Left");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.RightBottom:
					mAnimation.Play(headName+"_1_Run_LeftBottom");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				}
				
				SetHumanImagePos("Run" , mPlayAnimDir);
			}
			
			prePlayAnimDir = mPlayAnimDir;
			
			speed = movementSpeed * GetSpeedFactor();
			
			
			if(IsJump){
				jumpTween.duration = 1/speed;
				Jump();
				movement.IsJump = true;
			}
			
			// Diagonal steps (row and column both change) use speed/0.7, straight steps speed*2,
			// and a jump divides that by 3. With speed 1: diagonal about 1.43, straight 2,
			// straight jump about 0.67.
			tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw
							&& Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column
							? speed/0.7f : (speed * 2);
			
			tempTempSpeed = IsJump ? tempSpeed/3 : tempSpeed;
			
			movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position,Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position, tempTempSpeed);
			
			if(IsJump){ // 跳過中的格子	
				IsJump = false;
				moveIndex-=4;
			}
			else{
				moveIndex--;
			}
			
			lifeObj.transform.position = new Vector3(lifeObj.transform.position.x,
													lifeObj.transform.position.y,
													-500f);
			
			buffParent.transform.position = new Vector3(buffParent.transform.position.x,
														buffParent.transform.position.y,
														-500f);
			
			movement.IsMovement = true;
			
			// Index 0 ends the walk: Idle and GoBack snap to the final cell and start the Idle
			// coroutine, GoBack also becoming Idle; Attack begins striking with the timer at 0.
			if(moveIndex <= 0){
				IsMovement = false;
				
				switch(M_SoldierStatus){
				case SoldierStatus.Idle:
					moveIndex = 0;
					MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[0]].Raw , Map.MapsInfos[mWayFinding.MyPath[0]].Column);
					StartCoroutine("Idle");
					break;
				case SoldierStatus.GoBack:
					moveIndex = 0;
					MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[0]].Raw , Map.MapsInfos[mWayFinding.MyPath[0]].Column);
					StartCoroutine("Idle");
					M_SoldierStatus = SoldierStatus.Idle;
					break;
				case SoldierStatus.Attack:
					IsAttack = true;
					isCalculateAttackDirection = true;
					curTime_attack = 0;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// curTime_attack collects frame time; each time it reaches AttackSpeed one strike is made and
	/// the remainder is kept.
	/// </summary>
	protected override void UpdateAttackTarget () {
		if(IsAttack == true && movement.IsStop == false){
			curTime_attack += Time.deltaTime;
			
			// Facing is worked out once per attack: the building's hit side maps to the opposite
			// facing (hit from Left means facing RightBottom), while a defender target keeps the
			// last movement direction.
			if(isCalculateAttackDirection){
				isCalculateAttackDirection = false;
				switch(mBuildingReceiveAttackDirection){
				case BuildingReceiveAttackDirection.Left:
					attackDirection = PlayAnimDirection.RightBottom;
					break;
				case BuildingReceiveAttackDirection.Right:
					attackDirection = PlayAnimDirection.LeftTop;
					break;
				case BuildingReceiveAttackDirection.Top:
					attackDirection = PlayAnimDirection.LeftBottom;
					break;
				case BuildingReceiveAttackDirection.Bottom:
					attackDirection = PlayAnimDirection.RightTop;
					break;
				}
				
				mAnimation.Stop();

				tempAttackDirection = TargetIsHuman ? mPlayAnimDir : attackDirection;

				PlayStopAnimation( tempAttackDirection );
			}
			
			// If the target disappears, the unit steps back one path index (clamped) and resumes
			// walking through WaitSomeFrame.
			if((targetBuilding != null && targetBuilding.IsExist == false) ||
					(targetEnemy != null && targetEnemy.IsDead == true)		   ){
				IsAttack = false;
				
				targetBuilding = null;
				targetEnemy = null;
				curTime_attack = 0;
				
				moveIndex--;
				moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
				MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw , Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
				StartCoroutine(WaitSomeFrame());
			}
			
			if(CheckoutTargetIsDead() == false && curTime_attack >= AttackSpeed){
				curTime_attack -= AttackSpeed;
				switch(attackDirection){
				case PlayAnimDirection.LeftTop:
					mAnimation.Play(headName+"_1_Attack_LeftTop");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Left:
					mAnimation.Play(headName+"_1_Attack_Left");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.LeftBottom:
					mAnimation.Play(headName+"_1_Attack_LeftBottom");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Top:
					mAnimation.Play(headName+"_1_Attack_Top");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Bottom:
					mAnimation.Play(headName+"_1_Attack_Bottom");
					mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.RightTop:
					mAnimation.Play(headName+"_1_Attack_LeftTop");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.Right:
					mAnimation.Play(headName+"_1_Attack_Left");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				case PlayAnimDirection.RightBottom:
					mAnimation.Play(headName+"_1_Attack_LeftBottom");
					mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z); 
					break;
				}
				
				SetHumanImagePos("Attack" , attackDirection);
				
				// Every defender inside the square of side 2*M_AttackRange+1 centred on the target
				// is hit; range 1 around (5,5) covers rows and columns 4 to 6. The unit then stops
				// attacking and blows itself up.
				if(TargetIsHuman){
					if(targetEnemy != null){
						
						for(int i = 0 ; i != Map.AllDefenseArmyMan.Count ; i++){
							if(Map.AllDefenseArmyMan[i].Raw >= targetEnemy.Raw-M_AttackRange && Map.AllDefenseArmyMan[i].Raw <= targetEnemy.Raw+M_AttackRange
									&& Map.AllDefenseArmyMan[i].Column >= targetEnemy.Column-M_AttackRange && Map.AllDefenseArmyMan[i].Column <= targetEnemy.Column+M_AttackRange){
								AttackTargetEnemy(Map.AllDefenseArmyMan[i]);
							}
						}
						
						targetTrans = targetEnemy.transform;
						IsAttack = false;
						StartCoroutine( PlayBombAnim() );
					}
					else{
						IsAttack = false;
						targetEnemy = null;
						curTime_attack = 0;
						
						moveIndex--;
						moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
						MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw , Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
						StartCoroutine(WaitSomeFrame());
					}
				}
				else if(targetBuilding != null){
					
					// Walls in the same square around the target building are hit and marked gone
					// when AttackTargetBuilding returns true; the building itself is hit only when
					// isNoWall.
					for(int i = 0 ; i != Map.WallsList.Count ; i++){
						if(Map.WallsList[i].Raw >= targetBuilding.Raw-M_AttackRange && Map.WallsList[i].Raw <= targetBuilding.Raw+M_AttackRange
								&& Map.WallsList[i].Column >= targetBuilding.Column-M_AttackRange && Map.WallsList[i].Column <= targetBuilding.Column+M_AttackRange
								&& AttackTargetBuilding(Map.WallsList[i])){
							Map.WallsList[i].IsExist = false;
						}
					}
					
					if(isNoWall && AttackTargetBuilding(targetBuilding)){
						targetBuilding.IsExist = false;
					}
					
					targetTrans = targetBuilding.transform;
					IsAttack = false;
					StartCoroutine( PlayBombAnim() );
				}
				else{
					// No target is left, so the unit steps back one path index and resumes
					// walking, as when a target disappears.
					IsAttack = false;
					targetBuilding = null;
					curTime_attack = 0;
					
					moveIndex--;
					moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
					MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw , Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
					StartCoroutine(WaitSomeFrame());
				}
			}
		}
	}
	
	/// <summary>
	/// Movement runs before attack, so a strike flagged on arrival starts timing in the same call.
	/// </summary>
	protected override void UpdateOperator () {
		UpdateMovement();
		UpdateAttackTarget();
		UpdateWaitSotpMovement();
		UpdateHideLifeBar();
	}
	#endregion
	
	#region  攻擊方式
	
	/// <summary>
	/// Reuses a free BombEffect from Map.HideObjPools, else asks ObjectPools for one, and places it
	/// 0.7 above the target with z lowered by 0.01. The model and life bar are hidden and IsDead is
	/// set at once, so other checks see the unit as dead while the effect plays.
	/// </summary>
	IEnumerator PlayBombAnim () { 
		if(Map.HideObjPools.TryGetValue("BombEffect" ,out tempList) && tempList.Count > 0){
			tempBombAnim = tempList[0];
			tempList.RemoveAt(0);
			tempBombAnim.active = true;
			tempBombAnim.transform.position = new Vector3(targetTrans.position.x,targetTrans.position.y + 0.7f,targetTrans.position.z-0.01f);
			tempBombAnim.GetComponent<tk2dAnimatedSprite>().Play();
		}else{
			tempBombAnim = ObjectPools.self.GetNeedObject("BombEffect");
			
			tempBombAnim.transform.position = new Vector3(targetTrans.position.x,targetTrans.position.y + 0.7f,targetTrans.position.z-0.01f);
		}
		
		humanModel.active = false;
		IsDead = true;
		lifeObj.SetActiveRecursively(false);
		
		yield return new WaitForSeconds(bombAnimDuration);
		
		// After bombAnimDuration the effect returns to the pool, creating the BombEffect list if
		// absent; then the targets are cleared and Dead runs.
		if(Map.HideObjPools.TryGetValue("BombEffect" ,out tempList)){
			tempList.Add(tempBombAnim);
		}
		else{
			tempList = new List<GameObject>();
			tempList.Add(tempBombAnim);
			Map.HideObjPools.Add("BombEffect" ,tempList);
		}
		tempBombAnim.active = false;
		
		targetBuilding = null;
		targetEnemy = null;
		Dead();
	}
	#endregion
}
