/*
 * Gathers every child of this object, in hierarchy order, into treasureObjPools and exposes the
 * list through the static self.
 */
using UnityEngine;
using System.Collections.Generic;

public class Idle_TreasurePools : MonoBehaviour {
		[HideInInspector]
		public  static Idle_TreasurePools self;
		[HideInInspector]
		public List<GameObject> treasureObjPools;
	
		private Transform mTransform;
		
		/// <summary>
		/// This runs in Start rather than Awake, so self and the list stay unset until this
		/// object's first frame; with no children a warning is logged.
		/// </summary>
		void  Start ()
		{
				self = this;
				mTransform = transform;
				treasureObjPools = new List<GameObject> ();
				for (int i = mTransform.GetChildCount(), j = 0; j != i; j++) {
						treasureObjPools.Add (mTransform.GetChild (j).gameObject);
				}
				
				if (treasureObjPools.Count == 0)
						Debug.LogWarning ("Line 24 ---< Idle_TreasurePools.cs >--- | treasureObjPools.Count == 0 ! ");
		}
		
}
