/*
 * Flies a projectile from From toward a target along a sine-shaped arc while turning it, applies
 * damage once most of the flight is done, then plays an end animation and parks both objects in
 * Map.HideObjPools for reuse. Callers set From and either ToTarget or TempPos, call Init to derive
 * the launch angle, speed and arc height, and then set IsFly. Update moves the arrow only while
 * that flag is true. On arrival it clears the flag and starts PlayEndAnimation, which reuses or
 * creates the end effect and then deactivates the arrow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicArrow : MonoBehaviour 
{	
	public GameObject startAnim;
	public GameObject endAnim;
	public UnityEngine.Vector3 From{ get; set; }
	public UnityEngine.Vector3 To{ get; set; }
	public bool EnemyIsHuman {get;set;}
	public ArmyMan TargetArmyMan {get;set;}
	public Building TargetBuilding {get;set;}
	public bool SelfIsHuman {get;set;}
	public ArmyMan Self_ArmyMan {get;set;}
	public Building Self_Building {get;set;}
	public bool IsWall {get;set;}
		
	private const float FIEDEGREE = 75f;//平射时需求旋转达到的角度
	
	private Transform mTransform;
	private List<GameObject> tempList;
	private GameObject tempStartAnim;
	private GameObject tempEndAnim;
	
	//飞行时间
	public float endAnimDuration = 0.3f;
	/// <summary>
	/// Seconds of flight per world unit of distance; Init overwrites it.
	/// </summary>
	public float cellDuration = 0.05f;
	private float flyTime;
	private float speed;
	private float factor;
	private float tempFactor;
	private float tempY;
	private float tempRotateZ;
	private float originRotateZ;
	private float fixDegree = FIEDEGREE;
	private float degree = 30f;
	private float maxY = 1f;
	private float offsetFactor;
	private float posFactor;
	private float disToTarget;
	private UnityEngine.Vector2 offset;
	private float angle;

	
	public float Speed{get{return speed;}}
	public float FlyTime {get{return flyTime;}}
	/// <summary>
	/// Aim point 0.3 above the target's position. It is left unchanged whenever ToTarget is null,
	/// so the arrow lands at the last known spot.
	/// </summary>
	public UnityEngine.Vector3 TempPos {get;set;}

	private bool isFly;
	public bool IsFly 
	{ 
		get{ return isFly;} 
		set{ isFly = value; }
	}
	
	public Transform ToTarget {get;set;}
	
	public float AttackSpeed {get;set;}
	public short Damage{get;set;}
	
	void Awake()
	{
		mTransform = transform;
	}
	// Update is called once per frame
	void Update () 
	{
		if(isFly)
		{
			// Init sets speed so that factor reaches 1 after flyTime seconds.
			factor += speed * Time.deltaTime;
			factor = Mathf.Clamp01(factor);
			tempFactor = factor;
			
			//处理Sin圆弧弯曲
			tempFactor = Mathf.Sin(tempFactor * Mathf.PI);
			
			// The arc height is zero at both ends and peaks at maxY when factor is 0.5.
			tempY = 0f * (1 - tempFactor) + maxY * tempFactor;
			tempRotateZ = 0 * (1 - factor) + degree * factor;
			
			// Re-reading the target every frame lets the arrow follow a moving target.
			TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x,ToTarget.position.y + 0.3f,ToTarget.position.z);
			
			mTransform.position = new Vector3(From.x * (1 - factor) + TempPos.x * factor,From.y * (1 - factor) + TempPos.y * factor + tempY, From.z * (1 - factor) + TempPos.z * factor);
			mTransform.rotation = Quaternion.Euler(0f,0f,originRotateZ + tempRotateZ);
			
			// Impact is taken at 90% of the flight, so with a 0.5 s flyTime the hit lands after
			// about 0.45 s.
			if(factor >= 0.9f)
			{
				isFly = false;
				
				if(SelfIsHuman)
				{
					if(EnemyIsHuman)
					{
						if(TargetArmyMan != null)
						{
							// Damage is scaled by AttackSpeed and truncated: 10 at 1.5 gives 15.
							// When the call returns true, a living shooter is told through
							// TargetDead.
							if(TargetArmyMan.ByEnemyAttack((int)(Damage * AttackSpeed),Self_ArmyMan))
							{
								if(!Self_ArmyMan.IsDead)
								{
									Self_ArmyMan.TargetDead();
								}
							}
						}
					}
					else
					{
						if(TargetBuilding != null)
						{
							if(TargetBuilding.EnemyAttacks((int)(Damage * AttackSpeed)))
							{
								if(!Self_ArmyMan.IsDead)
								{
									// A wall target reports back through TargetWallDead instead.
									if(IsWall)
									{
										Self_ArmyMan.TargetWallDead();
									}
									else
									{
										Self_ArmyMan.TargetDead();
									}
								}
							}
						}
					}
				}
				else
				{
					// A non-human shooter only deals the damage and gets no report back.
					if(EnemyIsHuman)
					{
						if(TargetArmyMan != null)
						{
							TargetArmyMan.ByEnemyAttack((int)(Damage * AttackSpeed));
						}
					}
					else
					{
						if(TargetBuilding != null)
						{
							TargetBuilding.EnemyAttacks((int)(Damage * AttackSpeed));
						}
					}
				}
				
				background.active = false;
				
				StartCoroutine("PlayEndAnimation");
			}
		}
		
	}
	/// <summary>
	/// Must run before IsFly is set, because Update relies on the speed, arc height and rotation
	/// computed here.
	/// </summary>
	public void Init(float cellDuration)
	{
		factor = 0f;
		this.cellDuration = cellDuration;
        TempPos = ToTarget == null ? TempPos : new UnityEngine.Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
		
		offset = new UnityEngine.Vector2(TempPos.x - From.x,TempPos.y - From.y);
		angle = UnityEngine.Vector2.Angle(offset,UnityEngine.Vector2.right);
		// Folds the angle into 0 to 90 degrees so that only its steepness counts; posFactor and
		// offsetFactor supply the direction.
		angle = angle > 90f? 180f - angle : angle;
		
		offsetFactor = From.y > TempPos.y ? 1 : -1;
		posFactor = From.x >= TempPos.x ? 1 : -1; 
		
		fixDegree = FIEDEGREE;
		// A shot steeper than 75 degrees raises fixDegree and shrinks degree, so a near-vertical
		// shot barely turns.
		fixDegree = fixDegree < angle ? angle : fixDegree;
		// For a level shot to the right, angle is 0, fixDegree is 75 and degree is 30; posFactor
		// is -1, so the arrow starts at -75 and turns to -105 degrees over the flight.
		degree = (90 - fixDegree) * 2f;
		
		degree *= posFactor;
		originRotateZ = posFactor * (fixDegree + angle * offsetFactor);
		
		mTransform.eulerAngles = new UnityEngine.Vector3(0,0,originRotateZ);
		
		disToTarget = Vector2.Distance(new Vector2(TempPos.x,TempPos.y),new Vector2(From.x,From.y));
		// With cellDuration 0.05 and a distance of 10, flyTime is 0.5 s, speed is 2 per second and
		// the arc peaks 1 unit up. A zero distance makes speed infinite, so the first frame clamps
		// factor to 1.
		speed = 1 / (this.cellDuration * disToTarget);
		maxY = disToTarget * 0.1f;
		
		flyTime = this.cellDuration * disToTarget;
	}
	
	private IEnumerator PlayEndAnimation()
	{
        TempPos = ToTarget == null ? TempPos : new UnityEngine.Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
		
		// Reuses the first pooled copy of the end effect when one exists and restarts its tk2d
		// animation; otherwise a new copy is instantiated.
		if(Map.HideObjPools.TryGetValue(endAnim.name,out tempList) && tempList.Count > 0)
		{
			tempEndAnim = tempList[0];
			tempList.RemoveAt(0);
			tempEndAnim.active = true;
			// Placed 0.3 above TempPos, which already sits 0.3 above the target.
			tempEndAnim.transform.position = new Vector3(TempPos.x,TempPos.y + 0.3f,TempPos.z);
			tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
		}
		else
		{
			tempEndAnim = Instantiate(endAnim) as GameObject;
			tempEndAnim.transform.position = new Vector3(TempPos.x,TempPos.y + 0.3f,TempPos.z);
		}
		
		yield return new WaitForSeconds(endAnimDuration);
		
		// The pool key is the runtime type name, so subclasses pool apart from MagicArrow.
		if(Map.HideObjPools.TryGetValue(GetType().ToString(),out tempList))
		{
			tempList.Add(gameObject);
		}
		else
		{
			tempList = new List<GameObject>();
			tempList.Add(gameObject);
			Map.HideObjPools.Add(GetType().ToString(),tempList);
		}
		
		gameObject.SetActiveRecursively(false);
		
		// The end effect goes back to the pool under the prefab's name, the same key used to take
		// it, and is then hidden.
		if(Map.HideObjPools.TryGetValue(endAnim.name,out tempList))
		{
			tempList.Add(tempEndAnim);
		}
		else
		{
			tempList = new List<GameObject>();
			tempList.Add(tempEndAnim);
			Map.HideObjPools.Add(endAnim.name,tempList);
		}
		
		if(tempEndAnim != null)
		{
			tempEndAnim.active = false;
		}
		
	}
	
	/// <summary>
	/// Hidden at impact, before the end animation starts.
	/// </summary>
	public GameObject background;
	
}
