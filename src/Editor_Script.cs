/*
 * Lets the user open the level editor either on an empty temporary level or on a copy of an
 * existing level file. Awake caches the file list of Resources/Level, Start launches the config
 * loading coroutine, and Update reveals the enter button and checkbox once loading reports done.
 * Button_Enter then writes TempLevel.txt under the data path, stores the chosen level name in
 * Map.LocalLevelName and loads the next scene.
 */
using UnityEngine;
using System.IO;

public class Editor_Script : MonoBehaviour 
{
    public GameObject dontTouch;
    public GameObject levelNumber;
    public GameObject buttonEnter;

    public UILabel label_big_number;
    public UILabel label_big_difficulty;
    public UILabel label_small_number;
    public UILabel label_Warning;

    public UICheckbox mCheck;

    public string nextScene = "LevelEditor";
    public string warningText;



    private string levelFileName;
    private string[] allFilesPath;



    void Awake()
    {
        /* 用来检查文档是否存在 */
        allFilesPath = Directory.GetFiles(Application.dataPath +"/Resources/Level/");
    }


	// Use this for initialization
	void Start () 
    {
        StartCoroutine(FileDataInit.self.InitConfigInfo());
	}

    void Update()
    {
        if( FileDataInit.self.IsInitFinish )
        {
            // Clearing the flag makes this reveal run only once for each completed load.
            FileDataInit.self.IsInitFinish = false;

            buttonEnter.SetActiveRecursively(true);
            mCheck.gameObject.SetActiveRecursively(true);
        }
    }


    void OnChangeCheck()
    {
        levelNumber.SetActiveRecursively( mCheck.isChecked ? true : false );
    }



	void Button_Enter()
    {
        dontTouch.active = true;
        label_Warning.text = string.Empty;

        string path = Application.dataPath;
        
        // With the checkbox on and labels 2, 1 and 3 this gives "2_1_3", so the file sought is
        // Level_Big_2_1_3.txt. With the checkbox off, the empty string selects a new level.
        string indexLevel = (mCheck.isChecked ? label_big_number.text + "_" + label_big_difficulty.text + "_" + label_small_number.text : string.Empty);


        /* 如果索引号为空， 就是新关卡*/
        if( indexLevel == string.Empty )
        {
            using(File.CreateText( path + "/TempLevel.txt"));

            Map.LocalLevelName = string.Empty;
        }
        else
        {
            
            levelFileName = "Level_Big_" + indexLevel +".txt";
            


            /* 确保有这个等级 */
            if(  ! CheckLevelIsExists( levelFileName ) )
            {
                dontTouch.active = false;

                label_Warning.text = warningText;

                return;
            }            
            /* 获取数据到 临时存档的地址 */
            using( StreamWriter sw = File.CreateText(path + "/TempLevel.txt") )
            {
                StreamReader sr = File.OpenText( path +"/Resources/Level/" + levelFileName );

                sw.Write(sr.ReadToEnd());     
            }


            Map.LocalLevelName = "Level_Big_" + indexLevel;
        }


        Application.LoadLevel(nextScene);
    }



    /// <summary>
    /// Matches by substring against the paths cached in Awake and skips .meta entries, so files
    /// added after Awake are not found.
    /// </summary>
    bool CheckLevelIsExists( string targetName )
    {
        for( int i = 0; i != allFilesPath.Length; i++ )
        {
            if( !allFilesPath[i].Contains(".meta") )
            {
                if( allFilesPath[i].Contains(targetName) )
                {
                    return true;
                }
            }
        }



        return false;
    }




    void Button_Test()
    {
        
    }
}
