/*
 * Flies a projectile from a start point toward a target transform, damages the target's army man
 * on arrival, then plays an impact effect and returns itself and both effect objects to the shared
 * Map.HideObjPools lists. Setting IsFly to true computes the speed from the distance and places a
 * launch effect, reused from the pool when one is there. Update advances an interpolation factor
 * each frame and, once it is far enough, stops the flight, applies damage and starts
 * PlayEndAnimation. From and ToTarget must be set before IsFly is set to true, because the setter
 * reads both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cannonball : MonoBehaviour {
	#region attributes
	public GameObject startAnim;
	public GameObject endAnim;
	public GameObject background;
	public float endAnimDuration = 0.3f;
	public float cellDuration = 0.05f;
	private Transform mTransform;
	private GameObject tempStartAnim;
	private GameObject tempEndAnim;
	private List<GameObject> tempList;
	private float factor;
	private float speed;
	#endregion
	#region get set
	public Vector3 From{ get; set; }
	public Transform ToTarget{ get; set; }
	public ArmyMan TargetArmyMan{ get; set; }
	public Vector3 TempPos{ get; set; }
	public float Speed {
		get {
			return speed;
		}
	}
	private bool isFly;
	public bool IsFly{
		get {
			return isFly;
		}
		set {
			isFly=value;
			if(isFly){
				// Speed is the inverse of the flight time, distance × cellDuration seconds: a
				// distance of 4 with cellDuration 0.05 gives 0.2 s, so speed is 5 per second.
				speed=1 / (cellDuration * Vector2.Distance (new Vector2 (ToTarget.position.x, ToTarget.position.y), new Vector2 (From.x, From.y)));

				if(Map.HideObjPools.TryGetValue(startAnim.name,out tempList) && tempList.Count>0){
					tempStartAnim=tempList[0];
					tempList.RemoveAt(0);
					tempStartAnim.active=true;
					
					tempStartAnim.transform.position=From;
					tempStartAnim.GetComponent <tk2dAnimatedSprite> ().Play ();
				}else{
					tempStartAnim=Instantiate(startAnim) as GameObject;
					tempStartAnim.transform.position=From;
				}
			}
		}
	}
	public Rotate_DefenseBuilding M_Building { get; set; }
	#endregion
	void Start () {
		mTransform = transform;
	}

	void Update () {
		if (IsFly) {
			factor += speed * Time.deltaTime;
			// Keeps the last known position if the target is destroyed mid-flight.
			TempPos = ToTarget == null ? TempPos : new Vector3 (ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
			
			mTransform.position = (1 - factor) * From + factor * TempPos;
			
			// Flight ends at 90% of the path, not on the target itself.
			if (factor >= 0.9f) {
				IsFly = false;
				factor=0;
				// Damage is Damage × AttackSpeed truncated to int, so 12 × 1.5 deals 18.
				if (TargetArmyMan!=null && TargetArmyMan.ByEnemyAttack ((int)(M_Building.Damage*M_Building.AttackSpeed) )) {
					M_Building.OnTargetDead();
				}
				background.active=false;
				StartCoroutine("PlayEndAnimation");
			}
		}
	}
	
	private IEnumerator PlayEndAnimation(){
		TempPos = ToTarget==null?TempPos:ToTarget.position;
		if(Map.HideObjPools.TryGetValue(endAnim.name,out tempList) && tempList.Count>0){
			tempEndAnim=tempList[0];
			tempList.RemoveAt(0);
			tempEndAnim.active=true;
			
			tempEndAnim.transform.position=new Vector3 (TempPos.x, TempPos.y + 0.3f, TempPos.z-0.1f);
			
			tempEndAnim.GetComponent <tk2dAnimatedSprite> ().Play ();
		}else{
			tempEndAnim=Instantiate(endAnim) as GameObject;
			tempEndAnim.transform.position=new Vector3 (TempPos.x, TempPos.y + 0.3f, TempPos.z-0.1f);
		}
		
		yield return new WaitForSeconds(endAnimDuration);
		
		// The cannonball is pooled under its type name.
		if(Map.HideObjPools.TryGetValue(GetType().ToString(),out tempList)){
			tempList.Add(gameObject);
		}else{
			tempList=new List<GameObject>();
			tempList.Add(gameObject);
			Map.HideObjPools.Add(GetType().ToString(),tempList);
		}
		
		gameObject.SetActiveRecursively (false);
		
		// Both effects are pooled under their prefab names, the same keys used when taking them
		// out.
		if(Map.HideObjPools.TryGetValue(startAnim.name,out tempList)){
			tempList.Add(tempStartAnim);
		}else{
			tempList=new List<GameObject>();
			tempList.Add(tempStartAnim);
			Map.HideObjPools.Add(startAnim.name,tempList);
		}
		
		if(tempStartAnim!=null)
			tempStartAnim.active = false;
		
		if(Map.HideObjPools.TryGetValue(endAnim.name,out tempList)){
			tempList.Add(tempEndAnim);
		}else{
			tempList=new List<GameObject>();
			tempList.Add(tempEndAnim);
			Map.HideObjPools.Add(endAnim.name,tempList);
		}
		
		if(tempEndAnim!=null)
			tempEndAnim.active = false;
	}
}
