using UnityEngine;

public class AnimationScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Deactivates this object when called, for example by an animation event at the end of a clip.
	/// </summary>
	void  AnimationFinish ()
	{
		gameObject.active = false;
	}
}
