using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// Tracks one RecoverTime per hero; self points at the last instance to run Awake.
/// </summary>
public class HeroRecover : MonoBehaviour 
{
	[HideInInspector]
	public static HeroRecover self;

	/// <summary>
	/// 英雄召回完成时 的按钮列表.
	/// </summary>
	public List<ButtonName> heroBtnList;
	
	/// <summary>
	/// 英雄召回中 的按钮列表.
	/// </summary>
	public List<ButtonName> heroRecoverBtnList;

	/// <summary>
	/// One entry per hero. The village's hero, shown again by its house, replaces its entry; a second
	/// Init of a card's timer for the same hero throws on Add until Reset clears the entry.
	/// </summary>
	private Dictionary<AllSoldierNames, RecoverTime> recoverDictionary;

	/// <summary>
	/// 缓存所有英雄的召回时间.
	/// </summary>
	private Dictionary<AllSoldierNames, int> recoverTimeDic;

	public Dictionary<AllSoldierNames, int> RecoverTimeDic {
		get {
			return recoverTimeDic;
		}
		set {
			recoverTimeDic = value;
		}
	}

	private List<string> keyList = new List<string>();
	private List<string> dataList = new List<string>();
	private List<SubmitDataType> typeList = new List<SubmitDataType>();

	private void Awake()
	{
		self = this;
		recoverDictionary = new Dictionary<AllSoldierNames, RecoverTime>();
		recoverTimeDic = new Dictionary<AllSoldierNames, int> ();
	}
	
	/// <summary>
	/// 清除缓存数据 （ 可开放调用接口 ）
	/// </summary>
	public void Reset()
	{
		// Only the timers are cleared; recoverTimeDic keeps its cached times.
		recoverDictionary.Clear();
	}
	
	/// <summary>
	/// 初始化 英雄召回 状态.
	/// </summary>
	/// <param name="humanTrans">Human trans.</param>
	/// <param name="mArmyMan">英雄类.</param>
	public void Init(Transform humanTrans, ArmyMan mArmyMan)
	{
		GameObject recoverObj = ObjectPools.self.GetNeedObject("RecoverTime");
		recoverObj.transform.parent = humanTrans;
		// Puts the countdown 0.6 units above the unit's life bar.
		recoverObj.transform.localPosition = mArmyMan.lifeBarPos + Vector3.up * 0.6f;

        AllSoldierNames mSoldierName = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), mArmyMan.MType);
		RecoverTime rt = recoverObj.GetComponent<RecoverTime>();
		
		// recoverTimeDic must already hold this hero, or the lookup throws before the timer is
		// stored.
		rt.Init(mSoldierName, mArmyMan.StarLevel, mArmyMan.LifeBar, GetHeroLeftTime(mSoldierName));
		
		recoverDictionary[mSoldierName] = rt;
	}
	
	/// <summary>
	/// 初始化 英雄召回 状态.
	/// </summary>
	/// <param name="humanTrans">Human trans.</param>
	/// <param name="tempSoldierName">英雄名.</param>
	public void Init(Transform humanTrans, AllSoldierNames tempSoldierName, int level, UILabel label, int index)
	{
		GameObject recoverObj = ObjectPools.self.GetNeedObject("RecoverTime");
		recoverObj.transform.parent = humanTrans;
		// Moved far off along z, since this variant shows its time on the passed label instead.
		recoverObj.transform.localPosition = Vector3.forward * 10000;
		
		RecoverTime rt = recoverObj.GetComponent<RecoverTime>();
		
		rt.Init(tempSoldierName, level, label, GetHeroLeftTime(tempSoldierName), index);
		
		recoverDictionary.Add(tempSoldierName, rt);
	}
	
	/// <summary>
	/// 根据 输入的英雄名， 获取 英雄召回 对应 按钮列表 .
	/// </summary>
	/// <returns>英雄召回 对应 按钮列表 [召回完成状态 or 召回中状态 ].</returns>
	/// <param name="mSoldierName">英雄名.</param>
	public List<ButtonName> GetHeroBtnList(AllSoldierNames mSoldierName)
	{
		// Throws if the hero has no timer, so Init must run first.
		return recoverDictionary[mSoldierName].IsRecoverFinish ? heroBtnList : heroRecoverBtnList;
	}

	/// <summary>
	/// 获取 加速恢复 所需金币.
	/// </summary>
	/// <returns>英雄加速恢复所需金币数.</returns>
	/// <param name="mSoldierName">英雄名.</param>
	public int GetPowerReconverNeedGems(AllSoldierNames mSoldierName)
	{
		// The gem cost tracks the remaining seconds at the moment of the call.
		return WJ_Math.CalculateTimeConvertGemsCount(recoverDictionary[mSoldierName].LeftRecoverTime);
	}

	/// <summary>
	/// 获取当前 英雄名.
	/// </summary>
	/// <returns>当前英雄名.</returns>
	/// <param name="mSoldierName">英雄名.</param>
	public string GetCurSelectHeroName(AllSoldierNames mSoldierName)
	{
		return recoverDictionary[mSoldierName].HeroName;
	}

	public bool GetHeroRecoverState(string heroName, out string leftTime, out int costGems)
	{
        // heroName must be an exact enum member name.
        AllSoldierNames mHeroName = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), heroName);
		
		leftTime = recoverDictionary[mHeroName].LeftRecoverTimeStr;
		costGems = WJ_Math.CalculateTimeConvertGemsCount(recoverDictionary[mHeroName].LeftRecoverTime);
		
		return recoverDictionary[mHeroName].IsRecoverFinish;
	}
	
	/// <summary>
	/// 重置 对应英雄的 召回时间为 0 .
	/// </summary>
	/// <param name="mSoldierName">英雄名.</param>
	public void ResetSelectRecoverTime(AllSoldierNames mSoldierName)
	{
		// Only ends the local countdown; the server is told separately through SubmitCoolFinish.
		recoverDictionary[mSoldierName].Reset();
	}

	public int GetHeroLeftTime(AllSoldierNames mSoldierName)
	{
		return recoverTimeDic[mSoldierName];
	}

	/// <summary>
	/// 发送 完成冷却 的消息请求 【 （ 和服务器 ）】.
	/// </summary>
	/// <param name="mSoldierName">英雄名.</param>
	public void SubmitCoolFinish(AllSoldierNames mSoldierName) 
	{
		Debug.Log("Map.M_BattleMode : " + Map.M_BattleMode + " | mSoldierName : " + mSoldierName);
		
		// The three lists are reused and must stay parallel: key, value and type at the same
		// index.
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		
		keyList.Add("flag");
		dataList.Add(mSoldierName.ToString());
		typeList.Add(SubmitDataType.STRING);
		
		Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "restoreHeroReq");
	}

}
