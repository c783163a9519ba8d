/*
 * Runs the battle menu, with a PVE path that goes from big map to difficulty to stage and a PVP
 * path that searches for an opponent. InitBattleDatas must run before Init: it loads the battle
 * records into the PlayerInfoForUI singleton and takes the energy snapshot that Init turns into
 * current energy. After that, the handlers move curBigMap, curDifficulty and curSmallMap. These
 * build the ids "Level_Big_{map}_{difficulty}_{stage}" that index both the in-memory records and
 * the Config JSON. Fight and search first check for dead heroes, parking a continuation in
 * heroCallBack, and both end in LoadNextScene. Purchases subscribe to
 * ToolsManagers.SuccessCallBack and unsubscribe inside their handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class BattleMenu_JALVALIN : MonoBehaviour {
	
	public GameObject BigMapPanel;
	public GameObject SelectDifficultyPanel;
	public GameObject SelectSmallMapPanel;
	public GameObject BigMapLockedPanel;
	public GameObject DifficultyEnterBtn;
	public GameObject DifficultyGetRewardBtn;
	
	/// <summary>
	/// Entry i stands for big map i+1. OnBigMapSelect parses each object's name from character 4 on
	/// as a zero-based index, so the names must keep that shape.
	/// </summary>
	public GameObject[] BigMaps;
	/// <summary>
	/// Its length sets how many difficulties UpdateBigMapInfo scans per map.
	/// OnDifficultyLevelChecked parses each name from character 16 on as a zero-based index.
	/// </summary>
	public GameObject[] DifficultyLevel;
	
	public GameObject FightBtn;
	
	public GameObject NoEnergyPanel;
	public GameObject SharePanel;
	
	/// <summary>
	/// RewardSprite and RewardLabel are filled and hidden with the same index, so RewardSprite must
	/// be at least as long as RewardLabel, and both must cover the longest reward list.
	/// </summary>
	public UISprite[] RewardSprite;
	public UILabel[] RewardLabel;
	public EquipmentItemScript[] RewardEquipment;
	
	public GameObject PVPBackground;
	public GameObject PVPBottom;
	public GameObject PVEBackground;
	public GameObject[] PVEBigBG;
	
	public UILabel CupNum;
	public UILabel label_Price;
	public UILabel EnergyNum;
	public UILabel EnergyCountdown;
	
	public UILabel DifficultyTitel;
	
	public UILabel NoEnergyTips;
	
	public UILabel SmallBattleReward_1;
	public UILabel SmallBattleReward_2;
	public UILabel SmallBattleReward_3;
	public GameObject SmallBattleEquip;
	public Transform SmallBottomMask;
	/// <summary>
	/// Shows at most two items, because UpdateSmallBattleRewards parses no more than two names from
	/// equipGets.
	/// </summary>
	public EquipmentItemScript[] CanGetEquips;
	
	public UILabel MapLockTips;
	public UILabel MapLockGemUnlock;
	public UILabel MapLockShareUnlock;
	
	public GameObject BigMapEnterBtn;
	
	/// <summary>
	/// Seconds needed to recover one energy point. It is used by the catch-up in Init and by the
	/// per-frame countdown in Update, with energy capped at 20.
	/// </summary>
	private const int EnergyRecoveryInterval = 1800;
	
	/// <summary>
	/// These three are 1-based and together form the level ids; 0 means nothing has been chosen
	/// yet.
	/// </summary>
	private int curBigMap;
	private int curDifficulty;
	private int curSmallMap;
	
	/// <summary>
	/// startEnergy and energyRecoverTime are the values handed in at recoverBiginTime;
	/// energyRecoverTime is the number of seconds until the next point at that moment.
	/// </summary>
	private int startEnergy;
	private int curEnergy;
	/// <summary>
	/// The number of energy purchases so far; the price of the next one is read from "BuyHp_" +
	/// (count + 1).
	/// </summary>
	private int buyEnerygCount;
	private int energyRecoverTime;
	
	/// <summary>
	/// Seconds left until the next point. It is a double so Update can subtract fractional frame
	/// times.
	/// </summary>
	private double curRecoverTime;
	
	private int countDown;
	
	/// <summary>
	/// Kept as text and parsed back with DateTime.Parse in Init, so both steps rely on the same
	/// culture format.
	/// </summary>
	private string recoverBiginTime;
	
	/// <summary>
	/// Set by UpdateSmallBattleRewards from the stage's "power" field and compared against
	/// curEnergy before a fight.
	/// </summary>
	private int needEnergy;
	
	/// <summary>
	/// The attack cost set by RefreshData and spent in gold by ContinueAttack_Search.
	/// </summary>
	private int price;
	
	//该代理用于打开大地图或进行下一场战斗前,检测英雄是否全部存活
	private delegate void HasHeroDieCallBack();
	/// <summary>
	/// The action to resume once the dead-hero panel closes; HasHeroCloseCallBack invokes it and
	/// then clears it.
	/// </summary>
	private event HasHeroDieCallBack heroCallBack;
	public GameObject HasHeroDiePanel;
	public UILabel ReviverPrice;
	
	public UILabel LevelName;
	public Transform SelectBigMap;
	
	/// <summary>
	/// 是否触发新手关 step3
	/// </summary>
	[HideInInspector]
	public int triggerTutorial = 0;
	
	void OnEnable(){
		// Runs each time the menu is activated, so the attack price and the trophy count follow
		// the current town level.
		RefreshData();
	}
	
	private void Start() {
		
	}
	
	/// <summary>
	/// The countdown advances only while energy is below the cap of 20.
	/// </summary>
	void Update() {
		if (curEnergy < 20) {
			curRecoverTime -= Time.deltaTime;
			if (curRecoverTime <= 0) {
				++curEnergy;
				// Adding the overshoot carries it into the next period, so no time drifts.
				// Example: at 0.01 s left and a 0.03 s frame, the value reaches -0.02, one point
				// is added and 1799.98 s remain. At most one point is added per frame.
				curRecoverTime = EnergyRecoveryInterval + curRecoverTime;
			}
			// Once energy reaches 20, the countdown text is cleared.
			EnergyCountdown.text = curEnergy < 20 ? WJ_Math.FormatTime((int)curRecoverTime) : string.Empty;
		}
	}

	/// <summary>
	/// 根据ID从内存 PVEBattleInfoForUI 中取出战报
	/// </summary>
	/// <returns>
	/// The battle info.
	/// </returns>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	private PVEBattleInfoForUI GetBattleInfo(string id) {
		PlayerInfoForUI player = PlayerInfoForUI.GetSingleton();
		// An unknown id gives null instead of an exception, so a caller can probe a range of ids
		// for entries that are not there.
		if (!player.pveBattleMap.ContainsKey(id))
		{
			return null;
		}
		return player.pveBattleMap[id];
	}

	/// <summary>
	/// 根据ID从内存 PVESmallBattleInfoForUI 中取出战报 
	/// </summary>
	/// <returns>
	/// The small battle.
	/// </returns>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	private PVESmallBattleInfoForUI GetSmallBattle(string id) {
		PlayerInfoForUI player = PlayerInfoForUI.GetSingleton();
		// Same null-on-missing rule as GetBattleInfo, applied to the stage records.
		if (!player.pveSmallBattleMap.ContainsKey(id))
		{
			return null;
		}
		return player.pveSmallBattleMap[id];
	}
	
	/// <summary>
	/// 进入侧边栏调用的方法............
	/// </summary>
	/// <param name='bigData'>
	/// 大地图战报
	/// </param>
	/// <param name='smallData'>
	/// 小地图战报
	/// </param>
	/// <param name='energy'>
	/// 体力
	/// </param>
	/// <param name='buyCount'>
	/// 购买次数
	/// </param>
	/// <param name='recoverTime'>
	/// 恢复时间
	/// </param>
	public void InitBattleDatas(string bigData, string smallData, int energy, int buyCount, int recoverTime) {
		// Replaces the maps that every later GetBattleInfo and GetSmallBattle lookup reads.
		PlayerInfoForUI.GetSingleton().InitPveBattleData(bigData);
		PlayerInfoForUI.GetSingleton().InitPveSmallBattleData(smallData);
		startEnergy = energy;
		buyEnerygCount = buyCount;
		energyRecoverTime = recoverTime;
		// Marks the moment the energy values were true; Init subtracts it to learn how much time
		// has passed.
		recoverBiginTime = DateTime.Now.ToString();
		
		// A tutorial step is flagged only when its tutorial state matches and its trigger stage
		// has never been played.
		if (Map.TutorialState == 3 && TriggerTutorial3()) {
			triggerTutorial = 3;
		}
		if (Map.TutorialState == 5 && TriggerTutorial5()) {
			triggerTutorial = 5;
		}
	}
	
	/// <summary>
	/// 用来初始化
	/// 打开面板
	/// </summary>
	public void Init() {
		// Every panel is hidden first, so only the big-map panel is visible after
		// UpdateBigMapInfo.
		BigMapPanel.SetActiveRecursively(false);
		SelectDifficultyPanel.SetActiveRecursively(false);
		SelectSmallMapPanel.SetActiveRecursively(false);
		BigMapLockedPanel.SetActiveRecursively(false);
		NoEnergyPanel.SetActiveRecursively(false);
		HasHeroDiePanel.SetActiveRecursively(false);
		SharePanel.SetActiveRecursively(false);
		
		// These textures are loaded on each open and released again in OnClose, or in
		// OnBigMapEnter for the PVE ones.
		Texture2D mapTexture = Resources.Load("Image_JALVALIN/pvp_bg") as Texture2D;
		PVPBackground.GetComponent<UITexture>().material.mainTexture = mapTexture;
		Texture2D bottomTexture = Resources.Load("Image_JALVALIN/pvp_bg_bottom") as Texture2D;
		PVPBottom.GetComponent<UITexture>().material.mainTexture = bottomTexture;
		
		Texture2D bg = Resources.Load("Image_JALVALIN/pve_big_bg") as Texture2D;
		PVEBackground.GetComponent<MeshRenderer>().material.mainTexture = bg;
		
		for (int i = 0; i < PVEBigBG.Length; ++i) {
			Texture2D bigbg = Resources.Load("Image_JALVALIN/pve_big_sea") as Texture2D;
			PVEBigBG[i].GetComponent<UITexture>().material.mainTexture = bigbg;
		}
		
		CupNum.text = Map.TotalTrophys.ToString();
		
		// TimeSpan ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since
		// InitBattleDatas.
		int passTime = (int)((DateTime.Now - DateTime.Parse(recoverBiginTime)).Ticks / 10000000);
		// If the first point has not come due yet, energy stays the same and only the countdown
		// shrinks.
		if (passTime < energyRecoverTime) {
			curEnergy = startEnergy;
			curRecoverTime =  energyRecoverTime - passTime;
		} else {
			// One point is due at energyRecoverTime, then one every 1800 s. Example: with
			// energyRecoverTime 600 and passTime 4000, 3400/1800+1 gives 2 points and the
			// countdown is 1800-3400%1800 = 200 s. The total is capped at 20.
			int addEnergy = (passTime - energyRecoverTime) / EnergyRecoveryInterval + 1;
			curEnergy = (startEnergy + addEnergy) < 20 ? (startEnergy + addEnergy) : 20;
			curRecoverTime = EnergyRecoveryInterval - (passTime - energyRecoverTime) % EnergyRecoveryInterval;
		}
		
		EnergyNum.text = curEnergy.ToString() + "/20";
		EnergyCountdown.text = curEnergy < 20 ? WJ_Math.FormatTime((int)curRecoverTime) : string.Empty;
		
		UpdateBigMapInfo();
	}
	
	/// <summary>
	/// 更新大地图信息
	/// </summary>
	private void UpdateBigMapInfo() {
		// Leaves curBigMap at the highest map that has any difficulty whose openLevel is not
		// "None". If none is found, curBigMap keeps its previous value.
		for (int i = 0; i != BigMaps.Length; ++i) {
			string levelName = "Level_Big_" + (i+1);
			for (int j = 0; j != DifficultyLevel.Length; ++j) {
				string id = levelName + "_" + (j+1);
				PVEBattleInfoForUI battleInfo = GetBattleInfo(id);
				if (battleInfo != null && !battleInfo.openLevel.Equals("None")) {
					curBigMap = i + 1;
				}
			}
		}
		BigMapPanel.SetActiveRecursively(true);
		// Maps up to curBigMap are lit and the rest stay dark. The last lit map is selected, which
		// works because OnBigMapSelect ignores unlit maps.
		for (int i = 0; i < BigMaps.Length; ++i) {
			Transform trans = BigMaps[i].transform;
			if (i < curBigMap) {
				trans.FindChild("LevelLight").gameObject.active = true;
				if (i == (curBigMap - 1)) {
					OnBigMapSelect(trans.gameObject);
				}
			} else {
				trans.FindChild("LevelLight").gameObject.active = false;
			}
			trans.FindChild("LabelName").gameObject.active = false;
			trans.FindChild("SpriteLock").gameObject.active = false;
		}
	}
	
	public void OnClose() {
		// Hides the menu, then releases each texture. The material reference is cleared first, so
		// the material no longer points at the unloaded asset.
		gameObject.SetActiveRecursively(false);
		
		Texture mapTexture = PVPBackground.GetComponent<UITexture>().material.mainTexture;
		PVPBackground.GetComponent<UITexture>().material.mainTexture = null;
		Resources.UnloadAsset(mapTexture);
		
		Texture bottomTexture = PVPBottom.GetComponent<UITexture>().material.mainTexture;
		PVPBottom.GetComponent<UITexture>().material.mainTexture = null;
		Resources.UnloadAsset(bottomTexture);
		
		Texture bg = PVEBackground.GetComponent<MeshRenderer>().material.mainTexture;
		PVEBackground.GetComponent<MeshRenderer>().material.mainTexture = null;
		Resources.UnloadAsset(bg);
		
		for (int i = 0; i < PVEBigBG.Length; ++i) {
			// The null check is needed because OnBigMapEnter may already have unloaded and cleared
			// these textures.
			if (PVEBigBG[i].GetComponent<UITexture>().material.mainTexture != null)
			{
				Texture bigbg = PVEBigBG[i].GetComponent<UITexture>().material.mainTexture;
				PVEBigBG[i].GetComponent<UITexture>().material.mainTexture = null;
				Resources.UnloadAsset(bigbg);
			}
		}
	}
	
	void OnBigMapSelect(GameObject obj) {
		// Unlit maps are locked, so selecting one is ignored.
		if (!obj.transform.FindChild("LevelLight").gameObject.active) {
			return;
		}
		string name = obj.transform.name;
		// The text from index 4 on is a zero-based index; if it is "2", curBigMap becomes 3.
		name = name.Substring(4);
		curBigMap = int.Parse(name) + 1;
		
		// The map's display name comes from the record for its first difficulty.
		string id = "Level_Big_" + curBigMap + "_1";
		PVEBattleInfoForUI battleInfo = GetBattleInfo(id);
		if (battleInfo != null) {
			LevelName.text = battleInfo.GetName();
		}
		
		SelectBigMap.localPosition = obj.transform.localPosition;
	}
	
	/// <summary>
	/// 进入难度级别，并选择相应的难度
	/// </summary>
	public void OnBigMapEnter() {
		string id;
		
		// Whether a map is open is read only from its difficulty-1 record.
		id = "Level_Big_" + curBigMap + "_1";
		PVEBattleInfoForUI battleInfo = GetBattleInfo(id);
		
		if (battleInfo != null && battleInfo.isOpen) {
			SelectDifficultyPanel.SetActiveRecursively(true);
			BigMapPanel.SetActiveRecursively(false);
			
			// The current background is loaded into the swap first and unloaded afterwards. The
			// sea textures are released here and reloaded by OnSelectDificultyBack or Init.
			Texture texture = PVEBackground.GetComponent<MeshRenderer>().material.mainTexture;
			
			Texture2D bg = Resources.Load("Image_JALVALIN/pve_small_bg") as Texture2D;
			PVEBackground.GetComponent<MeshRenderer>().material.mainTexture = bg;
			
			Resources.UnloadAsset(texture);
			
			for (int i = 0; i < PVEBigBG.Length; ++i) {
				Texture tex = PVEBigBG[i].GetComponent<UITexture>().material.mainTexture;
				Resources.UnloadAsset(tex);
				PVEBigBG[i].GetComponent<UITexture>().material.mainTexture = null;
			}
			
			// Difficulties 1 to maxDifficulty are shown. Every checkbox is cleared and then
			// difficulty 1 is checked and displayed.
			int maxDifficulty = battleInfo.GetMaxDifficulty();
			DifficultyTitel.text = battleInfo.GetName();
			for (int i = 0; i < DifficultyLevel.Length; ++i) {
				if (i < maxDifficulty) {
					DifficultyLevel[i].SetActiveRecursively(true);
				} else {
					DifficultyLevel[i].SetActiveRecursively(false);
				}
				DifficultyLevel[i].GetComponent<UICheckbox>().isChecked = false;
			}
			curDifficulty = 1;
			DifficultyLevel[0].GetComponent<UICheckbox>().isChecked = true;
			UpdateDifficultyLevelPanel(curDifficulty);
			
		} else {
			//打开大地图遮罩层，需要开地图的提示
			id = "Level_Big_" + curBigMap + "_1";
			string jsonString = Config.GetString(id);
			JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
			BigMapLockedPanel.SetActiveRecursively(true);
			PopupEffect.self.OpenPanel(BigMapLockedPanel);
			MapLockGemUnlock.text = LanguageSetting.GetLanguageText(TextID.UI10826, (int)jd["needGems"]);
			MapLockShareUnlock.text = LanguageSetting.GetLanguageText(TextID.UI10827).Replace("<number>", ((int)jd["needFB"]).ToString());
			id = "Level_Big_" + (curBigMap - 1) + "_1";
			jsonString = Config.GetString(id);
			JsonData beforeData = JsonMapper.ToObject<JsonData>(jsonString);
			// Chinese uses name_ch; any other language uses name_en.
			string name = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)beforeData["name_ch"] : (string)beforeData["name_en"];
			MapLockTips.text = LanguageSetting.GetLanguageText(TextID.UI10825).Replace("<name>", name);
		}
	}
	
	/// <summary>
	/// 用于修改难度级别的面板显示
	/// </summary>
	/// <param name='difficultyLevel'>
	/// Difficulty level.
	/// </param>
	private void UpdateDifficultyLevelPanel(int difficultyLevel) {
		// Stores the chosen difficulty, so the stage and reward handlers build ids from it.
		curDifficulty = difficultyLevel;
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty;
		PVEBattleInfoForUI battleInfo = GetBattleInfo(id);
		
		// openLevel "None" means the difficulty has no stage opened yet. In that case the enter
		// button is hidden.
		if (battleInfo.openLevel.Equals("None"))
		{
			DifficultyEnterBtn.active = false;
		}
		else
		{
			DifficultyEnterBtn.active = true;
		}
		
		// The claim button stays hidden once this difficulty's reward has been taken.
		if (battleInfo.getReward)
		{
			DifficultyGetRewardBtn.active = false;
		}
		else
		{
			DifficultyGetRewardBtn.active = true;
		}
		
		// Only the selected difficulty's label is white. difficultyLevel is 1-based while i is
		// zero-based.
		for (int i = 0; i < DifficultyLevel.Length; ++i) {
			if (difficultyLevel == (i + 1)) {
				DifficultyLevel[i].transform.FindChild("Label").GetComponent<UILabel>().color = Color.white;
			} else {
				DifficultyLevel[i].transform.FindChild("Label").GetComponent<UILabel>().color = Color.gray;
			}
		}
		
		// Keys are sprite names and values are amounts. Slots are filled in dictionary order and
		// the unused ones are hidden below.
		Dictionary<string, int> rewardList = battleInfo.GetRewardList();
		int index = 0;
		foreach (string sprite in rewardList.Keys) {
			RewardLabel[index].gameObject.active = true;
			RewardLabel[index].text = rewardList[sprite].ToString();
			RewardSprite[index].gameObject.active = true;
			RewardSprite[index].spriteName = sprite;
			RewardSprite[index].MakePixelPerfect();
			++index;
		}
		
		for (; index < RewardLabel.Length; ++index) {
			RewardLabel[index].gameObject.active = false;
			RewardSprite[index].gameObject.active = false;
		}
		
		// Slot i previews equipment i+1 at level 1; "None" hides the slot.
		for (int i = 0; i < RewardEquipment.Length; ++i) {
			string name = battleInfo.GetEquipment1(i + 1);
			if (!name.Equals("None")) {
				RewardEquipment[i].gameObject.SetActiveRecursively(true);
				EquipmentInfoForUI equipmentInfo = new EquipmentInfoForUI();
				equipmentInfo.name = name;
				equipmentInfo.level = 1;
				equipmentInfo.InitEquipmentInfo();
				RewardEquipment[i].SetItemInfoFromLocal(equipmentInfo);
			} else {
				RewardEquipment[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	void OnDifficultyLevelChecked(GameObject obj) {
		string name = obj.transform.name;
		// The text from index 16 on is a zero-based index, so adding 1 gives the difficulty
		// number.
		name = name.Substring(16);
		
		UpdateDifficultyLevelPanel(int.Parse(name) + 1);
	}
	
	/// <summary>
	/// Restores the big-map backgrounds, unloads the small background, and rescans the maps, which
	/// moves the selection back to the furthest open map.
	/// </summary>
	void OnSelectDificultyBack() {
		SelectDifficultyPanel.SetActiveRecursively(false);
		BigMapPanel.SetActiveRecursively(true);
		
		Texture mat = PVEBackground.GetComponent<MeshRenderer>().material.mainTexture;
		
		Texture2D bg = Resources.Load("Image_JALVALIN/pve_big_bg") as Texture2D;
		PVEBackground.GetComponent<MeshRenderer>().material.mainTexture = bg;
		Resources.UnloadAsset(mat);
		
		for (int i = 0; i < PVEBigBG.Length; ++i) {
			Texture2D bigbg = Resources.Load("Image_JALVALIN/pve_big_sea") as Texture2D;
			PVEBigBG[i].GetComponent<UITexture>().material.mainTexture = bigbg;
		}
		
		UpdateBigMapInfo();
	}
	
	void OnBigMapLockedBack() {
		// OnBigMapLockBack does the same thing; both hide the panel only after the close effect
		// ends.
		PopupEffect.self.ClosePanel(BigMapLockedPanel, CloseBigMapLockedCallBack);
	}
	
	void CloseBigMapLockedCallBack() {
		BigMapLockedPanel.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// 进入小关卡方法
	/// </summary>
	public void OnEnterSmallMap() {
		SelectSmallMapPanel.SetActiveRecursively(true);
		SelectDifficultyPanel.SetActiveRecursively(false);
		
		// Only the last character of openLevel is read, as a single digit giving the highest open
		// stage. If it ends in 3, stages 1 to 3 are open and stage 3 is selected.
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty;
		string levelAssetName = GetBattleInfo(id).openLevel;
		levelAssetName = levelAssetName.Substring(levelAssetName.Length -1);
		int maxSmallMapIndex = int.Parse(levelAssetName);
		curSmallMap = maxSmallMapIndex;
		
		Transform transform = SelectSmallMapPanel.transform.FindChild("SmallMap_1");
		
		// The five stage buttons are fixed and named "ButtonBattle_0" to "ButtonBattle_4", all
		// under "SmallMap_1".
		for (int i = 0; i < 5; ++i) 
		{
			string smallId = id + "_" + (i + 1);
			string btnName = "ButtonBattle_" + i;
			
			Transform trans = transform.FindChild(btnName);
			
			string jsonString = Config.GetString(smallId);
			JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
			trans.FindChild("LabelName").GetComponent<UILabel>().text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["name_ch"] : (string)jd["name_en"];	
		
			int starNum = 0;
			// Open stages show the star count from their record. Locked stages show a lock and
			// empty stars.
			if (i < maxSmallMapIndex)
			{
				starNum = GetSmallBattle(smallId).GetStars();
				trans.FindChild("SpriteLock").gameObject.active = false;
			}
			else
			{
			 	trans.FindChild("SpriteLock").gameObject.active = true;
			}
			Transform btn_star = trans.FindChild("Star");
			for (int j = 0; j < 3; ++j) {
				if (j < starNum && i < maxSmallMapIndex) {
					btn_star.FindChild("star_" + j).GetComponent<UISprite>().spriteName = "pve_battle_star";
				} else {
					btn_star.FindChild("star_" + j).GetComponent<UISprite>().spriteName = "pve_battle_star2";
				}
			}
			
			// The selected stage is lit, and the fight button is placed 80 units below it.
			if (i == (curSmallMap - 1)) {
				trans.FindChild("SpriteLight").gameObject.active = true;
				
				Vector3 pos = trans.localPosition;
				pos.y -= 80;
				FightBtn.transform.localPosition = pos;
			}
			else
			{
				trans.FindChild("SpriteLight").gameObject.active = false;	
			}
		}
		
		UpdateSmallBattleRewards();
	}
	
	void OnBattleButton(GameObject obj) {
		// A locked stage has no record to show, so a tap on it is ignored.
		if (obj.transform.FindChild("SpriteLock").gameObject.active) return;
		
		// The old highlight is cleared using curSmallMap before it is overwritten.
		string btnOldName = "ButtonBattle_" + (curSmallMap-1);
		Transform oldbtnTrans = SelectSmallMapPanel.transform.FindChild("SmallMap_1").FindChild(btnOldName);
		oldbtnTrans.FindChild("SpriteLight").gameObject.active = false;
		
		string name = obj.transform.name;
		// "ButtonBattle_" is 13 characters long, so the rest of the name is the zero-based button
		// index.
		name = name.Substring(13);
		
		curSmallMap = int.Parse(name) + 1;
		
		obj.transform.FindChild("SpriteLight").gameObject.active = true;
		
		Vector3 pos = obj.transform.localPosition;
		pos.y -= 80;
		FightBtn.transform.localPosition = pos;
		UpdateSmallBattleRewards();
	}
	
	void UpdateSmallBattleRewards() {
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty + "_" + curSmallMap;
				
		string jsonString = Config.GetString(id);	
		JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
		// The energy cost is stored for the check in Continue_BattleFight.
		needEnergy = (int)jd["power"];
		FightBtn.transform.FindChild("LabelEnergy").GetComponent<UILabel>().text = needEnergy.ToString();
		
		// While isFirst is set, the first-clear amounts (the f_ fields) are shown instead of the
		// normal ones.
		bool isFirst = GetSmallBattle(id).isFirst;
		SmallBattleReward_1.text = (isFirst) ? ((int)jd["f_golds"]).ToString() : ((int)jd["golds"]).ToString();
		SmallBattleReward_2.text = (isFirst) ? ((int)jd["f_elixirs"]).ToString() : ((int)jd["elixirs"]).ToString();
		SmallBattleReward_3.text = (isFirst) ? ((int)jd["f_heroExp"]).ToString() : ((int)jd["heroExp"]).ToString();
		
		// equipGets is either "None" or entries separated by "#", and the text before each entry's
		// first ':' is taken as a name. For "A:x#B:y" the names are A and B; any further entries
		// are not read.
		string equipGets = (string)jd["equipGets"];
		string[] equip = new string[2];
		int equipIndex = 0;

		// The bottom mask's y scale is 50 without the equipment row and 105 with it.
		if (equipGets.Equals("None")) {
			SmallBattleEquip.active = false;
			Vector3 mask = SmallBottomMask.localScale;
			mask.y = 50;
			SmallBottomMask.localScale = mask;
		} else {
			SmallBattleEquip.active = true;
			Vector3 mask = SmallBottomMask.localScale;
			mask.y = 105;
			SmallBottomMask.localScale = mask;
			
			equip[equipIndex] = equipGets.Substring(0, equipGets.IndexOf(":"));
			++equipIndex;
			if (equipGets.Contains("#")) {
				equipGets = equipGets.Substring(equipGets.IndexOf("#") + 1);
				if (!string.IsNullOrEmpty(equipGets)) {
					equip[equipIndex] = equipGets.Substring(0, equipGets.IndexOf(":"));
					++equipIndex;
				}	
			}
		}
		
		for (int i = 0; i < CanGetEquips.Length; ++i) {
			if (i < equipIndex) {
				CanGetEquips[i].gameObject.SetActiveRecursively(true);
				EquipmentInfoForUI equipmentInfo = new EquipmentInfoForUI();
				equipmentInfo.name = equip[i];
				equipmentInfo.level = 1;
				equipmentInfo.InitEquipmentInfo();
				CanGetEquips[i].SetItemInfoFromLocal(equipmentInfo);
			} else {
				CanGetEquips[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// 战斗
	/// </summary>
	public void OnBattleFight() {
		// If any hero is dead, the panel opens first and Continue_BattleFight runs once it closes
		// through HasHeroCloseCallBack.
		if (!PlayerInfoForUI.HasHeroDie())
		{
			Continue_BattleFight();		
		}
		else
		{
			HasHeroDiePanel.SetActiveRecursively(true);	
			heroCallBack = Continue_BattleFight;
			
			PopupEffect.self.OpenPanel(HasHeroDiePanel);	
		}
	}
	
	/// <summary>
	/// 检测到英雄没有全部存活状态的操作..
	/// 继续战斗
	/// </summary>
	private void Continue_BattleFight()
	{
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty + "_" + curSmallMap;
		// The level name is set before the energy and soldier checks, so it is also in place for
		// the retry that follows an energy purchase.
		Map.LocalLevelName = id;
		
		// This local check happens first; the server reply in BattleFightCallBack decides the
		// final result.
		if (curEnergy >= needEnergy) {
			//判断兵力是否够
			string jsonString = Config.GetString(id);	
			JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
			int winMode = (int)jd["winMode"];
			// winMode 1 skips the soldier-count check.
			if (Map.CheckoutSoldiersCount() || winMode == 1)
			{
				Map.GetInternalStageHPStatusReq(id, BattleFightCallBack);
				// The loading screen stays up until BattleFightCallBack hides it.
				MainMenu.self.ShowLoading();
			}
			else
			{
				BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes1, Color.red);
			}
		} else {
			NoEnergyPanel.SetActiveRecursively(true);
			PopupEffect.self.OpenPanel(NoEnergyPanel);
			// The gem price depends on which purchase this would be.
			string buyHp = Config.GetString("BuyHp_" + (buyEnerygCount + 1));
			JsonData jdBuyHp = JsonMapper.ToObject<JsonData>(buyHp);
			int gemsNum = (int)jdBuyHp["gems"];
			NoEnergyTips.text = LanguageSetting.GetLanguageText(TextID.UI10830).Replace("<number>", gemsNum.ToString());
		}
	}
	
	private void BattleFightCallBack(int energy) {
		MainMenu.self.HideLoading();
		// A negative reply is treated as not enough energy and opens the same purchase panel;
		// otherwise the reply is the new energy value.
		if (energy >= 0) {
			curEnergy = energy;
			EnergyNum.text = curEnergy.ToString() + "/20";
			
			PlayerPrefs.SetString("Mode", "Level");
			Map.M_BattleMode = BattleMode.Level;
			
			string id = "Level_Big_" + curBigMap + "_" + curDifficulty + "_" + curSmallMap;
			string jsonString = Config.GetString(id);	
			JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
			
			// winMode 0 means Normal; any other value means Boss.
			if ((int)jd["winMode"] == 0) {
				Map.M_LocalLevelWinMode = LocalLevelWinMode.Normal;
			} else {
				Map.M_LocalLevelWinMode = LocalLevelWinMode.Boss;
			}
			
			LoadNextScene();
			
		} else {
			NoEnergyPanel.SetActiveRecursively(true);
			PopupEffect.self.OpenPanel(NoEnergyPanel);
			string buyHp = Config.GetString("BuyHp_" + (buyEnerygCount + 1));
			JsonData jdBuyHp = JsonMapper.ToObject<JsonData>(buyHp);
			int gemsNum = (int)jdBuyHp["gems"];
			NoEnergyTips.text = LanguageSetting.GetLanguageText(TextID.UI10830).Replace("<number>", gemsNum.ToString());
		}
	}
	
	private void OnNoEnergyCancel() {
		PopupEffect.self.ClosePanel(NoEnergyPanel, CloseNoEnergyCallBack);
	}
	
	private void CloseNoEnergyCallBack() {
		NoEnergyPanel.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The handler is subscribed before UseMoney, so it is already attached when success is raised.
	/// </summary>
	private void OnNoEnergyOK() {
		string buyHp = Config.GetString("BuyHp_" + (buyEnerygCount + 1));
		JsonData jdBuyHp = JsonMapper.ToObject<JsonData>(buyHp);
		int gemsNum = (int)jdBuyHp["gems"];
		
		if (ToolsManagers.self != null)
		{
			ToolsManagers.self.SuccessCallBack += OnNoEnergyOKCallback;
			ToolsManagers.self.UseMoney(gemsNum, CoinType.Gems);
		}
	}
	
	void OnNoEnergyOKCallback() {
		if (ToolsManagers.self != null)
		{
			// Unsubscribing first keeps a later successful payment for something else from running
			// this again.
			ToolsManagers.self.SuccessCallBack -= OnNoEnergyOKCallback;
		}
		
		// Once the server has added the energy, BuyEnergyCallBack requests the fight again.
		Map.UpdateInternalStageHpByGemsReq(BuyEnergyCallBack);
		PopupEffect.self.ClosePanel(NoEnergyPanel, CloseNoEnergyCallBack);
	}
	
	/// <summary>
	/// Goes straight to the server request and skips the local energy check in
	/// Continue_BattleFight.
	/// </summary>
	void BuyEnergyCallBack() {	
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty + "_" + curSmallMap;
		Map.LocalLevelName = id;
		Map.GetInternalStageHPStatusReq(id, BattleFightCallBack);
	}
	
	/// <summary>
	/// 搜索对手....
	/// </summary>
	private void OnBattleSearch() 
	{
		// If IsCooling is true, the search starts at once; otherwise the player is asked to cancel
		// the shield, and Attack_Search is passed along to run next.
		if (ShieldTime.self.IsCooling)
		{
			Attack_Search();	
		}
		else
		{
			if (ToolsManagers.self != null) 
			{
				ToolsManagers.self.ShowCancelShieldPanel(Attack_Search);
			}
		}
	}
	
	/// <summary>
	/// 搜索对手
	/// 检测到英雄没有全部存活状态的操作..
	/// </summary>
	/// 
	private void Attack_Search()
	{
		if (!PlayerInfoForUI.HasHeroDie())
		{
			ContinueAttack_Search();		
		}
		else
		{
			HasHeroDiePanel.SetActiveRecursively(true);
			PopupEffect.self.OpenPanel(HasHeroDiePanel);
			
			heroCallBack = ContinueAttack_Search;
			
			// The revive price is the total revive time converted to gems.
			ReviverPrice.text = WJ_Math.CalculateTimeConvertGemsCount(PlayerInfoForUI.GetTotalReviverTime()).ToString();	
		}
	}
	
	private void ContinueAttack_Search()
	{
		// The soldier count is checked before any gold is spent; the scene change happens only in
		// SearchCallBack, after payment succeeds.
		if (Map.CheckoutSoldiersCount())
		{
			if (ToolsManagers.self != null) 
			{
				ToolsManagers.self.SuccessCallBack += SearchCallBack;
				ToolsManagers.self.UseMoney(price, CoinType.Gold);
			}
		}
		else
		{
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes1, Color.red);
		}
	}
	
	void SearchCallBack() {
		if (ToolsManagers.self != null) {
			ToolsManagers.self.SuccessCallBack -= SearchCallBack;
		}
		
		// The stored mode is cleared and the battle is set to a normal network battle.
		PlayerPrefs.SetString("Mode", string.Empty);
		Map.M_BattleMode = BattleMode.NetworkUser;
		
		Map.M_LocalLevelWinMode = LocalLevelWinMode.Normal;
		LoadNextScene();
	}
	
	public void LoadNextScene() {
		// Saves resource totals and resets the per-battle gain and loss counters before the battle
		// scene is loaded.
		PlayerPrefs.SetInt("TotalGolds", Map.TotalGolds);
		PlayerPrefs.SetInt("TotalElixirs", Map.TotalElixirs);
		PlayerPrefs.SetInt("MaxTotalGolds", Map.MaxTotalGolds);
		PlayerPrefs.SetInt("MaxTotalElixirs", Map.MaxTotalElixirs);
		PlayerPrefs.SetInt("GetTotalGolds", 0);
		PlayerPrefs.SetInt("GetTotalElixirs", 0);
		PlayerPrefs.SetInt("LostTotalGolds", 0);
		
		Map.NextScene = "Battle";
		Map.TownLevel_Self = Map.TownLevel;
		PlayerPrefs.SetString("ShowLoading", "No");
		
		// Without CloudLoading, the state is saved but no scene change starts.
		if (CloudLoading.self == null) return;
		
		StartCoroutine(CloudLoading.self.CloseDoor("Loading"));
	}
	
	/// <summary>
	/// The gem price comes from the map's difficulty-1 config; if payment succeeds,
	/// GemUnlockCallBack sends the unlock request.
	/// </summary>
	private void OnGemUnlockBattle() {
		string id = "Level_Big_" + curBigMap + "_1";
		string jsonString = Config.GetString(id);	
		JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
		int gemsNum = (int)jd["needGems"];
		if (ToolsManagers.self != null) {
			ToolsManagers.self.SuccessCallBack += GemUnlockCallBack;
			ToolsManagers.self.UseMoney(gemsNum, CoinType.Gems);
		}			
	}
	
	private void GemUnlockCallBack() {
		if (ToolsManagers.self != null) {
			ToolsManagers.self.SuccessCallBack -= GemUnlockCallBack;
		}
		
		string id = "Level_Big_" + curBigMap + "_1";
		Map.OpenBigInternalReq(id, OpenBigLevelMode.Gems, UnlockCallBack);
	}
	
	private void OnFacebookUnlockBattle() {
		SharePanel.SetActiveRecursively(true);
		PopupEffect.self.OpenPanel(SharePanel);
	}
	
	public void FaceboolShareResult(string result) {
		string id = "Level_Big_" + curBigMap + "_1";
		// Only the exact text "true" unlocks the map; any other result does nothing.
		if (result.Equals("true")) {
			Map.OpenBigInternalReq(id, OpenBigLevelMode.Sns, UnlockCallBack);
		}
		
	}
	
	private void UnlockCallBack() {
		// Closes the locked panel first; the local record is opened once the close effect
		// finishes.
		PopupEffect.self.ClosePanel(BigMapLockedPanel, CloseUnlockAndBigMapCallBack);
	}
	
	void CloseUnlockAndBigMapCallBack() {
		SelectDifficultyPanel.SetActiveRecursively(false);
		BigMapLockedPanel.SetActiveRecursively(false);
		SharePanel.SetActiveRecursively(false);
		
		//设置开启关卡
		string id = "Level_Big_" + curBigMap + "_1";
		PVEBattleInfoForUI battleInfo = GetBattleInfo(id);
		// Opening the local record makes OnBigMapEnter take its open branch and show the
		// difficulty panel.
		battleInfo.isOpen = true;
		
		//重新刷新一次大地图页面
		OnBigMapEnter();
	}
	
	public void OnDifficultyGetReward() {
		MainMenu.self.ShowLoading();
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty;
		Map.UpdateBigInternalReq(id, GetRewardCallBack);
		
		// The button is hidden and the record is marked as claimed before the server replies, so
		// the claim cannot be sent twice.
		DifficultyGetRewardBtn.active = false;
		GetBattleInfo(id).getReward = true;
		
	}
	
	/// <summary>
	/// Grants the gold, elixir and gems from the difficulty's config. equip1 and equip2 are keys
	/// from the server, and an empty key means that item was not given.
	/// </summary>
	void GetRewardCallBack(string equip1, string equip2) {
		MainMenu.self.HideLoading();
		string id = "Level_Big_" + curBigMap + "_" + curDifficulty;
		string jsonString = Config.GetString(id);
		JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
		Map.StorageAdd((int)jd["golds"], ProductionType.Gold);
		Map.StorageAdd((int)jd["elixirs"], ProductionType.Elixir);
		Map.TotalGems += (int)jd["gems"];
		Map.RefreshMoney();
		
		if (!equip1.Equals(string.Empty)) {
			string name = (string)jd["equip_1"];
			if (!name.Equals("None")) {
				EquipmentInfoForUI equipmentInfo = new EquipmentInfoForUI();
				equipmentInfo.name = name;
				equipmentInfo.level = 1;
				equipmentInfo.InitEquipmentInfo();
				PlayerInfoForUI.GetSingleton().equipmentInfoMap.Add(equip1, equipmentInfo);
			}
		}	
		
		if (!equip2.Equals(string.Empty)) {
			string name = (string)jd["equip_2"];
			if (!name.Equals("None")) {
				EquipmentInfoForUI equipmentInfo = new EquipmentInfoForUI();
				equipmentInfo.name = name;
				equipmentInfo.level = 1;
				equipmentInfo.InitEquipmentInfo();
				PlayerInfoForUI.GetSingleton().equipmentInfoMap.Add(equip2, equipmentInfo);
			}
		}
	}
	
	void OnBigMapLockBack() {
		PopupEffect.self.ClosePanel(BigMapLockedPanel, CloseBigMapLockedCallBack);
	}
	
	private void RefreshData() {
		// The attack cost depends on the town level and is also saved under "AttackCost".
		string jsonString = Config.GetString("Town_Limit_" + Map.TownLevel);
		JsonData jd = JsonMapper.ToObject<JsonData>(jsonString);
		price = (int)jd["lAttackCost"];
		PlayerPrefs.SetInt("AttackCost", price);
		label_Price.text = price.ToString();
		CupNum.text = Map.TotalTrophys.ToString();
	}
	
	private bool TriggerTutorial3() {
		PVESmallBattleInfoForUI smallBattle = GetSmallBattle("Level_Big_1_1_4");
		// True only if the stage record exists, is still a first attempt, and has percent 0.
		if (smallBattle != null && smallBattle.isFirst && smallBattle.percent == 0) {
			return true;
		}
		return false;
	}
	
	private bool TriggerTutorial5() {
		PVESmallBattleInfoForUI smallBattle = GetSmallBattle("Level_Big_2_1_1");
		if (smallBattle != null && smallBattle.isFirst && smallBattle.percent == 0) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 当关卡3时触发
	/// 自动选择第一个大地图
	/// </summary>
	public void TutorialSelecFirstBigMap() {
		// Sets map 1 and moves the marker directly without OnBigMapSelect, so LevelName is not
		// updated here.
		curBigMap = 1;
		Transform trans = BigMaps[0].transform;
		SelectBigMap.localPosition = trans.transform.localPosition;
	}
	
	
	private void OnHasHeroBackOK()
	{
		PopupEffect.self.ClosePanel(HasHeroDiePanel, HasHeroCloseCallBack);
	}
	
	private void HasHeroCloseCallBack()
	{
		// Hides the panel first, then runs the stored fight or search continuation once and clears
		// it.
		HasHeroDiePanel.SetActiveRecursively(false);
		
		heroCallBack();
		heroCallBack = null;
	}

	
	/// <summary>
	/// Pays gems equal to the revive cost; if payment succeeds, every hero is revived and the panel
	/// closes through HasHeroCloseCallBack, which resumes the action.
	/// </summary>
	private void OnHasHeroBackCancel()
	{
		if (ToolsManagers.self != null) 
		{
			ToolsManagers.self.SuccessCallBack += HasHeroBackCancelCallBack1;
			ToolsManagers.self.UseMoney(WJ_Math.CalculateTimeConvertGemsCount(PlayerInfoForUI.GetTotalReviverTime()), CoinType.Gems);
		}
	}
	
	private void HasHeroBackCancelCallBack1() 
	{
		if (ToolsManagers.self != null) {
			ToolsManagers.self.SuccessCallBack -= HasHeroBackCancelCallBack1;
		}
		
		PlayerInfoForUI.ReviverAllHero();
		BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10555), Color.green);
		PopupEffect.self.ClosePanel(HasHeroDiePanel, HasHeroCloseCallBack);
	}

	
	private void OnHasHeroBackCloseClick()
	{
		// Closes the panel without running the continuation, so the pending fight or search is
		// dropped.
		PopupEffect.self.ClosePanel(HasHeroDiePanel, HeroBackCloseCallBack);	
	}
	private void HeroBackCloseCallBack()
	{
		HasHeroDiePanel.SetActiveRecursively(false);
	}

	/// <summary>
	/// 这些是和facebook分享的方法
	/// </summary>
	private void OnFacebook()
	{
		Debug.Log("click facebook");
		// Only starts the share; unlocking is handled separately by FaceboolShareResult.
		Communication.ShareToFacebook();
	}
	private void OnWechat()
	{
		Debug.Log("click wechat");
		Communication.ShareToWechat();		
	}
	private void OnShareClose()
	{
		PopupEffect.self.ClosePanel(SharePanel, ShareCloseCallback);
	}
	
	private void ShareCloseCallback()
	{
		SharePanel.SetActiveRecursively(false);		
	}

}
