/*
 * Shows stacked floating text messages. Each call takes a label from Idle_Label's pool or
 * instantiates label_Broadcast, then appends it to labelsTrans. It restacks every listed label so
 * the newest sits at originPos and each older one is spaceY higher, then sets the text and plays
 * its tween. The coloured overload also sets TweenColorEx to go from the given colour to the same
 * colour with zero alpha. Label_Broadcast returns finished labels to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BroadcastText : MonoBehaviour {
	
	[HideInInspector]
	public static BroadcastText self ;
	
	public Transform labelsParent;
	
	public GameObject label_Broadcast;
	
	public Vector3 originPos;
	public Vector3 originScale;
	
	public List<Transform> labelsTrans;

	public int spaceY = 35;

	private GameObject tempLabelObj;

	void Awake ()
	{
		self = this;
		
		labelsTrans	= new List<Transform>();
	}
	
	public void ShowBroadCast (string text)
	{
		if(Idle_Label.self.labelObjPools.Count > 0){
			tempLabelObj = Idle_Label.self.labelObjPools[0];
			Idle_Label.self.labelObjPools.RemoveAt(0);
			
			tempLabelObj.active = true;
			labelsTrans.Add(tempLabelObj.transform);
		}else{
			// Only new instances get parent and scale set; pooled labels keep the ones they
			// already had.
			tempLabelObj = Instantiate(label_Broadcast) as GameObject;
			tempLabelObj.transform.parent		= labelsParent;
			tempLabelObj.transform.localScale 	= originScale;
			
			labelsTrans.Add(tempLabelObj.transform);
		}
		
		
		for(int i = 0; i != labelsTrans.Count; i ++)
		{
			// E.g. three labels with spaceY 35: index 0 sits 70 above originPos, index 1 sits 35
			// above, and the newest sits at originPos.
			labelsTrans[i].localPosition = new Vector3(originPos.x, originPos.y + spaceY * (labelsTrans.Count - i - 1), originPos.z);
		}
		
		tempLabelObj.GetComponent<UILabel>().text = text;
		tempLabelObj.GetComponent<UIButtonTween>().Play(true);
		
		tempLabelObj = null;
	}

	public void ShowBroadCast (string text, Color color)
	{
		if(Idle_Label.self.labelObjPools.Count > 0){
			tempLabelObj = Idle_Label.self.labelObjPools[0];
			Idle_Label.self.labelObjPools.RemoveAt(0);
			
			tempLabelObj.active = true;
			labelsTrans.Add(tempLabelObj.transform);
		}else{
			tempLabelObj = Instantiate(label_Broadcast) as GameObject;
			tempLabelObj.transform.parent		= labelsParent;
			tempLabelObj.transform.localScale 	= originScale;
			
			labelsTrans.Add(tempLabelObj.transform);
		}
		
		
		for(int i = 0; i != labelsTrans.Count; i ++)
		{
			labelsTrans[i].localPosition = new Vector3(originPos.x, originPos.y + spaceY * (labelsTrans.Count - i - 1), originPos.z);
		}
		
		TweenColorEx mTweenColor = tempLabelObj.GetComponent<TweenColorEx>();
		mTweenColor.from = new Color(color.r,color.g,color.b,color.a);
		mTweenColor.mid = new Color(color.r,color.g,color.b,color.a);
		// Only alpha differs at the end, so the label fades out without changing hue.
		mTweenColor.to = new Color(color.r,color.g,color.b,0);
		
		tempLabelObj.GetComponent<UILabel>().text = text;
		tempLabelObj.GetComponent<UIButtonTween>().Play(true);
		
		
		tempLabelObj = null;
	}

}
