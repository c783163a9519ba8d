/*
 * Moves a single-target shell from From toward a soldier and, on arrival, damages only that
 * soldier, telling the firing building if the hit was fatal. Init turns childTrans to face the
 * direction From→To and resets progress. Setting IsFly to true fixes the speed and shows a start
 * effect. Update moves the shell and, once the interpolation factor reaches 0.9, applies damage,
 * hides background and starts PlayEndAnimation. Instead of being destroyed, the shell hides itself
 * and joins Map.HideObjPools under its type name, together with both effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shells_10 : MonoBehaviour
{
    public GameObject startAnim;
    public GameObject endAnim;
    public GameObject background;
    public Transform childTrans;//子对象
    public float endAnimDuration = 0.3f;//结束动画时间
    public float cellDuration = 0.05f;//单位单格飞行所需时间

    public Vector3 From { get; set; }//要飞行的起点

    /// <summary>
    /// Only Init reads this; the flight itself aims at ToTarget.
    /// </summary>
    public Vector3 To { get; set; }//方向
    public Transform ToTarget { get; set; }//要飞行的终点 

    public ArmyMan TargetArmyMan { get; set; }//目标战士 

    private float factor;//总插值
    private float angle = 0;//方向
    private float tempRotateZ = 0;//当前旋转z值
    private float originRotateZ = 0;//初始旋转z值
    private float offsetFactor;//用作偏移
    private float posFactor;//用作弧度的增益插值
    /// <summary>
    /// Vector from From to To, used only to derive the facing angle.
    /// </summary>
    private Vector2 offset;
    public Vector3 TempPos { get; set; }

    private Transform mTransform; 

    private GameObject tempStartAnim;//当前出现的开始动画
    private GameObject tempEndAnim;//当前出现的结束动画
    private List<GameObject> tempList;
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
                // Flight time is cellDuration per unit of 2D distance, so a distance of 6 with
                // cellDuration 0.05 takes 0.3 s and gives speed of about 3.33.
                speed = 1.0f /
                    (cellDuration * Vector2.Distance(new Vector2(ToTarget.position.x, ToTarget.position.y), new Vector2(From.x, From.y)));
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
    public Rotate_DefenseBuilding M_Building { get; set; }//打炮的 造成伤害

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
            TempPos = ToTarget == null ? TempPos : new Vector3(ToTarget.position.x, ToTarget.position.y + 0.3f, ToTarget.position.z);
            mTransform.position = (1 - factor) * From + factor * (TempPos); 
            // Arrival is handled at 0.9 of the path rather than 0.99; clearing IsFly first keeps
            // it to one call.
            if (factor >= 0.9f)
            {
                IsFly = false;
                factor = 0; 
                if (TargetArmyMan != null)
                {
                    // ByEnemyAttack's result is treated as a kill flag; on true, the firing
                    // building is notified through OnTargetDead so it can react to the loss of its
                    // target.
                    if (TargetArmyMan.ByEnemyAttack((int)(M_Building.Damage * M_Building.AttackSpeed)))
                    {
                        M_Building.OnTargetDead();
                    }
                }
                // Hides the shell's background once it has hit, while the impact effect plays.
                background.active = false;
                StartCoroutine("PlayEndAnimation");
            }
        } 
    }
    /// <summary>
    /// 显示朝向
    /// </summary>
    public void Init()
    {
        factor = 0;
        // The offset is measured from the shooter toward To in x and y only.
        offset = new Vector2(To.x - From.x, To.y - From.y);
        // Vector2.Angle gives an unsigned angle from 0 to 180, so the quadrant tests below recover
        // the side.
        angle = Vector2.Angle(offset, Vector2.right);
        // Target straight above gives angle 90 and rotation 0, and straight left gives angle 180
        // and rotation 90.
        if (From.x >= To.x && From.y <= To.y)//左上
        { 
            originRotateZ = angle - 90;
        }
        else if (From.y >= To.y)//右上
        { 
            // Target at or below the start, e.g. offset (1,-1): angle 45 gives rotation 225.
            originRotateZ = 270 - angle;
        }
        else if (From.x < To.x && From.y < To.y)//右下
        { 
            // Target up and to the right, e.g. offset (1,1): angle 45 gives rotation 315. Together
            // with the two branches above, this covers every direction.
            originRotateZ = 270 + angle;
        } 
        // Only z changes, so any x and y tilt on childTrans is kept.
        childTrans.eulerAngles = new Vector3(childTrans.eulerAngles.x, childTrans.eulerAngles.y, originRotateZ);
    }

    IEnumerator PlayEndAnimation()
    {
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
        yield return new WaitForSeconds(endAnimDuration);

        // The shell pools itself under its type name instead of being destroyed, so it can be
        // reused; reuse must call Init and set IsFly again.
        if (Map.HideObjPools.TryGetValue(this.GetType().ToString(), out tempList))
        {
            tempList.Add(gameObject);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(gameObject);
            Map.HideObjPools.Add(this.GetType().ToString(), tempList);
        }
        // Deactivates the shell and all its children before the effects are pooled.
        gameObject.SetActiveRecursively(false);
         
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
