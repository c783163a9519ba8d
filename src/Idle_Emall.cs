/*
 * Holds the pool of list-row objects that EmallPanel draws from and returns to. On Start every
 * existing child of this object becomes a pooled entry, and recycled rows are reparented here.
 */
using UnityEngine;
using System.Collections.Generic;

public class Idle_Emall : MonoBehaviour {
	[HideInInspector]
	public static Idle_Emall self;
	[HideInInspector]
	public List<GameObject> emallObjPools;
	
	private Transform mTransform;
	
	void Start () {
		self = this;
		mTransform = transform;
		emallObjPools = new List<GameObject>();
		
		var tempCount = mTransform.GetChildCount();
		for (var i = 0; i != tempCount; i++) {
			emallObjPools.Add(mTransform.GetChild(i).gameObject);
		}
		
		if (emallObjPools.Count == 0) {
			Debug.LogWarning("Line 27 ---< Idle_Emall.cs >--- | emallObjPools.Count == 0 ! ");
			return ;
		}
	}
}
