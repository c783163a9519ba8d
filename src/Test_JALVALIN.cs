/*
 * Sets up a test scene: it copies UI tip entries from a JSON resource into PlayerPrefs, feeds
 * level data and starting values to the battle menu, seeds PlayerPrefs and the PlayerInfoForUI
 * singleton with fixed test values, and hides every panel. Each click handler then shows one panel
 * and calls its Init; the equipment, chest and hero handlers also open it through PopupEffect. The
 * gold label shown at startup reads back the PlayerPrefs value written earlier in Start, so those
 * two steps depend on each other.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public class Test_JALVALIN : MonoBehaviour {

	public GameObject m_EquipmentStrengthen;
	public GameObject m_TreasureHunt;
	public GameObject m_HeroRecruited;
	public GameObject m_BattleMenu;

	public List<string> keyList = new List<string>();
	public List<string> dataList = new List<string>();
	public List<SubmitDataType>	typeList = new List<SubmitDataType>();


	// Use this for initialization
	void Start () 
	{
		#region UI Tips
		TextAsset textTip = Resources.Load("UITips") as TextAsset;
		string dataTip = textTip.text;
		JsonData strJsonTip = JsonMapper.ToObject<JsonData>(dataTip);
		JsonData jsonTip = strJsonTip["data"];
		
		// Each element of the "data" array is turned back into JSON and stored under "Text_" plus
		// its tReverseId, so an entry with a repeated id overwrites the earlier one.
		for (int i = 0; i != jsonTip.Count; ++i) 
		{
			dataTip = JsonMapper.ToJson(jsonTip[i]);
			
			PlayerPrefs.SetString("Text_" + (string)jsonTip[i]["tReverseId"],dataTip);
		}
		dataTip = null;
		// The text has already been copied into a string, so the asset can be unloaded here.
		Resources.UnloadAsset(textTip);
		#endregion
		#region 读取关卡数据
		TextAsset text = Resources.Load("JALVALIN_BattleTest") as TextAsset;
		string data = text.text;
		JsonData strJson = JsonMapper.ToObject<JsonData>(data);
		// The level file is split into its "data_small" and "data_big" parts, each turned back
		// into a JSON string; InitBattleDatas takes the big part first.
		string strSmallJsonData = JsonMapper.ToJson(strJson["data_small"]);
		string strESJsonData = JsonMapper.ToJson(strJson["data_big"]);	
		data = null;
		Resources.UnloadAsset(text);
		#endregion

		#region 初始化闯关数据
		int nCurLevel = 0;	// 从第0关开始
		int nCurPage = 1;
		int nCurTotalGolds = 1000;
		// The run starts at level 0, page 1, with 1000 gold, the same gold value written to
		// PlayerPrefs below.
		m_BattleMenu.GetComponent<BattleMenu_JALVALIN>().InitBattleDatas(strESJsonData,strSmallJsonData,nCurLevel,nCurPage,nCurTotalGolds);
		#endregion
		
		PlayerPrefs.SetInt("GetTotalGolds",1000);
		PlayerPrefs.SetInt("TotalGems",9999999);
		PlayerPrefs.SetInt("UserLevel",40);
		PlayerPrefs.SetString("CurUserName","testuser");
		
		#region 读取CD相关数据
		// One start time is shared by every cooldown. Each cooldown is set to 0, and the string
		// uses DateTime's default, culture-dependent format.
		string strBeginTime = System.DateTime.Now.ToString();

		PlayerPrefs.SetString("TreasureHuntCDBegin",strBeginTime);
		PlayerPrefs.SetInt("TreasureHuntCD",0);

		PlayerPrefs.SetString("HeroRecruiedCDBegin_1",strBeginTime);
		PlayerPrefs.SetInt("HeroRecruiedCD_1",0);

		PlayerPrefs.SetString("HeroRecruiedCDBegin_2",strBeginTime);
		PlayerPrefs.SetInt("HeroRecruiedCD_2",0);


		PlayerPrefs.SetString("HeroRecruiedCDBegin_3",strBeginTime);
		PlayerPrefs.SetInt("HeroRecruiedCD_3",0);	
		
		PlayerPrefs.SetInt("HeroRecruiedFreeTimes",5);
		#endregion -----------------------
	
		// 关闭所有要打开的界面---方便直接操作
		m_EquipmentStrengthen.SetActiveRecursively(false);
		m_TreasureHunt.SetActiveRecursively(false);
		m_HeroRecruited.SetActiveRecursively(false);
		m_BattleMenu.SetActiveRecursively(false);
		
		
		PlayerInfoForUI.GetSingleton().MaxEquipmentNum = 30;
		PlayerInfoForUI.GetSingleton().MaxHeroNum = 10;
				
		// Each equipment entry gets its name and level before InitEquipmentInfo is called, then it
		// is added to the singleton's map under a fixed key.
		EquipmentInfoForUI t_euqp_Info = new EquipmentInfoForUI();
		t_euqp_Info.name = "Eq1001_1";
		t_euqp_Info.level = 1;
		t_euqp_Info.InitEquipmentInfo();
		PlayerInfoForUI.GetSingleton().equipmentInfoMap.Add("09bc949d78f3",t_euqp_Info);
		
		EquipmentInfoForUI t_euqp_Info1 = new EquipmentInfoForUI();
		t_euqp_Info1.name = "Eq1005_1";
		t_euqp_Info1.level = 5;
		t_euqp_Info1.InitEquipmentInfo();
		PlayerInfoForUI.GetSingleton().equipmentInfoMap.Add("0c2def7fe13b",t_euqp_Info1);
		
		EquipmentInfoForUI t_euqp_Info2 = new EquipmentInfoForUI();
		t_euqp_Info2.name = "Eq1009_1";
		t_euqp_Info2.level = 1;
		t_euqp_Info2.InitEquipmentInfo();
		PlayerInfoForUI.GetSingleton().equipmentInfoMap.Add("138332a44da1",t_euqp_Info2);
		
		// This shows the 1000 written to "GetTotalGolds" above, so it must run after that write.
		GameObject.Find("LabelNumTest").GetComponent<UILabel>().text = PlayerPrefs.GetInt("GetTotalGolds").ToString();
	}

	// Update is called once per frame
	void Update () 
	{}

	void OnClickEquipment(GameObject obj)
	{
		m_EquipmentStrengthen.SetActiveRecursively(true);

		EquipmentStrengthen t_EquipmentStrengthen = m_EquipmentStrengthen.GetComponent<EquipmentStrengthen>();
		t_EquipmentStrengthen.Init();
		
		PopupEffect.self.OpenPanel(m_EquipmentStrengthen,obj);
	}
	
	void OnClickChests(GameObject obj)
	{
		m_TreasureHunt.SetActiveRecursively(true);

		TreasureHunt t_TreasureHunt = m_TreasureHunt.GetComponent<TreasureHunt>();
		t_TreasureHunt.Init();
		
		PopupEffect.self.OpenPanel(m_TreasureHunt,obj);
	}
	
	void OnClickHero(GameObject obj)
	{
		m_HeroRecruited.SetActiveRecursively(true);
		m_HeroRecruited.GetComponent<HeroRecreation>().Init();
		// Unlike the equipment and chest handlers, this passes null as the source object to
		// OpenPanel.
		PopupEffect.self.OpenPanel(m_HeroRecruited,null);
	}
	
	void OnClickNumber()
	{
		// Sets 1000 as the label's target number.
		GameObject.Find("LabelNumTest").GetComponent<NumberChange>().SetTargetNum(1000);
	}
	
	/// <summary>
	/// The battle menu is shown and initialised without going through PopupEffect.
	/// </summary>
	void OnClickBattle()
	{
		m_BattleMenu.SetActiveRecursively(true);
		m_BattleMenu.GetComponent<BattleMenu_JALVALIN>().Init();
	}
}
