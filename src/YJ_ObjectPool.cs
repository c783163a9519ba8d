/*
 * Pools inactive GameObjects as children of this object; getChild reparents the first under the
 * caller's parent and activates it, or returns null if empty.
 */
using UnityEngine;

public class YJ_ObjectPool : MonoBehaviour {
	private Transform mTransform;
	// Use this for initialization
	void Start () {
		mTransform = transform;
	}
	
	public void addChild(GameObject obj) {
		obj.transform.parent = mTransform;
		obj.SetActiveRecursively(false);
	}
	
	public GameObject getChild(GameObject parent) {
		if (mTransform.childCount == 0) return null;
		// With one left, an inactive clone is added first, so the pool is never emptied by
		// getChild.
		if (mTransform.childCount == 1) {
			GameObject obj = NGUITools.AddChild(gameObject, mTransform.GetChild(0).gameObject);
			obj.name = mTransform.GetChild(0).gameObject.name;
			obj.SetActiveRecursively(false);
		}
		
		GameObject child = mTransform.GetChild(0).gameObject;
		child.transform.parent = parent.transform;
		child.SetActiveRecursively(true);
		
		return child;
	}
}
