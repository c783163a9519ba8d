/*
 * Launches a cannonball for a rotating defence building, with no attack sound. After shootWaitTime
 * a Cannonball is reused from Map.HideObjPools or fetched from ObjectPools and pointed at the
 * target. The cooldown is then reset before Defense runs again.
 */
using UnityEngine;
using System.Collections;

public class Defense_01_Old : Rotate_DefenseBuilding {
	
	/// <summary>
	/// 临时的大炮。
	/// </summary>
	private GameObject tempCannonball;
	
	protected override IEnumerator Shoot (){
		
		yield return new WaitForSeconds (shootWaitTime);
		
		// If the target was cleared during the wait, no shot is made, but the cooldown still
		// restarts.
		if (target != null) {
			
			if(Map.HideObjPools.TryGetValue("Cannonball", out tempList) && tempList.Count > 0)
			{
				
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
			
			cannonball.TempPos = target.transform.position;
			
			cannonball.IsFly = true;
			
		}
		
		isWait = true;
		
		curTime_Wait = 0f;
		
		Defense ();
		
	}
}
