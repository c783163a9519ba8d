/*
 * Wraps a shared System.Random and records every value drawn through Range, so a run seeded with
 * InitSeed can be compared by logging its drawn sequence with DebugResult.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRandom : MonoBehaviour
{
	private static System.Random mRandom = new System.Random();
	
	private static List<int> randomList = new List<int> ();
	
	public static void InitSeed (int seed)
	{
		mRandom = new System.Random(seed);
		randomList.Clear ();
	}
	
	public static int Range (int min,int max)
	{
		// The upper bound is exclusive: Range(0,100) yields 0 to 99.
		int tempRandom = mRandom.Next(min,max);
		randomList.Add (tempRandom);
		return tempRandom;
	}
	// 随机链
	public static void DebugResult ()
	{
		string tempLink = string.Empty;
		for(int i = 0; i != randomList.Count; i++)
		{
			tempLink += randomList[i] + "_";
		}
		Debug.LogWarning("randomList : " + tempLink);
	}
}
