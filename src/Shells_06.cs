/*
 * Moves a pooled shell along a parabolic arc from From to To while a shadow follows the ground
 * path below it. On landing it damages enemies around a grid cell, calls Camera_BigMap.self.Shake
 * and recycles itself. A caller fills From, To, Raw, Column, Damage, AttackSpeed, M_TargetType and
 * AttackRange, then sets IsFly = true, which derives the flight time, speed and peak height and
 * shows the launch effect. Each frame Update builds the height from curTime and the ground
 * position from factor. On landing it hands off to PlayEndAnimation, which returns the shell and
 * its effects to Map.HideObjPools.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shells_06 : MonoBehaviour
{
    /// <summary>
    /// Gravity for the arc; Awake halves it into g_half, so Awake must run before IsFly is set.
    /// </summary>
    private const int G = 10;
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    /// <summary>
    /// Shadow kept on the straight ground path and shifted sideways by a fraction of the arc
    /// height.
    /// </summary>
    public Transform shadowTrans;
    public float endAnimDuration = 0.3f;
    /// <summary>
    /// 格子时间
    /// </summary>
    public float cellDuration = 0.05f;

    private Transform mTransform;
    private GameObject tempStartAnim;
    private GameObject tempEndAnim;
    private List<GameObject> tempList;
    /// <summary>
    /// 实时跑动系数,0->1
    /// </summary>
    private float factor;
    private float tempFactor;
    /// <summary>
    /// Time distance from mid-flight, never negative.
    /// </summary>
    private float t;
    /// <summary>
    /// Seconds since IsFly last became true.
    /// </summary>
    private float curTime;
    /// <summary>
    /// 移动速度
    /// </summary>
    private float speed;
    private float tempY;
    private float maxY;
    private float g_half;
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
    /// 移动速度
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
    public float FlyTime { get; set; }

    /// <summary>
    /// 格子的行
    /// </summary>
    public byte Raw { get; set; }
    /// <summary>
    /// 格子的列
    /// </summary>
    public byte Column { get; set; }
    /// <summary>
    /// 伤害值
    /// </summary>
    public short Damage { get; set; }
    /// <summary>
    /// 攻击速度
    /// </summary>
    public float AttackSpeed { get; set; }

    /// <summary>
    /// 攻击的目标类型
    /// </summary>
    public TargetType M_TargetType { get; set; }

    /// <summary>
    /// 攻击范围（用行来计算）
    /// </summary>
    public int AttackRange { get; set; }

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
            this.isFly = value;
            if (isFly)
            {
                // Flight time is cellDuration per unit of ground distance; e.g. 6 units at 0.05
                // gives 0.3 s, and speed is 1/0.3.
                FlyTime = cellDuration * Vector2.Distance(new Vector2(To.x, To.y), new Vector2(From.x, From.y));

                speed = 1 / FlyTime;

                // Only curTime restarts here; factor was zeroed when the previous flight landed.
                curTime = 0;

                // Peak of a throw under gravity G that rises and falls over FlyTime,
                // 0.5·G·(FlyTime/2)²; for 0.3 s that is 5 × 0.09 × 0.25 = 0.1125 units.
                maxY = g_half * FlyTime * FlyTime * 0.25f;

                //star
                #region star
                if (Map.HideObjPools.TryGetValue(startAnim.name, out tempList) && tempList.Count > 0)
                {
                    // The first pooled launch effect is removed from the list and restarted at
                    // From; an empty or absent pool falls through to a fresh clone.
                    tempStartAnim = tempList[0];
                    tempList.RemoveAt(0);
                    tempStartAnim.active = true;
                    tempStartAnim.transform.position = From;
                    tempStartAnim.GetComponent<tk2dAnimatedSprite>().Play();
                }
                else
                {
                    // The clone joins the startAnim pool only when PlayEndAnimation runs.
                    tempStartAnim = Instantiate(startAnim) as GameObject;
                    tempStartAnim.transform.position = From;
                }
                #endregion
            }
        }
    }

    public Rotate_DefenseBuilding M_Building { get; set; }

    /// <summary>
    /// monobehaviour的awake方法,只开始时执行一次
    /// </summary>
    void Awake()
    {
        mTransform = transform;
        g_half = G * 0.5f;
    }

    /// <summary>
    /// monobehaviour的Update方法
    /// </summary>
    void Update()
    {
        if (IsFly)
        {
            curTime += Time.deltaTime;

            factor += speed * Time.deltaTime;
            // t falls to 0 at mid-flight and rises back to FlyTime/2 at the end, so one parabola
            // serves both halves.
            t = curTime <= FlyTime * 0.5f ? FlyTime * 0.5f - curTime : curTime - FlyTime * 0.5f;
			//炮弹是抛物线轨迹，前半段抛物线 y=-0.5*G*（t1-t*0.5）*（t1-t*0.5）+maxY；后半段抛物线y = -0.5*G*（t1-t*0.5）*（t1-t*0.5）+maxY
            tempY = maxY - g_half * t * t;
			
            // The arc height is added to y only. At curTime 0 and FlyTime the height is maxY −
            // g_half·(FlyTime/2)² = 0, so the shell leaves and lands on the ground path.
            mTransform.position = new Vector3((1 - factor) * From.x + factor * To.x, (1 - factor) * From.y + factor * To.y + tempY, (1 - factor) * From.z + factor * To.z);

            // The shadow moves left by 30% of the height and stays on the unraised y, so it drifts
            // furthest at the peak.
            tempY *= 0.3f;
            shadowTrans.position = new Vector3((1 - factor) * From.x + factor * To.x - tempY, (1 - factor) * From.y + factor * To.y, (1 - factor) * From.z + factor * To.z);

            // Landing fires once factor reaches 0.99; factor is zeroed for the next launch.
            if (factor >= 0.99f)
            {
                IsFly = false;
                factor = 0;

                //你的需求代码块start
                #region 你的需求代码块start
                for (int i = 0; i != Map.AllEnemyArmyMan.Count; ++i)
                {
                    // Enemies are targets only when their type text equals M_TargetType's text.
                    if (Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != M_TargetType.ToString())
                    {
                        continue;
                    }

                    // Raw and Column are bytes, but subtracting the int AttackRange works in int,
                    // so Raw 0 with range 2 gives −2 rather than wrapping. The test is an
                    // inclusive square of cells.
                    if (Map.AllEnemyArmyMan[i].Raw >= Raw - this.AttackRange && Map.AllEnemyArmyMan[i].Raw <= Raw + this.AttackRange
                        && Map.AllEnemyArmyMan[i].Column >= Column - this.AttackRange && Map.AllEnemyArmyMan[i].Column <= Column + this.AttackRange)
                    {
                        // The short Damage times AttackSpeed is truncated to int.
                        Map.AllEnemyArmyMan[i].ByEnemyAttack((int)(Damage * AttackSpeed));
                    }
                }
                #endregion
                //你的需求代码块end

                //震屏
                Camera_BigMap.self.Shake();

                // Background and shadow are hidden at once; the shell stays active until the
                // coroutine ends.
                background.active = false;
                shadowTrans.gameObject.active = false;

                //endAnim start
                #region endAnim
                StartCoroutine("PlayEndAnimation");
                #endregion
            }
        }
    }

    /// <summary>
    /// endAnim coroutine
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayEndAnimation()
    {

        // The impact effect is placed 0.3 above To and 0.1 toward −z.
        if (Map.HideObjPools.TryGetValue(endAnim.name, out tempList) && tempList.Count > 0)
        {
            tempEndAnim = tempList[0];
            tempList.RemoveAt(0);
            tempEndAnim.active = true;
            tempEndAnim.transform.position = new Vector3(To.x, To.y + 0.3f, To.z - 0.1f);
            tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            tempEndAnim = Instantiate(endAnim) as GameObject;
            tempEndAnim.transform.position = new Vector3(To.x, To.y + 0.3f, To.z - 0.1f);
        }

        // The effect plays for endAnimDuration seconds before recycling.
        yield return new WaitForSeconds(endAnimDuration);

        // The shell is pooled under its class name, and the list is created on first use.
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
