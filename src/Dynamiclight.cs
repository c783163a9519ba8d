/*
 * Makes each child UISprite pulse its alpha up and down while bStart is true, keeping a direction
 * per child keyed by the child's name. Start registers every child name with direction 1. Two
 * children with the same name make Dictionary.Add throw, and children added later are missing from
 * the map. SetLight sets one alpha on all child sprites at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dynamiclight : MonoBehaviour {
	
	private UISprite tempSprite;
	
	// Use this for initialization
	Dictionary<string, int> directionMap = new Dictionary<string, int>();
	void Start () {
		
		foreach(Transform child in transform)
		{
			tempSprite = child.GetComponent<UISprite>();
			directionMap.Add(child.gameObject.name, 1);
		}
	}

	public bool bStart = false;	
	
	// Update is called once per frame
	void Update () {
		if (!bStart) return;
		foreach(Transform child in transform)
		{		
			tempSprite = child.GetComponent<UISprite>();
			if(tempSprite != null)
			{
				// Alpha moves at 1 per second and turns once it is above 0.9 or below 0.1, so a
				// swing between those bounds takes about 0.8 s.
				if(tempSprite.color.a > 0.9f)
				{
					directionMap[child.gameObject.name] = -1;
				}
				else if(tempSprite.color.a < 0.1f)
				{
					directionMap[child.gameObject.name] = 1;
				}
				
				tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b,
					                                tempSprite.color.a + Time.deltaTime * directionMap[child.gameObject.name] * 1f);//1 is the movement
			}
		}
	}
	
	public void SetLight(float a)
	{
		foreach(Transform child in transform)
		{			
			tempSprite = child.GetComponent<UISprite>();			
			if(tempSprite == null)
			{
				// The first child without a UISprite ends the loop, so the children after it keep
				// their alpha.
				return;
			}
						
			tempSprite.color = new Color(tempSprite.color.r, tempSprite.color.g, tempSprite.color.b, a);
		}
	}
}
