/*
 * Fills a shared building info and upgrade panel for the building passed to ShowInfo, in a mode
 * chosen by isUpgrade. The building's runtime type name picks a branch for worker houses, the
 * town, defense, army and resource kinds. Each branch shows or hides panel sections, then fills
 * the title, level, description, stat labels and bars. Bars are scaled against the type's
 * max-level config record from GetBuildingInfo. In upgrade mode the next level's record supplies
 * the deltas, price and time. Callers reach the panel through the static self field that Awake
 * sets.
 */
using UnityEngine;
using LitJson;
using System.Globalization;

public class InfosOrUpgradePanel : MonoBehaviour
{
    // ---<<  属性说明  >>---
    // 职责：显示和更新数据 GUI之升级面板(InfosOrUpgradePanel)
    public static InfosOrUpgradePanel self = null;
    /// <summary>
    /// Every branch except Town's upgrade view hides this, and Town's upgrade view leaves it as it
    /// is; only the Army_03 and Army_04 info views turn it on.
    /// </summary>
    public GameObject dragPanel;
    public GameObject defenseInfo;
    public GameObject attack_Info;
    public GameObject life_Info;
    public GameObject storage_Info;
    public GameObject storage_Info2;
    public GameObject production_Info;
    public GameObject space_Info;

    /* The left area is represent to lv and price area(show when click building) */
    public GameObject leftArea;

    /* Label for need upgrade gold */
    public UILabel label_UpgradeTime;
    /// <summary>
    /// ShowInfo only ever deactivates this button: in info view, for worker houses and at max
    /// level. Nothing in this class turns it back on.
    /// </summary>
    public GameObject btn_Upgrade;
    public UISprite label_UpgradeIcon;
    public UILabel label_UpgradePrice;

    /* Common */
    public UISprite icon;
    public UILabel label_Title;
    public UILabel label_Level;

    /* Life info */
    public UILabel label_Life;

    /* Storage info */
    public UILabel label_Storage;
    public UILabel label_Storage2;
    public UILabel label_StorageName;
    public UILabel label_StorageName2;

    /* Production info */
    public UILabel label_Production;

    /* Damage info */
    public UILabel label_Damage;
    /* Description info */
    public UILabel label_Description;
    public UILabel label_Description2;

    /* Sprite about filled */
    public UIFilledSprite fill_Life;
    /// <summary>
    /// These are current-value bars, like fill_Life above. ShowInfo sets each one to a fraction
    /// whose denominator is usually the stat's max-level config value.
    /// </summary>
    public UIFilledSprite fill_Storage;
    public UIFilledSprite fill_Storage2;
    public UIFilledSprite fill_Production;
    public UIFilledSprite fill_Damage;
    public UIFilledSprite fill_Space;

    /* Upgrade about sprite*/
    public UIFilledSprite fill_Life_Upgrade;
    /// <summary>
    /// These overlay bars show the next level's value in upgrade view, and ShowInfo zeroes the ones
    /// it touches in info view so only the current bar shows.
    /// </summary>
    public UIFilledSprite fill_Storage_Upgrade;
    public UIFilledSprite fill_Storage2_Upgrade;
    public UIFilledSprite fill_Production_Upgrade;
    public UIFilledSprite fill_Damage_Upgrade;
    public UIFilledSprite fill_Space_Upgrade;

    /* 军营的总容量 */
    public UILabel label_AttackDamage;
    public UILabel label_Space;

    /* 攻击建筑的 label */
    public UILabel label_Target;
    public UILabel label_Speed;

    /* The description of defense building */
    public UILabel label_Defense_Description;

    ///////////////----------------------------------------------------------------------///////////////
    public string levelHead = "";

    // 显示icon
    public UISprite icon_Storage;
    public UISprite icon_Production;

    void Awake()
    {
        // Each Awake overwrites self, so it holds the most recently awakened instance and is null
        // before any Awake has run.
        self = this;
    }

    /// <summary>
    /// Dispatch is by substring of the type name, in the order WorkerHouse, Town, Defense and Army,
    /// followed by exact names for the resource types. A type that matches none changes only the
    /// icon. The isUpgrade flag selects the upgrade view, with next-level deltas, price and time,
    /// or the info view, with current values.
    /// </summary>
    public void ShowInfo( Building building, bool isUpgrade )
    {
        // Type.ToString gives the runtime class name including any namespace, so the branch tests
        // below depend on class names rather than on MType.
        string buildingName = building.GetType().ToString();

        #region ---< General >---
        // The class name is used directly as the sprite name, so each building class needs a
        // sprite of the same name in the icon's atlas.
        icon.spriteName = buildingName;
        icon.MakePixelPerfect();
        #endregion

        // Worker houses have no levels or upgrades here. Every section except life and description
        // is hidden, and the upgrade area stays off whatever isUpgrade says.
        if( buildingName.Contains( "WorkerHouse" ) )
        {
            #region ---< Info >---
            WorkerHouse wh = building as WorkerHouse;

            btn_Upgrade.SetActiveRecursively( false );

            dragPanel.SetActiveRecursively( false );
            label_Description.gameObject.active = true;
            storage_Info.SetActiveRecursively( false );
            storage_Info2.SetActiveRecursively( false );
            production_Info.SetActiveRecursively( false );
            defenseInfo.SetActiveRecursively( false );
            attack_Info.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );
            dragPanel.SetActiveRecursively( false );
            label_Description2.gameObject.active = false;

            // This config entry is keyed by MType alone, with no level suffix, and holds both
            // English and Chinese fields. Any language other than English gets the Chinese text.
            JsonData jd = JsonMapper.ToObject<JsonData>( Config.GetString( wh.MType.ToString() ) );

            label_Description.text = Map.CurLanguage == Language.English ? jd["cDescribe"].ToString() : jd["cChinese"].ToString();
            label_Title.text = Map.CurLanguage == Language.English ? jd["cName"].ToString() : jd["cChineseName"].ToString();
            label_Level.text = string.Empty;
            label_Life.text = wh.MaxLife.ToString();
            // Life is shown as a full bar with no upgrade overlay.
            fill_Life.fillAmount = 1f;
            fill_Life_Upgrade.fillAmount = 0f;

            leftArea.SetActiveRecursively( false );
            #endregion
        }
        else if( buildingName.Contains( "Town" ) )
        {
            #region     ---< General Information 1 >---
            Town town = building as Town;

            // The upgrade view hides the description. The info view hides the upgrade button and
            // drag panel and shows the description instead.
            if( isUpgrade )
            {
                label_Description.gameObject.active = false;
            }
            else
            {
                btn_Upgrade.SetActiveRecursively( false );
                dragPanel.SetActiveRecursively( false );
                label_Description.gameObject.active = true;
            }

            production_Info.SetActiveRecursively( false );
            defenseInfo.SetActiveRecursively( false );
            attack_Info.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );
            label_Description2.gameObject.active = false;

            label_Description.text = town.Description;
            label_Title.text = town.Name;
            // The level text is the localised UI10064 string with the level number appended
            // directly, with no separator added.
            label_Level.text = LanguageSetting.GetLanguageText( TextID.UI10064 ) + town.Level.ToString();
            #endregion

            #region    ---< Upgrade information >---
            if( isUpgrade )
            {
                /* 已经到达最大等级 */
                if( town.Level >= Map.GetBuildingMaxLevel( town.MType ) )
                {
                    // At or above the max level there is no next level to read, so the upgrade
                    // controls are hidden and the method returns before the stat labels and bars
                    // are refreshed. Those keep whatever the previous call put in them.
                    btn_Upgrade.SetActiveRecursively( false );
                    leftArea.SetActiveRecursively( false );

                    return;
                }

                // 获取最高等级的信息
                JsonData infoTCAll = JsonMapper.ToObject<JsonData>( GetBuildingInfo( town.MType, Map.GetBuildingMaxLevel( town.MType ) ) );
                // These max-level values are the denominators for every Town bar in upgrade view,
                // so a bar reads 1 only at max level.
                int oldHealthAll = (int)infoTCAll["cHealth"];
                int storageGoldCapacityAll = (int)infoTCAll["cStorageGoldCapacity"];
                int storageElixirCapacityAll = (int)infoTCAll["cStorageElixirCapacity"];

                /* Data */
                JsonData infoTC = JsonMapper.ToObject<JsonData>( GetBuildingInfo( town.MType, town.Level + 1 ) );

                /* 下一等级的数据 */
                int newHealth = (int)infoTC["cHealth"];
                // The record for Level + 1 under the same MType supplies the targets, price and
                // time, and each field is read with an explicit int conversion from the JSON
                // value.
                int upgradePrice = (int)infoTC["cUpgradePrice"];
                int upgradeTime = (int)infoTC["cUpgradeTime"];
                int storageGoldCapacity = (int)infoTC["cStorageGoldCapacity"];
                int storageElixirCapacity = (int)infoTC["cStorageElixirCapacity"];

                /* Life */
                label_Life.text = town.MaxLife.ToString() + "+" + ( newHealth - town.MaxLife ).ToString();

                /* S Storage */
                label_Storage.text = town.MaxGoldStorage.ToString() + "+" + ( storageGoldCapacity - town.MaxGoldStorage ).ToString();

                /* S2 Storage */
                label_Storage2.text = town.MaxElixirStorage.ToString() + "+" + ( storageElixirCapacity - town.MaxElixirStorage ).ToString();

                /* Life */
                fill_Life.fillAmount = (float)town.MaxLife / oldHealthAll;
                // Labels show the current value plus the delta, and the bars share one
                // denominator. For example, MaxLife 1500, next health 1800 and max-level health
                // 3000 give "1500+300", a current bar of 0.5 and an overlay of 0.6, so the
                // overlay's excess shows the gain.
                fill_Life_Upgrade.fillAmount = (float)newHealth / oldHealthAll;

                /* S1 */
                fill_Storage.fillAmount = (float)town.MaxGoldStorage / storageGoldCapacityAll;
                fill_Storage_Upgrade.fillAmount = (float)storageGoldCapacity / storageGoldCapacityAll;

                /* S2 */
                fill_Storage2.fillAmount = (float)town.MaxElixirStorage / storageElixirCapacityAll;
                // Gold and elixir storage follow the same pattern as life, each against its own
                // max-level capacity.
                fill_Storage2_Upgrade.fillAmount = (float)storageElixirCapacity / storageElixirCapacityAll;
                /* --------------------------- */

                /* Online time */
                label_UpgradePrice.text = upgradePrice.ToString();
                // label_UpgradeTime receives the next level's upgrade time as formatted by
                // WJ_Math.FormatTime, and the price goes in unformatted.
                label_UpgradeTime.text = WJ_Math.FormatTime( upgradeTime );

                // Buildings priced in gold get the gold coin sprite, and any other coin type gets
                // the elixir one. MakePixelPerfect then resizes the widget to the new sprite.
                label_UpgradeIcon.spriteName = ( building.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs" );
                label_UpgradeIcon.MakePixelPerfect();

                leftArea.SetActiveRecursively( true );

                // In Town's upgrade view the drag panel singleton is initialised with no building.
                // If it is missing, a warning is logged and the method returns, which also skips
                // the storage icon update after the mode branches.
                if( DragPanel.self == null )
                {
                    Debug.LogWarning( "Line 160 ---< " + gameObject.name + " >--- | Error : DragPanel.self == null !" );

                    return;
                }

                StartCoroutine( DragPanel.self.Init() );
            }
            #endregion

            #region         ---< General Information 2 >---
            else
            {
                // The info view shows plain current values. The storage labels put the amount on
                // one line and "/capacity" on the next.
                label_Life.text = town.MaxLife.ToString();

                /* S1 Storage */
                label_Storage.text = town.GoldStorage + "\n/" + town.MaxGoldStorage;

                /* S1 Storage */
                label_Storage2.text = town.ElixirStorage + "\n/" + town.MaxElixirStorage;

                /* Life */
                fill_Life.fillAmount = 1f;
                fill_Life_Upgrade.fillAmount = 0f;

                /* S1 */
                fill_Storage.fillAmount = (float)town.GoldStorage / town.MaxGoldStorage;
                // The current storage bar above is amount over capacity, so 750 of 1000 gives
                // 0.75. A capacity of 0 makes the float division yield NaN or infinity rather than
                // throw.
                fill_Storage_Upgrade.fillAmount = 0f;

                /* S2 */
                fill_Storage2.fillAmount = (float)town.ElixirStorage / town.MaxElixirStorage;
                fill_Storage2_Upgrade.fillAmount = 0f;
                /* --------------------------- */

                leftArea.SetActiveRecursively( false );
            }
            #endregion

			// 更换到相应的图标
            icon_Storage.spriteName = "Icon_Golds";
		
			// 确保游戏画质不变
            icon_Storage.MakePixelPerfect();
        }
        else if( buildingName.Contains( "Defense" ) )
        {
            #region ---< General Information 1 >---
            // Defense and Army read the max-level record before checking the mode, because their
            // info views also scale bars by it.
            DefenseBuilding db = building as DefenseBuilding;

            // Both views hide the general description, and the defense description label shows
            // only in info view. Defense_02 later overrides this.
            if( isUpgrade )
            {
                label_Description.gameObject.active = false;
                label_Defense_Description.gameObject.active = false;
            }
            else
            {
                label_Description.gameObject.active = false;
                btn_Upgrade.SetActiveRecursively( false );
                label_Defense_Description.gameObject.active = true;
            }

            label_Description2.gameObject.active = false;
            dragPanel.SetActiveRecursively( false );

            production_Info.SetActiveRecursively( false );
            storage_Info.SetActiveRecursively( false );
            storage_Info2.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );

            label_Title.text = db.Name;
            label_Level.text = LanguageSetting.GetLanguageText( TextID.UI10064 ) + db.Level.ToString();

            // 获取最高等级的信息
            JsonData infoDBAll = JsonMapper.ToObject<JsonData>( GetBuildingInfo( db.MType, Map.GetBuildingMaxLevel( db.MType ) ) );

            int oldHealthAll = (int)infoDBAll["dHealth"];
            // Damage per second is narrowed to short, and the unchecked cast wraps values above
            // 32767.
            short oldDamage = (short)( (int)infoDBAll["dDamagePerSecond"] );
            #endregion

            #region    ---< Upgrade Information >---
            if( isUpgrade )
            {
                /* 已经到达最大等级 */
                if( db.Level >= Map.GetBuildingMaxLevel( db.MType ) )
                {
                    btn_Upgrade.SetActiveRecursively( false );
                    leftArea.SetActiveRecursively( false );
                    return;
                }

                /* Data */
                JsonData infoDB = JsonMapper.ToObject<JsonData>( GetBuildingInfo( db.MType, db.Level + 1 ) );

                /* 下一等级的数据 */
                int newHealth = (int)infoDB["dHealth"];
                int upgradePrice = (int)infoDB["dUpgradePrice"];
                int upgradeTime = (int)infoDB["dUpgradeTime"];

                short newDamage = (short)( (int)infoDB["dDamagePerSecond"] );
                // The interval is read through its string form and parsed with the invariant
                // culture, so a "." decimal separator is expected whatever the device locale.
                float damageIntervel = float.Parse( infoDB["dDamageInterval"].ToString() , CultureInfo.InvariantCulture);

                label_Life.text = db.MaxLife + "+" + ( newHealth - db.MaxLife ).ToString();
                // label_Damage and label_AttackDamage get the same current-plus-delta text, so
                // damage 40 with a next-level 48 gives "40+8" in both.
                label_Damage.text = db.Damage + "+" + ( newDamage - db.Damage ).ToString();
                /* 攻击力 */
                label_AttackDamage.text = db.Damage + "+" + ( newDamage - db.Damage ).ToString();
                label_Target.text = ChineseNotes.self.GetBuildingTargetType( (TargetType)db.M_TargetType );
                // The upgrade view shows the next level's interval here, while the info view shows
                // the building's own AttackSpeed.
                label_Speed.text = damageIntervel.ToString() + ChineseNotes.self.Second;

                // Defense_02 shows no damage figures. Its attack and defense sections are hidden
                // and the general description takes their place, so its damage bars are not
                // updated in upgrade view.
                if( db.MType == AllBuildingName.Defense_02 )
                {
                    attack_Info.SetActiveRecursively( false );
                    defenseInfo.SetActiveRecursively( false );
                    label_Description.gameObject.active = true;
                    label_Description.text = db.Description;
                }
                else
                {
                    fill_Damage.fillAmount = (float)db.Damage / oldDamage;
                    // Damage bars are scaled by max-level damage per second, so current 40, next
                    // 48 and max 80 give 0.5 and 0.6.
                    fill_Damage_Upgrade.fillAmount = (float)newDamage / oldDamage;
                }

                /* Life */
                fill_Life.fillAmount = (float)db.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = (float)newHealth / oldHealthAll;

                /* Online time */
                label_UpgradePrice.text = upgradePrice.ToString();
                label_UpgradeTime.text = WJ_Math.FormatTime( upgradeTime );

                label_UpgradeIcon.spriteName = ( building.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs" );
                label_UpgradeIcon.MakePixelPerfect();

                leftArea.SetActiveRecursively( true );
            }
            #endregion
            #region         ---< General Information 2 >---
            else
            {
                label_Life.text = db.MaxLife.ToString();
                label_Damage.text = db.Damage.ToString();

                /* Content about Defense */
                label_AttackDamage.text = db.Damage.ToString();
                label_Target.text = ChineseNotes.self.GetBuildingTargetType( (TargetType)db.M_TargetType );
                label_Speed.text = db.AttackSpeed.ToString() + ChineseNotes.self.Second;

                // Unlike Town and the resource buildings, the info view scales life by max-level
                // health instead of showing a full bar.
                fill_Life.fillAmount = (float)db.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = 0f;

                fill_Damage.fillAmount = (float)db.Damage / oldDamage;
                fill_Damage_Upgrade.fillAmount = 0f;

                leftArea.SetActiveRecursively( false );

                // Defense_02 gets the same section swap in the info view as in the upgrade view.
                if( db.MType == AllBuildingName.Defense_02 )
                {
                    attack_Info.SetActiveRecursively( false );
                    defenseInfo.SetActiveRecursively( false );
                    label_Description.gameObject.active = true;
                    label_Description.text = db.Description;
                }
            }
            #endregion

            // This is set after either view, so the defense description label holds this
            // building's text even while it is hidden.
            label_Defense_Description.text = db.Description;
        }

        else if( buildingName.Contains( "Army" ) )
        {
            #region ---< General Information 1 >---
            ArmyBuilding ab = building as ArmyBuilding;

            // The upgrade view hides the description until the upgrade data is filled, and the
            // info view hides the upgrade button.
            if( isUpgrade )
            {
                label_Description.gameObject.active = false;
            }
            else
            {
                btn_Upgrade.SetActiveRecursively( false );
                label_Description.gameObject.active = true;
            }

            label_Title.text = ab.Name;
            label_Level.text = LanguageSetting.GetLanguageText( TextID.UI10064 ) + ab.Level.ToString();

            label_Description2.gameObject.active = false;
            dragPanel.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );

            // The defense description label is shown for every army building in both views.
            label_Defense_Description.gameObject.active = true;

            production_Info.SetActiveRecursively( false );
            storage_Info.SetActiveRecursively( false );
            storage_Info2.SetActiveRecursively( false );
            attack_Info.SetActiveRecursively( false );
            defenseInfo.SetActiveRecursively( false );

            label_Description.text = ab.Description;

            // 获取最高等级的信息
            JsonData infoAAll = JsonMapper.ToObject<JsonData>( GetBuildingInfo( ab.MType, Map.GetBuildingMaxLevel( ab.MType ) ) );

            int oldHealthAll = (int)infoAAll["aHealth"];
            // Max-level troop capacity scales the space bar only in upgrade view. The info view
            // divides by the building's own MaxTotalSpace.
            int oldTCAll = (int)infoAAll["aTotalTroopCapacity"];
            #endregion

            #region ---< Upgrade infomation >---
            if( isUpgrade )
            {
                /* 已经到达最大等级 */
                if( ab.Level >= Map.GetBuildingMaxLevel( ab.MType ) )
                {
                    btn_Upgrade.SetActiveRecursively( false );
                    leftArea.SetActiveRecursively( false );
                    return;
                }

                /* Data */
                JsonData infoA = JsonMapper.ToObject<JsonData>( GetBuildingInfo( ab.MType, ab.Level + 1 ) );

                /* 下一等级的数据 */
                int newHealth = (int)infoA["aHealth"];
                int upgradePrice = (int)infoA["aUpgradePrice"];
                int upgradeTime = (int)infoA["aUpgradeTime"];
                int newTC = (int)infoA["aTotalTroopCapacity"];

                label_Life.text = ab.MaxLife + "+" + ( newHealth - ab.MaxLife ).ToString();

                fill_Life.fillAmount = (float)ab.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = (float)newHealth / oldHealthAll;

                label_UpgradePrice.text = upgradePrice.ToString();
                label_UpgradeTime.text = WJ_Math.FormatTime( upgradeTime );

                label_UpgradeIcon.spriteName = ( building.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs" );
                label_UpgradeIcon.MakePixelPerfect();

                leftArea.SetActiveRecursively( true );

                // The description hidden at the start of the upgrade view is shown again here.
                label_Description.gameObject.active = true;

                // This is an exact class-name comparison, so only Army_03 shows the space section.
                // Capacity 20, next 25 and max 50 give "20+5" with bars 0.4 and 0.5.
                if( buildingName == "Army_03" )
                {
                    space_Info.SetActiveRecursively( true );

                    fill_Space.fillAmount = (float)ab.MaxTotalSpace / oldTCAll;
                    fill_Space_Upgrade.fillAmount = (float)newTC / oldTCAll;

                    label_Space.text = ab.MaxTotalSpace + "+" + ( newTC - ab.MaxTotalSpace );
                }
            }
            #endregion

            #region     ---< General Information  >---
            else
            {
                label_Life.text = ab.MaxLife.ToString();

                fill_Life.fillAmount = (float)ab.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = 0;

                leftArea.SetActiveRecursively( false );

                if( buildingName == "Army_03" )
                {
                    space_Info.SetActiveRecursively( true );

                    // The info view shows occupancy, so 15 of 20 gives "15/20" and a 0.75 bar. A
                    // MaxTotalSpace of 0 gives NaN or infinity.
                    fill_Space.fillAmount = (float)ab.TotalSpace / ab.MaxTotalSpace;
                    fill_Space_Upgrade.fillAmount = 0;

                    label_Space.text = ab.TotalSpace + "/" + ab.MaxTotalSpace;

                    label_Description.gameObject.active = false;

                    // Army_03 swaps the description for the drag panel, and DragPanel.self is then
                    // initialised with this building.
                    dragPanel.SetActiveRecursively( true );

                    if( DragPanel.self == null )
                    {
                        Debug.LogWarning( "Line 368 ---< " + gameObject.name + " >--- | Error : DragPanel.self == null !" );

                        return;
                    }

                    // Init runs as a coroutine here, so it may finish over later frames after
                    // ShowInfo has returned.
                    StartCoroutine( DragPanel.self.Init( ab as Army_03 ) );
                }
                else if( buildingName == "Army_04" )
                {
                    // Army_04 makes the same swap of description for drag panel as Army_03,
                    // without the space section.
                    label_Description.gameObject.active = false;
                    dragPanel.SetActiveRecursively( true );

                    if( DragPanel.self == null )
                    {
                        Debug.LogWarning( "Line 385 ---< " + gameObject.name + " >--- | Error : DragPanel.self == null !" );

                        return;
                    }

                    DragPanel.self.Init( ab as Army_04 );
                }
            }
            #endregion
        }
        else if( buildingName == "Resource_01" || buildingName == "Resource_02" )
        {
            #region ---< General Information 1 >---
            // Resource_01 and Resource_02 show both storage and production. Any other resource
            // class falls through to the next test by exact name.
            ResourceBuilding rb = building as ResourceBuilding;

            // In upgrade view the button's state is left unchanged, and only the info view hides
            // it.
            if( isUpgrade )
            {
            }
            else
            {
                btn_Upgrade.SetActiveRecursively( false );
            }

            label_Title.text = rb.Name;
            label_Level.text = LanguageSetting.GetLanguageText( TextID.UI10064 ) + rb.Level.ToString();

            label_Description2.gameObject.active = false;
            dragPanel.SetActiveRecursively( false );
            storage_Info2.SetActiveRecursively( false );
            attack_Info.SetActiveRecursively( false );
            defenseInfo.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );

            label_Description.text = rb.Description;

            // 获取最高等级的信息
            JsonData infoRAll = JsonMapper.ToObject<JsonData>( GetBuildingInfo( rb.MType, Map.GetBuildingMaxLevel( rb.MType ) ) );

            int oldHealthAll = (int)infoRAll["rHealth"];
            short oldPRAll = (short)( (int)infoRAll["rProductionRate"] );
            // The production rate above is narrowed to short like defense damage, and all three
            // maxima serve as bar denominators in upgrade view.
            int oldStorageAll = (int)infoRAll["rStorageCapacity"];
            #endregion

            #region ---< Upgrade Information >---
            if( isUpgrade )
            {
                /* 已经到达最大等级 */
                if( rb.Level >= Map.GetBuildingMaxLevel( rb.MType ) )
                {
                    btn_Upgrade.SetActiveRecursively( false );
                    leftArea.SetActiveRecursively( false );
                    return;
                }

                /* Data */
                JsonData infoR = JsonMapper.ToObject<JsonData>( GetBuildingInfo( rb.MType, rb.Level + 1 ) );

                /* 下一等级的数据 */
                int newHealth = (int)infoR["rHealth"];
                short newPR = (short)( (int)infoR["rProductionRate"] );
                int newStorage = (int)infoR["rStorageCapacity"];
                int upgradePrice = (int)infoR["rUpgradePrice"];
                int upgradeTime = (int)infoR["rUpgradeTime"];

                /* Life */
                label_Life.text = rb.MaxLife + "+" + ( newHealth - rb.MaxLife ).ToString();

                /* Storage */
                label_Storage.text = rb.MaxStorage + "\n+" + ( newStorage - rb.MaxStorage ).ToString();

                /* Production */
                label_Production.text = rb.OutputPerHour + "+" + ( newPR - rb.OutputPerHour ).ToString() + "/" + ChineseNotes.self.Hour;

                /* Life */
                fill_Life.fillAmount = (float)rb.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = (float)newHealth / oldHealthAll;

                /* Storage */
                fill_Storage.fillAmount = (float)rb.MaxStorage / oldStorageAll;
                // The storage label puts the current capacity on one line and "+delta" on the
                // next. The bars use max-level capacity, so 1000 now, 1500 next and 5000 at max
                // give 0.2 and 0.3.
                fill_Storage_Upgrade.fillAmount = (float)newStorage / oldStorageAll;

                /* Production */
                fill_Production.fillAmount = (float)rb.OutputPerHour / oldPRAll;
                // For production, 200 per hour now, 250 next and 500 at max give "200+50/"
                // followed by the localised hour text, with bars of 0.4 and 0.5.
                fill_Production_Upgrade.fillAmount = (float)newPR / oldPRAll;
                /* -------------------- */

                /* Time and Price */
                label_UpgradePrice.text = upgradePrice.ToString();
                label_UpgradeTime.text = WJ_Math.FormatTime( upgradeTime );

                label_UpgradeIcon.spriteName = ( building.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs" );
                label_UpgradeIcon.MakePixelPerfect();

                leftArea.SetActiveRecursively( true );
            }
            #endregion

            #region     ---< General Information 2 >---
            else
            {
                // The info view keeps the life and production bars full, and only storage reflects
                // the current amount as Storage over MaxStorage.
                label_Life.text = rb.MaxLife.ToString();
                /* Storage and ratio */
                label_Storage.text = rb.Storage + "\n/" + rb.MaxStorage;
                label_Production.text = rb.OutputPerHour + "/" + ChineseNotes.self.Hour;

                /* Life */
                fill_Life.fillAmount = 1f;
                fill_Life_Upgrade.fillAmount = 0f;

                /* Storage */
                fill_Storage.fillAmount = (float)rb.Storage / rb.MaxStorage;
                fill_Storage_Upgrade.fillAmount = 0f;

                /* Production */
                fill_Production.fillAmount = 1f;
                fill_Production_Upgrade.fillAmount = 0f;
                /* -------------------------------- */

                leftArea.SetActiveRecursively( false );
            }
            #endregion

            /* 对不同的建筑显示不同图标 */
            if( buildingName == "Resource_01" )
            {
                // Resource_01 shows elixir sprites and Resource_02 gold ones, each resized after
                // the swap.
                icon_Storage.spriteName = "Icon_Elixirs";
                icon_Production.spriteName = "Icon_Money_Elixirs";
            }
            else if( buildingName == "Resource_02" )
            {
                icon_Storage.spriteName = "Icon_Golds";
                icon_Production.spriteName = "Icon_Money_Golds";
            }

            icon_Storage.MakePixelPerfect();
            icon_Production.MakePixelPerfect();
        }
        else if( buildingName == "Resource_03" || buildingName == "Resource_04" )
        {
            #region ---< General Information 1 >---
            // Resource_03 and Resource_04 store without producing. The production section is
            // hidden and only life and storage are filled.
            ResourceBuilding rb1 = building as ResourceBuilding;

            // As with the producing resources, upgrade view leaves the button's state as it was.
            if( isUpgrade )
            {
            }
            else
            {
                btn_Upgrade.SetActiveRecursively( false );
            }

            label_Title.text = rb1.Name;
            label_Level.text = LanguageSetting.GetLanguageText( TextID.UI10064 ) + rb1.Level.ToString();

            label_Description2.gameObject.active = false;
            dragPanel.SetActiveRecursively( false );
            space_Info.SetActiveRecursively( false );
            storage_Info2.SetActiveRecursively( false );
            attack_Info.SetActiveRecursively( false );
            defenseInfo.SetActiveRecursively( false );
            production_Info.SetActiveRecursively( false );

            label_Description.text = rb1.Description;

            // 获取最高等级的信息
            JsonData infoR1All = JsonMapper.ToObject<JsonData>( GetBuildingInfo( rb1.MType, Map.GetBuildingMaxLevel( rb1.MType ) ) );

            int oldHealthAll = (int)infoR1All["rHealth"];
            // These max-level life and storage values are the denominators for the upgrade-view
            // bars.
            int oldStorageAll = (int)infoR1All["rStorageCapacity"];
            #endregion

            #region ---< Upgrade Information >---
            if( isUpgrade )
            {
                /* 已经到达最大等级 */
                if( rb1.Level >= Map.GetBuildingMaxLevel( rb1.MType ) )
                {
                    btn_Upgrade.SetActiveRecursively( false );
                    leftArea.SetActiveRecursively( false );
                    return;
                }

                /* Data */
                JsonData infoR1 = JsonMapper.ToObject<JsonData>( GetBuildingInfo( rb1.MType, rb1.Level + 1 ) );

                /* 下一等级的数据 */
                int newHealth = (int)infoR1["rHealth"];
                int newStorage = (int)infoR1["rStorageCapacity"];
                int upgradePrice = (int)infoR1["rUpgradePrice"];
                int upgradeTime = (int)infoR1["rUpgradeTime"];

                /* Life */
                label_Life.text = rb1.MaxLife + "+" + ( newHealth - rb1.MaxLife ).ToString();

                /* Storage */
                label_Storage.text = rb1.MaxStorage + "\n+" + ( newStorage - rb1.MaxStorage ).ToString();

                /* Life */
                fill_Life.fillAmount = (float)rb1.MaxLife / oldHealthAll;
                fill_Life_Upgrade.fillAmount = (float)newHealth / oldHealthAll;

                /* Storage */
                fill_Storage.fillAmount = (float)rb1.MaxStorage / oldStorageAll;
                // Life and storage work as in the producing branch, so 2000 capacity now, 3000
                // next and 6000 at max give "2000" and "+1000" on two lines, with bars of 0.33 and
                // 0.5.
                fill_Storage_Upgrade.fillAmount = (float)newStorage / oldStorageAll;
                /* ------------- */

                /* Price and Time */
                label_UpgradePrice.text = upgradePrice.ToString();
                label_UpgradeTime.text = WJ_Math.FormatTime( upgradeTime );

                label_UpgradeIcon.spriteName = ( building.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs" );
                label_UpgradeIcon.MakePixelPerfect();

                leftArea.SetActiveRecursively( true );
            }
            #endregion

            #region ---< General Information 2 >---
            else
            {
                // The info view shows a full life bar and a storage bar of the current amount over
                // MaxStorage.
                label_Life.text = rb1.MaxLife.ToString();
                label_Storage.text = rb1.Storage + "\n/" + rb1.MaxStorage;
                /* 生命值 */
                fill_Life.fillAmount = (float)1f;
                fill_Life_Upgrade.fillAmount = 0f;

                /* Storage */
                fill_Storage.fillAmount = (float)rb1.Storage / rb1.MaxStorage;
                fill_Storage_Upgrade.fillAmount = 0f;
                /* ------------- */

                leftArea.SetActiveRecursively( false );
            }
            #endregion

            /* 对不同的建筑显示不同图标 */
            if( buildingName == "Resource_03" )
            {
                // Resource_03 uses the elixir storage sprite and Resource_04 the gold one.
                // icon_Production keeps its sprite, though both icons are resized.
                icon_Storage.spriteName = "Icon_Elixirs";
            }
            else if( buildingName == "Resource_04" )
            {
                icon_Storage.spriteName = "Icon_Golds";
            }

            icon_Storage.MakePixelPerfect();
            icon_Production.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Builds the config key as the enum name, an underscore and the level, so Defense_02 at level
    /// 3 reads "Defense_02_3". Callers parse the result as JSON.
    /// </summary>
    private string GetBuildingInfo( AllBuildingName mBuildingName, int level )
    {
        return Config.GetString( mBuildingName.ToString() + "_" + level );
    }
}
