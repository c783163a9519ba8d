/*
 * A pitfall trap that, when triggered, hides its building sprite at once and plays an end
 * animation at endAnimPos in its place. AttackTarget starts this and sets isHide.
 * HideUpdateOperator, called every frame by the base Update, waits duration_Attack seconds, then
 * deactivates the whole object and puts the animation back into Map.HideObjPools under MType plus
 * "_EndAnim".
 */
using UnityEngine;

public class Defense_04_Old : Pitfall_DefenseBuilding
{
    public Vector3 endAnimPos;
    GameObject tempEndAnim;
    
    public float duration_Attack = 0.3f;
    bool isHide = false;
    float curTime_Hide;
    
    protected override void AttackTarget()
    {
        // The base call turns off IsExist and IsDefense, so the trap fires only once.
        base.AttackTarget();
        
        //从池子获取end动画
        if (Map.HideObjPools.TryGetValue(MType.ToString() + "_EndAnim", out tempList) && tempList.Count > 0)
        {
            // The pooled animation is removed from the list before use so it is not handed out
            // twice.
            tempEndAnim = tempList[0];
            tempList.RemoveAt(0);
            tempEndAnim.active = true;
            tempEndAnim.transform.parent = mTransform;
            tempEndAnim.transform.localPosition = endAnimPos;
            tempEndAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            // A new object from ObjectPools is only reparented and positioned here, without
            // calling Play.
            tempEndAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_EndAnim");
            tempEndAnim.transform.parent = mTransform;
            tempEndAnim.transform.localPosition = endAnimPos;
        }
        

        isHide = true;

        mBuildingImageSprite.gameObject.SetActiveRecursively(false);

    }

    protected override void HideUpdateOperator()
    {
        if (isHide)
        {
            curTime_Hide += Time.deltaTime;

            if (curTime_Hide >= duration_Attack)
            {
                isHide = false;
                // This also hides the end animation, which is a child of mTransform.
                gameObject.SetActiveRecursively(false);

                //动画加回池子
                if (Map.HideObjPools.TryGetValue(MType.ToString() + "_EndAnim", out tempList))
                {
                    tempList.Add(tempEndAnim);
                }
                else
                {
                    // First return for this key: create and register the pool list.
                    tempList = new System.Collections.Generic.List<GameObject>();
                    tempList.Add(tempEndAnim);
                    Map.HideObjPools.Add(MType.ToString() + "_EndAnim", tempList);
                }

                if (tempEndAnim != null)
                {
                    tempEndAnim.active = false;
                }

            }
        }
    }

}
