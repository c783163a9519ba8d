/*
 * Builds a melee hero from per-type, per-star JSON config. Base stats are scaled by level and, in
 * the string overload, by equipment. InitData also sets up pathfinding and skills, and places
 * pooled visuals under the hero: life bar, image, shadow and level label. SkillInit then spawns
 * skill objects over several frames. In battle, damage dealt is Damage × AttackSpeed × attack
 * factor, and damage taken feeds a per-attacker tally that calls Revenge once a MaxLife-based
 * threshold is met. Outside battle, GoBackOperator, DoCollection and Idle alternate trips, pauses
 * and idling, each ending in Movement to resume the state machine.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using LitJson;
using System.Globalization;



public class MeleeHero : ArmyMan 
{
	/******************************************************************/
	#region - 成员变量 -

    // 常量

    /// <summary>
    /// 技能系数
    /// </summary>
    const int skillFactor = 20;

    /// <summary>
    /// 技能数量最大三个
    /// </summary>
    const int maxSkillCount = 3;

    /// <summary>
    /// 回家时随机选取的建筑列表
    /// </summary>
    private List<Building> tempBuildingList;

    /// <summary>
    /// 回家的循环次数
    /// </summary>
    private int loopCount;

    // 报仇计算用
    private ArmyMan tempKey;
    /// <summary>
    /// Scratch state for the revenge scan in BeingAttackStats: tempKey is the heaviest attacker so
    /// far, tempMax its damage and tempTotal the sum over all attackers. isFirstKey lets the first
    /// entry seed tempKey and tempMax. All four are reset before each scan.
    /// </summary>
    private int     tempMax;
    private int     tempTotal;
    private bool    isFirstKey;
    #endregion  // // - 成员变量 -
	/******************************************************************/

	////////////////////////////////////////////////////////////////////
    #region - 修改变量 -

    // 数据成员

    // 控制成员
    /// <summary>
    /// 死亡动画的时间
    /// </summary>
    public float collectionDuration                                 = 2.0f;
    #endregion  // - 修改变量 -
	////////////////////////////////////////////////////////////////////
    #region - 属性 -
    #endregion  // - 属性 -
	////////////////////////////////////////////////////////////////////
	#region - 公共函数 -

    #region                            - InitData -

    /// <summary>
    /// 初始化英雄数据
    /// </summary>
    public override  void InitData(int starLevel, int level, string equipInfo)
    {
        // Level is stored as a byte and, unlike the list overload, is not clamped here, so callers
        // must pass a value in byte range.
        this.StarLevel     = starLevel;
        this.Level         = (byte)level;

        // 获取兵种
        string heroInfo    = Config.GetString(this.MType + "_" + StarLevel);
        // The config key is MType, an underscore and StarLevel, so star 3 reads the entry for
        // MType_3. Every stat below comes from this one JSON object.
        JsonData jsonData  = JsonMapper.ToObject<JsonData>(heroInfo);

        // 攻击范围
        int attackRange    = (int)jsonData["range"];
        // Only negative ranges change here: they become 0, while positive values pass unchanged
        // (−2 → 0, 4 → 4) before the byte cast.
        attackRange        = Mathf.Clamp(attackRange, 0, attackRange);
        this.M_AttackRange = (byte)attackRange;

        // 生命值 最大值
        this.Life          = (int)jsonData["health"];

        // 攻击距离
        this.AttackDistance= (byte)(int)jsonData["attackDistance"];

        // 攻击动画间隔
        this.AttackSpeed   = float.Parse(jsonData["interval"].ToString(), CultureInfo.InvariantCulture);

        // 移动速度
        this.movementSpeed = float.Parse(jsonData["movementSpeed"].ToString(), CultureInfo.InvariantCulture);
        // Config stores speed scaled by 100, so a movementSpeed of 150 becomes 1.5.
        this.movementSpeed = this.movementSpeed/100f;

        // 攻击力
        this.Damage        = (short)(int)jsonData["perDamage"];

        // 系数
        this.DamageFactor  = float.Parse((string)jsonData["multiple"], CultureInfo.InvariantCulture);

        // 最大等级
        this.MaxLevel      = (byte)(int)jsonData["topLevel"];

        // 类型
        this.M_ArmyTpye     = (ArmyType)(byte)System.Enum.Parse(typeof(ArmyType),(string)jsonData["soldierType"]);

        // 目标类型
        this.M_TargetType  = (TargetType)(byte)System.Enum.Parse(typeof(TargetType),(string)jsonData["targetType"]);

        // 最优先目标
        this.M_FavoriteTarget   = (FavoriteTarget)(byte)System.Enum.Parse(typeof(FavoriteTarget),(string)jsonData["favoriteTarget"]);

        // 兵种名字
        this.Description   =  Map.CurLanguage == Language.English ? (string)jsonData["englishDes"] : (string)jsonData["chineseDes"];
        // Any language other than English falls back to the Chinese text fields.
        this.Name          =  Map.CurLanguage == Language.English ? (string)jsonData["englishName"] : (string)jsonData["chineseName"];

        // 喜爱的英雄类型
        this.M_FavoriteHeroType = (FavoriteHeroType)(byte)(int)jsonData["favoriteHeroType"];
        this.M_SelfType         = (FavoriteHeroType)(byte)(int)jsonData["type"];

        // 攻击类型
        mAttackType            = (AttackType)(byte)(int)jsonData["attackType"];

        // 方便调整到众将的等级
        int tempLevel          = Level-1;
        // Level 1 is the base row, so growth is applied Level−1 times; level 0 is treated like
        // level 1.
        tempLevel              = tempLevel < 0 ? 0 : tempLevel; 


        // 设置生命值和伤害
        this.Life = this.Life + tempLevel*(int)jsonData["lvupHealth"];
        // Growth example: health 500 with lvupHealth 20 at Level 5 adds 4×20, giving Life 580.
        // perDamage 30 with lvupPerDamage 2.5 adds (int)(4×2.5)=10, giving Damage 40. The sum is
        // cast to short.
        this.Damage = (short)(this.Damage+(int)(tempLevel*float.Parse((string)jsonData["lvupPerDamage"], CultureInfo.InvariantCulture)));

        // Each equipment entry needs its own config lookup by id; an empty list leaves the
        // level-scaled stats as they are.
        List<EquipInfo> tempEquipInfo = Map.DeserializationEquipInfo(equipInfo);

        // 装备属性
        for(int i=0; i!=tempEquipInfo.Count; i++)
        {
            // Each item adds its base value plus (item level − 1) × its per-level gain. For
            // example, health 50 with health_Lvp 10 at item level 3 adds 70 Life.
            string jsonStr = Config.GetString(tempEquipInfo[i].id);
            JsonData jsonData2 = JsonMapper.ToObject<JsonData>(jsonStr);

            // 生命值
            this.Life = this.Life + (tempEquipInfo[i].level-1)*(int)jsonData2["health_Lvp"]+(int)jsonData2["health"];

            // 伤害
            this.Damage = (short)(this.Damage + 
                                        (int)((tempEquipInfo[i].level-1)*float.Parse((string)jsonData2["damage_Lvp"], CultureInfo.InvariantCulture)) + 
                                        (int)jsonData2["damage"]);
        }

        // Healing per second copies the final Damage. MaxLife is fixed here after all bonuses, and
        // Revive later refills Life to this value.
        this.CurePerSecond  = this.Damage;
        this.MaxLife        = this.Life;
        // The revenge threshold is a truncated fraction of MaxLife: a revengeFactor of 0.25 with
        // MaxLife 580 gives 145.
        revengeLife         = (int)(revengeFactor*MaxLife);

        // 初始化环境信息
        switch(M_FavoriteTarget)
        {
            // Any other FavoriteTarget value leaves targetBuildingType unchanged.
            case FavoriteTarget.Any      :targetBuildingType = BuildingType.All;      break;
            case FavoriteTarget.Defenses :targetBuildingType = BuildingType.Defense;  break;
            case FavoriteTarget.Resource :targetBuildingType = BuildingType.Resource; break;
            case FavoriteTarget.Wall     :targetBuildingType = BuildingType.Wall;     break;
        }

        // 初始化寻路脚本
        mWayFinding         = new WayFinding(Map.Raws, Map.Columns, targetBuildingType,this);
        // The path finder gets the map size, the chosen building type and this hero, and may cut
        // through corners.
        mWayFinding.IsThroughTheCorner       = true;

        // 初始化技能数据
        mSkillTypeList.Clear();

        AllSkillType tempSkill;

        // Always reads exactly maxSkillCount keys, skill_1 to skill_3, parsed by enum name, so
        // each key must name an AllSkillType member. None entries are kept in the list and skipped
        // later by SkillInit.
        for(int i = 0; i<maxSkillCount; i++)
        {
            tempSkill = (AllSkillType)(byte)System.Enum.Parse(typeof(AllSkillType),(string)jsonData["skill_"+(i+1)]);
            mSkillTypeList.Add(tempSkill);
        }

        ///////   处理零散资源  ////////

        // 初始化生命值信息
        SoldierData tempHumanData = BuildingsDataSet.self.GetCurHumanSoldierData(MType);

        // 搜索范围
        searchRange = tempHumanData.searchRange;

        // 采集动画耗时
        collectionDuration = tempHumanData.collectionDuration;

        // The life bar, image and shadow come from the object pool and are reparented under this
        // hero. In this overload their placement and sizes come from the type's SoldierData.
        lifeObj = ObjectPools.self.GetNeedObject("Life");
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = tempHumanData.lifeBarPos;
        lifeObj.transform.localScale    = tempHumanData.lifeBarSize;
        
        lifeBar = lifeObj.GetComponent<Life>().lifeBar;
        // The bar starts hidden; it is switched on at the end of this method only in Pve and View
        // modes.
        lifeObj.SetActiveRecursively(false);

        // 英雄图片初始化
        humanModel = ObjectPools.self.GetNeedObject(MType + "_image");
        humanModelTrans = humanModel.transform;
        humanModelTrans.parent = mTransform; 
        
        // The image is placed for the bottom-facing attack pose before its animated sprite is
        // fetched.
        SetHumanImagePos("Attack", PlayAnimDirection.Bottom);

        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();
        
        // 英雄图片的弹跳时间
        this.jumpTween = GetComponent<WJ_TweenScaleEx>();
        // The bounce tween on the hero object is optional; when it is present, it is linked to the
        // image's animated sprite.
        if(jumpTween != null)
        {
            jumpTween.SetTk2dAnimSprite(mAnimation);
        }
        
        humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
        humanShadow.transform.parent = mTransform;
        // The shadow sits one unit along z from the hero. Its sprite is chosen by name,
        // heroShadow_ followed by StarLevel.
        humanShadow.transform.localPosition = Vector3.forward;

        humanShadow.GetComponent<tk2dSprite>().scale    = tempHumanData.shadowScale;
        humanShadow.GetComponent<tk2dSprite>().spriteId = humanShadow.GetComponent<tk2dSprite>().GetSpriteIdByName("heroShadow_"+this.StarLevel);
        humanShadow.GetComponent<tk2dSprite>().color    = Color.white;
        
        // Giving the movement component the shadow transform lets it move the shadow in soldier
        // mode.
        movement.HumanShadowTrans               = humanShadow.transform;
        movement.M_ShadowFollowMode             = ShadowFollowMode.Soldier;
        
        levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
        levelObj.SetActiveRecursively(false);
        // The level label is a child of the life bar, so activating the bar recursively also shows
        // the label.
        levelObj.transform.parent = lifeObj.transform;
        levelObj.transform.localPosition = lifeBarPos;
        
        SoldierLevel soldierLevel = levelObj.GetComponent<SoldierLevel>();
        soldierLevel.label.text   = Level.ToString();

        // In battle the hero starts in Attack; otherwise it starts in Idle.
        M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.Idle;

        // Skill objects are created over several frames, so mSkillList may still be incomplete
        // right after InitData returns.
        StartCoroutine(SkillInit());

        if(M_SoldierStatus == SoldierStatus.GoBack)
        {
            Raw             = Map.CastleRaw;
            Column          = Map.CastleColumn;

            OpenJumpMode    = true;
        }

        AfterInit();

        // Only Pve and View show the bar at once; in other modes it stays hidden until, for
        // example, Revive turns it on.
        if(Map.M_BattleMode == BattleMode.Pve || Map.M_BattleMode == BattleMode.View)
        {
            this.lifeObj.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// 初始化英雄数据
    /// </summary>
    public override void InitData(int starLevel, int level, List<AllSkillType> skillList)
    {
        // This overload clamps star level to 1–5 and level to 1–300 before using them.
        level               = Mathf.Clamp(level, 1, 300);
        starLevel           = Mathf.Clamp(starLevel, 1, 5);

        this.StarLevel      = starLevel;
        this.Level          = (byte)level;

        // 获取兵种
        string heroInfo     = Config.GetString(this.MType + "_" + StarLevel);
        // Config parsing and level scaling match the equipment overload, but no equipment bonuses
        // are applied in this overload.
        JsonData jsonData   = JsonMapper.ToObject<JsonData>(heroInfo);
        
        // 攻击范围
        int attackRange     = (int)jsonData["range"];
        attackRange         = Mathf.Clamp(attackRange, 0, attackRange);
        this.M_AttackRange  = (byte)attackRange;

        // 生命值 最大值
        this.Life = (int)jsonData["health"];

        // 攻击距离
        this.AttackDistance = (byte)(int)jsonData["attackDistance"];

        // 攻击动画间隔
        this.AttackSpeed    = float.Parse(jsonData["interval"].ToString(), CultureInfo.InvariantCulture);

        // 移动速度
        this.movementSpeed  = float.Parse(jsonData["movementSpeed"].ToString(), CultureInfo.InvariantCulture);
        this.movementSpeed  = this.movementSpeed/100f;

        // 攻击力
        this.Damage         = (short)(int)jsonData["perDamage"];

        // 系数
        this.DamageFactor   = float.Parse((string)jsonData["multiple"], CultureInfo.InvariantCulture);

        // 最大等级
        this.MaxLevel       = (byte)(int)jsonData["topLevel"];

        // 类型
        this.M_ArmyTpye     = (ArmyType)(byte)System.Enum.Parse(typeof(ArmyType),(string)jsonData["soldierType"]);
        
        // 目标类型
        this.M_TargetType   = (TargetType)(byte)System.Enum.Parse(typeof(TargetType),(string)jsonData["targetType"]);

        // 最优先目标
        this.M_FavoriteTarget   = (FavoriteTarget)(byte)System.Enum.Parse(typeof(FavoriteTarget),(string)jsonData["favoriteTarget"]);
        
        // 兵种名字
        this.Description    = Map.CurLanguage == Language.English ? (string)jsonData["englishDes"] : (string)jsonData["chineseDes"];
        this.Name           = Map.CurLanguage == Language.English ? (string)jsonData["englishName"] : (string)jsonData["chineseName"];

        // 喜爱的英雄类型
        this.M_FavoriteHeroType = (FavoriteHeroType)(byte)(int)jsonData["favoriteHeroType"];
        this.M_SelfType         = (FavoriteHeroType)(byte)(int)jsonData["type"];

        // 攻击类型
        mAttackType            = (AttackType)(byte)(int)jsonData["attackType"];
        
        // 方便调整到众将的等级
        int tempLevel       = Level-1;
        tempLevel           = tempLevel < 0 ? 0 : tempLevel; 

        
        // 设置生命值和伤害
        this.Life           = this.Life + tempLevel*(int)jsonData["lvupHealth"];
        this.Damage         = (short)(this.Damage+(int)(tempLevel*float.Parse((string)jsonData["lvupPerDamage"], CultureInfo.InvariantCulture)));
        
        this.CurePerSecond  = this.Damage;
        this.MaxLife        = this.Life;
        revengeLife         = (int)(revengeFactor*MaxLife);


        // 初始化环境信息
        switch(M_FavoriteTarget)
        {
            case FavoriteTarget.Any      :targetBuildingType = BuildingType.All;      break;
            case FavoriteTarget.Defenses :targetBuildingType = BuildingType.Defense;  break;
            case FavoriteTarget.Resource :targetBuildingType = BuildingType.Resource; break;
            case FavoriteTarget.Wall     :targetBuildingType = BuildingType.Wall;     break;
        }

        // 初始化寻路脚本
        mWayFinding         = new WayFinding(Map.Raws, Map.Columns, targetBuildingType,this);
        mWayFinding.IsThroughTheCorner       = true;

        // 初始化技能数据
        mSkillTypeList.Clear();

        // Skills come from the caller instead of config. The field now refers to the caller's
        // list, so later changes to it are shared.
        mSkillTypeList      = skillList;

        ///////   处理零散资源  ////////

        // 初始化生命值信息
        lifeObj = ObjectPools.self.GetNeedObject("Life");
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = lifeBarPos;
        lifeObj.transform.localScale    = lifeBarSize;
        
        lifeBar = lifeObj.GetComponent<Life>().lifeBar;
        lifeObj.SetActiveRecursively(false);
        
        // 英雄图片初始化
        humanModel = ObjectPools.self.GetNeedObject(MType + "_image");
        humanModelTrans = humanModel.transform;
        humanModelTrans.parent = mTransform; 
        
        SetHumanImagePos("Attack", PlayAnimDirection.Bottom);
        
        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();

        // 英雄图片的弹跳时间
        this.jumpTween = GetComponent<WJ_TweenScaleEx>();
        if(jumpTween != null)
        {
            jumpTween.SetTk2dAnimSprite(mAnimation);
        }
        
        humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
        humanShadow.transform.parent = mTransform;
        humanShadow.transform.localPosition = Vector3.forward;

        humanShadow.GetComponent<tk2dSprite>().scale    = shadowScale;
        humanShadow.GetComponent<tk2dSprite>().spriteId = humanShadow.GetComponent<tk2dSprite>().GetSpriteIdByName("heroShadow_"+this.StarLevel);
        humanShadow.GetComponent<tk2dSprite>().color    = Color.white;
        
        movement.HumanShadowTrans               = humanShadow.transform;
        movement.M_ShadowFollowMode             = ShadowFollowMode.Soldier;
        
        levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
        levelObj.SetActiveRecursively(false);
        levelObj.transform.parent = lifeObj.transform;
        levelObj.transform.localPosition = lifeBarPos;
        
        SoldierLevel soldierLevel = levelObj.GetComponent<SoldierLevel>();
        soldierLevel.label.text   = Level.ToString();

        // Outside battle, this overload sends the hero home instead of leaving it idle.
        M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.GoBack;
        StartCoroutine(SkillInit());

        // Going home starts the hero on the castle cell with jump mode turned on.
        if(M_SoldierStatus == SoldierStatus.GoBack)
        {
            Raw     = Map.CastleRaw;
            Column  = Map.CastleColumn;

            OpenJumpMode    = true;
        }
        AfterInit();

        if(Map.M_BattleMode == BattleMode.Pve || Map.M_BattleMode == BattleMode.View)
        {
            this.lifeObj.SetActiveRecursively(true);
        }
    }
    #endregion // - InitData -
    /// <summary>
    /// 初始化之后
    /// </summary>
    protected override void AfterInit()
    {
        // The pooled shadow must carry a WJ_TweenScaleEx; its bounce is started once per InitData.
        WJ_TweenScaleEx jumpTweenEx = humanShadow.GetComponent<WJ_TweenScaleEx>();
        jumpTweenEx.Play();// 播放弹跳动画
    }
    #region - 攻击接口 -

    /// <summary>
    /// 攻击建筑
    /// </summary>
    /// <param name="building"></param>
    protected override bool AttackTargetBuilding(Building building)
    {
        // Each hit deals Damage × AttackSpeed × attack factor, rounded: Damage 40, AttackSpeed 1.5
        // and factor 1 deal 60. The building's return value is passed back unchanged.
        return building.EnemyAttacks(Mathf.RoundToInt(Damage*AttackSpeed*GetAttackFactor()));
    }

    /// <summary>
    /// 攻击敌人
    /// </summary>
    /// <param name="enemy"></param>
    protected override bool AttackTargetEnemy(ArmyMan enemy)
    {
        // Uses the same formula as for buildings; passing this hero as the attacker lets the
        // target's revenge tally record who hit it.
        return enemy.ByEnemyAttack(Mathf.RoundToInt(Damage*AttackSpeed*GetAttackFactor()), this);
    }
    #endregion  // - 攻击接口 -

    #region - 技能控制 -

    /// <summary>
    /// 技能分配
    /// </summary>
    protected override IEnumerator SkillInit()
    {
        // Skills from any earlier init are removed from the list first; None entries create no
        // object.
        mSkillList.Clear();

        GameObject tempSkill;
        Skill      tempSkillComponent;

        // 静态初始化技能
        int realCount = 0;
        
        for(int i=0; i != mSkillTypeList.Count; ++i)
        {
            if(mSkillTypeList[i] != AllSkillType.None)
            {
                // 获得技能实例
                tempSkill      = ObjectPools.self.GetNeedObject(mSkillTypeList[i].ToString());
                // The instance name records both the skill type and the owning hero's object name,
                // with the owner in angle brackets.
                tempSkill.transform.name = mSkillTypeList[i].ToString() + "<" + gameObject.name + ">";
                tempSkill.transform.parent = SkillParent.self.gameObject.transform;
                tempSkill.transform.localPosition = Vector3.zero;

                // 初始化技能脚本
                tempSkillComponent = tempSkill.GetComponent<Skill>();
                // Skills receive per-attack values. With Damage 40 and AttackSpeed 1.5 they get 60
                // damage, and, since InitData sets CurePerSecond to Damage, 60 healing too.
                tempSkillComponent.Init((int)(Damage*AttackSpeed), (int)(CurePerSecond*AttackSpeed),this);
                mSkillList.Add(tempSkillComponent);

                // 分帧做应该
               
                realCount++;

                // 1帧1次
                if(realCount % 2 == 0)
                {
                    // Yields after every second real skill, so three skills are spread over two
                    // frames.
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// 初始化BuffIcon
    /// </summary>
    private IEnumerator  InitBuffIcon()
    {
        // buff横坐标
        float originPosX   =   BuffMaxCount%2==0 ? -(BuffMaxCount/2-0.5f)*buffIconDistance 
                                                 : -(BuffMaxCount/2)*buffIconDistance ;
        
        GameObject tempObj;

        // 初始化buff icon
        for(int i=0; i < BuffMaxCount; ++i)
        {
            tempObj = ObjectPools.self.GetNeedObject("BuffIcon");
            
            tempObj.transform.parent          = buffParent;
            // Icons are spaced buffIconDistance apart and centered on zero rather than
            // buffOriginPos.x. With 4 icons the start is −1.5 spacings, giving −1.5, −0.5, 0.5 and
            // 1.5 spacings.
            tempObj.transform.localPosition   =  new Vector3(originPosX+buffIconDistance*i, buffOriginPos.y, buffOriginPos.z);
            tempObj.transform.localScale      =  buffOriginScale;
            
            
            // Icons start hidden; ShowBuffIcon turns on one icon per active buff.
            tempObj.SetActiveRecursively(false);
            buffIconList.Add(tempObj.GetComponent<BuffIcon>());

            // The first frame builds icons 0 to 2; after that, the loop yields after each further
            // even index.
            if(i != 0 && i % 2 == 0)
            {
                yield return null;
            }
        }
        
    }

    /// <summary>
    /// 添加性能
    /// </summary>
    public override void AddBuff(BuffStruct mBuffStrcut, int level)
    {
        base.AddBuff(mBuffStrcut, level);
    }

    /// <summary>
    /// 删除状态
    /// </summary>
    public override void DeleteBuff(BuffBase buff)
    {
        base.DeleteBuff(buff);
    }

    /// <summary>
    /// 性能图标显示
    /// </summary>
    private void  ShowBuffIcon()
    {
        // Icon i shows buff i. buffIconList must already hold BuffMaxCount icons and mBuffList
        // must not exceed BuffMaxCount, or the indexing goes out of range.
        for(int i=0; i != mBuffList.Count; ++i)
        {
            buffIconList[i].icon.color = GetBuffIconColor(mBuffList[i].MType);

            if(!buffIconList[i].gameObject.active)
            {
                buffIconList[i].gameObject.SetActiveRecursively(true);
            }
        }

        // The remaining slots are hidden: with 2 buffs and 4 slots, icons 2 and 3 are turned off.
        for(int i=mBuffList.Count; i < BuffMaxCount; i++)
        {
            buffIconList[i].gameObject.SetActiveRecursively(false);
        }
    }
    #endregion // - 技能控制 - 

    #region - 惩罚控制 -

    /// <summary>
    /// 复活
    /// </summary>
    public override void Revive()
    {
        // Reactivates the hero, its buff holder and every visual piece, then refills Life and the
        // bar before Movement restarts the state machine.
        base.gameObject.active = true;
        buffParent.gameObject.active = true;

        lifeObj.SetActiveRecursively(true);
        humanModel.SetActiveRecursively(true);
        humanShadow.SetActiveRecursively(true);
        levelObj.SetActiveRecursively(true);

        lifeBar.fillAmount = 1;
        Life               = MaxLife;
        IsDead             = false;

        Movement();
    }
    #endregion // - 惩罚控制 -
    #region - 报仇机制 -

    /// <summary>
    /// 被敌人攻击之后
    /// </summary>
    /// <param name="damage"></param>
    protected override void BeingAttackStats(int damage, ArmyMan attackSelfEnemy)
    {
        // Hits from itself or from a null attacker are ignored entirely.
        if(attackSelfEnemy == this || attackSelfEnemy == null)
            return;

        // A hero in Defense state with isFirst set makes its camp building look for a target and
        // begins defense when hit.
        if(M_SoldierStatus == SoldierStatus.Defense && isFirst)
        {
            // 防御英雄  在没有找到目标建筑的时候 开启搜索范围 和 定时搜索   {  这个函数是可以随时调用的  对已有逻辑没影响  }

            // 首次开启完成
            CampHeroBuilding.FindTarget();

            // 防御状态下 开启2s后开始搜索

            StartDefense();

        }

        // 记录攻击自己敌人
        this.attackSelfEnemy   = attackSelfEnemy;
                
        // On-hit skills fire before the revenge tally, whether or not a building is targeted.
        UseTheSkills(1, SkillTriggerType.BeingAttack, SkillTargetType.Human);
        
        // 被敌人攻击 并且 已经锁定为建筑为目标才能计算报仇数据
        if(targetBuilding != null || targetWall != null)
        {
            // Revenge damage is counted only while a building or wall is targeted and the current
            // skill is not Sk1014.
            if(curUseSkill == null || (curUseSkill != null && curUseSkill.MType != AllSkillType.Sk1014)) // 1014是反丁
            {

                // 计算敌人造成的伤害
                if(beingAttackStatsList.TryGetValue(attackSelfEnemy, out tempDamage))
                {
                    beingAttackStatsList[attackSelfEnemy] = tempDamage + damage;
                }
                else
                {
                    beingAttackStatsList.Add(attackSelfEnemy, damage);
                }

                // 判断是否满足报仇机制
                tempMax         = 0;
                tempTotal       = 0;
                isFirstKey      = true;
                
                // A single attacker reaching revengeLife triggers revenge on it at once. The table
                // is cleared and the method returns, so the loop never continues over the changed
                // collection.
                foreach(ArmyMan key in beingAttackStatsList.Keys)
                {
                    if(beingAttackStatsList[key]>=revengeLife)
                    {
                        beingAttackStatsList.Clear();
                        Revenge(key);
                        return;
                    }
                    else
                    {
                        if(isFirstKey)
                        {
                            isFirstKey  = false;
                            tempKey     = key;
                            tempMax     = beingAttackStatsList[tempKey];
                        }
                        
                        // The strict > keeps the earliest attacker when two totals are equal.
                        if(beingAttackStatsList[key] > tempMax)
                        {
                            tempKey = key;
                            tempMax = beingAttackStatsList[key];
                        }
                        
                        tempTotal = tempTotal + beingAttackStatsList[key];
                    }
                }
                
                // Otherwise the combined damage can trigger revenge on the top attacker: with
                // revengeLife 145, A at 80 and B at 70 total 150, so A is chosen.
                if(tempTotal>=revengeLife)
                {
                    beingAttackStatsList.Clear();
                    Revenge(tempKey);
                    return;
                }
            }
        }

    }

    /// <summary>
    /// 回家的操作
    /// </summary>
    protected override void GoBackOperator(ref byte tempRaw, ref byte tempColumn)
    {
        // Home trips always take the first town entry as the target building.
        targetBuilding  = Map.TownList[0];

        byte buildingIndex = 0;

        // The sixth call goes to the castle: after five random trips, loopCount is 5, this branch
        // resets it, and the increment below makes it 1. From then on, every fifth call goes to
        // the castle after four random trips.
        if(loopCount == 5)
        {
            loopCount = 0;
            tempRaw = Map.CastleRaw;
            tempColumn = Map.CastleColumn;
        }
        else
        {
            // 得到建筑物下标
            while(true)
            {
                // Integer Random.Range excludes its max, so this picks 0 (buildings) or 1
                // (decorations). It repeats until the chosen list has entries.
                buildingIndex = (byte)Random.Range(0,2);

                switch(buildingIndex)
                {
                    case 0 : tempBuildingList = Map.BuildingList; break;
                    case 1 : tempBuildingList = Map.DecorateList; break;
                }

                if(tempBuildingList.Count > 0)
                {
                    break;
                }
            }

            buildingIndex   = (byte)Random.Range(0,tempBuildingList.Count);

            tempRaw         = tempBuildingList[buildingIndex].Raw;
            // The destination is the building's row, with its column shifted by mBuildingRange and
            // cast to byte.
            tempColumn      = (byte)(tempBuildingList[buildingIndex].Column + tempBuildingList[buildingIndex].mBuildingRange);
        }

        loopCount++;
    }
    #region - 采集动画 -

    protected override void GoBackInUpdateMovement()
    {
        // Reaching home starts the collection pause instead of moving on at once.
        StartCoroutine(DoCollection());
    }
    #endregion  // - 采集动画 -
    #endregion  // - 报仇机制 -

    #region - 内存管理 -

    // 使用状态 死亡使用一次性技能&buff
    protected override bool UseTheSkillByDead()
    {
        // Death fires Dead-triggered skills aimed at humans and returns UseTheSkills' result.
        return UseTheSkills(1, SkillTriggerType.Dead, SkillTargetType.Human);
    }
    #endregion // - 内存管理 -
    #region - 特效 -

    /// <summary>
    /// 播放弃子的动画
    /// </summary>
    public override void PlayPutDownEffect()
    {
    }
    #endregion // - 特效 -
    #region - 状态机 -

    /// <summary>
    /// 采集动画  等待像素点采集完成  再恢复状态机 去运动
    /// </summary>
    private IEnumerator  DoCollection()
    {
        // Commits the pending cell from the inherited tempRaw and tempColumn before pausing.
        Raw     = tempRaw;
        Column  = tempColumn;

        // Waits one movement step, 1/speed seconds, before switching to the stop pose.
        yield return new  WaitForSeconds(1f/ this.speed);

        mAnimation.Play(this.MType + "_1_Stop_Bottom");

        // 随机添加时间
        int tempRandom = Random.Range(0,5);

        // The pause is collectionDuration plus a whole 0 to 4 seconds, so with 2.0 it lasts 2 to 6
        // seconds.
        yield return new WaitForSeconds(collectionDuration + tempRandom);



        Movement();
    }

    /// <summary>
    /// 改变的状态
    /// </summary>
    protected override IEnumerator  Idle()
    {
        yield return new WaitForSeconds(1f/this.speed);
        
        prePlayAnimDir = PlayAnimDirection.None;

        // Only People-type soldiers play the idle animation; other types just wait.
        if(this.M_ArmyTpye == ArmyType.People)
        {
            PlayIdleAnimation();
        }

        // 随机添加时间
        int tempRandom = Random.Range(0,5);

        // Uses the same 2-to-6-second style pause as DoCollection before moving again.
        yield return new WaitForSeconds(collectionDuration + tempRandom);
        Movement();
    }

    /// <summary>
    /// 等待1针
    /// </summary>
    protected override IEnumerator WaitSomeFrame()
    {
        // Waits AttackSpeed seconds, not a single frame, before resuming movement.
        yield return new WaitForSeconds(AttackSpeed);
        Movement();
    }
    #endregion  // - 状态机 - 

    protected override void PlayDeadSound()
    {
        // No sound plays when there is no music manager.
        if(MusicManagers.self != null)
        {
            MusicManagers.self.PlayHeroSound(MType, "Dead");
        }
    }

    /// <summary>
    /// 播放攻击音效
    /// </summary>
    protected override void PlayAttackSound()
    {
        if(MusicManagers.self != null)
        {
            MusicManagers.self.PlayHeroSound(MType, "Attack");
        }
    }

    /// <summary>
    /// Rereads the camp building's CampRaw and CampColumn until the map cell at that row and column
    /// is Empty.
    /// </summary>
    protected override void CampActive(ref byte tempRaw, ref byte tempColumn)
    {
        do
        {
            tempRaw       = this.CampHeroBuilding.CampRaw;
            tempColumn    = this.CampHeroBuilding.CampColumn;
            
        }while(Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState != CellState.Empty);
    }

    /// <summary>
    /// RandomPosInCamp is a flat map index, and MapsInfos converts it to a row and column.
    /// </summary>
    protected override void GetRandomPos(ref byte tempRaw, ref byte tempColumn)
    {
        int pos = this.CampHeroBuilding.RandomPosInCamp;
        tempRaw = Map.MapsInfos[pos].Raw;
        tempColumn = Map.MapsInfos[pos].Column;
    }

	#endregion  // - 公共函数 -
}
