/*
 * Fires a cannonball at the current target for a rotating defence building. Shoot waits
 * shootWaitTime and takes a Cannonball from the "Cannonball" list in Map.HideObjPools, or else
 * from ObjectPools. It aims the cannonball, then restarts the cooldown and calls Defense to keep
 * or pick a target.
 */
using UnityEngine;
using System.Collections;

public class Defense_01 : Rotate_DefenseBuilding {
	
	/// <summary>
	/// 临时的大炮。
	/// </summary>
	private GameObject tempCannonball;
	
	protected override IEnumerator Shoot (){
		
		yield return new WaitForSeconds (shootWaitTime);
		
		if (target != null) {
			
			if (MusicManagers.self != null) {
				
				MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
				
			}
			
			if(Map.HideObjPools.TryGetValue("Cannonball", out tempList) && tempList.Count > 0)
			{
				
				// The first hidden cannonball is reused and removed from the list so no other shot
				// can take it.
				tempCannonball = tempList[0];
				
				tempList.RemoveAt(0);
				
				tempCannonball.SetActiveRecursively(true);
				
			}else{
				
				tempCannonball = ObjectPools.self.GetNeedObject("Cannonball");
				
			}
			
			tempCannonball.transform.position = tempFrom;
			
			
			
			Cannonball cannonball = tempCannonball.GetComponent <Cannonball>();
			
			cannonball.M_Building = this;
			
			cannonball.From = tempFrom;
         
			cannonball.ToTarget = target.transform;
			
			cannonball.TargetArmyMan = target;
			
			// TempPos stores where the target stood at launch, apart from the live ToTarget
			// transform.
			cannonball.TempPos = target.transform.position;
			
			cannonball.IsFly = true;
         
		}
		
		isWait = true;
		
		curTime_Wait = 0f;
		
      
		
		Defense ();
		
	}
}
