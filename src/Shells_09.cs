/*
 * Moves a shell in a straight line from From toward a target that may keep moving and, near
 * arrival, damages either one soldier, soldiers in a square area, or buildings and walls in a
 * square area. Setting IsFly to true fixes the speed from the distance and shows a start effect
 * taken from Map.HideObjPools or instantiated. Update moves the shell each frame and, once the
 * interpolation factor reaches 0.99, applies damage by target kind and starts PlayEndAnimation.
 * After endAnimDuration that coroutine pools both effects and destroys the shell. SelfIsHuman and
 * EnemyIsHuman together choose between direct hits and splash damage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shells_09 : MonoBehaviour
{
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    public float endAnimDuration = 0.3f;//结束动画时间
    public float cellDuration = 0.05f;//单位单格飞行所需时间

    public Vector3 From { get; set; }//要飞行的起点

    public Transform ToTarget { get; set; }//要飞行的终点
    /// <summary>
    /// When both this flag and EnemyIsHuman are set, only TargetArmyMan is hit and no splash is
    /// applied.
    /// </summary>
    public bool SelfIsHuman { get; set; }//自己是否是和平模式下的战士
    public bool EnemyIsHuman { get; set; }//目标是否是和平模式下的战士
    public ArmyMan TargetArmyMan { get; set; }//目标战士
    public Building TargetBuilding { get; set; }//目标建筑
    public float AttackSpeed { get; set; }
    public short Damage { get; set; }
    public byte AttackRange { get; set; }

    /// <summary>
    /// Aim point carried between frames; if ToTarget is gone the shell keeps heading for the last
    /// value.
    /// </summary>
    public Vector3 TempPos { get; set; }

    private Transform mTransform;

    private GameObject tempStartAnim;//当前出现的开始动画
    private GameObject tempEndAnim;//当前出现的结束动画
    /// <summary>
    /// Shared scratch slot for pool lookups, reassigned by each TryGetValue or new list.
    /// </summary>
    private List<GameObject> tempList;

    private float factor;//总插值
    private float offsetFactor;//用作偏移

    private float posFactor;//用作弧度的增益插值  

    private float speed;//速度
    public float Speed
    {
        get { return speed; }
    }

    private bool isFly = false;//是否飞行中
    public bool IsFly
    {
        get { return isFly; }
        set
        {
            isFly = value;
            if (isFly)
            {
                // Inverse of the flight time in seconds. A 2D distance of 10 with cellDuration
                // 0.05 gives 0.5 s, so speed is 2 and factor grows by 2 per second.
                speed = 1.0f /
                    (cellDuration * Vector2.Distance(new Vector2(ToTarget.position.x, ToTarget.position.y), new Vector2(From.x, From.y)));
                // A pooled start effect is reactivated at From and replayed; without one, the
                // prefab is instantiated at From instead.
                if (Map.HideObjPools.TryGetValue(startAnim.name, out tempList) && tempList.Count > 0)
                {
                    tempStartAnim = tempList[0];
                    tempList.RemoveAt(0);
                    tempStartAnim.active = true;
                    tempStartAnim.transform.position = From;
                    tempStartAnim.GetComponent<tk2dAnimatedSprite>().Play();
                }
                else
                {
                    tempStartAnim = (GameObject)GameObject.Instantiate(startAnim);
                    tempStartAnim.transform.position = From;
                }
            }
        }
    }
    public Fixed_DefenseBuilding M_Building { get; set; }//打炮的 造成伤害

    /// <summary> 
    /// 预初始化 
    /// </summary> 
    void Awake()
    {
        mTransform = transform;
    }

    void Update()
    {
        if (IsFly)
        {
            factor += speed * Time.deltaTime;
            // Tracks the live target with a 0.3 upward lift; a null ToTarget leaves TempPos
            // unchanged.
            TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
            // Linear interpolation: factor 0 is From and factor 1 is TempPos.
            mTransform.position = (1 - factor) * From + factor * (TempPos);
            // The flag is turned off first so this arrival block runs only once per flight.
            if (factor >= 0.99f)
            {
                IsFly = false;
                factor = 0;
                if (EnemyIsHuman)
                {
                    if (TargetArmyMan != null)
                    {
                        if (SelfIsHuman)
                        {
                            // A direct hit on the chosen soldier using the shell's own Damage
                            // times AttackSpeed, truncated to int.
                            TargetArmyMan.ByEnemyAttack((int)(Damage * AttackSpeed));
                        }
                        else
                        {
                            for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
                            {
                                // Otherwise, every enemy of the target's M_ArmyTpye whose Raw and
                                // Column are each within AttackRange of the target's is hit. With
                                // AttackRange 0, only soldiers on the target's own cell are hit.
                                if (Map.AllEnemyArmyMan[i].M_ArmyTpye == TargetArmyMan.M_ArmyTpye &&
                                    Map.AllEnemyArmyMan[i].Raw >= TargetArmyMan.Raw - AttackRange &&
                                    Map.AllEnemyArmyMan[i].Raw <= TargetArmyMan.Raw + AttackRange &&
                                    Map.AllEnemyArmyMan[i].Column >= TargetArmyMan.Column - AttackRange &&
                                    Map.AllEnemyArmyMan[i].Column <= TargetArmyMan.Column + AttackRange)
                                {
                                    // The splash on soldiers takes its damage from M_Building, so
                                    // that property must be assigned for this path.
                                    Map.AllEnemyArmyMan[i].ByEnemyAttack((int)(M_Building.Damage * M_Building.AttackSpeed));
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (TargetBuilding != null)
                    {
                        for (int i = 0; i != Map.BuildingList.Count; i++)
                        {
                            // Building splash uses the same square without a type filter, scaled
                            // by this shell's Damage and AttackSpeed.
                            if (Map.BuildingList[i].Raw >= TargetBuilding.Raw - AttackRange &&
                                Map.BuildingList[i].Raw <= TargetBuilding.Raw + AttackRange &&
                                Map.BuildingList[i].Column >= TargetBuilding.Column - AttackRange &&
                                Map.BuildingList[i].Column <= TargetBuilding.Column + AttackRange)
                            {
                                Map.BuildingList[i].EnemyAttacks((int)(Damage * AttackSpeed));
                            }
                        }
                        // Walls are checked after buildings with an identical square and damage.
                        for (int i = 0; i != Map.WallsList.Count; i++)
                        {
                            if (Map.WallsList[i].Raw >= TargetBuilding.Raw - AttackRange &&
                                Map.WallsList[i].Raw <= TargetBuilding.Raw + AttackRange &&
                                Map.WallsList[i].Column >= TargetBuilding.Column - AttackRange &&
                                Map.WallsList[i].Column <= TargetBuilding.Column + AttackRange)
                            {
                                Map.WallsList[i].EnemyAttacks((int)(Damage * AttackSpeed));
                            }
                        }
                    }
                }
                // Runs the impact effect and cleanup after this frame's damage has been applied.
                StartCoroutine("PlayEndAnimation");
            }
        }
    }

    IEnumerator PlayEndAnimation()
    {
        // The target's bare position is used here; the 0.3 offset is added when the effect is
        // placed.
        TempPos = ToTarget == null ? TempPos : ToTarget.position;
        if (Map.HideObjPools.TryGetValue(endAnim.name, out tempList) && tempList.Count > 0)
        {
            tempEndAnim = tempList[0];
            tempList.RemoveAt(0);
            tempEndAnim.active = true;
            tempEndAnim.transform.position = new Vector3(TempPos.x, TempPos.y + 0.3f, TempPos.z);
            tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            tempEndAnim = (GameObject)GameObject.Instantiate(endAnim);
            tempEndAnim.transform.position = new Vector3(TempPos.x, TempPos.y + 0.3f, TempPos.z);
        }
        // The impact effect is shown for endAnimDuration seconds before cleanup.
        yield return new WaitForSeconds(endAnimDuration);

        // Puts the start effect back into its pool keyed by the prefab name, creating the pool
        // list the first time, then hides it.
        if (Map.HideObjPools.TryGetValue(startAnim.name, out tempList))
        {
            tempList.Add(tempStartAnim);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(tempStartAnim);
            Map.HideObjPools.Add(startAnim.name, tempList);
        }
        if (tempStartAnim != null)
        {
            tempStartAnim.active = false;
        }

        // The end effect is pooled and hidden under endAnim's name in the same way.
        if (Map.HideObjPools.TryGetValue(endAnim.name, out tempList))
        {
            tempList.Add(tempEndAnim);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(tempEndAnim);
            Map.HideObjPools.Add(endAnim.name, tempList);
        }
        if (tempEndAnim != null)
        {
            tempEndAnim.active = false;
        }

        // The effects outlive the shell in the pools; the shell itself is destroyed.
        Destroy(this.gameObject);
    }
}
