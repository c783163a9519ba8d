/*
 * Returns a finished broadcast label: it deactivates the label, adds it back to Idle_Label's pool
 * and removes the first entry of BroadcastText.labelsTrans.
 */
using UnityEngine;

public class Label_Broadcast : MonoBehaviour {
	
	private void Recycle ()
	{
		gameObject.active = false;
		
		if(Idle_Label.self == null) {
			Debug.LogWarning("Line 13 ---< " + gameObject.name + " >--- | Idle_Label.self == null !");
			return;
		}
		
		Idle_Label.self.labelObjPools.Add(gameObject);
		
		if(BroadcastText.self == null) {
			Debug.LogWarning("Line 19 ---< " + gameObject.name + " >--- | BroadcastText.self == null !");
			return;
		}
		
		// Removing index 0 rather than this label relies on labels finishing in the order they
		// were shown.
		BroadcastText.self.labelsTrans.RemoveAt(0);
	}
	
}
