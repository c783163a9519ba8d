/*
 * Flies a pooled projectile from From toward a target that may move. It lifts the projectile on a
 * sine-shaped hump and turns it through a fixed sweep starting at originRotateZ. A caller sets
 * From, ToTarget or TempPos, the target and owner references, Damage and AttackSpeed, then calls
 * Init to compute aim, speed and hump and show the launch effect, then sets IsFly = true. Update
 * re-reads the target position each frame, moves and rotates the projectile, and at 90% of the
 * path deals damage, notifying the owner when the hit call returns true. PlayEndAnimation then
 * shows the impact and returns everything to Map.HideObjPools.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shells_07 : MonoBehaviour
{
    /// <summary>
    /// Lowest starting tilt in degrees from horizontal; a steeper path raises it to the path angle.
    /// </summary>
    private const float FIEDEGREE = 75;
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    public float endAnimDuration = 0.3f;
    /// <summary>
    /// 格子时间
    /// </summary>
    public float cellDuration = 0.05f;

    private Transform mTransform;
    /// <summary>
    /// Scratch reference overwritten by every pool lookup.
    /// </summary>
    private List<GameObject> tempList;
    private GameObject tempStartAnim;
    private GameObject tempEndAnim;
    /// <summary>
    /// 飞行时间
    /// </summary>
    private float flyTime;
    /// <summary>
    /// 子弹飞行速度
    /// </summary>
    private float speed;
    /// <summary>
    /// 实时飞行系数,0->1
    /// </summary>
    private float factor;
    private float tempFactor;
    private float tempY;
    private float tempRotateZ;
    /// <summary>
    /// Launch rotation set by Init; Update adds tempRotateZ to it each frame.
    /// </summary>
    private float originRotateZ;
    /// <summary>
    /// y轴偏移的的正负数，用来标记子弹从low格飞到high格，反之亦然
    /// </summary>
    private float offsetFactor;
    /// <summary>
    /// x轴的偏移的正负数，用来标记子弹从right列飞到left列，反之亦然
    /// </summary>
    private float posFactor;
    /// <summary>
    /// 子弹与目标的距离
    /// </summary>
    private float disToTarget;
    private Vector2 offset;
    private float angle;
    private float fixDegree = FIEDEGREE;
    private float degree = 30;
    /// <summary>
    /// Default hump height, replaced by a tenth of the distance in Init.
    /// </summary>
    private float maxY = 1;

    private bool isFly;

    /// <summary>
    /// 出发位置
    /// </summary>
    public Vector3 From { get; set; }
    /// <summary>
    /// 目标位置
    /// </summary>
    public Vector3 To { get; set; }
    /// <summary>
    /// 射击的目标对象是不是人？表示true：对象是人，反之是建筑
    /// </summary>
    public bool EnemyIsHuman { get; set; }

    /// <summary>
    /// 攻击的目标对象
    /// </summary>
    public ArmyMan TargetArmyMan { get; set; }
    /// <summary>
    /// Target hit when EnemyIsHuman is false.
    /// </summary>
    public Building TargetBuilding { get; set; }
    /// <summary>
    /// 是否己方是人的部队
    /// </summary>
    public bool SelfIsHuman { get; set; }
    /// <summary>
    /// 己方的部队
    /// </summary>
    public ArmyMan Self_ArmyMan { get; set; }
    /// <summary>
    /// 己方的建筑
    /// </summary>
    public Building Self_Building { get; set; }
    /// <summary>
    /// 对方的目标object的bool
    /// </summary>
    public bool IsWall { get; set; }

    /// <summary>
    /// When set, its position plus 0.3 in y replaces TempPos in Init, every Update and at impact,
    /// so the shot follows a moving target. When null, the last TempPos is kept.
    /// </summary>
    public Transform ToTarget { get; set; }
    /// <summary>
    /// 攻击速度
    /// </summary>
    public float AttackSpeed { get; set; }
    /// <summary>
    /// 攻击力
    /// </summary>
    public short Damage { get; set; }
    /// <summary>
    /// 子弹飞行速度
    /// </summary>
    public float Speed
    {
        get
        {
            return this.speed;
		}
    }
    /// <summary>
    /// 子弹飞行时间
    /// </summary>
    public float FlyTime
    {
        get
        {
            return this.flyTime;
        }
    }
    /// <summary>
    /// 临时目标点
    /// </summary>
    public Vector3 TempPos { get; set; }

    /// <summary>
    /// 是否飞行
    /// </summary>
    public bool IsFly
    {
        get
        {
            return this.isFly;
        }
        set
        {
            // Only stores the flag; setup happens in Init, which must run first.
            this.isFly = value;
        }
    }

    /// <summary>
    /// monobehaviour的awake方法,只开始时执行一次
    /// </summary>
    void Awake()
    {
        mTransform = transform;
    }

    /// <summary>
    /// monobehaviour的Update方法
    /// </summary>
    void Update()
    {
        if (isFly)
        {
            factor += speed * Time.deltaTime;
            // Clamping holds factor at 1, so the hump and rotation stop at their end values.
            factor = Mathf.Clamp01(factor);

            //赋值tempFactor，tempFactor是临时factor，格式是0->1，而且tempFactor会从1变成0
            tempFactor = factor;
            // sin(factor·π) is 0 at both ends and 1 at factor 0.5, so the hump peaks at mid-flight
            // with height maxY.
            tempFactor = Mathf.Sin(tempFactor * Mathf.PI);
            //实时子弹的y轴值
            tempY = 0 * (1 - tempFactor) + maxY * tempFactor;
            //实时子弹的z轴的转角
            tempRotateZ = 0 * (1 - factor) + degree * factor;

            // Re-read every frame so the path end tracks a moving target.
            TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);

            //移动子弹
            mTransform.position = new Vector3(From.x * (1 - factor) + TempPos.x * factor, From.y * (1 - factor) + TempPos.y * factor + tempY, From.z * (1 - factor) + TempPos.z * factor);
            //子弹转角
            mTransform.rotation = Quaternion.Euler(0, 0, originRotateZ + tempRotateZ);

            // Impact fires at factor 0.9; Init sets factor back to 0 for the next flight.
            if (factor >= 0.9f)
            {
                IsFly = false;

                if (EnemyIsHuman)
                {
                    // A null target skips the hit. The owner is notified only when ByEnemyAttack
                    // returns true.
                    if (TargetArmyMan != null && TargetArmyMan.ByEnemyAttack((int)(Damage * AttackSpeed)))
                    {
                        // When SelfIsHuman is true, Self_ArmyMan must be set, since it is
                        // dereferenced here.
                        if (SelfIsHuman && !Self_ArmyMan.IsDead)
                        {
                            Self_ArmyMan.TargetDead();
                        }
                    }
                }
                else if (TargetBuilding != null && TargetBuilding.EnemyAttacks((int)(Damage * AttackSpeed)))
                {
                    // For buildings, IsWall chooses between TargetWallDead and TargetDead on the
                    // living owner.
                    if (SelfIsHuman && !Self_ArmyMan.IsDead)
                    {
                        if (IsWall)
                        {
                            Self_ArmyMan.TargetWallDead();
                        }
                        else
                        {
                            Self_ArmyMan.TargetDead();
						}
                    }
                }

                // The projectile stays active until the coroutine recycles it.
                background.active = false;

                //endAnim start
                #region endAnim
                StartCoroutine("PlayEndAnimation");
                #endregion
            }
        }
    }

    /// <summary>
    /// 对象初始化时调用的方法，搜集相应的信息
    /// </summary>
    /// <param name="cellDuration">子弹飞行的速度时间差</param>
    public void Init(float cellDuration)
    {
        //记录factor为0，让子弹跑
        factor = 0;

        //记录cellDuration
        this.cellDuration = cellDuration;

        //记录子弹的目标点
        TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
        //计算子弹的当前位置与目标位置的x方向和y方向的距离
        offset = new Vector2(TempPos.x - From.x, TempPos.y - From.y);
        //计算子弹的当前位置与目标位置的角度差
        angle = Vector2.Angle(offset, Vector2.right);
        // Folds the angle into 0–90 so it is the path's tilt from horizontal, whichever way it
        // points.
        angle = angle > 90 ? 180 - angle : angle;
        //标记子弹的y轴偏移的正负数，用来标记子弹从low格飞到high格，反之亦然
        offsetFactor = From.y > TempPos.y ? 1f : -1f;
        //标记子弹的x方向偏移的正负数，用来标记子弹从right列飞到left列，反之亦然
        posFactor = From.x >= TempPos.x ? 1f : -1f;
        //修正角度 
        fixDegree = FIEDEGREE;
        // fixDegree becomes the larger of 75 and the path tilt.
        fixDegree = fixDegree < angle ? angle : fixDegree;
        // Worked example, flying right on level ground: angle 0, posFactor −1, offsetFactor −1,
        // fixDegree 75, so degree = 30 × −1 = −30 and originRotateZ = −75. The shot turns from −75
        // to −105. At a tilt of 80 the sweep shrinks to 20, and at 90 to 0.
        degree = (90 - fixDegree) * 2f;
        degree *= posFactor;
        //记录子弹的z轴起始的转角
        originRotateZ = posFactor * (fixDegree + angle * offsetFactor);
        //子弹转角设置
        mTransform.eulerAngles = new Vector3(0, 0, originRotateZ);

        //计算子弹与目标的距离
        disToTarget = Vector2.Distance(new Vector2(TempPos.x, TempPos.y), new Vector2(From.x, From.y));
        //计算子弹的speed
        speed = 1 / (this.cellDuration * disToTarget);
        //计算子弹的maxY
        maxY = disToTarget * 0.1f;
        //计算子弹的飞行时间
        flyTime = this.cellDuration * disToTarget;

        //star
        #region star
        if (Map.HideObjPools.TryGetValue(startAnim.name, out tempList) && tempList.Count > 0)
        {
            // The first pooled launch effect is removed from the list and restarted at From, 0.1
            // toward −z.
            tempStartAnim = tempList[0];
            tempList.RemoveAt(0);
            tempStartAnim.active = true;
            tempStartAnim.transform.position = From + new Vector3(0, 0, -0.1f);
            tempStartAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            // The clone joins the startAnim pool only when PlayEndAnimation runs.
            tempStartAnim = Instantiate(startAnim) as GameObject;
            tempStartAnim.transform.position = From + new Vector3(0, 0, -0.1f);
        }
        #endregion
    }

    /// <summary>
    /// endAnim coroutine
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayEndAnimation()
    {
        // A final refresh places the impact at the target's latest position. TempPos already
        // includes +0.3, so the effect sits 0.6 above ToTarget.
        TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);

        if (Map.HideObjPools.TryGetValue(endAnim.name, out tempList) && tempList.Count > 0)
        {
            tempEndAnim = tempList[0];
            tempList.RemoveAt(0);
            tempEndAnim.active = true;
            tempEndAnim.transform.position = new Vector3(TempPos.x, TempPos.y + 0.3f, TempPos.z - 0.1f);
            tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            tempEndAnim = Instantiate(endAnim) as GameObject;
            tempEndAnim.transform.position = new Vector3(TempPos.x, TempPos.y + 0.3f, TempPos.z - 0.1f);
        }

        // The effect plays for endAnimDuration seconds before recycling.
        yield return new WaitForSeconds(endAnimDuration);

        // The projectile is pooled under its class name, and the list is created on first use.
        if (Map.HideObjPools.TryGetValue(this.GetType().ToString(), out tempList))
        {
            tempList.Add(this.gameObject);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(this.gameObject);
            Map.HideObjPools.Add(this.GetType().ToString(), tempList);
        }
        // No yield follows, so the effect returns below still run in this step.
        this.gameObject.SetActiveRecursively(false);


        // Both effects return to pools keyed by their prefab names, so clones made this flight
        // join them.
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
    }
}
