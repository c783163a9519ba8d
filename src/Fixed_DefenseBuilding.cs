/*
 * Per-frame attack cycle for defence buildings that do not turn. Update runs three timers: a
 * search timer that calls Defense every duration_search seconds while isSearchEnemy is set, an
 * attack timer that sets IsFire at AttackSpeed - shootWaitTime, and a cooldown timer. IsFire
 * starts Shoot by name, so subclass overrides run. Shoot ends by resetting the cooldown and
 * calling Defense, which keeps or replaces the target and rearms either search or attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fixed_DefenseBuilding : DefenseBuilding {
	
	/// <summary>
	/// 目标
	/// </summary>
	protected ArmyMan target;
	protected ArmyMan preTarget;
	/// <summary>
	/// 搜索敌人计时
	/// </summary>
	protected float curTime_enemy;
	
	/// <summary>
	/// 与敌人的距离
	/// </summary>
	protected float enemyDis;
	
	/// <summary>
	/// 是否攻击中
	/// </summary>
	protected bool isAttack;
	protected float curTime_Attack;
	
	/// <summary>
	/// 动画名称
	/// </summary>
	protected string clipName = string.Empty;
	
	/// <summary>
	/// 是否搜索敌人
	/// </summary>
	protected bool isSearchEnemy = true;
	
	/// <summary>
	/// 射击等待时间
	/// </summary>
	protected float shootWaitTime = 0.05f;
	
	protected bool isIdle = true;
	
	private void Awake ()
	{
		mTransform = transform;
		
		IsExist = true;
		
		keyList = new List<string>();
		
		dataList = new List<string>();
		
		typeList = new List<SubmitDataType>();
	}
	
	private void Update ()
	{
		if(!IsConstructionFinish){
			
			return;
			
		}
		
		if (IsDefense) {
			
			//隔period秒进行搜索
			if(isSearchEnemy){
				
				curTime_enemy += Time.deltaTime;
				
				if(curTime_enemy >= duration_search){
				
					isSearchEnemy = false;
					
					// Subtracting instead of zeroing keeps the leftover time, so searches stay on
					// a steady period.
					curTime_enemy -= duration_search;
					
					Defense();
					
				}
				
			}
			
			
			//等待攻击时间
			if(isAttack){
				
				curTime_Attack += Time.deltaTime;
				
				//如果正攻击的目标死亡
				if(target != null && target.IsDead){
					
					isAttack = false;
					
					curTime_Attack = 0;
					
					Defense();
					
				}
				
				
				// Firing is triggered shootWaitTime early because Shoot waits that long. With
				// AttackSpeed 1 and shootWaitTime 0.05, IsFire is set at 0.95 s and the shot lands
				// at 1.0 s.
				if( curTime_Attack >= AttackSpeed - shootWaitTime){
					
					isAttack = false;
					
					IsFire = true;
					
				}
				
			}
			
			
			//等待攻击间隔时间
			if(isWait){
				
				curTime_Wait += Time.deltaTime;
				
				if(curTime_Wait >= AttackSpeed){
					
					isWait = false;
					
				}
				
			}
			
			//播放攻击动画
			if(IsFire){
				
				IsFire = false;
				
				StartCoroutine("Shoot");

			}
					
		}else if(isIdle){
			
			isIdle = false;
			
			// isIdle is never set back to true in this class, so Idle runs only once.
			Idle();
			
		}
		
	}
	
	/// <summary>
	/// 坐着闲置
	/// </summary>
	protected virtual void Idle(){
		
	}
	
	/// <summary>
	/// 搜索敌人或者检验目标是否在攻击范围内(需要单位目标类型是否为空)
	/// </summary>
	protected void Defense(){
		
		//搜索敌人
		if(target == null){
			
			if(!FindEnemy()){
				
				isSearchEnemy = true;
				
				return;
				
			}
			
		}
		//如果目标不为空，则判断目标是否死亡，死亡则下次寻找
		else{
			
			// A dead target is dropped without a search. An out-of-range target is swapped for
			// another in-range enemy when CheckoutTargetIsOutRange finds one.
			if(target.IsDead || !CheckoutTargetIsOutRange()){
				
				target = null;
				
				isSearchEnemy = true;
				
				return;
				
			}
			
		}
		//攻击目标
		isAttack = true;
		
		// A new target inherits the cooldown elapsed since the last shot. Example: with
		// AttackSpeed 1 and the last shot 2 s ago, curTime_Wait stopped near 1.0, so the new
		// target is fired at next frame; the same target restarts from 0.
		curTime_Attack = preTarget != target?curTime_Wait:0;
		
		preTarget = target;
		
	}
	
	/// <summary>
	/// 搜索敌人
	/// </summary>
	protected bool FindEnemy(){
		
		for(int i = 0 ; i != Map.AllEnemyArmyMan.Count; i++){
			
			if(Map.AllEnemyArmyMan[i] == null || Map.AllEnemyArmyMan[i].IsDead){
				
				continue;
				
			}
			
			// Types are matched by enum name, so ArmyType and TargetType names must agree;
			// TargetType.All accepts every unit.
			if(M_TargetType != TargetType.All && Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != M_TargetType.ToString()){
				
				continue;
				
			}

			// Distance is taken between cell positions and squared, then compared inclusively with
			// lowWarningAreSqt and highWarningAreaSqt. The first match in list order wins, not the
			// nearest.
			enemyDis = (Map.MapsInfos[
				WJ_Math.CalculateIndex(Map.AllEnemyArmyMan[i].Raw, Map.AllEnemyArmyMan[i].Column, Map.Columns)].LocalPosition
				 - Map.MapsInfos[
				WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition
				).sqrMagnitude;
			
			if(enemyDis >= lowWarningAreSqt && enemyDis <= highWarningAreaSqt){
				
				target = Map.AllEnemyArmyMan[i];
				
				return true;
				
			}
			
		}
		
		return false;
		
	}
	
	/// <summary>
	/// 检查目标和建筑是否在攻击范围之外
	/// </summary>
	/// <returns><c>true</c> if the target is in range or another target was found; otherwise, <c>false</c>.</returns>
	protected bool CheckoutTargetIsOutRange(){
		
		enemyDis = (Map.MapsInfos[
			WJ_Math.CalculateIndex(target.Raw, target.Column, Map.Columns)].LocalPosition
			 - Map.MapsInfos[
			WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition
			).sqrMagnitude;
		
		if(enemyDis < lowWarningAreSqt || enemyDis > highWarningAreaSqt){
			
			target = null;
			
			return FindEnemy();
			
		}
		
		return true;
		
	}
	
	/// <summary>
	/// 发射器发射攻击目标
	/// </summary>
	protected virtual IEnumerator Shoot () {
		
		//攻击音效
		if(MusicManagers.self != null){
				
			// In this base version the sound plays at once, before the hit delay.
			MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
				
		}
		
		//等待一段时间，动画起始帧有打击过程
		yield return new WaitForSeconds(shootWaitTime);
		
		isWait = true;
		
		curTime_Wait = 0f;
		
		Defense();
		
	}
		
	/// <summary>
	/// 目标死亡通知
	/// </summary>
	public void OnTargetDead(){

		target = null;

	}

   
	
	/// <summary>
	/// 目标是否死亡
	/// </summary>
	/// <returns><c>true</c> if this instance is target dead; otherwise, <c>false</c>.</returns>
	public bool TargetIsDead(){
		
		if(target == null)
		{
		   // No target counts as dead, so callers need no separate null check.
		   return true;
		}
		return target.IsDead;

	}
	
}
