/*
 * Pitfall that plays an end animation when triggered and then removes itself. AttackTarget shows
 * the pooled or newly fetched MType_EndAnim object at endAnimPos under this building and hides the
 * trap sprite. HideUpdateOperator waits duration_Attack seconds, deactivates the pitfall and puts
 * the animation back into Map.HideObjPools.
 */
using UnityEngine;

public class Defense_06 : Pitfall_DefenseBuilding {
	
	public Vector3 endAnimPos;
	
	/// <summary>
	/// 临时的气浪。
	/// </summary>
	private GameObject tempEndAnim;
	
	/// <summary>
	/// 是否隐藏气浪。
	/// </summary>
	private bool isHide = false;
	
	/// <summary>
	/// 隐藏气浪计时。
	/// </summary>
	private float curTime_Hide = 0f;
	
	/// <summary>
	/// 爆炸时间点
	/// </summary>
	public float duration_Attack = 0.3f;
	
	protected override void AttackTarget ()
	{
		base.AttackTarget ();
		
		if (MusicManagers.self != null) {
						
			MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
						
		}
		
		if(Map.HideObjPools.TryGetValue(MType.ToString() + "_EndAnim", out tempList) && tempList.Count > 0)
		{
			
			tempEndAnim = tempList[0];
			
			tempList.RemoveAt(0);
			
			tempEndAnim.active = true;
			
			tempEndAnim.transform.parent = mTransform;
			
			tempEndAnim.transform.localPosition = endAnimPos;
			
			// Only a reused animation gets an explicit Play call.
			tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
						
		}else{
			
			tempEndAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_EndAnim");
			
			tempEndAnim.transform.parent = mTransform;
			
			tempEndAnim.transform.localPosition = endAnimPos;
			
		}
		
		isHide = true;
		
		mBuildingImageSprite.gameObject.SetActiveRecursively (false);
		
	}
	
	protected override void HideUpdateOperator ()
	{
		if (isHide) {
		
			curTime_Hide += Time.deltaTime;
			
			// With the default of 0.3, the trap is deactivated about 0.3 seconds after it fires.
			if (curTime_Hide >= duration_Attack) {
				
				isHide = false;
				
				//原pitfall进入对象池
				gameObject.SetActiveRecursively(false);
							
				// The pool list for this key is created on the first return, so later AttackTarget
				// calls can find it.
				if(Map.HideObjPools.TryGetValue(MType.ToString() + "_EndAnim", out tempList)){
								
					tempList.Add(tempEndAnim);
								
				}else{
								
					tempList = new System.Collections.Generic.List<GameObject>();
								
					tempList.Add(tempEndAnim);
								
					Map.HideObjPools.Add(MType.ToString() + "_EndAnim",tempList);
								
				}
				
				if(tempEndAnim != null){
					
					tempEndAnim.active = false;
					
				}

			}
			
		}
		
	}

}
