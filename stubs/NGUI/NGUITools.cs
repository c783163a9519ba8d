// Stand-in for NGUI 2.x's NGUITools: the helpers the game and the other NGUI stand-ins call (adding
// children, activating a tree, finding a component up the hierarchy).
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty object under parent: local position zero, no rotation, scale one, the
	/// parent's layer.</summary>
	public static GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null) Attach(go, parent);
		return go;
	}

	/// <summary>A copy of prefab under parent, placed as AddChild(parent) places a new object.</summary>
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) Attach(go, parent);
		return go;
	}

	static void Attach (GameObject go, GameObject parent)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>Activates or deactivates the object and everything under it.</summary>
	public static void SetActive (GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	public static bool GetActive (GameObject go)
	{
		return go != null && go.active;
	}

	/// <summary>The T on go or on the nearest of its parents that has one, or null. Only components
	/// that are there count: a placeholder makes none up on the way.</summary>
	public static T FindInParents<T> (GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T[] found = t.gameObject.GetComponents<T>();
			if (found.Length > 0) return found[0];
		}
		return null;
	}
}
