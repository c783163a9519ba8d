/*
 * Collects every child of its object at Start into labelObjPools, the pool that BroadcastText
 * draws labels from and that Label_Broadcast returns them to. self is set in Start, so it stays
 * null until this Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class Idle_Label : MonoBehaviour {
	
	[HideInInspector]
	public static Idle_Label self;
	
	[HideInInspector]
	public List<GameObject> labelObjPools;
	
	private Transform mTransform;
	
	void Start () {
		
		self = this;
		
		mTransform = transform;
		
		labelObjPools = new List<GameObject>();
		for(int i = mTransform.GetChildCount(), j = 0; j != i; j ++){
			labelObjPools.Add(mTransform.GetChild(j).gameObject);
		}
		
		if(labelObjPools.Count == 0){
			Debug.LogWarning("Line 26 ---< " + gameObject.name + " >--- | labelObjPools.Count == 0 !");
			return;
		}
	}
	
}
