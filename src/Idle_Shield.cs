/*
 * Collects every direct child of this object into a public list at Start and publishes the
 * instance through the static self field, so other code can reach the pool and the derived half
 * tween time without a scene lookup.
 */
using UnityEngine;
using System.Collections.Generic;

//该类挂载在 countdown 的Mesh上 , 用于隐藏开箱子时候的 Shield_Item 的节点
public class Idle_Shield : MonoBehaviour
{
    [HideInInspector]
    public static Idle_Shield self;

    public float TweenDurationHalf { get; set; }

    [HideInInspector]
    public List<GameObject> shieldObjPools;

    private Transform mTransform;

    void Start()
    {
        self = this;
        mTransform = transform;
        shieldObjPools = new List<GameObject>();

        int count = mTransform.GetChildCount();
        for (int i = 0; i != count; ++i)
        {
            shieldObjPools.Add(mTransform.GetChild(i).gameObject);
        }
        
        if(shieldObjPools.Count == 0)
        {
            Debug.LogWarning("Line 24 ---< Idle_Shield.cs >--- | shieldObjPools.Count == 0 ! ");
            return ;
        }

        // Half of the first child's TweenRotationEx duration, less 0.01; e.g. a duration of 0.5
        // gives 0.24. When there are no children the early return skips this, and the value stays
        // 0.
        TweenDurationHalf = shieldObjPools[0].GetComponent<TweenRotationEx>().duration / 2 - 0.01f;
    }
}
