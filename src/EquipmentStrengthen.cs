/*
 * Drives the equipment strengthen panel: it builds a paged grid of equipment slots, shows details
 * for the selected item and upgrades it. Button1 raises the item one level. Button2 raises it
 * toward the user level after a confirmation popup. Each upgrade pays through
 * ToolsManagers.UseMoney in two steps, gold first and then gems one frame later; each step
 * subscribes a handler to SuccessCallBack, and that handler removes itself. Most methods read
 * mSelectedEquipmet, which item clicks set through UpdateSelectEquipment and which CloseCallBack
 * clears. Requests go to the server through EquipmentStrengthenInfoSubmit, and
 * EquipmentStrengthenResp handles the replies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class EquipmentStrengthen : MonoBehaviour
{
    public GameObject equipmentGrid;
    public GameObject equipmentPage;
    /// <summary>
    /// Item view in the details area, redrawn for the selected ID at the end of
    /// UpadateEquipmentInfo.
    /// </summary>
    public GameObject mEquipmentShowUI;
    public UILabel mEquipmentName;
    public UILabel mHeroName;
    public UILabel mCurLevel;
    public UILabel mAttribute1;
    /// <summary>
    /// Holding parent for old pages while they wait to be destroyed.
    /// </summary>
    public Transform mTempParent;
    /// <summary>
    /// Page dots; the array length caps how many pages are shown.
    /// </summary>
    public UISprite[] mPageIcons;
    public UILabel mCostCoin;
    public GameObject mButton1;
    public GameObject mButton2;
    public UILabel mLabelLevelMax;
    /// <summary>
    /// Decides whether upgrades also spend gems. It is read again at each payment step, so changing
    /// it mid-payment changes the outcome.
    /// </summary>
    public GameObject mCheckBox;
    public GameObject mCheckBoxInfo;
    public GameObject mPopupPanel;
    public UILabel mPopupTips;
    public UILabel mPopupCostGem;
    public UILabel mPopupCostCoin;
    public UILabel mPopupLeftGem;
    public UILabel mPopupLeftCoin;
    public UILabel mFactorRate;
    public GameObject mEquipmentInfo;
    public GameObject mNoEquipmentTips;
    public UILabel mEquipNeedLevel;

    /// <summary>
    /// Pages currently under equipmentGrid. InitEquipment moves them to mTempParent and destroys
    /// them before rebuilding.
    /// </summary>
    private List<GameObject> mEquipmentPageList = new List<GameObject>();
    /// <summary>
    /// Number of pages built, one per 20 slots of MaxEquipmentNum + 1. UpdatePageIcons also reads
    /// it.
    /// </summary>
    private int equipmentPageCount;

    /// <summary>
    /// OnButton2 computes these three values and the popup shows them; the PopupOK chain spends the
    /// two costs and levels the item to strengthenTargetLevel.
    /// </summary>
    private int strengthenCostCoin;
    private int strengthenCostGem;
    private int strengthenTargetLevel;
    /// <summary>
    /// Gem cost of a one-level upgrade, 1 if checked and 0 otherwise. Button1CallBack1Async reads
    /// it again for the second payment.
    /// </summary>
    private int button1CostGem;
    /// <summary>
    /// Item a server-checked request was sent for; EquipmentStrengthenResp levels this item, not
    /// the current selection.
    /// </summary>
    private GameObject strengthenEquipment;

    /// <summary>
    /// Set false when an unchecked one-level request is sent, which blocks unchecked Button1; any
    /// EquipmentStrengthenResp sets it true again.
    /// </summary>
    private bool couldClick = true;

    /// <summary>
    /// Null until an item is clicked and again after the panel closes; the handlers below read it
    /// without checking.
    /// </summary>
    [HideInInspector]
    public GameObject mSelectedEquipmet;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Wires centering so that swiping pages updates the dots, rebuilds the pages and hides the
    /// popup.
    /// </summary>
    public void Init()
    {
        equipmentGrid.GetComponent<MyCenterOnChild>().onCenteredObjectChanged = OnCenteredObjectChanged;
        InitEquipment();
        mPopupPanel.SetActiveRecursively(false);
    }

    /// <summary>
    /// Rebuilds the page grid from the player's equipment capacity. It does nothing when more items
    /// are held than the capacity allows.
    /// </summary>
    void InitEquipment()
    {
        PlayerInfoForUI info = PlayerInfoForUI.GetSingleton();
        int maxEquipmentNum = info.MaxEquipmentNum;
        int curEquipmentNum = info.CurEquipmentNum;

        if (curEquipmentNum > maxEquipmentNum)
        {
            return;
        }

        //Trash Page
        if (mEquipmentPageList.Count > 0)
        {
            // Old pages are moved out first, because Destroy takes effect only at frame end;
            // otherwise the Reposition below would still count them as children.
            for (int i = 0; i < mEquipmentPageList.Count; i++)
            {
                mEquipmentPageList[i].transform.parent = mTempParent;
            }
        }
        // Deactivating the holder hides the old pages at once, before they are destroyed.
        mTempParent.gameObject.SetActiveRecursively(false);
        mEquipmentPageList.Clear();
        foreach (Transform tran in mTempParent.transform)
        {
            Destroy(tran.gameObject);
        }

        // The float division lets Ceiling round up. Example: MaxEquipmentNum 39 gives ceil(40/20)
        // = 2 pages; 40 gives ceil(41/20) = 3.
        equipmentPageCount = (int)System.Math.Ceiling((maxEquipmentNum + 1) / (float)20);
        // Runs after equipmentPageCount is set, because UpdatePageIcons reads it; the first page
        // starts highlighted.
        UpdatePageIcons(0);
        for (int i = 0; i < equipmentPageCount; i++)
        {
            GameObject obj = NGUITools.AddChild(equipmentGrid, equipmentPage);
            obj.name = (i + 100).ToString();
            mEquipmentPageList.Add(obj);
            MyEquipmentPage npcPage = obj.GetComponent<MyEquipmentPage>();
            npcPage.SetPageInfo(i);

            // mSelectedEquipmet does not change inside the loop, so every pass gives the same
            // result: with no selection the details are hidden and the empty tip is shown.
            if (mSelectedEquipmet == null)
            {
                mEquipmentInfo.SetActiveRecursively(false);
                mNoEquipmentTips.active = true;
            }
            else
            {
                mNoEquipmentTips.active = false;
            }
        }

        equipmentGrid.GetComponent<MyGrid>().Reposition();
    }

    /// <summary>
    /// Called by MyCenterOnChild when the centered page changes; a null page is ignored.
    /// </summary>
    public void OnCenteredObjectChanged(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int curIndex = obj.GetComponent<MyEquipmentPage>().mCurIndex;
        UpdatePageIcons(curIndex);
    }

    /// <summary>
    /// Shows one dot per page, up to the icon array length, and highlights pageIndex. An index past
    /// the shown dots leaves them all dim.
    /// </summary>
    public void UpdatePageIcons(int pageIndex)
    {
        int maxPageIconCount = mPageIcons.Length;
        int curShowPageIconCount = equipmentPageCount >= maxPageIconCount ? maxPageIconCount : equipmentPageCount;

        for (int i = 0; i < maxPageIconCount; i++)
        {
            if (i < curShowPageIconCount)
            {
                // Centres the dots on x = 0, 15 units apart. Example: 3 dots sit at -15, 0 and 15;
                // 4 dots sit at -22.5, -7.5, 7.5 and 22.5.
                float posX = ((i + 1) - ((curShowPageIconCount + 1) / 2.0f)) * 15.0f;
                mPageIcons[i].transform.localPosition = new Vector3(posX, 0, 0);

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
    }

    /// <summary>
    /// Returns null for an ID that is not in the player's equipment map.
    /// </summary>
    EquipmentInfoForUI GetEquipmentInfo(string equipmentID)
    {
        PlayerInfoForUI info = PlayerInfoForUI.GetSingleton();

        if (!info.equipmentInfoMap.ContainsKey(equipmentID))
        {
            return null;
        }

        return info.equipmentInfoMap[equipmentID];
    }

    /// <summary>
    /// Highlights the selected item and refreshes every detail label for it. A selection must exist
    /// and its ID must be in the equipment map.
    /// </summary>
    public void UpadateEquipmentInfo()
    {
        mSelectedEquipmet.transform.Find("Bg_light").gameObject.active = true;
        string equipmentID = mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID;
        EquipmentInfoForUI info = GetEquipmentInfo(equipmentID);

        //Name
        mEquipmentName.text = info.GetEquipmentName();

        //Hero
        string heroName = string.Empty;
        if (!string.IsNullOrEmpty(info.masterUID))
        {
            HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(info.masterUID);
            heroName = heroInfo != null ? heroInfo.GetHeroName() : string.Empty;
        }

        // The hero label always shows. The name goes on a new line only when masterUID resolves to
        // a hero with a non-empty name.
        mHeroName.text = LanguageSetting.GetLanguageText(TextID.UI10801) + " :  ";
        if (!string.IsNullOrEmpty(heroName))
        {
            mHeroName.text += "\n[FFFF00]" + heroName + "[-]";
        }

        //Cur Level
        mCurLevel.text = LanguageSetting.GetLanguageText(TextID.UI10802) + " :  [FFFF00]" + info.level.ToString() + "[-]";

        mEquipNeedLevel.text = LanguageSetting.GetLanguageText(TextID.UI10841, new object[] { info.levelLimit });
        //Init
        int hp = 0;
        int dps = 0;
        int propCount = 0;
        // Only the hp and dps keys are read. propCount counts the ones that are non-zero, so other
        // keys and zero values add nothing.
        foreach (string props in info.addProp.Keys)
        {
            if (props == "hp")
            {
                hp = info.addProp[props];
                if (hp != 0)
                {
                    propCount++;
                }
            }
            else if (props == "dps")
            {
                dps = info.addProp[props];
                if (dps != 0)
                {
                    propCount++;
                }
            }
        }

        string tempAttribute1 = string.Empty;
        string tempAttribute2 = string.Empty;
        if (propCount == 2)
        {
            tempAttribute1 = LanguageSetting.GetLanguageText(TextID.UI10804) + " :  [FFFF00]" + hp.ToString() + "[-]";
            tempAttribute2 = LanguageSetting.GetLanguageText(TextID.UI10803) + " :  [FFFF00]" + dps.ToString() + "[-]";
        }
        else
        {
            if (hp != 0)
            {
                tempAttribute1 = LanguageSetting.GetLanguageText(TextID.UI10804) + " :  [FFFF00]" + hp.ToString() + "[-]";
            }
            else
            {
                tempAttribute1 = LanguageSetting.GetLanguageText(TextID.UI10803) + " :  [FFFF00]" + dps.ToString() + "[-]";
            }
        }

        // The user level caps equipment level; at or above it the upgrade controls are hidden and
        // the max-level label is shown. A missing key reads as 0.
        int curUserLevel = PlayerPrefs.GetInt("UserLevel");
        if (curUserLevel > info.level)
        {
            mButton1.SetActiveRecursively(true);
            mButton2.SetActiveRecursively(true);
            mCheckBox.SetActiveRecursively(true);
            mFactorRate.gameObject.active = true;
            mCheckBoxInfo.active = true;
            mLabelLevelMax.gameObject.active = false;

            mCurLevel.text += "  [55BE42]->  ";
            mCurLevel.text += (info.level + 1).ToString();
            mCurLevel.text += "[-]";

            // The Config entry for the current level is expected to hold JSON whose integer factor
            // is shown as a percentage.
            string factorTemp = Config.GetString("EqCost_" + info.level.ToString());
            JsonData factorData = JsonMapper.ToObject<JsonData>(factorTemp);
            factorTemp = LanguageSetting.GetLanguageText(TextID.UI10808) + " :  [FFFF00]" + ((int)factorData["factor"]).ToString() + "%[-]";
            mFactorRate.text = factorTemp;

            // Coin cost of exactly one level; OnButton1 computes the same value when it charges.
            int costCoin = info.GetLevelUpEquipmentCoin(info.level, info.level + 1, false);
            mCostCoin.text = costCoin.ToString();

            // Appends the next-level values in the layout chosen above, so each arrow sits beside
            // the matching stat.
            if (propCount == 2)
            {
                tempAttribute1 += "  [55BE42]->  ";
                tempAttribute1 += info.GetAddPropFromLevel(info.level + 1)["hp"].ToString();
                tempAttribute1 += "[-]";

                tempAttribute2 += "  [55BE42]->  ";
                tempAttribute2 += info.GetAddPropFromLevel(info.level + 1)["dps"].ToString();
                tempAttribute2 += "[-]";
            }
            else
            {
                tempAttribute1 += "  [55BE42]->  ";
                if (hp != 0)
                {
                    tempAttribute1 += info.GetAddPropFromLevel(info.level + 1)["hp"].ToString();
                }
                else
                {
                    tempAttribute1 += info.GetAddPropFromLevel(info.level + 1)["dps"].ToString();
                }
                tempAttribute1 += "[-]";
            }
        }
        else
        {
            mButton1.SetActiveRecursively(false);
            mButton2.SetActiveRecursively(false);
            mCheckBox.SetActiveRecursively(false);
            mFactorRate.gameObject.active = false;
            mCheckBoxInfo.active = false;
            mLabelLevelMax.gameObject.active = true;
        }

        //Attribute1
        mAttribute1.text = tempAttribute1 + "\n" + tempAttribute2;

        //Icon && AddProp
        mEquipmentShowUI.GetComponent<EquipmentItemScript>().SetItemInfo(equipmentID);
    }

    /// <summary>
    /// The old highlight is removed and the checkbox cleared only when a different item is picked;
    /// clicking the same item again keeps the checkbox state.
    /// </summary>
    public void UpdateSelectEquipment(GameObject item)
    {
        if (mSelectedEquipmet != null && !mSelectedEquipmet.Equals(item))
        {
            mSelectedEquipmet.transform.Find("Bg_light").gameObject.active = false;

            mCheckBox.GetComponent<UICheckbox>().isChecked = false;
        }
        mSelectedEquipmet = item;

        UpadateEquipmentInfo();
    }

    /// <summary>
    /// The selection is cleared only after the close effect finishes, in CloseCallBack.
    /// </summary>
    void OnClose()
    {
        PopupEffect.self.ClosePanel(gameObject, CloseCallBack);
    }

    void CloseCallBack()
    {
        gameObject.SetActiveRecursively(false);
        mSelectedEquipmet = null;
    }

    //Button1
    void OnButton1()
    {
        // One-level upgrade. Gold is paid first. A checked box adds a one-gem payment and levels
        // the item locally; an unchecked box sends a server request, and the reply decides the
        // level.
        string equipmentID = mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID;
        EquipmentInfoForUI info = GetEquipmentInfo(equipmentID);

        int curUserLevel = PlayerPrefs.GetInt("UserLevel");
        if (info.level >= curUserLevel)
        {
            return;
        }

        // An unchecked box makes the later gem step UseMoney(0).
        button1CostGem = mCheckBox.GetComponent<UICheckbox>().isChecked ? 1 : 0;
        int costCoin = info.GetLevelUpEquipmentCoin(info.level, info.level + 1, false);

        // Equivalent to "checked || couldClick": unchecked clicks are ignored while a server
        // request is pending.
        if (mCheckBox.GetComponent<UICheckbox>().isChecked || (!mCheckBox.GetComponent<UICheckbox>().isChecked && couldClick))
        {
            if (ToolsManagers.self != null)
            {
                // Too few gems are shown before any gold is paid; UseMoney only shows the shortfall then.
                if (button1CostGem > Map.TotalGems)
                {
                    ToolsManagers.self.UseMoney(button1CostGem, CoinType.Gems);
                    return;
                }
                // Subscribed before paying, so the success that UseMoney reports reaches
                // Button1CallBack1.
                ToolsManagers.self.SuccessCallBack += Button1CallBack1;
                ToolsManagers.self.UseMoney(costCoin, CoinType.Gold);
            }
        }
    }

    /// <summary>
    /// After the gold payment succeeds, this handler removes itself so later payments do not
    /// re-enter it, then starts the gem step.
    /// </summary>
    void Button1CallBack1()
    {
        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack -= Button1CallBack1;
        }

        StartCoroutine(Button1CallBack1Async());
    }

    IEnumerator Button1CallBack1Async()
    {
        // Waits one frame, so the gem payment starts after the gold payment's success handling has
        // returned.
        yield return null;

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack += Button1CallBack;
            ToolsManagers.self.UseMoney(button1CostGem, CoinType.Gems);
        }
    }

    /// <summary>
    /// Final step after both payments. The selection and the checkbox are read again here, not
    /// carried over from OnButton1.
    /// </summary>
    void Button1CallBack()
    {
        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack -= Button1CallBack;
        }

        string equipmentID = mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID;
        EquipmentInfoForUI info = GetEquipmentInfo(equipmentID);

        // When checked, the level is raised on the client at once and sent to the server as type 2
        // with the new level, since info.level has already risen.
        if (mCheckBox.GetComponent<UICheckbox>().isChecked)
        {
            info.LevelUpEquipment(info.level + 1);
            mSelectedEquipmet.GetComponent<EquipmentItemScript>().SetItemInfo(equipmentID);
            UpadateEquipmentInfo();

            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10849), Color.green);

            EquipmentStrengthenInfoSubmit(2, info.level);
        }
        else
        {
            if (couldClick)
            {
                // Stays false until EquipmentStrengthenResp runs; the request carries level + 1
                // without raising the level.
                couldClick = false;
                // The level is raised only when EquipmentStrengthenResp receives "1" for type 1, on
                // the item the request was for, whichever is selected by then.
                strengthenEquipment = mSelectedEquipmet;
                EquipmentStrengthenInfoSubmit(1, info.level + 1);
            }
        }
    }

    //Button2
    void OnButton2()
    {
        // Upgrade toward the user level. This computes the target and costs and opens a
        // confirmation popup; nothing is paid until OK.
        string equipmentID = mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID;
        EquipmentInfoForUI info = GetEquipmentInfo(equipmentID);

        int curUserLevel = PlayerPrefs.GetInt("UserLevel");
        if (info.level >= curUserLevel)
        {
            return;
        }

        bool isRenewal = mCheckBox.GetComponent<UICheckbox>().isChecked;

        // Checked costs one gem per level and passes false to the coin cost; unchecked costs no
        // gems and passes true. Example: level 5, user level 8, checked gives 3 gems.
        int costGem = isRenewal ? (curUserLevel - info.level) : 0;
        int costCoin = info.GetLevelUpEquipmentCoin(info.level, curUserLevel, !isRenewal);

        // If both costs are affordable, the target is the user level; otherwise it is lowered to
        // what the player's funds can reach.
        if (Map.TotalGolds >= costCoin && Map.TotalGems >= costGem)
        {
            strengthenCostCoin = costCoin;
            strengthenCostGem = costGem;
            strengthenTargetLevel = curUserLevel;
        }
        else
        {
            // Starting cap; each shortfall check below can only lower it.
            int targetLevel = 100;

            //判断钻石是否够用
            if (Map.TotalGems < costGem)
            {
                // Gems short: with fewer than 100 gems the target becomes the current level plus
                // the gems held, one level per gem. Example: level 5 with 2 gems gives 7.
                if (targetLevel > Map.TotalGems)
                {
                    targetLevel = info.level + Map.TotalGems;
                }
            }

            //判断Gold是否够用
            if (Map.TotalGolds < costCoin)
            {
                // Gold short: GetEquipmentTargetLevel gives the level the held gold can reach, and
                // the lower of the two limits wins.
                int tempLevel = info.GetEquipmentTargetLevel(Map.TotalGolds, curUserLevel, !isRenewal);
                if (targetLevel > tempLevel)
                {
                    targetLevel = tempLevel;
                }
            }

            strengthenTargetLevel = targetLevel;
            // Both costs are recomputed for the lowered target under the same checkbox rules as
            // above.
            strengthenCostCoin = info.GetLevelUpEquipmentCoin(info.level, strengthenTargetLevel, !isRenewal);
            strengthenCostGem = isRenewal ? (strengthenTargetLevel - info.level) : 0;
        }

        // A zero coin cost counts as no affordable level, so a red message replaces the popup.
        if (strengthenCostCoin != 0)
        {
            ShowPopupPanel();
        }
        else
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10847), Color.red);
        }
    }

    /// <summary>
    /// Replaces &lt;number&gt; with the target level and shows each cost beside the current
    /// balance.
    /// </summary>
    void ShowPopupPanel()
    {
        mPopupPanel.SetActiveRecursively(true);
        PopupEffect.self.OpenPanel(mPopupPanel, null);
        mPopupTips.text = LanguageSetting.GetLanguageText(TextID.UI10836).Replace("<number>", "[FFFF00]" + strengthenTargetLevel.ToString() + "[-]");
        mPopupCostCoin.text = strengthenCostCoin.ToString();
        mPopupCostGem.text = strengthenCostGem.ToString();
        mPopupLeftCoin.text = Map.TotalGolds.ToString();
        mPopupLeftGem.text = Map.TotalGems.ToString();
    }

    /// <summary>
    /// OK starts the same two-step payment as Button1: gold now, gems one frame after the gold
    /// succeeds, then PopupOKCallBack.
    /// </summary>
    void OnPopupOKButton()
    {
        PopupEffect.self.ClosePanel(mPopupPanel, ClosePopupPanelCallBack);

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack += PopupOKCallBack1;
            ToolsManagers.self.UseMoney(strengthenCostCoin, CoinType.Gold);
        }
    }

    void PopupOKCallBack1()
    {
        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack -= PopupOKCallBack1;
        }

        StartCoroutine(PopupOKCallBack1Async());
    }

    IEnumerator PopupOKCallBack1Async()
    {
        // The one-frame wait keeps the gem payment out of the gold payment's success handling.
        yield return null;

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack += PopupOKCallBack;
            ToolsManagers.self.UseMoney(strengthenCostGem, CoinType.Gems);
        }
    }

    /// <summary>
    /// Runs after both payments. It levels the selected item straight to strengthenTargetLevel on
    /// the client, then sends type 4 if checked and 3 if not.
    /// </summary>
    void PopupOKCallBack()
    {
        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack -= PopupOKCallBack;
        }

        //获取当前装备
        string equipmentID = mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID;
        EquipmentInfoForUI equipmentInfo = GetEquipmentInfo(equipmentID);

        equipmentInfo.LevelUpEquipment(strengthenTargetLevel);
        mSelectedEquipmet.GetComponent<EquipmentItemScript>().SetItemInfo(equipmentID);
        UpadateEquipmentInfo();

        BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10849), Color.green);

        int type = mCheckBox.GetComponent<UICheckbox>().isChecked ? 4 : 3;
        EquipmentStrengthenInfoSubmit(type, strengthenTargetLevel);
    }

    void OnPopupCancel()
    {
        PopupEffect.self.ClosePanel(mPopupPanel, ClosePopupPanelCallBack);
    }

    void ClosePopupPanelCallBack()
    {
        mPopupPanel.SetActiveRecursively(false);    
    }

    /// <summary>
    /// Sends four fields to addEquipmentLevelReq as three parallel lists: index k of the keys,
    /// strings and types describes one field, so the three Adds for a field must stay together. The
    /// uid is always the current selection.
    /// </summary>
    void EquipmentStrengthenInfoSubmit(int type, int targetLevel)
    {
        List<string> dataKeys = new List<string>();
        List<string> dataStrings = new List<string>();
        List<SubmitDataType> dataTypes = new List<SubmitDataType>();
        //User Name
        dataKeys.Add("userName");
        dataStrings.Add(PlayerPrefs.GetString("CurUserName"));
        dataTypes.Add(SubmitDataType.String);

        //Equipment Id
        dataKeys.Add("uid");
        dataStrings.Add(mSelectedEquipmet.GetComponent<EquipmentItemScript>().mEquipmentID);
        dataTypes.Add(SubmitDataType.String);

        //Type
        dataKeys.Add("type");
        dataStrings.Add(type.ToString());
        dataTypes.Add(SubmitDataType.Int);

        //Target Level
        dataKeys.Add("targetLevel");
        dataStrings.Add(targetLevel.ToString());
        dataTypes.Add(SubmitDataType.Int);

        //Send Message To Server
        if (Map.LogicConnection != null)
        {
            // Nothing is sent when there is no logic connection.
            Map.LogicConnection.SendMessageToSFX
                (dataKeys, dataStrings, dataTypes, "addEquipmentLevelReq");
        }
    }

    /// <summary>
    /// Handles the server reply, and any reply re-enables unchecked Button1. "-1" is reported as an
    /// error. For type 1, "1" raises strengthenEquipment one level and any other value shows a
    /// failure message; other types are only acknowledged.
    /// </summary>
    public void EquipmentStrengthenResp(string rsl, int type)
    {
        couldClick = true;

        if (rsl.Equals("-1"))
        {
            if (DebugManager.self != null)
            {
                DebugManager.self.WarningClientAndServerError("EquipmentStrengthenResp");
            }
        }
        else//成功
        {
            if (type == 1)
            {
                if (rsl.Equals("1"))//成功
                {
                    string equipmentID = strengthenEquipment.GetComponent<EquipmentItemScript>().mEquipmentID;
                    EquipmentInfoForUI info = GetEquipmentInfo(equipmentID);
                    info.LevelUpEquipment(info.level + 1);
                    strengthenEquipment.GetComponent<EquipmentItemScript>().SetItemInfo(equipmentID);
                    // Refreshes the details of the current selection, which may differ from
                    // strengthenEquipment.
                    UpadateEquipmentInfo();

                    BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10849), Color.green);
                }
                else
                {
                    BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10848), Color.red);
                }
            }
        }
    }
}
