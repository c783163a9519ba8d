/*
 * Fixed defence that stays hidden in battle mode after placement and appears at its first shot.
 * Each Shoot fetches a Shells_08 from ObjectPools and aims it from fireTrans at the target, aiming
 * at the model of air units. It passes M_DamageRange as the hit area.
 */
using UnityEngine;
using System.Collections;

public class Defense_05 : Fixed_DefenseBuilding {

	private GameObject tempShells_08 ;
	
	public Transform fireTrans;
	
	private bool isOnce = true;
	
	public override void Init (int raw, int column, bool isBuild)
	{
		base.Init (raw, column, isBuild);
		
		fireTrans.localPosition = mBuildingDataItem.firePointsPos;
	}
	
	protected override IEnumerator Shoot (){
		
		// isOnce limits the reveal to the first Shoot, and it happens before the wait.
		if(isOnce){
			
			isOnce = false;
			
			ShowOrHideBuilding(true);
			
		}
		
		yield return new WaitForSeconds (shootWaitTime);
		
		if (target != null) {
			
			if (MusicManagers.self != null) {
				
				MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
				
			}
			
			tempShells_08 = ObjectPools.self.GetNeedObject("Shells_08");
			
			tempShells_08.transform.position = fireTrans.position;
			
			Shells_08 shells_08 = tempShells_08.GetComponent <Shells_08>();
		
			shells_08.M_Building = this;
			
			shells_08.From = fireTrans.position;
			
			shells_08.ToTarget = target.M_ArmyTpye == ArmyType.Air?target.HumanModelTrans:target.transform;
			
			shells_08.TargetArmyMan = target;
			
			shells_08.TempPos = target.M_ArmyTpye == ArmyType.Air?target.HumanModelTrans.position:target.transform.position;
			
			shells_08.AttackRange = M_DamageRange;
			
			shells_08.EnemyIsHuman = true;
			
			shells_08.IsFly = true;
			
		}
		
		isWait = true;
		
		curTime_Wait = 0f;
		
		Defense ();
		
	}
	
	public override bool Button_OK (bool isSaveData)
	{
		// The parameter is reused to carry the base result back to the caller.
		isSaveData = base.Button_OK (isSaveData);
		
		if(Map.IsBattleMode){
			
			ShowOrHideBuilding(false);
			
		}
		
		return isSaveData;
		
	}
	
	private void ShowOrHideBuilding(bool isShow){
		
		// Shadow, building image and lawn are shown or hidden together.
		shadowImage.gameObject.active = isShow;
		
		buildingImage.SetActiveRecursively(isShow);
		
		lawnImage.SetActiveRecursively(isShow);

	}
}
