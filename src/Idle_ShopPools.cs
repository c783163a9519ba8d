/*
 * Gathers the direct children into shopObjPools at Start and exposes the instance via self, with
 * TweenDurationHalf taken from the first child's TweenRotationEx duration.
 */
using UnityEngine;
using System.Collections.Generic;

//该类挂载在 countdown 的Mesh上 , 用于隐藏开箱子时候的 Shop_Item 的节点
public class Idle_ShopPools : MonoBehaviour
{
    [HideInInspector]
    public static Idle_ShopPools self;

    public float TweenDurationHalf { get; set; }

    [HideInInspector]
    public List<GameObject> shopObjPools;

    private Transform mTransform;

    void Start()
    {
        self = this;
        mTransform = transform;
        shopObjPools = new List<GameObject>();

        int count = mTransform.GetChildCount();
        for (int i = 0; i != count; ++i)
        {
            shopObjPools.Add(mTransform.GetChild(i).gameObject);
        }

        if(shopObjPools.Count == 0)
        {
            Debug.LogWarning("Line 24 ---< Idle_ShopPools.cs >--- | shopObjPools.Count == 0 ! ");
            return ;
        }

        // Unlike Idle_Shield, no 0.01 is subtracted: a duration of 0.5 gives exactly 0.25. The
        // value stays 0 if the list is empty.
        TweenDurationHalf = shopObjPools[0].GetComponent<TweenRotationEx>().duration / 2;
    }
}
