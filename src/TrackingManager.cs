/*
 * Keeps one TrackingManager reachable through self across scene loads, along with gem ID and count
 * properties and tracking calls for other code.
 */
using UnityEngine;


public class TrackingManager : MonoBehaviour {
	public static TrackingManager self;
	
	public string[] tips;
	
 	public string GemsID{get;set;}
	public int GemsCount{get;set;}
	// Use this for initialization
	void Awake () {
		self = this;
		// The object survives scene changes, so self stays valid after a new level loads; any
		// later instance's Awake replaces self.
		DontDestroyOnLoad(gameObject);
	}
	
	public void SubmitData(TrackType trackType){
	}
	
	public void SubmitData(TrackType trackType, string type){
	}
	
	public void GetGems(int count, string name){
	}

	public void ReduceGems(int count, string name){
	}
	
	public void PVE(PVEOPERATOR pveOperator, int level, string des){
		
	}

	void OnDestroy(){
	}
}
