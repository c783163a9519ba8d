/*
 * Moves a pooled projectile in a straight line from From to TempPos, deals area damage on the
 * grid, and plays an impact effect before the shell and both effects go back to Map.HideObjPools.
 * A caller sets From and To and calls Init, which stores the hit data and aims the child sprite.
 * The caller then sets ToTarget and assigns IsFly = true, which times the flight and shows the
 * launch effect. Update advances factor each frame until 0.9, then damages matching enemies and
 * starts PlayEndAnimation, which recycles everything after endAnimDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shells_04 : MonoBehaviour
{
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    public Transform childTrans;
    /// <summary>
    /// Seconds the impact effect stays visible before the coroutine recycles the shell and both
    /// effects.
    /// </summary>
    public float endAnimDuration = 0.3f;
    /// <summary>
    /// 格子时间
    /// </summary>
    public float cellDuration = 0.05f;

    private Transform mTransform;
    private GameObject tempStartAnim;
    private GameObject tempEndAnim;
    /// <summary>
    /// Scratch reference shared by every pool lookup; each TryGetValue or new list overwrites it
    /// before use.
    /// </summary>
    private List<GameObject> tempList;
    /// <summary>
    /// 实时跑动系数,0->1
    /// </summary>
    private float factor;
    private float angle;
    /// <summary>
    /// 当前z轴转角
    /// </summary>
    private float tempRotateZ;
    /// <summary>
    /// 初始z轴转角
    /// </summary>
    private float originRotateZ;
    private float offsetFactor;
    private float posFactor;
    /// <summary>
    /// 移动速度
    /// </summary>
    private float speed;
    private bool isFly;
    private Vector2 offset;
    /// <summary>
    /// Hit data copied by Init and read only at landing; the hit covers the square of cells within
    /// attackRange rows and columns of (raw, column).
    /// </summary>
    private int damage;
    private float attackSpeed;
    private int raw;
    private int column;
    private int attackRange;
    private string mArmyType;

    /// <summary>
    /// 出发位置
    /// </summary>
    public Vector3 From { get; set; }
    /// <summary>
    /// 目标位置
    /// </summary>
    public Vector3 To { get; set; }
    /// <summary>
    /// 目标位置绑定的Transform
    /// </summary>
    public Transform ToTarget { get; set; }
    /// <summary>
    /// 临时目标点
    /// </summary>
    public Vector3 TempPos { get; set; }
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
                // Factor gained per second, so a full trip takes cellDuration seconds per unit of
                // distance; e.g. 4 units at 0.05 gives speed 5 and a 0.2 s flight. The distance is
                // measured to ToTarget, which must be set before IsFly becomes true, while Update
                // moves toward TempPos.
                speed = 1 / (cellDuration * Vector2.Distance(new Vector2(ToTarget.position.x, ToTarget.position.y), new Vector2(From.x, From.y)));

                //star
                #region star
                if (Map.HideObjPools.TryGetValue(startAnim.name, out tempList) && tempList.Count > 0)
                {
                    // The first pooled launch effect is removed from the list so no other shell
                    // takes it, then restarted at From; an empty or absent pool falls through to a
                    // fresh clone.
                    tempStartAnim = tempList[0];
                    tempList.RemoveAt(0);
                    tempStartAnim.active = true;
                    tempStartAnim.transform.position = From;
                    tempStartAnim.GetComponent<tk2dAnimatedSprite>().Play();
                }
                else
                {
                    // A new clone is not pooled yet; PlayEndAnimation adds it under startAnim.name
                    // when the shell finishes, so later flights can reuse it.
                    tempStartAnim = Instantiate(startAnim) as GameObject;
                    tempStartAnim.transform.position = From;
                }
                #endregion
            }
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
        // Assigning false through the setter only clears the flag, because the timing and effect
        // setup run only for true.
        if (IsFly)
        {
            factor += speed * Time.deltaTime;
            // Linear blend of From and TempPos: at factor 0.5 the shell sits midway.
            mTransform.position = (1 - factor) * From + factor * TempPos;

            // Landing fires at 90% of the path, so the shell does not travel the last tenth.
            // Resetting factor lets the recycled shell start from 0 next time.
            if (factor >= 0.9f)
            {
                IsFly = false;
                factor = 0;

                //你的需求代码块start
                #region 你的需求代码块start
                for (int i = 0; i != Map.AllEnemyArmyMan.Count; ++i)
                {
                    // Only enemies whose type text equals the string given to Init are hit.
                    if (Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != mArmyType)
                    {
                        continue;
                    }

                    // Inclusive square test: with raw 5, column 3 and attackRange 1, rows 4–6 and
                    // columns 2–4 are hit, up to nine cells.
                    if (Map.AllEnemyArmyMan[i].Raw >= raw - attackRange && Map.AllEnemyArmyMan[i].Raw <= raw + attackRange
                        && Map.AllEnemyArmyMan[i].Column >= column - attackRange && Map.AllEnemyArmyMan[i].Column <= column + attackRange)
                    {
                        // Damage is scaled by attackSpeed and truncated toward zero, e.g. 10 ×
                        // 1.25 = 12.5 becomes 12.
                        Map.AllEnemyArmyMan[i].ByEnemyAttack((int)(damage * attackSpeed));
                    }
                }
                #endregion
                //你的需求代码块end

                background.active = false;

                //endAnim start
                #region endAnim
                StartCoroutine("PlayEndAnimation");
                #endregion
            }
        }
    }

    /// <summary>
    /// shell 发射初始化方法
    /// </summary>
    /// <param name="damage">伤害</param>
    /// <param name="attackSpeed">攻击速度</param>
    /// <param name="raw">中心点格子的行</param>
    /// <param name="column">中心点格子的列</param>
    /// <param name="attackRange">攻击范围</param>
    public void Init(int damage, float attackSpeed, int raw, int column, int attackRange, string mArmyType)
    {
        //记录伤害值
        this.damage = damage;
        //记录攻击速度
        this.attackSpeed = attackSpeed;

        #region 你的需求代码块start
        this.raw = raw;
        this.column = column;
        this.attackRange = attackRange;
        this.mArmyType = mArmyType;
        #endregion

        // The path end is fixed to To as it was when Init ran.
        TempPos = To;

        factor = 0;

        offset = new Vector2(To.x - From.x, To.y - From.y);
        // Vector2.Angle is unsigned (0–180 from +x), so the branches below use the signs of the
        // offsets to turn it into a full-circle z rotation.
        angle = Vector2.Angle(offset, Vector2.right);

        // Worked cases: straight up (angle 90) gives 0, left (180) gives 90, down (90) gives 180,
        // right (0) gives 270. Together the three conditions cover every From/To pair.
        if (From.x >= To.x && From.y <= To.y)
        {
            originRotateZ = angle - 90;
        }
        else if (From.y >= To.y)
        {
            originRotateZ = 270 - angle;
        }
        else if (From.x < To.x && From.y < To.y)
        {
            originRotateZ = 270 + angle;
        }

        // Only the child is rotated, keeping its existing x and y Euler angles; Update never
        // rotates the root.
        childTrans.eulerAngles = new Vector3(childTrans.eulerAngles.x, childTrans.eulerAngles.y, originRotateZ);
    }

    #region endAnim coroutine
    /// <summary>
    /// endAnim coroutine
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayEndAnimation()
    {
        // The impact effect is taken from its pool like the launch effect and placed 0.3 units
        // above TempPos.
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
            tempEndAnim = Instantiate(endAnim) as GameObject;
            tempEndAnim.transform.position = new Vector3(TempPos.x, TempPos.y + 0.3f, TempPos.z);
        }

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
        // No yield follows this deactivation, so the remaining pool returns still run in the same
        // step.
        this.gameObject.SetActiveRecursively(false);

        // Both effects return to pools keyed by their prefab names, the same keys used when taking
        // them.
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
    #endregion
}
