/*
 * Gathers every child of this object, in hierarchy order, into soldierObjPools and exposes the
 * list through the static self, logging a warning when there are none.
 */
using UnityEngine;
using System.Collections.Generic;

public class Idle_SoldierPools : MonoBehaviour {
		[HideInInspector]
		public  static Idle_SoldierPools self;
		[HideInInspector]
		public List<GameObject> soldierObjPools;
	
		private Transform mTransform;
		
		/// <summary>
		/// SoldierPanel.Init reads this list by slot index and needs at least one child for each
		/// soldiersList entry.
		/// </summary>
		void  Awake ()
		{
				self = this;
				mTransform = transform;
				soldierObjPools = new List<GameObject> ();
				for (int i = mTransform.GetChildCount(), j = 0; j != i; j++) {
						soldierObjPools.Add (mTransform.GetChild (j).gameObject);
				}
				
				if (soldierObjPools.Count == 0)
						Debug.LogWarning ("Line 24 ---< Idle_SoldierPools.cs >--- | soldierObjPools.Count == 0 ! ");
		}

		
}
