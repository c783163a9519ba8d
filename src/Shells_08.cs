/*
 * Moves a splash-damage shell in a straight line from From toward a target that may keep moving,
 * damages everything in a square around the target on arrival, then shows an impact effect and
 * removes itself. Setting IsFly to true starts the flight: it fixes the speed from the distance
 * and shows a start effect, either reused from Map.HideObjPools or newly instantiated. Update
 * advances an interpolation factor each frame. Near the end it applies damage and starts
 * PlayEndAnimation, which returns both effects to the shared pools after endAnimDuration and
 * destroys the shell. From, ToTarget, the target and the damage values must be set before IsFly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shells_08 : MonoBehaviour
{
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    public float endAnimDuration = 0.3f;//结束动画时间
    public float cellDuration = 0.05f;//单位单格飞行所需时间

    public Vector3 From { get; set; }//要飞行的起点

    public Transform ToTarget { get; set; }//要飞行的终点
    public bool EnemyIsHuman { get; set; }//目标是否是和平模式下的战士
    public ArmyMan TargetArmyMan { get; set; }//目标战士
    public Building TargetBuilding { get; set; }//目标建筑
    public float AttackSpeed { get; set; }
    public short Damage { get; set; }
    public byte AttackRange { get; set; }

    /// <summary>
    /// Last aim point; when ToTarget becomes null this value is kept, so the shell still lands
    /// where the target last was.
    /// </summary>
    public Vector3 TempPos { get; set; }

    private Transform mTransform;

    private GameObject tempStartAnim;//当前出现的开始动画
    private GameObject tempEndAnim;//当前出现的结束动画
    /// <summary>
    /// Scratch reference to whichever pool list was last looked up; the IsFly setter and
    /// PlayEndAnimation both overwrite it.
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
                // Speed is the fraction of the path covered per second, so the flight lasts
                // cellDuration seconds per world unit of 2D distance (z is ignored). For example,
                // distance 4 with cellDuration 0.05 gives speed 5 and a 0.2 s flight.
                speed = 1.0f /
                    (cellDuration * Vector2.Distance(new Vector2(ToTarget.position.x, ToTarget.position.y), new Vector2(From.x, From.y)));
                // Reuses the first pooled copy of the start effect from the list keyed by the
                // prefab name and restarts its sprite animation; with no pool list or an empty
                // one, a new copy is instantiated.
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
    public DefenseBuilding M_Building { get; set; }//打炮的 造成伤害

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
            // The aim point sits 0.3 above the target's position and follows the target while it
            // exists.
            TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
            // Straight-line blend from the fixed start to the current aim point; factor 0.5 puts
            // the shell halfway.
            mTransform.position = (1 - factor) * From + factor * (TempPos);
            // IsFly is cleared and factor reset before the damage, so later frames skip this block
            // and impact is handled once.
            if (factor >= 0.99f)
            {
                IsFly = false;
                factor = 0;
                if (EnemyIsHuman)
                {
                    if (TargetArmyMan != null)
                    {
                        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
                        {
                            // Hits enemies of the same M_ArmyTpye inside a square of
                            // 2*AttackRange+1 cells per side centred on the target. With
                            // AttackRange 1 and the target at Raw 5, Column 7, rows 4–6 and
                            // columns 6–8 are hit, and the target itself is included.
                            if (Map.AllEnemyArmyMan[i].M_ArmyTpye == TargetArmyMan.M_ArmyTpye &&
                                Map.AllEnemyArmyMan[i].Raw >= TargetArmyMan.Raw - AttackRange &&
                                Map.AllEnemyArmyMan[i].Raw <= TargetArmyMan.Raw + AttackRange &&
                                Map.AllEnemyArmyMan[i].Column >= TargetArmyMan.Column - AttackRange &&
                                Map.AllEnemyArmyMan[i].Column <= TargetArmyMan.Column + AttackRange)
                            {
                                // Soldier damage comes from M_Building's Damage times AttackSpeed,
                                // truncated to int, so M_Building must be set for this branch.
                                Map.AllEnemyArmyMan[i].ByEnemyAttack((int)(M_Building.Damage * M_Building.AttackSpeed));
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
                            // Buildings get the same square test with no type filter and take this
                            // shell's own Damage times AttackSpeed.
                            if (Map.BuildingList[i].Raw >= TargetBuilding.Raw - AttackRange &&
                                Map.BuildingList[i].Raw <= TargetBuilding.Raw + AttackRange &&
                                Map.BuildingList[i].Column >= TargetBuilding.Column - AttackRange &&
                                Map.BuildingList[i].Column <= TargetBuilding.Column + AttackRange)
                            {
                                Map.BuildingList[i].EnemyAttacks((int)(Damage * AttackSpeed));
                            }
                        }
                        // Walls are kept in a separate list, so they are tested with the same
                        // square after the buildings.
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
                // Started by name; it shows the impact effect at the final target position.
                StartCoroutine("PlayEndAnimation");
            }
        }
    }

    IEnumerator PlayEndAnimation()
    {
        // Uses the bare target position because the 0.3 lift is added when the end effect is
        // placed below.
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
        // Both effects stay visible for endAnimDuration before they are hidden and pooled.
        yield return new WaitForSeconds(endAnimDuration);

        // Returns the start effect to its pool under the prefab name, creating the list on first
        // use, so a later shell's IsFly setter can take it again.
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

        // The end effect goes back to its own pool, keyed by endAnim's name, in the same way.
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

        // Only the effects are pooled; the shell object itself is destroyed.
        Destroy(this.gameObject);
    }
}
