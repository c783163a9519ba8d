/*
 * Gathers this object's children into the view pool at Start and publishes itself through the
 * static self, so that DragPanel can borrow, clone and reparent the entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class Idle_ViewInfo : MonoBehaviour
{
    [HideInInspector]
    public static Idle_ViewInfo self;
    [HideInInspector]
    public List<GameObject> viewInfoObjPools;

    private Transform mTransform;

    void Start()
    {
        self = this;
        mTransform = this.transform;
        viewInfoObjPools = new List<GameObject>();
        int count = mTransform.GetChildCount();
        for (int i = 0; i != count; i++)
        {
            viewInfoObjPools.Add(mTransform.GetChild(i).gameObject);
        }
        if (viewInfoObjPools.Count == 0)
        {
            Debug.LogWarning("Line 26 ---< Idle_ViewInfo.cs >--- | viewInfoObjPools.Count == 0 ! ");
            return;
        }
    }
}
