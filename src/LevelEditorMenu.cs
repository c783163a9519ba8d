/*
 * Level-editor menu: popup lists pick a building type, model and level and pass them to
 * LevelEditor.self.BuyBuilding, and a settings panel edits the level of a selected building. Hero
 * houses (Army_04) get hero data kept in heroHouseInfoDictionary, keyed by the house's object id;
 * it is filled from JSON strings, edited from the hero labels and written as uid-prefixed JSON
 * lines to TempLevel.txt. Deleting a hero house moves its hero uid into heroInfoDeleteList.
 * ShowBuildingInfo must run before the set-building and save-hero buttons, because it stores the
 * checkBuilding they use.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using LitJson;
using System.Collections.Generic;

public partial class LevelEditorMenu : MonoBehaviour 
{
	#region BuildingNameKey
	/// <summary>
	/// Label texts for a hero house with and without hero data, shown in label_HaveHero.
	/// </summary>
	public string none_ch;
	public string have_ch;
	/// <summary>
	/// Scene name loaded by Button_Back.
	/// </summary>
	public string previousScene;
	#endregion
	
	[HideInInspector]
	public static LevelEditorMenu self;
	
	public GameObject dontTouch;
	
	public UIPopupList buildingType_PopList;
	public UIPopupList serialNumber_PopList;
	public UIPopupList big_Number_PopList;
	public UIPopupList big_Difficulty_PopList;
	public UIPopupList small_Number_PopList;
	public UIPopupList level_PopList;
	public UILabel label_big_number;
	public UILabel label_big_difficulty;
	public UILabel label_small_number;
	
	public UILabel label_LevelId;
	public UILabel label_Warning;
	
	public GameObject button_Ok;
	
	//index buildingInfo
	public GameObject setPanel;
	public GameObject setBuildingLevel;
	public GameObject button_ShowHeroInfo;
	
	//hero info
	public GameObject heroInfoPanel;
	public GameObject setSkillInfoPanel;
	
	//save panel
	public GameObject savePanel;
	public Info_SkillTest mInfo_SkillTest;
	
	public UILabel label_Level_Reset;
	
	//对应英雄小屋里面的英雄信息
	public UILabel label_HaveHero;
	public UILabel label_HeroId;
	public UILabel label_HeroLevel;
	public UILabel label_HeroStarLevel;
	public UILabel label_HeroSkillList;
	
	public AllBuildingName[] armyNameList;
	public AllBuildingName[] defenseNameList;
	public AllBuildingName[] resourceNameList;
	
	public AllBuildingName[] decorateNameList;
	
	public AllBuildingName[] obstacleNameList;
	
	public string warning_Success;
	public string warning_Failed;
	
	//写文件时候使用的变量
	private bool isSaving;
	/// <summary>
	/// Building picked in ShowBuildingInfo; Button_OK_SetBuilding and Button_SaveHeroInfo
	/// dereference it.
	/// </summary>
	private Building checkBuilding;
	
	/// <summary>
	/// Reused buffer of non-empty lines from TempLevel.txt, cleared before each read.
	/// </summary>
	private List<string> readLines;
	private string writeData;
	
	#region LocalLevelHeroInfo
	//键：房子的objectID
	private Dictionary<string, HeroInfoEx> heroHouseInfoDictionary;
	//待删除列表：（可以删除heroHouseInfoDictionary中对应的）
	private List<string> heroInfoDeleteList;
	#endregion
	
	void Awake()
	{
		self = this;
		
		readLines = new List<string>();
		
		heroHouseInfoDictionary = new Dictionary<string, HeroInfoEx>();
		heroInfoDeleteList = new List<string>();
	}
	
	// Use this for initialization
	void Start () 
	{
		heroInfoPanel.SetActiveRecursively(false);
		
		Debug.Log("Line | Map.LocalLevelName : " + Map.LocalLevelName);
		string nameStr = Map.LocalLevelName;
		if (nameStr.Equals(string.Empty))
		{
			return;
		}
		//从级别Level_Level_Big_01_Normal_01获取信息
		//去掉Level_Level_Big_
		nameStr = nameStr.Substring(nameStr.IndexOf('g')+2);
		//获取01
		big_Number_PopList.selection = nameStr.Substring(0, nameStr.IndexOf('_'));
		
		//去掉01
		nameStr = nameStr.Substring(nameStr.IndexOf('_')+1);
		//获取Normal
		big_Difficulty_PopList.selection = nameStr.Substring(0, nameStr.IndexOf('_'));
		
		//去掉Normal
		nameStr = nameStr.Substring(nameStr.IndexOf('_')+1);
		//剩余01
		small_Number_PopList.selection = nameStr;
	}
		
	#region save and get
	//保存文件-----------------------------------------------------------
	private void Button_ShowSavePanel()
	{
		savePanel.SetActiveRecursively(true);
		label_LevelId.text = "Level_Big_" + label_big_number.text + "_" + 
							 label_big_difficulty.text + "_" + label_small_number.text;
	}
	private void Button_Cancel()
	{
		savePanel.SetActiveRecursively(false);
	}
	
	//添加建筑物----------------------------------------------------------
	private void OnSelectionChange_BuildingType()
	{
		label_Warning.text = string.Empty;
		
		// "None" hides the OK button and both lists. "Town" shows only the level list, and
		// "WorkHouse" neither list. Every other type refills the serial list from its name array
		// and selects its first entry, so each array needs at least one element.
		if (buildingType_PopList.selection == "None")
		{
			button_Ok.SetActiveRecursively(false);
			serialNumber_PopList.gameObject.SetActiveRecursively(false);
			level_PopList.gameObject.SetActiveRecursively(false);
		}
		else if (buildingType_PopList.selection == "Town")
		{
			button_Ok.SetActiveRecursively(true);
			serialNumber_PopList.gameObject.SetActiveRecursively(false);
			level_PopList.gameObject.SetActiveRecursively(true);
		}
		else if (buildingType_PopList.selection == "WorkHouse")
		{
			button_Ok.SetActiveRecursively(true);
			serialNumber_PopList.gameObject.SetActiveRecursively(false);
			level_PopList.gameObject.SetActiveRecursively(false);
		}
		else if (buildingType_PopList.selection == "Resource")
		{
			button_Ok.SetActiveRecursively(true);
			serialNumber_PopList.gameObject.SetActiveRecursively(true);
			level_PopList.gameObject.SetActiveRecursively(true);
			
			serialNumber_PopList.items.Clear();
			for (int i = 0; i!=resourceNameList.Length; i++)
			{
				serialNumber_PopList.items.Add(resourceNameList[i].ToString());
			}
			serialNumber_PopList.selection = resourceNameList[0].ToString();
		}
		else //今后的建筑只需在这里添加判断，然后添加for循环即可
		{
			button_Ok.SetActiveRecursively(true);
			serialNumber_PopList.gameObject.SetActiveRecursively(true);
			level_PopList.gameObject.SetActiveRecursively(true);
			
			serialNumber_PopList.items.Clear();
			
			if (buildingType_PopList.selection == "Army")
			{
				for (int i = 0; i!=armyNameList.Length; i++)
				{
					serialNumber_PopList.items.Add(armyNameList[i].ToString());
				}
				serialNumber_PopList.selection = armyNameList[0].ToString();
			}
			
			if (buildingType_PopList.selection == "Defense")
			{
				for (int i = 0; i!=defenseNameList.Length; i++)
				{
					serialNumber_PopList.items.Add(defenseNameList[i].ToString());
				}
				serialNumber_PopList.selection = defenseNameList[0].ToString();
			}
			
			if (buildingType_PopList.selection == "Decorate")
			{
				for (int i = 0; i!=decorateNameList.Length; i++)
				{
					serialNumber_PopList.items.Add(decorateNameList[i].ToString());
				}
				serialNumber_PopList.selection = decorateNameList[0].ToString();
			}
			
			if (buildingType_PopList.selection == "Obstacle")
			{
				for (int i = 0; i!=obstacleNameList.Length; i++)
				{
					serialNumber_PopList.items.Add(obstacleNameList[i].ToString());
				}
				serialNumber_PopList.selection = obstacleNameList[0].ToString();
			}
		}
		
		//改变等级数
		if (buildingType_PopList.selection == "Town")
		{
			// Town levels are filled here; for types with a serial list the level list is rebuilt
			// in OnSelectionChange_SerialNumber.
			var levelNum = 30;
			
			level_PopList.items.Clear();
			for(int i = 0; i!=levelNum; i++)
			{
				level_PopList.items.Add((i+1).ToString());
			}
			level_PopList.selection = "1";
		}
	}
	
	//改变序列化显示信息
	private void OnSelectionChange_SerialNumber()
	{
		var num = 0;
		
		//改变建筑物级别总数
		//Army_04、Defense_06、装饰物、障碍物：1级，其他默认：30
		num = serialNumber_PopList.selection.Equals(AllBuildingName.Army_04.ToString())
		   || serialNumber_PopList.selection.Equals(AllBuildingName.Defense_06.ToString())
		   || serialNumber_PopList.selection.Contains("Decorate")
		   || serialNumber_PopList.selection.Contains("Hinder") ? 1 : 30;
		//大本营9级
		num = serialNumber_PopList.selection.Equals(AllBuildingName.Defense_02.ToString()) ? 9 : num;

		level_PopList.items.Clear();
		// Items run "1".."num", e.g. num 9 gives "1" to "9".
		for(int i = 0; i != num; i++)
		{
			level_PopList.items.Add((i+1).ToString());
		}
		level_PopList.selection = "1";
	}
	
	//显示建筑物攻击范围
	private void Button_ShowRange()
	{
		StartCoroutine(LineRange.self.ShowLineRange());
	}
	//隐藏建筑物攻击范围
	private void Button_HideRange()
	{
		StartCoroutine(LineRange.self.HideLineRange());
	}
	
	//确定添加建筑物
	private void Button_OK()
	{
		// Parsed before the type is checked, so the serial list's selection must name an
		// AllBuildingName value in every branch or Enum.Parse throws.
		AllBuildingName buildingName = (AllBuildingName)Enum.Parse(typeof(AllBuildingName), serialNumber_PopList.selection);
		
		//WorkHouse特殊处理
		if (buildingType_PopList.selection == "WorkHouse")
		{
			// A worker house is always bought at level 1.
			LevelEditor.self.BuyBuilding(AllBuildingName.WorkerHouse, 1);
		}
		//Town特殊处理
		else if (buildingType_PopList.selection == "Town")
		{
			// Only one Town may exist; a second request does nothing.
			if (LevelEditor.self.isHaveTown)
			{
				return;
			}
			else
				LevelEditor.self.BuyBuilding(AllBuildingName.Town, int.Parse(level_PopList.selection));
		}
		else
		{
			LevelEditor.self.BuyBuilding(buildingName, int.Parse(level_PopList.selection));
		}
	}
	
	//返回菜单场景
	private void Button_Back()
	{
		// The blocker object is enabled before the scene switch starts.
		dontTouch.active = true;
		
		if (ObjectPools.self != null)
		{
			Destroy(ObjectPools.self.gameObject);
		}
		
		Application.LoadLevelAsync(previousScene);
	}
	
	//删除建筑物
	private void Button_Delete()
	{
		if (LevelEditor.self.CheckBuildingManager == null)
		{
			Debug.LogWarning("Line 169 ---< " + gameObject.name + " >--- | Warning : LevelEditor.self.CheckBuildingManager == null!");
			return;
		}

		// For a hero house, its hero's uid goes into the delete list and its dictionary entry is
		// dropped before the building is removed.
		if (LevelEditor.self.CheckBuildingManager.MType == AllBuildingName.Army_04)
		{
			HeroInfoEx heroInfo = null;
			//先取出对应key的heroInfo，然后把这个key放入待删除列表
			if (heroHouseInfoDictionary.TryGetValue(LevelEditor.self.CheckBuildingManager.ObjectId, 
				out heroInfo))
			{
				heroInfoDeleteList.Add(heroInfo.uid);
				heroHouseInfoDictionary.Remove(LevelEditor.self.CheckBuildingManager.ObjectId);
			}
		}
		
		LevelEditor.self.CheckBuildingManager.CancelConstructionInLevelEditor();
		HideBuildingInfo();
	}
	
	
	//建筑信息 index place
	public void ShowBuildingInfo(Building checkBuilding)
	{
		//如果是工人小屋、幻影祭坛，不做操作
		if (checkBuilding.MType == AllBuildingName.Defense_06
		    || checkBuilding.MType == AllBuildingName.WorkerHouse
		    || checkBuilding.MType.ToString().Contains("Decorate")
		    || checkBuilding.MType.ToString().Contains("Hinder"))
		{
			return;
		}

		this.checkBuilding = checkBuilding;
		setPanel.SetActiveRecursively(true);
		
		// Hero houses show the hero button and hide the level setter; other buildings get the
		// reverse.
		button_ShowHeroInfo.SetActiveRecursively(checkBuilding.MType == AllBuildingName.Army_04 ? true : false);
		setBuildingLevel.SetActiveRecursively(checkBuilding.MType == AllBuildingName.Army_04 ? false : true);
		label_Level_Reset.text = checkBuilding.Level.ToString();
		
		//如果是英雄小屋
		if (checkBuilding.MType == AllBuildingName.Army_04)
		{
			//显示对应的heroInfo
			var haveHero = ShowHeroInfoToLocal(checkBuilding.ObjectId);
			label_HaveHero.text = haveHero ? have_ch : none_ch;
			label_HaveHero.color = haveHero ? Color.white : Color.red;
		}
	}
	public void HideBuildingInfo()
	{
		setPanel.SetActiveRecursively(false);
	}
	
	//校验判断->.OK->设置信息
	private void Button_OK_SetBuilding()
	{
		//如果是工人小屋、幻影祭坛、英雄小屋，不做操作
		if (checkBuilding.MType == AllBuildingName.Defense_06
		    || checkBuilding.MType == AllBuildingName.WorkerHouse
		    || checkBuilding.MType == AllBuildingName.Army_04
		    || checkBuilding.MType.ToString().Contains("Decorate")
		    || checkBuilding.MType.ToString().Contains("Hinder"))
		{
			return;
		}
		
		// int.Parse throws if the label is not a number. Out-of-range values are clamped, e.g. 45
		// becomes 30, or 9 for Defense_02, and written back so the label shows the stored level;
		// the value always fits in a byte.
		var level = int.Parse(label_Level_Reset.text);
		if (checkBuilding.MType == AllBuildingName.Defense_02)
		{
			level = Mathf.Clamp(level, 1, 9);
		}
		else
		{
			level = Mathf.Clamp(level, 1, 30);
		}
		
		label_Level_Reset.text = level.ToString();
		checkBuilding.Level = (byte)level;
	}

	//HeroMenu------------------------------------------------------------
	private void Button_ShowHeroMenu()
	{
		heroInfoPanel.SetActiveRecursively(true);
	}
	private void Button_Close_HeroPanel()
	{
		heroInfoPanel.SetActiveRecursively(false);
	}

	private void Button_SetHeroSkill()
	{
		setSkillInfoPanel.SetActiveRecursively(true);
		// The skill editor starts from the skill text currently on the hero label.
		mInfo_SkillTest.Init(label_HeroSkillList.text);
	}
	
	//从local或者服务器获取hero存储对应的关系信息
	public void ReadLocalLevelHeroInfo(List<string> localLevelHeroInfoList)
	{
		// An empty list returns before the clears, so the existing hero data and delete list are
		// kept.
		if (localLevelHeroInfoList.Count == 0)
		{
			return;
		}

		//需要先情况clear
		heroInfoDeleteList.Clear();
		heroHouseInfoDictionary.Clear();

		//读取已添加的boss信息
		JsonData j;
		HeroInfoEx heroInfo = null;
		for (int i = 0; i != localLevelHeroInfoList.Count; i++)
		{
			// Each entry must be a JSON object with heroID, lv, starLv, skillInfo, uid,
			// equipmentID and houseObjectId; heroID must name an AllSoldierNames value.
			j = JsonMapper.ToObject<JsonData>(localLevelHeroInfoList[i]);
			heroInfo = new HeroInfoEx();
			heroInfo.id = (AllSoldierNames)Enum.Parse(typeof(AllSoldierNames), (string)j["heroID"]);
			heroInfo.level = (int)j["lv"];
			heroInfo.starLevel = (int)j["starLv"];
			heroInfo.skillInfo = (string)j["skillInfo"];
			heroInfo.uid = (string)j["uid"];
			heroInfo.equipInfo = (string)j["equipmentID"];
			heroInfo.houseObjectId = (string)j["houseObjectId"];
			//添加到键值对
			heroHouseInfoDictionary.Add(heroInfo.houseObjectId, heroInfo);
		}
	}
	
	//获取房子的objectId，并显示出对应的hero信息，否则默认创建hero信息
	//返回值标识是否已经为当前的房子创建了heroInfo
	private bool ShowHeroInfoToLocal(string houseObjectId)
	{
		HeroInfoEx heroInfo = null;
		var haveHero = false;
		
		if (heroHouseInfoDictionary.TryGetValue(houseObjectId, out heroInfo))
		{
			//对应上显示的类容,把读取出的信息记录到界面显示
			label_HeroId.text = heroInfo.id.ToString();
			label_HeroLevel.text = heroInfo.level.ToString();
			label_HeroStarLevel.text = heroInfo.starLevel.ToString();
			label_HeroSkillList.text = heroInfo.skillInfo.ToString();
			
			haveHero = true;
		}
		else
		{
			// Default values are only displayed, not stored; an entry exists only after
			// SaveHeroInfoForArmy_04 runs for this house.
			label_HeroId.text = "Hero001";
			label_HeroLevel.text = "1";
			label_HeroStarLevel.text = "1";
			label_HeroSkillList.text = "Sk1001,";
		}
		
		return haveHero;
	}
	
	//作何的hero信息均保存到对应的箱子，最后确定保存时提交到服务器
	private void Button_SaveHeroInfo()
	{
		Debug.LogWarning("Button_SaveHeroInfo | name : " + checkBuilding.name 
		                 + " | type : " + checkBuilding.MType.ToString()
		                 + " | ObjectId : " + checkBuilding.ObjectId);
		//保存当前建筑的key
		SaveHeroInfoForArmy_04(checkBuilding.ObjectId);
	}
	
	//-------------------------only 英雄小屋 |--------------------
	//UI上显示的hero信息保存到对应的箱子
	private void SaveHeroInfoForArmy_04(string houseObjectId)
	{
		//限制范围------------
		var starLevel = int.Parse(label_HeroStarLevel.text);
		// Star level is clamped to 1..5 and level to 1..300, e.g. star 7 is stored as 5; the
		// labels keep the typed values.
		starLevel = Mathf.Clamp(starLevel, 1, 5);
		
		var level = int.Parse(label_HeroLevel.text);
		level = Mathf.Clamp(level, 1, 300);
		//--------------------
		
		HeroInfoEx heroInfo = null;
		//param:1
		if (heroHouseInfoDictionary.TryGetValue(houseObjectId, out heroInfo))
		{
			//修改
			heroInfo.id = (AllSoldierNames)Enum.Parse(typeof(AllSoldierNames), label_HeroId.text);
			// An existing entry is updated in place and keeps its uid, equipInfo and
			// houseObjectId.
			heroInfo.starLevel = starLevel;
			heroInfo.level = level;
			heroInfo.skillInfo = label_HeroSkillList.text;
		}
		else
		{
			//创建并添加
			//注意初始化uid,equipInfo,houseObjectId
			heroInfo = new HeroInfoEx();
			heroInfo.id = (AllSoldierNames)Enum.Parse(typeof(AllSoldierNames), label_HeroId.text);
			heroInfo.starLevel = starLevel;
			heroInfo.level = level;
			heroInfo.skillInfo = label_HeroSkillList.text;
			
			// The new uid is "Hero_" followed by the first six characters of Map.getUUID().
			heroInfo.uid = "Hero_" + Map.getUUID().Substring(0, 6);
			heroInfo.equipInfo = "null";
			heroInfo.houseObjectId = houseObjectId;
			//添加
			heroHouseInfoDictionary.Add(houseObjectId, heroInfo);
		}
	}

	
	//获取heroInfo对象，转json，存储到关卡文件
	private void SaveHeroInfoToLocal(string houseObjectId)
	{
		HeroInfoEx heroInfo = null;
		//如果该key不存在，则表示该房子无英雄
		if (!heroHouseInfoDictionary.TryGetValue(houseObjectId, out heroInfo))
		{
			return;
		}

		JsonWriter heroJW = null;
		StringBuilder heroSB = null;
		
		//包装一个heroInfo对象
		heroSB = new StringBuilder();
		heroJW = new JsonWriter(heroSB);
		
		heroJW.WriteObjectStart();
		heroJW.WritePropertyName("heroID");
		heroJW.Write(heroInfo.id.ToString());
		heroJW.WritePropertyName("lv");
		heroJW.Write(heroInfo.level);
		heroJW.WritePropertyName("starLv");
		heroJW.Write(heroInfo.starLevel);
		heroJW.WritePropertyName("uid");
		heroJW.Write(heroInfo.uid);
		heroJW.WritePropertyName("equipmentID");
		heroJW.Write(heroInfo.equipInfo);
		heroJW.WritePropertyName("skillInfo");
		heroJW.Write(heroInfo.skillInfo);
		heroJW.WritePropertyName("houseObjectId");
		heroJW.Write(heroInfo.houseObjectId);
		heroJW.WriteObjectEnd();
		
		// The line is the uid followed directly by the JSON object, so the text before the first
		// '{' identifies the hero.
		var finalWriteHeroInfo = heroInfo.uid + heroSB;
		
		//写入到关卡文件-----------------------------------------
		string filePath = Application.dataPath; //获取d:/***/Asset
		// Desktop builds use Application.dataPath; Android and iPhone use persistentDataPath.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filePath = Application.persistentDataPath;
		}

		var bo = true;
		readLines.Clear();
		
		//1读文件
		string line = null;
		string fileName = "/TempLevel.txt";
		//创建StreamReader对象
		//使用StreamReader类来读取文件
		using (StreamReader sr = File.OpenText(filePath + fileName))
		{
			while ((line = sr.ReadLine()) != null) 
			{
				//去掉空行------------
				if (line == string.Empty)
				{
					continue;
				}
				readLines.Add(line);
			}
		}
		
		//2写文件
		using (StreamWriter sw = new StreamWriter(filePath + fileName))
		{
			for(int i = 0; i < readLines.Count; i++)
			{
				//如果uid是以文件中某行开头 则替换修改
				if ( heroInfo.uid == readLines[i].Substring(0, readLines[i].IndexOf('{')) )
				{
					readLines[i] = finalWriteHeroInfo;
					bo = false;
				}
				sw.WriteLine(readLines[i]);
			}
			
			if (bo || readLines.Count == 0)
			{
				// Appended when no line matched, which includes an empty file.
				sw.WriteLine(finalWriteHeroInfo);
			}
		}
	}
	
	private void Button_SaveFile()
	{
		// isSaving blocks a second Save coroutine while one is already running.
		if(isSaving)
		{
			return;
		}
		
		isSaving = true;
		dontTouch.active = true;

		StartCoroutine(Save());
	}
	#endregion
}
