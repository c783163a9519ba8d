/*
 * Rotating defence that fires area shells. Its Shoot restarts the cooldown and calls Defense
 * before firing. It launches a Shells_04 only if Defense left the same living target in place.
 */
using UnityEngine;
using System.Collections;

public class Defense_04 : Rotate_DefenseBuilding {

	private GameObject tempShells_04 ;
	
	private ArmyMan tempPreTarget;
	
	protected override IEnumerator Shoot (){
		
		yield return new WaitForSeconds (shootWaitTime);
		
		// Captured before Defense, which may clear or replace target; a changed or dead target
		// skips this shot.
		tempPreTarget = target;
		
		isWait = true;
		
		curTime_Wait = 0f;
		
		Defense ();
		
		if (target != null && tempPreTarget == target && !target.IsDead) {
				
				if (MusicManagers.self != null) {
					
					MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
					
				}

				mAnimation.Play(clipName);
				
				if(Map.HideObjPools.TryGetValue("Shells_04", out tempList) && tempList.Count > 0)
				{
					
					tempShells_04 = tempList[0];
					
					tempList.RemoveAt(0);
					
					tempShells_04.SetActiveRecursively(true);
					
				}else{
					
					tempShells_04 = ObjectPools.self.GetNeedObject("Shells_04");
					
				}
				
				tempShells_04.transform.position = tempFrom;
				
				Shells_04 shells_04 = tempShells_04.GetComponent <Shells_04>();
				
				shells_04.From = tempFrom;
				
				shells_04.ToTarget = target.transform;
				
				// Aimed 0.3 units above the target. Init also receives the target's cell and
				// M_DamageRange, which set the damage area.
				shells_04.To = new Vector3 (target.transform.position.x, target.transform.position.y + 0.3f, target.transform.position.z);
				
				shells_04.Init(Damage, AttackSpeed,target.Raw,target.Column,M_DamageRange,M_TargetType.ToString());
				
				shells_04.IsFly = true;
				
		}
		
	}
}
