using UnityEngine;

public class First_SkillTest : MonoBehaviour {

	// Use this for initialization
	void Awake()
	{
		StartCoroutine (FileDataInit.self.InitConfigInfo ());
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (FileDataInit.self.IsInitFinish)
        {
            // Reset the flag first so the scene load runs once, not on every frame.
            FileDataInit.self.IsInitFinish = false;

            // Local-test prefs are written before the scene change so the next scene reads them.
            PlayerPrefs.SetString("SaveLocal", "Yes");//Local Test 
            PlayerPrefs.SetInt("TotalGems", 500);//要花的寶石

            Application.LoadLevel("Start_SkillTest");
        }

		
	}

}
