/*
 * Drives the hero panel: a scrollable grid of hero slots, a detail pane for the selected hero, a
 * paged equipment grid, and a toggle for putting heroes into the fight list. Open builds the slot
 * and page objects once, then only refreshes them on later opens. The static self and
 * curShowHeroUID let other forms and tutorial hooks reach the panel and the hero being shown.
 * Close animates the panel away; its callback sends the fight heroes' house assignments to the
 * cache and submits them. Extend methods add slots or pages in place when capacity grows, without
 * rebuilding the lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 英雄面板
/// </summary>
public class FormHero : MonoBehaviour {
    
    /// <summary>
    /// OnClickSortButton steps through these values in order and wraps back to BY_FIGHT when the
    /// counter reaches MAX.
    /// </summary>
    public enum SORTRULE{
        //优先排序出战的
        BY_FIGHT = 0,
        BY_LEVEL,
        BY_STAR,
        //循环用 出战 等级 星级 
        MAX
    }
    /// <summary>
    /// Assigned in Start and used by the static guide methods, which return early while it is null.
    /// </summary>
    public static FormHero self = null;
    Transform mTransform = null;
    //Left
    public UILabel label_Title = null;
    public UILabel label_Name = null;
    public UILabel label_level = null;
    public UILabel label_maxLevel = null;
    public UILabel label_fightSign = null;
    public UILabel mBtnFightText = null;
    public UISprite sprite_type = null;
    
    public UILabel label_dps = null;
    public UILabel label_hp = null;
    public UILabel label_type = null;
    public UILabel label_targetHero = null;
    public GameObject mHeroBigImage = null;
    public UISlider experienceBar = null;
    public UIScrollBar heroListBar = null;
    public UILabel label_barVaule = null;
    public GameObject[] mStars = null;
    public EquipmentItemScript[] mEquipments = null;
    public SkillItemScript[] mSkills = null;
    public GameObject sortButton = null;
    public GameObject fightButton = null;


    //Hero List Part
    public GameObject heroGrid = null;
    public GameObject heroItem = null;
    /// <summary>
    /// Hero slot objects in display order; there is one more slot than MaxHeroNum, and the extra
    /// last slot holds the "Locked" entry.
    /// </summary>
    List<GameObject> mHeroPosList = new List<GameObject>();

    //Equipment List Part
    public GameObject equipmentGrid = null;    
    public GameObject equipmentPage = null;
    /// <summary>
    /// One object per equipment page, indexed the same way as the page numbers passed to
    /// SetPageInfo.
    /// </summary>
    List<GameObject> mEquipmentPageList = new List<GameObject>();

    //Data Part
    public GameObject myEquipmentGrid = null;   
    /// <summary>
    /// Last page index given to UpdatePageIcons; ExtendEquipmentSlot uses it to redraw the
    /// indicator without moving to another page.
    /// </summary>
    int curEquipmentPageIndex = 0;
    public UISprite[] mPageIcons = null;
    public Transform mPageParent = null;
    public HeroItemScript selectedHeroItem = null;
    public EquipmentItemScript selectedEquipmentItem = null;

    //子界面
    public Transform subHeroForm = null;
    public FormHeroUpdate subUpgradeForm = null;
    public ChooseHero subChooseHeroForm = null;
    public EquipmentDetail subEquipmentDetailForm = null;


    /// <summary>
    /// Lets Open create the slot and page objects only once; later opens just refresh what already
    /// exists.
    /// </summary>
    private bool IsFirstOpen = true;
    public string curShowForm = string.Empty;

    //数据 用于界面之间传值
    //集合界面会设置这个 升级转生界面通过这个数值来查询英雄数据
    public static string curShowHeroUID = string.Empty;

    // 用于排序
    public SORTRULE mCurSortRule = SORTRULE.BY_FIGHT;

    // 控制英雄排序面板拖动
    public  UIPanel             mHeroList;
    public  UIPanel             mEequipList;

    // 控制装备详情中重生按钮文本刷新
    public UILabel label_refresh_text;


    public Transform btn_sort;
    public GameObject btn_recover;
    
    //装备和技能详情界面
    public GameObject mSkillDetailForm = null;
    public GameObject mEquipmentDetailForm = null;
    public GameObject mEffectForm = null;

    /// <summary>
    /// Indexed by favoriteHeroType in ShowPropInfo, where 0 is handled separately, so only entries
    /// 1 to 3 are read there.
    /// </summary>
    TextID[] HeroTypeText = { TextID.UI10516, TextID.UI10518, TextID.UI10517, TextID.UI10363 };
    /// <summary>
    /// Indexed directly by heroInfo.type, so a type outside 0 to 2 would be out of range.
    /// </summary>
    private string[] mHeroTypes = { "power", "agility", "brains"};

    void Start()
    {
        self = this;
        mTransform = transform;
        // Close here runs the close animation, and its callback moves the panel to y = -2000, so
        // the panel starts hidden until Open is called.
        Close();
    }

    //获得属性加成字符串
    string FormatPropString(int propValue)
    {
        if (propValue > 0)
        {
            // Uses NGUI colour markup: 5 gives "[00ff00] + 5[-]" in green, and -3 gives "[ff0000]
            // - 3[-]" in red, with the sign written out and the value made positive. A value of 0
            // returns an empty string, so no bonus text is shown.
            return "[00ff00]" + " + "  + propValue.ToString() + "[-]";
        }
        else if (propValue < 0)
        {
            return "[ff0000]" + " - " + (-propValue).ToString() + "[-]";
        }
        return string.Empty;
    }

    public void Open()
    {
        if( PlayerInfoForUI.GetSingleton().heroInfoMap.Count == 0)
        {
            Debug.Log("There are no heroes data!");
            return;
        }
        // Wires the equipment grid's centering callback so that scrolling to a page updates the
        // page dots.
        equipmentGrid.GetComponent<MyCenterOnChild>().onCenteredObjectChanged = OnCenteredObjectChanged;
        Sub_OpenHeroForm();
        subEquipmentDetailForm.Close();
        mTransform.localPosition = new Vector3(0f, 0f, -200f);
        
        if (IsFirstOpen)
        {
            InitHeroList();
            InitEquipmentList();
            IsFirstOpen = false;
        }
        else
        {
            // Clearing the shown hero makes UpdateHeroList fall back to selecting the first
            // displayed slot.
            curShowHeroUID = string.Empty;
            UpdateHeroList();
            UpdateEquipmentList();
        }
        mSkillDetailForm.SetActiveRecursively(false);
        mEquipmentDetailForm.SetActiveRecursively(false);
        mEffectForm.SetActiveRecursively(false);
    }

    public void Close()
    {
        // The work after closing runs in OnCloseCallBack only when PopupEffect invokes the
        // callback.
        PopupEffect.self.ClosePanel(this.gameObject, OnCloseCallBack);
    }

    private void OnCloseCallBack()
    {
        // The big hero texture was loaded through Resources in ShowHeroInfo, so it is released
        // while the panel is hidden.
        if (mHeroBigImage.renderer.material.mainTexture != null)
        {
            Resources.UnloadAsset(mHeroBigImage.renderer.material.mainTexture);
        }
        HeroInfoEx data = null;
        List<HeroInfoEx> list = new List<HeroInfoEx>();
        List<string> FightHeroList = PlayerInfoForUI.GetSingleton().GetFightHeroList();
        for (int i = 0; i < FightHeroList.Count; i++)
        {
            HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(FightHeroList[i]);
            if (heroInfo == null) continue;
            data = new HeroInfoEx();
            // Enum.Parse throws if the hero name is not an AllSoldierNames member.
            data.id = (AllSoldierNames)System.Enum.Parse(typeof(AllSoldierNames), heroInfo.name);
            data.level = heroInfo.curLevel;
            data.starLevel = heroInfo.starLevel;
            data.uid = FightHeroList[i];
            data.houseObjectId = heroInfo.onFight;
            list.Add(data);
        }
        // The list is passed by ref; when the map call returns true, the houseObjectId values now
        // in the list are written back to the cache one by one and then submitted together.
        if (Map.SetSelectHeroHouseInfo(ref list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                PlayerInfoForUI.GetSingleton().UpdateCacheFightMessage(list[i].uid, list[i].houseObjectId);
            }
            PlayerInfoForUI.GetSingleton().SubmitCacheFightMessage();
        }
        mTransform.localPosition = new Vector3(0f, -2000f, -200f);
    }

    //打开英雄界面
    public void Sub_OpenHeroForm()
    {
        curShowForm = "mainForm";
        btn_recover.SetActiveRecursively(true);
        // The sort button sits at y = 195 on the main form and at y = 170 on the upgrade form.
        btn_sort.localPosition = new Vector3(btn_sort.localPosition.x, 195, btn_sort.localPosition.z);
        subHeroForm.localPosition = new Vector3(0f, 0f, 0f);
        subUpgradeForm.Close();
    }

    //直接打开升级表单
    public void OpenUpgradeForm()
    {
        // Open runs first so the lists exist and are refreshed before the upgrade form is opened
        // with curShowHeroUID.
        Open();
        Sub_OpenUpgradeForm();
    }

    public void Sub_OpenUpgradeForm()
    {
        curShowForm = "heroUpdateForm";
        btn_recover.SetActiveRecursively(false);
        btn_sort.localPosition = new Vector3(btn_sort.localPosition.x, 170, btn_sort.localPosition.z); 
        // Sub-forms are hidden by moving them to y = -2000 rather than deactivating them.
        subHeroForm.localPosition = new Vector3(0f, -2000f, 0f);
        subUpgradeForm.Open(curShowHeroUID);
    }

    public void OnClickSortButton()
    {
        // 换排序方式
        mCurSortRule = (SORTRULE)(++mCurSortRule);
        // Example: BY_STAR (2) increments to MAX (3), which wraps to BY_FIGHT (0).
        if (mCurSortRule >= SORTRULE.MAX)
            mCurSortRule = SORTRULE.BY_FIGHT;
        UpdateHeroList();
    }

    /// <summary>
    /// 更改页码的图片
    /// </summary>
    public void OnCenteredObjectChanged(GameObject obj)
    {
        if (obj == null)
            return;

        // Each page carries its own index, which picks the highlighted page dot.
        int index = obj.GetComponent<EquipmentPageScript>().mCurIndex;
        UpdatePageIcons(index);
    }

    public void HeroToFight()
    {
        // 得到当前英雄数据以及是否在出战列表。
        HeroInfoForUI data = PlayerInfoForUI.GetSingleton().GetHeroInfo(curShowHeroUID);
        if (data == null) return;

        // "NONE" marks a hero that is not fighting; any other value counts as fighting.
        if (!data.onFight.Equals("NONE"))
        {
            //已经是可攻击英雄 取消
            PlayerInfoForUI.GetSingleton().RemoveFromFightList(curShowHeroUID);            
            data.onFight = "NONE";
        }
        else
        {
            //不是可攻击英雄，是否超过最大可攻击数     
            if (!PlayerInfoForUI.GetSingleton().AddToFightList(curShowHeroUID))
                return;
            // A placeholder house id; the close callback copies onFight into houseObjectId before
            // the map assigns houses.
            data.onFight = "tempHouseID";
        }
        //把缓存中的数据刷新到界面上
        UpdateHeroItem(curShowHeroUID);
        ShowHeroInfo(curShowHeroUID);
    }

    void InitHeroList()
    {
        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        int maxNum = dataCache.MaxHeroNum;
        int curNum = dataCache.CurHeroNum;

        // When the cache holds more heroes than the limit, the method exits without building any
        // slots.
        if (curNum > maxNum)
            return;
        // 清空列表
        if (mHeroPosList.Count > 0)
        {
            for (int i = 0; i < mHeroPosList.Count; i++)
            {
                GameObject.Destroy(mHeroPosList[i]);
            }
        }
        mHeroPosList.Clear();

        // 生成英雄格子
        //注意要添加一个2015/8/5
        for (int i = 0; i < maxNum + 1; i++)
        {
            // Example: with MaxHeroNum 20, this creates 21 slots named "100" to "120", and slot
            // index 20 is set to "Locked".
            GameObject go = NGUITools.AddChild(heroGrid, heroItem);
            go.name = (i + 100).ToString();
            mHeroPosList.Add(go);
            HeroItemScript item = go.GetComponent<HeroItemScript>();
            if (i == maxNum)
            {
                item.SetItemInfo("Locked");
            }
            else
            {
                item.SetItemInfo(string.Empty);
            }
        }
        heroGrid.GetComponent<MyGrid>().Reposition();
        //所在格子的UID全部列出 如果够多就放不下 于是填充 如果不够就直接遍历 少就显示解锁信息
        //填充列表数据
        UpdateHeroList();
    }

    public void UpdateHeroList(string selectedHeroUID="")
    {
        //获得具体的数据 按UID
        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        // Copies the map values into a new list, so sorting does not reorder the cache.
        List<HeroInfoForUI> heroInfoList = dataCache.heroInfoMap.Values.ToList();
        if (mCurSortRule == SORTRULE.BY_LEVEL)
        {
            heroInfoList.Sort(delegate(HeroInfoForUI x, HeroInfoForUI y)
            {
                // y minus x sorts from highest to lowest level; the star comparer below does the
                // same for stars.
                return y.curLevel - x.curLevel;
            });
        }
        else if (mCurSortRule == SORTRULE.BY_STAR)
        {
            heroInfoList.Sort(delegate(HeroInfoForUI x, HeroInfoForUI y)
            {
                return y.starLevel - x.starLevel;
            });
        }
        else
        {
            heroInfoList.Sort(delegate(HeroInfoForUI x, HeroInfoForUI y)
            {
                // Heroes whose onFight is not "NONE" score 0 and heroes with "NONE" score 1, so
                // fighting heroes come first.
                return (x.onFight.Equals("NONE") ? 1 : 0) - (y.onFight.Equals("NONE") ? 1 : 0);
            });
        }

        int index = 0;
        int count = mHeroPosList.Count;
        string curHeroUID = string.Empty;
        foreach (HeroInfoForUI heroInfo in heroInfoList)
        {
            curHeroUID = heroInfo.uid;
            if (index >= count)
                break;
            // Heroes picked as upgrade material are skipped without using up a slot, so the slots
            // after them close the gap.
            if (subUpgradeForm.InSeletedFoodList(curHeroUID))
                continue;
            //除作为材料的武将UID外 顺序得到并显示在格子上
            HeroItemScript item = mHeroPosList[index].GetComponent<HeroItemScript>();
            item.SetItemInfo(curHeroUID);
            //第一个默认显示
            if ((string.IsNullOrEmpty(selectedHeroUID) && index == 0) || selectedHeroUID.Equals(curHeroUID))
            {
                item.mHeroUID = curHeroUID;
                item.ShowHeroInfo(curHeroUID);
                SetTargetHeroPos(mHeroPosList[index].transform,true);
            }
            index++;
        }

        int maxNum = dataCache.MaxHeroNum;
        // Clears the unused slots up to MaxHeroNum - 1 and leaves the extra "Locked" slot at index
        // MaxHeroNum as it is.
        for (int i = index; i < maxNum; i++)
        {
            HeroItemScript item = mHeroPosList[i].GetComponent<HeroItemScript>();
            item.SetItemInfo(string.Empty);
        }
        //Title 信息
        SetTitle(dataCache.CurHeroNum, maxNum);
    }
    /// <summary>
    /// 举方框
    /// </summary>
    public void UpdateHeroPowerState(bool show)
    {
        for (int i = 0, count = mHeroPosList.Count; i < count; ++i)
        {
            HeroItemScript script = mHeroPosList[i].GetComponent<HeroItemScript>();
            if (script == null)
                continue;
            // Power bars show only on slots that hold a hero; empty slots and the "Locked" slot
            // hide them.
            if (show && !string.IsNullOrEmpty(script.mHeroUID) && script.mHeroUID != "Locked")
            {
                script.powerBarRoot.SetActiveRecursively(true);
            }
            else
            {
                script.powerBarRoot.SetActiveRecursively(false);
            }
        }
    }

    public void UpdateHeroItem(string heroUID)
    {
        if (string.IsNullOrEmpty(heroUID))
            return;

        for (int i = 0; i < mHeroPosList.Count; i++)
        {
            HeroItemScript item = mHeroPosList[i].GetComponent<HeroItemScript>();
            // The scan ends at the first slot without a HeroItemScript, and only the first slot
            // matching the UID is refreshed.
            if (item == null)
                return;
            //存在并更新
            if (heroUID.Equals(item.mHeroUID))
            {
                item.SetItemInfo(heroUID);
                return;
            }
        }
    }

    void InitEquipmentList()
    {
        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        int maxNum = dataCache.MaxEquipmentNum;
        int curNum = dataCache.CurEquipmentNum;

        // When the cache holds more equipment than the limit, the method exits without building
        // any pages.
        if (curNum > maxNum)
            return;
        // 清空装备列表

        if (mEquipmentPageList.Count > 0)
        {
            for (int i = 0; i < mEquipmentPageList.Count; i++)
            {
                GameObject.Destroy(mEquipmentPageList[i]);
            }
        }
        mEquipmentPageList.Clear();

        //10 格 9格一页
        int pageCount = (int)Math.Ceiling((maxNum + 1f) / 9f);

        int itemCountPerPage = 9;

        // 生成装备格子图标
        for (int i = 0; i < pageCount; i++)
        {
            //实例化预设
            GameObject go = NGUITools.AddChild(equipmentGrid, equipmentPage);
            go.name = (i + 100).ToString();
            mEquipmentPageList.Add(go);

            EquipmentPageScript page = go.GetComponent<EquipmentPageScript>();
            if (i == pageCount - 1)
            {
                // 最后一页有点特殊 为了设置解锁信息 总共最后一页数量应当+1
                itemCountPerPage = maxNum % 9 + 1;
            }
            // 初始化每一页
            page.InitPage(itemCountPerPage);
            page.SetPageInfo(i);
        }

        

        //更改页码的图片
        UpdatePageIcons(0);
        equipmentGrid.GetComponent<MyGrid>().Reposition();
    }

    public void UpdateEquipmentList()
    {
        // Refills every page's contents without creating or resizing pages.
        for (int i = 0; i < mEquipmentPageList.Count; i++)
        {
            EquipmentPageScript page = mEquipmentPageList[i].GetComponent<EquipmentPageScript>();
            page.SetPageInfo(i);
        }
    }
    //传入的函数UID刷新界面
    public void ShowHeroInfo(string heroUID,bool update = true)
    {
        // With update false, showing the hero already on display does nothing; the default of true
        // always redraws.
        if (!update && heroUID == curShowHeroUID)
        {
            return;
        }
        // Stored before the existence check, so an unknown UID still becomes the current one even
        // though nothing is drawn for it.
        curShowHeroUID = heroUID;
        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        if (!dataCache.heroInfoMap.ContainsKey(heroUID))
        {
            return;
        }
        //获得缓存中的数据
        HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(heroUID);
        // Static hero data is stored as JSON under the key name + "_" + starLevel; without an
        // entry, the pane keeps its previous contents.
        string jsonString = Config.GetString(heroInfo.name + "_" + heroInfo.starLevel);
        if (string.IsNullOrEmpty(jsonString))
        {            
            return;
        }        

        #region 基本信息       
        LitJson.JsonData data = LitJson.JsonMapper.ToObject<LitJson.JsonData>(jsonString);

        label_Name.text = (string)(Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? data["chineseName"] : data["englishName"]);

        label_level.text = LanguageSetting.GetLanguageText(TextID.UI10503) + ":" + heroInfo.curLevel.ToString();
        label_maxLevel.text = LanguageSetting.GetLanguageText(TextID.UI10504) + ":" + heroInfo.maxLevel.ToString();
        //根据种族 读取不同的Sprite32图集
        sprite_type.spriteName = mHeroTypes[heroInfo.type];

        // 先销毁之前的图片 然后加载新图片 否则之前的图片一直是占用内存的
        Texture mTexture = mHeroBigImage.renderer.material.mainTexture;
        if (mTexture != null)
        {
            Resources.UnloadAsset(mTexture);
            mTexture = null;
        }
        mTexture = Resources.Load("Images/BigHeroImage/" + heroInfo.name) as Texture;
        if (mTexture != null)
        {
            mHeroBigImage.renderer.material.mainTexture = mTexture;
        }
        
        // An empty string and "NONE" both count as not fighting. The button text is formatted with
        // the current fight count and the unlock limit.
        if (heroInfo.onFight.Equals(string.Empty) || heroInfo.onFight.Equals("NONE"))
        {
            this.label_fightSign.gameObject.active = false;
            mBtnFightText.text = LanguageSetting.GetLanguageText(TextID.UI10513, dataCache.CurFightHeroNum, Map.UnlockHeroFlagCount);
        }
        else
        {
            this.label_fightSign.gameObject.active = true;
            mBtnFightText.text = LanguageSetting.GetLanguageText(TextID.UI10514, dataCache.CurFightHeroNum, Map.UnlockHeroFlagCount);
        }
        //设置经验条
        if (heroInfo.upLevelExp != 0)
        {
            experienceBar.sliderValue = (float)heroInfo.levelExp / (float)heroInfo.upLevelExp;
        }
        label_barVaule.text = heroInfo.levelExp + "/" + heroInfo.upLevelExp;

        #endregion
        ShowPropInfo(heroInfo);
        ShowStarLevel(heroInfo.starLevel);
        ShowMyEquipment(heroInfo.equipments);
        ShowMySkill(heroInfo.skillList);
    }

    private void ShowMySkill(List<string> skillList)
    {
        int realcount = skillList.Count;
        int allcount = this.mSkills.Length;
        for (int i = 0; i < allcount; i++)
        {
            // Slots beyond the hero's skill count, and entries equal to "None", are cleared with
            // an empty string.
            if (i < realcount && !skillList[i].Equals("None"))
            {
                this.mSkills[i].SetItemInfo(skillList[i]);                
            }
            else
            {
                this.mSkills[i].SetItemInfo(string.Empty);
            }
        }
    }

    private void ShowMyEquipment(string[] equipments)
    {
        // Does nothing unless both arrays have exactly three entries, so a mismatched length
        // leaves the old equipment showing.
        if (mEquipments.Length != 3 || equipments.Length != 3) return;

        for (int i = 0; i < mEquipments.Length; i++)
        {            
            mEquipments[i].SetItemInfo(equipments[i]);
        }
    }

    void SetTitle(int curNum, int maxNum)
    {
        label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10501, curNum, maxNum);
    }

    void ShowStarLevel(int starLevel)
    {
        for (int i = 0; i < mStars.Length; i++)
        {
            // Example: starLevel 3 turns on the first three star objects and turns off the rest.
            if (i < starLevel)
                mStars[i].active = true;
            else
                mStars[i].active = false;
        }
    }

    void ShowPropInfo(HeroInfoForUI heroInfo)
    {
        if (heroInfo == null) return;
        int addHP = heroInfo.GetHeroAddProp("hp");
        int adddps = heroInfo.GetHeroAddProp("dps");
        label_dps.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ": [E9E329]" + heroInfo.dps + "[-]" + FormatPropString(adddps);
        label_hp.text = LanguageSetting.GetLanguageText(TextID.UI10325) + "       [E9E329]" + heroInfo.hp + "[-]" + FormatPropString(addHP);

        // A favoriteHeroType of 0 shows "--" instead of a type name.
        if (heroInfo.favoriteHeroType == 0)
        {
            label_targetHero.text = LanguageSetting.GetLanguageText(TextID.UI10515) + ": [E9E329]--[-]";
        }
        else
        {          
            label_targetHero.text = LanguageSetting.GetLanguageText(TextID.UI10515) + ": [E9E329]" + LanguageSetting.GetLanguageText(HeroTypeText[heroInfo.favoriteHeroType]) + "[-]";
        }
        int attackType = heroInfo.attackType;
        // attackType 1 picks one text; every other value falls back to the second.
        if (attackType == 1)
            this.label_type.text = LanguageSetting.GetLanguageText(TextID.UI10818) + ": [E9E329]" + LanguageSetting.GetLanguageText(TextID.UI10537) + "[-]";
        else
            this.label_type.text = LanguageSetting.GetLanguageText(TextID.UI10818) + ": [E9E329]" + LanguageSetting.GetLanguageText(TextID.UI10538) + "[-]";
    }

    void UpdatePageIcons(int pageIndex)
    {
        int maxCount = mPageIcons.Length;
        // Only as many dots are shown as there are pages, capped at the number of dot sprites; the
        // current page uses "page_1" and the others "page_2".
        int curCount = mEquipmentPageList.Count >= maxCount ? maxCount : mEquipmentPageList.Count;
        for (int i = 0; i < maxCount; i++)
        {
            if (i < curCount)
            {
                if (i == pageIndex)
                {
                    mPageIcons[i].spriteName = "page_1";
                }
                else
                {
                    mPageIcons[i].spriteName = "page_2";
                }
                mPageIcons[i].gameObject.active = true;
            }
            else
            {
                mPageIcons[i].gameObject.active = false;
            }
        }
        curEquipmentPageIndex = pageIndex;

        // Shifts the dot row left by 7 for each extra dot to keep it centred. Example: 3 dots put
        // it at x = 28 - 2 * 7 = 14.
        mPageParent.localPosition = new Vector3(28- (curCount - 1) * 7, mPageParent.localPosition.y, mPageParent.localPosition.z);
    }

    public void ExtendHeroSlot()
    {
        // Requires InitHeroList to have run; with no slots, the method does nothing.
        int size = mHeroPosList.Count;
        if (size == 0)
            return;
        
        //刷新原最后一个为空解锁状态
        //替换预设图片到新开的格子上
        GameObject go = mHeroPosList[size - 1];
        HeroItemScript item = go.GetComponent<HeroItemScript>();
        // The old last slot held "Locked" and now becomes an ordinary empty slot.
        item.SetItemInfo(string.Empty);

        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        for (int i = size; i < size + dataCache.ExtendCount; i++)
        {
            //实例化预设
            go = NGUITools.AddChild(heroGrid, heroItem);
            go.name = (i + 100).ToString();
            mHeroPosList.Add(go);

            item = go.GetComponent<HeroItemScript>();
            // Example: 21 slots with ExtendCount 5 add indices 21 to 25, and index 25 becomes the
            // new "Locked" slot.
            if (i == size + dataCache.ExtendCount - 1)
            {
                item.SetItemInfo("Locked");
            }
            else
            {
                item.SetItemInfo(string.Empty);
            }
        }
        heroGrid.GetComponent<MyGrid>().Reposition();
        SetTitle(dataCache.CurHeroNum, dataCache.MaxHeroNum);
    }

    public void ExtendEquipmentSlot()
    {
        int size = mEquipmentPageList.Count;
        if (size == 0)
            return;

        PlayerInfoForUI dataCache = PlayerInfoForUI.GetSingleton();
        // Uses the same page formula as InitEquipmentList, applied to the current MaxEquipmentNum.
        int pageCount = (int)Math.Ceiling((dataCache.MaxEquipmentNum + 1f) / 9f);
        int index = size - 1;
        EquipmentPageScript page = null;

        // When another page is needed, the old last page is filled to 9 items and a single new
        // page is added. Example: going from 17 to 22 gives ceil(23 / 9) = 3 pages, more than the
        // existing 2.
        if (pageCount > size)
        {
            page = mEquipmentPageList[index].GetComponent<EquipmentPageScript>();
            page.InitPage(9);
            page.SetPageInfo(index);
            index++;
            GameObject go = NGUITools.AddChild(equipmentGrid, equipmentPage);
            go.name = (index + 100).ToString();
            mEquipmentPageList.Add(go);
            page = go.GetComponent<EquipmentPageScript>();
            equipmentGrid.GetComponent<MyGrid>().Reposition();
        }
        else
        {
            page = mEquipmentPageList[index].GetComponent<EquipmentPageScript>();
        }
        // The last page, new or existing, is resized to MaxEquipmentNum % 9 + 1 items; in the
        // example above that is 22 % 9 + 1 = 5.
        page.InitPage((dataCache.MaxEquipmentNum % 9 + 1));
        page.SetPageInfo(index);

        // Redraws the dots for the new page count while keeping the current page highlighted.
        UpdatePageIcons(curEquipmentPageIndex);
    }

    public void SetTargetHeroPos(Transform targetTransform,bool instant = false)
    {
        MyCenterOnChild centerOnChild = heroGrid.GetComponent<MyCenterOnChild>();
        if (centerOnChild == null)
            return;
        centerOnChild.targetTransform = targetTransform;
        // When instant is true, the grid jumps to the slot instead of scrolling there.
        centerOnChild.Recenter(instant);
    }


    private void OnReviverAllHeroClick()
    {
        int time = PlayerInfoForUI.GetTotalReviverTime();
        // A total revive time of 0 or less means there is nothing to revive, so only a red notice
        // is shown.
        if (time <= 0)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10556), Color.red);
            return;
        }
        int gems = WJ_Math.CalculateTimeConvertGemsCount(time);
        // The OK button callback is set before the notice is shown, so confirming calls
        // OnCommonOk.
        CommonNotice.self.onBtnOKClick = OnCommonOk;
        CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10553, gems), String.Empty);
    }

    private void OnCommonOk()
    {
        // The time and gem cost are computed again, because the value may have changed while the
        // notice was open.
        int time = PlayerInfoForUI.GetTotalReviverTime();
        if (time <= 0)
        {
            return;
        }
        int gems = WJ_Math.CalculateTimeConvertGemsCount(time);
        if (ToolsManagers.self != null)
        {
            // Subscribes before spending, so a successful purchase calls ReviverAllHero.
            ToolsManagers.self.SuccessCallBack += ReviverAllHero;
            ToolsManagers.self.UseMoney(gems, CoinType.Gems);
        }
    }

    private void ReviverAllHero()
    {
        if (ToolsManagers.self != null)
        {
            // Unsubscribes first, so each purchase triggers this handler only once.
            ToolsManagers.self.SuccessCallBack -= ReviverAllHero;
        }
        PlayerInfoForUI.ReviverAllHero();
        // Passes the current UID so the same hero stays selected after the list is redrawn.
        UpdateHeroList(curShowHeroUID);
        BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10555), Color.green);
    }

    ///////////////////////////////
    ///   引导接口
    ///////////////////////////////

    //检测点击上阵按钮+引导点击
    public static void HeroToFightForGuide()
    {
        // Used by tutorial flows, which call it statically.
        if (self == null)
            return;

        // 得到当前英雄数据以及是否在出战列表。
        HeroInfoForUI data = PlayerInfoForUI.GetSingleton().GetHeroInfo(curShowHeroUID);
        if (data == null) return;

        // Unlike HeroToFight, the marker is set before AddToFightList and its result is ignored,
        // while the cancel branch changes only the cached marker.
        if (!data.onFight.Equals("NONE"))
        {
            //已经是可攻击英雄 取消
            data.onFight = "NONE";
        }
        else
        {
            //不是可攻击英雄，是否超过最大可攻击数 默认允许出战
            data.onFight = "tempHouseID";
            PlayerInfoForUI.GetSingleton().AddToFightList(curShowHeroUID);
        }
        //把缓存中的数据刷新到界面上
        self.UpdateHeroItem(curShowHeroUID);
        self.ShowHeroInfo(curShowHeroUID);
    }

    public static void CloseForGuide()
    {
        // Uses the same close animation as Close, but its callback skips the fight house sync.
        PopupEffect.self.ClosePanel(self.gameObject, self.CloseForGuideCallBack);
    }

    private void CloseForGuideCallBack()
    {
        if (self == null)
            return;
        if (self.mHeroBigImage.renderer.material.mainTexture != null)
        {
            Resources.UnloadAsset(self.mHeroBigImage.renderer.material.mainTexture);
        }

        // Moves the panel off screen in the same way as OnCloseCallBack.
        mTransform.localPosition = new Vector3(0f, -2000f, -200f);
    }

    /// <summary>
    /// 点击第一个装备 检测
    /// </summary>
    public static void ClickEquipmentForGuide()
    {
        if (self == null)
            return;

        // Needs InitEquipmentList to have created at least one page.
        if (self.mEquipmentPageList.Count == 0)
            return;

        EquipmentPageScript page = self.mEquipmentPageList[0].GetComponent<EquipmentPageScript>();
        if (page == null)
	    return;

        // Simulates a tap on the first item of the first page so the tutorial can continue.
        HeroFormEquipClickEvent item = page.GetFirstItem();
	if (item == null)
	    return;
        item.OnClickForGuide();
    }

    public static void PutOnEquipmentForGuide()
    {
        if (self == null)
            return;

        // Triggers the equip button on the equipment detail panel, as a player tap on it would.
        self.mEquipmentDetailForm.GetComponent<EquipmentDetail>().OnEquipBtnClick();
    }

    
}
