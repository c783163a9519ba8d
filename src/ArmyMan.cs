/*
 * Drives one combat unit on the grid battle map: it loads the unit's stats, picks a target (a
 * building, a wall or an opposing unit), finds a path to it, walks the path cell by cell, then
 * plays attack clips and deals damage on a timer. Each frame Update runs UpdateOperator, which
 * moves the unit and runs wall attacks and target attacks; the IsMovement, IsAttackWall and
 * IsAttack flags decide which of these acts. Whenever a walk, an attack or a wait ends, the code
 * calls Movement() again, either directly or after a short coroutine delay, to choose the next
 * target. Targets come from the shared Map lists, and M_SoldierStatus selects which lists:
 * attack-side units search buildings, walls and defenders, while defense-side units search only
 * attacking units. Damage arrives through ByEnemyAttack, which updates Life and the life bar and
 * ends in Dead, and buffs in mBuffList scale both damage and speed. A ready skill from mSkillList
 * can take the place of a normal hit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Globalization;
//人类(包括士兵和英雄)的基类

public class ArmyMan : Human
{
    /// <summary>
    /// Half-width of the square that StopAttackWall scans around this unit. An enemy unit counts
    /// when it is at most 20 rows away and at most 20 columns away. For example, offsets of (15,
    /// 18) qualify, but (21, 0) does not.
    /// </summary>
    protected const int DISTANCE = 20;  //用来计算建筑周围士兵的距离
    /// <summary>
    /// Number of seconds the life bar stays visible after an attack-side unit is hit or healed.
    /// UpdateHideLifeBar hides the bar once curTime_HideLifeBar reaches this value.
    /// </summary>
    private const int HideLifeBarDuration = 3;
    protected const int ReSearchMaxCountByEnemy = 3;
    /// <summary>
    /// Used in two places. DefenseWait stops polling for enemies once its counter reaches this
    /// value. UpdateMovement recomputes the path once the distance to a chased enemy has grown on
    /// this many steps.
    /// </summary>
    protected const int DefenseWaitMaxTimes = 3;

    public enum AttackType : byte
    {
        Near = 1,
        Far = 2
    };
    public AttackType mAttackType = AttackType.Near;    //攻击类型

    public int searchRange = 6;         //查找范围,由于sCellSearch的值总是为1，无法辨别各个兵搜寻范围大小，因此手动配置搜寻范围

    public Building TargetBuilding  //当目标建筑设置时
    {
        get { return targetBuilding; }
        set { targetBuilding = value; }
    }

    public ArmyMan TargetEnemy      //当目标为士兵
    {
        get { return targetEnemy; }
        set { targetEnemy = value; }
    }

    /// <summary>
    /// Used only by passive-skill target searches. The pathing and attack code in this class never
    /// reads it.
    /// </summary>
    public ArmyMan TargetArmyMan { get; set; }      //找被动技能索敌目标专用
    public ArmyMan AttackSelfEnemy { get; set; }    //攻击自己的敌人
    /// <summary>
    /// Movement checks this before any other search, in both attack and defense status. Revenge
    /// stores the unit that hit this one here. It is cleared when that unit dies and when this unit
    /// dies.
    /// </summary>
    public ArmyMan FavoriteTargetHero { get; set; } //防守时，制定的敌方英雄目标

    /// <summary>
    /// CampActive reads CampRaw and CampColumn from this building. It must be set before a unit is
    /// put into Idle or GoBack status.
    /// </summary>
    public Army_03 CampBuilding { get; set; }       //士兵营地，若没有指定目标，以及目标被摧毁时，返回营地的时候用
    /// <summary>
    /// DefenseWait calls ResetDefenseMode on this building when a defender finds no enemy. When it
    /// is null, that reset is skipped.
    /// </summary>
    public Army_04 CampHeroBuilding { get; set; }   //英雄营个英雄建筑，若没有指定目标，以及目标被摧毁时，返回营地的时候用

    /// <summary>
    /// Computed by CalculateBuildingReceiveAttackDirection from the target's cell and this unit's
    /// cell. SetSoldierAttackPos uses it to choose which side of the building to stand on. The two
    /// attack updates turn it into a facing direction.
    /// </summary>
    protected BuildingReceiveAttackDirection mBuildingReceiveAttackDirection;   //建筑之 受攻击方向
    public BuildingReceiveAttackDirection M_BuildingReceiveAttackDirection { get { return mBuildingReceiveAttackDirection; } set { mBuildingReceiveAttackDirection = value; } }
    /// <summary>
    /// Set whenever an attack begins. The first UpdateAttackTheWall or UpdateAttackTarget frame
    /// that sees it turns the unit toward the target and then clears it, so the facing is set once
    /// per attack.
    /// </summary>
    protected bool isCalculateAttackDirection;              //是否要计算出攻击方向

    //对方的士兵列表
    public List<ArmyMan> TargetHumanList
    {
        // Sides swap here. A defender looks at Map.AllEnemyArmyMan. Any other status (Attack, Idle
        // or GoBack) looks at Map.AllDefenseArmyMan.
        get { return M_SoldierStatus == SoldierStatus.Defense ? Map.AllEnemyArmyMan : Map.AllDefenseArmyMan; }
    }
    //对方的英雄列表
    public List<ArmyMan> HeroList
    {
        // The same side swap applies to every hero list. GetOneFavoriteAttackHero picks one of
        // these lists according to the favorite hero type.
        get { return M_SoldierStatus == SoldierStatus.Defense ? Map.AllEnemyHero : Map.AllDefenseHero; }
    }
    public List<ArmyMan> HeroList_Strength
    {
        get { return M_SoldierStatus == SoldierStatus.Defense ? Map.AllEnemyHero_Strength : Map.AllDefenseHero_Strength; }
    }
    public List<ArmyMan> HeroList_Agility
    {
        get { return M_SoldierStatus == SoldierStatus.Defense ? Map.AllEnemyHero_Agility : Map.AllDefenseHero_Agility; }
    }
    public List<ArmyMan> HeroList_Wit
    {
        get { return M_SoldierStatus == SoldierStatus.Defense ? Map.AllEnemyHero_Wit : Map.AllDefenseHero_Wit; }
    }

    public UIFilledSprite LifeBar
    {
        get { return lifeBar; }
        set { lifeBar = value; }
    }

    public string UID { get; set; }
    /// <summary>
    /// Passed to Battle.self.RefreshDamage when this unit dies as a defender in Boss win mode.
    /// </summary>
    public string BattleLifeUID { get; set; }
    /// <summary>
    /// When true, a wall cell on the path is jumped over instead of attacked. The jump moves the
    /// unit four path cells at once.
    /// </summary>
    public bool OpenJumpMode { get; set; }              //是否开启跳跃模式
    public bool IsFindTargetAgain { get; set; }
    public ArmyType M_ArmyTpye { get; set; }            //士兵类型
    public byte Level { get; set; }
    public byte HousingSpace { get; set; }
    public byte MaxLevel { get; set; }
    /// <summary>
    /// Read from sInterval in InitData. It is used as the number of seconds between hits and also
    /// as a multiplier in both damage formulas.
    /// </summary>
    public float AttackSpeed { get; set; }
    /// <summary>
    /// Compared in squared form against the squared local-position distance in
    /// CheckoutTargetIsInAttackRange.
    /// </summary>
    public byte AttackDistance { get; set; }
    public short Damage { get; set; }
    public float DamageFactor { get; set; }
    public short CurePerSecond { get; set; }
    /// <summary>
    /// Splash count taken from sAreaSplashCount. UseTheSkills hands it to a flying skill ball as
    /// that ball's AttackRange.
    /// </summary>
    public byte M_AttackRange { get; set; }
    /// <summary>
    /// Clamped to the range 0 to 10,000,000 whenever the unit is hit. A value of 0 triggers Dead.
    /// </summary>
    public int Life { get; set; }
    public int MaxLife { get; set; }
    public int Price { get; set; }
    public int TrainingTime { get; set; }
    public int UpgradePrice { get; set; }
    public int UpgradeTime { get; set; }
    public byte NeedLaboratoryLevel { get; set; }
    public FavoriteTarget M_FavoriteTarget { get; set; }
    public byte SpecialProperty { get; set; }
    public TargetType M_TargetType { get; set; }
    /// <summary>
    /// Set once in InitAwake from the doubled searchRange. InitData's later change to searchRange
    /// does not update it.
    /// </summary>
    public byte AIAttackRange { get; set; }
    public CoinType M_CoinType { get; set; }
    /// <summary>
    /// Chooses the branch in Movement and in the end-of-path handling of UpdateMovement. It also
    /// decides which side's lists TargetHumanList and the hero lists return.
    /// </summary>
    public SoldierStatus M_SoldierStatus { get; set; }

    /// <summary>
    /// Read-only. It is set only when the next path cell holds a wall and is cleared once that wall
    /// is destroyed.
    /// </summary>
    public Building TargetWall
    {
        get { return targetWall; }
    }

    /// <summary>
    /// Copied into curTime_attack when an attack on a unit begins. Because the timer then already
    /// equals AttackSpeed, the first hit lands on the first attack frame instead of one full
    /// interval later.
    /// </summary>
    public float BeginAttackEnemySpeed { get { return AttackSpeed; } }   //开始与敌人战斗时的速度

    public bool IsWaitStop { get; set; }
    public bool IsWaitStopWall { get; set; }
    public bool IsAttackWall { get; set; }
    /// <summary>
    /// True when the current target is a unit rather than a building. The attack, death-check and
    /// pathing code use it to decide whether to read targetEnemy or targetBuilding.
    /// </summary>
    public bool TargetIsHuman { get; set; }

    /// <summary>
    /// Backed by the public isDead field. GetOneFavoriteAttackHero reads that field directly.
    /// </summary>
    public bool IsDead
    {
        get { return isDead; }
        set { isDead = value; }
    }

    public int StarLevel { get; set; }
    public FavoriteHeroType M_SelfType { get; set; }
    /// <summary>
    /// InitData sets both of these to All, and All makes GetOneFavoriteAttackHero return false at
    /// once. A unit set up there therefore skips hero-first targeting unless something later
    /// changes these values.
    /// </summary>
    public FavoriteHeroType M_FavoriteHeroType { get; set; }


    //搜索目标分为三种情况：
    //1、搜寻建筑，优先建筑
    //2、搜寻敌方士兵，优先敌方士兵
    //3、搜寻敌方英雄，优先敌方英雄
    protected List<Building> targetBuildingList;            //当前攻击的建筑物
    //攻击方向，四个方向     左上角 左 左下角  上  右下角 右上角    右  下   各个方向为45度
    protected PlayAnimDirection attackDirection;            //士兵攻击建筑物方向
    protected PlayAnimDirection tempAttackDirection;        //与enemy交战时的 攻击方向
    protected PlayAnimDirection attackDirectionByEnemy;     //因已是交战时的状态了，与敌人的 攻击方向可在动画播放时实时更新
    protected PlayAnimDirection curActionDir;               //当前的动作方向，一般为mPlayAnimDir，两个混合
    /// <summary>
    /// Refilled on every SetSoldierAttackPos call with the offsets -d through d, where d is the
    /// building's size distance. One of these offsets is chosen at random as the position along the
    /// attacked side.
    /// </summary>
    protected List<int> coordList;                          //与targetBuilding为同一个轴的坐标集合，用来针对、计算“与攻击建筑方向相垂直方向的坐标”集合

    protected List<GameObject> tempList;
    protected Building targetWall;      // 根据路点 计算出的 此路点有墙的话，那么就以 此墙为攻击目标，临时用，过后置null

    protected int tempRandom_int;                           //临时的，随机int
    /// <summary>
    /// Both of these hold the Manhattan distance |dRow| + |dColumn| to targetEnemy. They are reset
    /// together whenever a new enemy unit is chosen.
    /// </summary>
    protected int distanceByHuman;                          //来回移动 距离敌方英雄的距离
    protected int preDistanceByHuman;
    /// <summary>
    /// Reset to 0 whenever a target is chosen and whenever this count triggers a new path.
    /// </summary>
    protected int enemyFarWayTimes;                         //敌人离开的次数
    protected int tempIndex;                                //临时的locationIndex
    protected int disRaw, disColumn;                        //临时的距离 raw column, 计算公式为Math.Abs( x - length)

    protected byte tempRaw;                                 //临时的 raw、column，对目标建筑的各个坐标点，以便记录它们到targetIndex的距离，以设置最近的locationIndex为该士兵的“攻击坐标点”
    protected byte tempColumn;

    /// <summary>
    /// Paths are walked from the last index down to 0. BeginMovement sets this to MyPath.Count - 1,
    /// and each step subtracts 1, or 4 for a jump. Index 0 is therefore the destination cell.
    /// </summary>
    protected short moveIndex;                              //当前正在运动的pathList下标
    /// <summary>
    /// Set on each step to moveIndex - 1, clamped at 0. This is the next cell toward the
    /// destination, and a wall there starts a wall attack or a jump.
    /// </summary>
    protected short preMoveIndex;                           //上一个刚刚的pathList下标
    /// <summary>
    /// Set to preMoveIndex - 3 during a jump, so both the facing and the movement end point use the
    /// cell three steps further along the path.
    /// </summary>
    protected short tempPreMoveIndex;                       //上四个下标，在跳跃的时候播放动画方向

    /// <summary>
    /// Adds up Time.deltaTime. A hit fires each time it reaches AttackSpeed, and AttackSpeed is
    /// then subtracted so the overshoot carries into the next interval.
    /// </summary>
    protected float curTime_attack;                         //攻击用到的时间
    protected float tempSpeed;                              //当IsCoord == true时，速度颠倒了，因为pathList中存储的只是坐标而没有方向，临时的速度
    /// <summary>
    /// Equals tempSpeed divided by 3 during a jump; for example, 2 becomes about 0.67. Otherwise it
    /// equals tempSpeed.
    /// </summary>
    protected float tempTempSpeed;                          //一定的跳跃速度



    //将skill封装为instance，使大量技能都能共有了
    protected List<AllSkillType> mSkillTypeList;            //当前英雄拥有的技能列表
    /// <summary>
    /// Filled by subclasses. While it is empty, GetOneCoolingSkill returns false and every hit is a
    /// normal attack.
    /// </summary>
    protected List<Skill> mSkillList;                       //当前士兵使用的技能类
    /// <summary>
    /// Each entry is a component on this GameObject. AddBuff caps the list at BuffMaxCount. Every
    /// entry in turn adjusts the damage factor and the speed factor.
    /// </summary>
    protected List<BuffBase> mBuffList;                     //当前士兵的Buff集合
    protected Skill curUseSkill;                            //当前使用的技能

    public List<AllSkillType> MSkillTypeList        //战前训练的所有英雄技能类型
    {
        get { return mSkillTypeList; }
    }
    public List<Skill> MSkillList                   //实例化的技能类
    {
        get { return mSkillList; }
    }
    public float BuffFactor { get; set; }               //各个buff系数

    protected Vector3 buffOriginPos = new Vector3(0f, 2.3f, 0f);    //Buff icon of the original position
    protected Vector3 buffOriginScale = Vector3.one;        //Buff icon of the original scale
    protected float buffIconDistance = 0.7f;                //Buff icon between the distance
    protected int BuffMaxCount = 3;                         //一次性出现三个buff icon

    //士兵状态或移动方式
    protected string animMiddleName = "Attack";             //攻击动作名称
    /// <summary>
    /// Set in ExecuteDizzy from movement.IsStop. CancelDizzy replays the run clip only when this is
    /// true.
    /// </summary>
    protected bool isRunByDizzy;                            //is run by dizzy

    //是否根据喜爱的英雄目标
    protected bool isExistFavoriteHero;

    //是否复仇模式
    protected bool isRevengeMode;                           //仇恨敌方，实时更改targetEnemy
    protected Dictionary<ArmyMan, int> beingAttackStatsList = new Dictionary<ArmyMan, int>();  //计算攻击自己的敌人以及他所造成的伤害值

    /// <summary>
    /// While true, a defender's Movement walks to a random passable cell instead of searching.
    /// StartDefense clears it, and DefenseWait sets it again when no enemy turns up.
    /// </summary>
    protected bool isFirst = true;                          //防守时，第一次先随机走动


    //Life bar init
    public bool isDead;
   
    public Vector3 lifeBarPos;
    public Vector3 lifeBarSize;
    /// <summary>
    /// UpdateMovement forces this transform's world z to LifeBarAxisZ on every walking step, so it
    /// must be assigned before the unit moves.
    /// </summary>
    public Transform buffParent;
    /// <summary>
    /// z value forced onto the life bar and the buff holder on every walking step.
    /// </summary>
    protected const int LifeBarAxisZ = -500;
    protected float revengeFactor = 0.1f;                   //复仇因子  与仇恨敌人做战时，自己的伤害加成
    protected List<ArmyMan> tempHeroList;
    protected GameObject tempSkillEffect;

    protected bool isHideLifeBar;                           //当处于战斗状态时，隐藏掉血条几秒钟
    protected float curTime_HideLifeBar;                    //隐藏几秒

    protected GameObject lifeObj;
    protected UIFilledSprite lifeBar;
    protected GameObject levelObj;
    protected List<BuffIcon> buffIconList;                   //Buff icon

    //Attack walls, attacking target enemy
    protected Building targetBuilding;
    protected ArmyMan targetEnemy;
    protected Building tempTargetBuilding;

    protected ArmyMan attackSelfEnemy;
    protected int revengeLife;              //只要仇恨后，生命值大于此，该兵就被其揪出

    /// <summary>
    /// Set to MType in StartMovement. Every clip name in this class starts with it, so it must be
    /// set before any animation plays.
    /// </summary>
    protected string headName;       //动画名称前缀
    public Vector3 shadowScale;


    //On Awake
    void Awake()
    {
        // These lists are created here, before InitAwake, so they exist for every later call. That
        // includes heroes, which skip InitData below.
        mSkillTypeList = new List<AllSkillType>();
        mSkillList = new List<Skill>();
        mBuffList = new List<BuffBase>();
        buffIconList = new List<BuffIcon>();
        InitAwake();
        //英雄另行初始化
        if (!MType.Contains("Hero"))
        {
            // The check is on MType. Units whose type contains "Hero" skip this parameterless
            // InitData and are set up through one of the overloads that take a star level and a
            // level.
            InitData();
        }
    }

    //Init-----------------------------------------
    //如果Awake着重的话，把init全是写在这
    protected virtual void InitAwake()
    {
        // Caches the transform and requires a Movement component. If the component is missing,
        // this logs and returns before the giant flag, coordList and AIAttackRange are set.
        mTransform = this.transform;
        movement = this.gameObject.GetComponent<Movement>();
        if (movement == null)
        {
            UnityEngine.Debug.LogError("Line 67 ---< DwellerManager.cs >--- | The movement is null!");
            return;
        }
        //特大型兵
        if (MType == "Soldiers_04" || MType == "Soldiers_05" || MType == "Soldiers_100" || MType == "Soldiers_101" || MType == "Soldiers_102")
        {
            // Only the five listed types are marked as giant on their Movement component.
            movement.IsGiantMan = true;
        }
        //attack position
        coordList = new List<int>();
        // Example: with the default searchRange of 6, this sets searchRange and AIAttackRange to
        // 12. InitData later overwrites searchRange from the data set, but AIAttackRange stays at
        // 12.
        searchRange *= 2;    //考虑到建筑大小，搜寻时除100会大大降低范围，因此此处乘以2
        //AI attack攻击范围（格为范围，带“圆形”）
        AIAttackRange = (byte)searchRange;
    }

    //移动
    public virtual void StartMovement()
    {
        //大小
        originScale = mAnimation.scale;
        //名称
        headName = MType;

        // StartMovement must run after InitData. It records originScale from the sprite that
        // InitData fetched, which every left/right flip reuses, and it uses lifeObj. Defenders
        // show their life bar from the start, while attackers show it only when hit.
        lifeObj.GetComponent<Life>().M_LifeBarType = M_SoldierStatus == SoldierStatus.Defense ? LifeBarType.Self : LifeBarType.Enemy;
        if (M_SoldierStatus == SoldierStatus.Defense)
        {
            lifeObj.SetActiveRecursively(true);
        }
        if (SkillTest.self != null)
        {
            // When a SkillTest instance exists, defenders skip their first random walk and start
            // searching at once.
            isFirst = false;
        }
        // Starts the first search and walk.
        Movement();
    }

    void Update()
    {
        // Delegates to UpdateOperator so subclasses can change what runs each frame.
        UpdateOperator();
    }

    //Updata------------------------------------------
    protected virtual void UpdateOperator()
    {
        // Walking is advanced first, then wall attacks, then target attacks. Each part checks its
        // own flag, so normally only one of them acts in a given frame.
        UpdateMovement();
        UpdateAttackTheWall();
        UpdateAttackTarget();
        UpdateWaitSotpMovement();
        UpdateWaitStopAttackWall();
        // Counts down the three-second visibility window that starts after a hit.
        UpdateHideLifeBar();        //战斗期间几秒钟后隐藏血条
    }

    //读库初始化
    public virtual void InitData()
    {
        // The config key is MType + "_" + Level; for example, "Soldiers_04_3" at level 3.
        Level = (byte)GetTempLevel();
        string str = Config.GetString(MType + "_" + Level);
        // Integer fields below are cast straight from JsonData. Decimal fields go through
        // float.Parse with InvariantCulture, so "1.5" reads the same under any device locale. Enum
        // fields are parsed by name with Enum.Parse, which throws if the text names no member.
        JsonData json = LitJson.JsonMapper.ToObject<JsonData>(str);

        // 攻击区域
        var moduluAreasplash = (int)json["sAreaSplashCount"];
        moduluAreasplash = Mathf.Clamp(moduluAreasplash, 0, moduluAreasplash);
        M_AttackRange = (byte)moduluAreasplash;
        //生命值
        Life = (int)json["sHealth"];
        //住房空间
        HousingSpace = (byte)(int)json["sHousingSpace"];
        //攻击距离
        AttackDistance = (byte)(int)json["sAttackDistance"];
        //攻击速度
        AttackSpeed = float.Parse(json["sInterval"].ToString(), CultureInfo.InvariantCulture);
        //移动速度
        movementSpeed = float.Parse(json["sMovementSpeed"].ToString(), CultureInfo.InvariantCulture);
        //每秒补充多少生命值
        CurePerSecond = (short)(int)json["sCurePerSecond"];
        //每秒伤害
        Damage = (short)(int)json["sDamagePerSecond"];
        //伤害系数
        DamageFactor = float.Parse((string)json["sMultiple"], CultureInfo.InvariantCulture);
        //最高等级
        MaxLevel = (byte)(int)json["sTopLevel"];
        //训练价格
        Price = (int)json["sTrainingCost"];
        //训练时间
        TrainingTime = (int)json["sTrainingTime"];
        //对应科研馆等级
        NeedLaboratoryLevel = (byte)(int)json["spLaboratoryLevel"];
        //升级价格
        UpgradePrice = (int)json["spUpgradePrice"];
        //升级时间
        UpgradeTime = (int)json["spUpgradeTime"];
        //士兵类型
        M_ArmyTpye = (ArmyType)((byte)Enum.Parse(typeof(ArmyType), (string)json["sSoldierType"]));
        //攻击范围
        M_TargetType = (TargetType)((byte)Enum.Parse(typeof(TargetType), (string)json["sTargets"]));
        //喜爱攻击目标
        M_FavoriteTarget = (FavoriteTarget)((byte)Enum.Parse(typeof(FavoriteTarget), (string)json["sFavoriteTargets"]));
        //描述
        Description = Map.CurLanguage == Language.English ? (string)json["sDescribe"] : (string)json["sChinese"];
        //名称
        Name = Map.CurLanguage == Language.English ? (string)json["sName"] : (string)json["sChineseName"];

        //第一个变量为自己类型，第二个变量为战士喜爱攻击的英雄类型
        M_SelfType = FavoriteHeroType.All;
        // MaxLife is copied from the freshly loaded Life, so a new unit starts at full health and
        // its fill amount starts at 1.
        M_FavoriteHeroType = FavoriteHeroType.All;
        //MaxLife等于生命值
        MaxLife = Life;
        //喜爱锁定的目标设定 
        switch (M_FavoriteTarget)
        {
            // Turns the favorite-target kind into targetBuildingType. SearchTarget uses that value
            // to choose the building list, and it is also passed to WayFinding. A value missing
            // from this switch leaves targetBuildingType unchanged.
            case FavoriteTarget.Any:
                targetBuildingType = BuildingType.All;
                break;
            case FavoriteTarget.Defenses:
                targetBuildingType = BuildingType.Defense;
                break;
            case FavoriteTarget.Resource:
                targetBuildingType = BuildingType.Resource;
                break;
            case FavoriteTarget.Wall:       //Defenses、Resource是建筑，wall是墙
                targetBuildingType = BuildingType.Wall;
                break;
        }
        // The path finder is sized to the map grid and allowed to cut across corners.
        mWayFinding = new WayFinding(Map.Raws, Map.Columns, targetBuildingType, this);
        mWayFinding.IsThroughTheCorner = true;
        //可以侦查的范围，这个是从数据集里读到的数据 
        SoldierData tempSoldierData = BuildingsDataSet.self.GetCurHumanSoldierData(MType);
        searchRange = tempSoldierData.searchRange;
        //life bar
        lifeObj = ObjectPools.self.GetNeedObject("Life");
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = tempSoldierData.lifeBarPos;
        lifeObj.transform.localScale = tempSoldierData.lifeBarSize;
        lifeBar = lifeObj.GetComponent<Life>().lifeBar;
        lifeObj.SetActiveRecursively(false);
        //2Dsoldier
        humanModel = ObjectPools.self.GetNeedObject(MType + "_image");
        humanModelTrans = humanModel.transform;
        humanModelTrans.parent = mTransform;
        // set image pos
        SetHumanImagePos("Attack", PlayAnimDirection.Bottom);
        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();
        // The jump tween component is optional. UpdateMovement's jump branch calls it when a wall
        // is jumped.
        jumpTween = this.GetComponent<WJ_TweenScaleEx>();
        if (jumpTween != null)
        {
            jumpTween.SetTk2dAnimSprite(mAnimation);
        }
        //shadow
        humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
        humanShadow.transform.parent = mTransform;
        // The shadow sits one unit forward in local space. Movement is given the shadow's
        // transform to follow in Soldier mode.
        humanShadow.transform.localPosition = Vector3.forward;
        humanShadow.GetComponent<tk2dSprite>().scale = tempSoldierData.shadowScale;
        movement.HumanShadowTrans = humanShadow.transform;
        movement.M_ShadowFollowMode = ShadowFollowMode.Soldier;

        //子类’s setting
        AfterInit();
    }

    //服务端 初始化
    public virtual void InitData(int starLevel, int level, string equipInfo)
    {

    }

    //战斗时 初始化
    public virtual void InitData(int starLevel, int level, List<AllSkillType> skillList)
    {

    }

    //Need set types
    protected virtual void AfterInit()
    {
    }

    /// <summary>
    /// Target search for the attacking side. A favorite hero comes first. Next is the live building
    /// of the preferred kind that is closest by Manhattan distance. When defenders are also
    /// considered, a strictly closer live defender replaces that building. The goal cell goes into
    /// tempRaw and tempColumn, and either targetEnemy or targetBuilding is set. A false return
    /// means there is nothing to go for.
    /// </summary>
    protected virtual bool SearchTarget(ref byte tempRaw, ref byte tempColumn)
    {
        TargetIsHuman = false;

        //如果找到了喜爱攻击的英雄，就返回，英雄优先于士兵
        if (GetOneFavoriteAttackHero(this.M_FavoriteHeroType, ref tempRaw, ref tempColumn, ref targetEnemy))
        {
            TargetIsHuman = true;
            distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
            preDistanceByHuman = distanceByHuman;
            enemyFarWayTimes = 0;
            return true;
        }

        // It listed is to confirm which construction range of the shortest of distance.
        int tempIndex = 0;
        // Starting value before the first live building replaces it in the loop below.
        int tempDistance = 10000;
        int allIsDeadTimes = 0;
        // Becomes false only when a Resource or Defense preference found a live building of that
        // kind. In that case defending units are not considered at all.
        bool isSearch = true;

        if (this.targetBuildingType == BuildingType.Resource)
        {
            // A Resource preference falls back to all buildings when no resource building is still
            // standing. The Defense branch below works the same way.
            if (Map.ResourceBuildingList.Count > 0 && SearchBuildingExists("Resource"))
            {
                targetBuildingList = Map.ResourceBuildingList;
                isSearch = false;
            }
            else
            {
                targetBuildingList = Map.BuildingList;
            }
        }
        else if (this.targetBuildingType == BuildingType.Defense)
        {
            if (Map.DefenseBuildingList.Count > 0 && SearchBuildingExists("Defense"))
            {
                targetBuildingList = Map.DefenseBuildingList;
                isSearch = false;
            }
            else
            {
                targetBuildingList = Map.BuildingList;
            }
        }
        else if (this.targetBuildingType == BuildingType.Wall)
        {
            // A Wall preference has no fallback. With no wall standing, this returns false, and
            // Movement retries after one second.
            if (Map.WallsList.Count > 0)
            {
                if (SearchBuildingExists("Wall"))
                {
                    targetBuildingList = Map.WallsList;
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Line 480 ---< " + MType + " >--- | Warning : is not exist wall !");
                    return false;
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Line 486 ---< " + MType + " >--- | Warning : is not exist wall !");
                return false;
            }
        }
        else
        {
            targetBuildingList = Map.BuildingList;
        }

        //搜寻一种类型的建筑
        if (targetBuildingList.Count == 0)
        {
            PlayIdleAnimation();
            tempIndex = -1;
            return false;
        }
        else
        {
            // It has been a lot of construction, the first distance than the value of the first to assign.
            for (int i = 0; i != targetBuildingList.Count; i++)
            {
                if (targetBuildingList[i].IsExist)
                {
                    tempDistance = Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column - Column);
                    tempIndex = i;
                    break;
                }
            }
            for (int i = 0; i != targetBuildingList.Count; i++)
            {
                if (!targetBuildingList[i].IsExist)
                {
                    allIsDeadTimes++;
                    continue;
                }

                // Calculate distance and targetIndex, is relatively close, please list the index value. Correspondence to which building list
                if (tempDistance > Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column - Column))
                {
                    tempDistance = Mathf.Abs(targetBuildingList[i].Raw - Raw) + Mathf.Abs(targetBuildingList[i].Column - Column);
                    tempIndex = i;
                }
            }

            if (isSearch)
            {
                // Example: the unit is at (10,10), the nearest building is at (12,15) (distance
                // 7), and a live defender stands at (11,13) (distance 4). The defender wins, and
                // TargetIsHuman becomes true.
                for (int j = 0; j != Map.AllDefenseArmyMan.Count; j++)
                {
                    if (!Map.AllDefenseArmyMan[j].IsDead)             //是存活则判断距离，距离比较近就换为该士兵
                    {
                        // The type filter compares enum names as strings. A defender counts only
                        // when TargetType is All or when its ArmyType name matches the TargetType
                        // name exactly.
                        if (M_TargetType != TargetType.All && M_TargetType.ToString() != Map.AllDefenseArmyMan[j].M_ArmyTpye.ToString())
                        {
                            continue;
                        }
                        if (tempDistance > Mathf.Abs(Map.AllDefenseArmyMan[j].Raw - Raw) + Mathf.Abs(Map.AllDefenseArmyMan[j].Column - Column))
                        {
                            tempDistance = Mathf.Abs(Map.AllDefenseArmyMan[j].Raw - Raw) + Mathf.Abs(Map.AllDefenseArmyMan[j].Column - Column);
                            tempIndex = j;
                            TargetIsHuman = true;
                        }
                    }
                }
            }

            //If all is Dead, return false, (means have not the target)
            if (allIsDeadTimes == targetBuildingList.Count && CheckoutAllEnemyIsDead())
            {
                PlayIdleAnimation();

                return false;
            }
        }

        // When TargetIsHuman is true, tempIndex indexes Map.AllDefenseArmyMan; otherwise it
        // indexes targetBuildingList.
        if (TargetIsHuman)
        {
            targetEnemy = Map.AllDefenseArmyMan[tempIndex];
            SetSoldierAttackPosByHuman(ref tempRaw, ref tempColumn);
            distanceByHuman = (Mathf.Abs(targetEnemy.Raw - Raw)) + (Mathf.Abs(targetEnemy.Column - Column));
            preDistanceByHuman = distanceByHuman;
            enemyFarWayTimes = 0;
        }
        else
        {
            targetBuilding = targetBuildingList[tempIndex];
            // Chooses a standing cell on the side of the building that faces this unit.
            SetSoldierAttackPos(ref tempRaw, ref tempColumn);
        }
        return true;
    }

    //攻击传入的参数，从组队攻击或者英雄营点击得到某个战士被攻击的对象
    protected bool SearchFavoriteHeroTarget(ref byte tempRaw, ref byte tempColumn)
    {
        // Drops a dead or missing favorite target and reports no match. Otherwise the hero's
        // current cell becomes the goal, and targetEnemy is left unchanged.
        if (FavoriteTargetHero == null || FavoriteTargetHero.IsDead)
        {
            FavoriteTargetHero = null;
            return false;
        }
        tempRaw = FavoriteTargetHero.Raw;
        tempColumn = FavoriteTargetHero.Column;
        TargetIsHuman = true;
        return true;
    }

    //和上面的SearchTarget的区别就是只攻击对方的兵，而不攻击建筑
    protected bool SearchTargetByDefenseMode(ref byte tempRaw, ref byte tempColumn)
    {
        // Defender search: after the favorite-hero check, only Map.AllEnemyArmyMan is scanned, and
        // buildings are never targeted.
        TargetIsHuman = true;

        //如果找到了喜爱攻击的英雄，就返回，英雄优先于士兵
        if (GetOneFavoriteAttackHero(this.M_FavoriteHeroType, ref tempRaw, ref tempColumn, ref targetEnemy))
        {
            distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
            preDistanceByHuman = distanceByHuman;
            enemyFarWayTimes = 0;
            return true;
        }
        else
        {
            int tempIndex = -1;
            // tempDistance is raised only by the first live matching enemy. With no match, the
            // second loop can never beat 0, so tempIndex stays -1 and the unit idles.
            int tempDistance = 0;

            if (Map.AllEnemyArmyMan.Count > 0)
            {
                for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
                {
                    if (!Map.AllEnemyArmyMan[i].IsDead)             //是存活则记录距离
                    {
                        if (M_TargetType != TargetType.All && M_TargetType.ToString() != Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString())
                        {
                            continue;
                        }
                        tempDistance = Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column);
                        tempIndex = i;
                        break;
                    }
                }
            }
            for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
            {
                if (Map.AllEnemyArmyMan[i].IsDead)
                {
                    continue;
                }
                //如果感兴趣的类型不是All，那么只针对某种兵识别即可
                if (M_TargetType != TargetType.All && M_TargetType.ToString() != Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString())
                {
                    continue;
                }

                // Example: live matching enemies at distances 9, 5 and 5. The first sets the value
                // 9, the second lowers it to 5, and the third is not strictly smaller, so the
                // second enemy is chosen.
                if (tempDistance > Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column))
                {
                    tempDistance = Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column);
                    tempIndex = i;
                }
            }
            if (tempIndex == -1)
            {
                PlayIdleAnimation();
                return false;
            }
            targetEnemy = Map.AllEnemyArmyMan[tempIndex];
            SetSoldierAttackPosByHuman(ref tempRaw, ref tempColumn);
            distanceByHuman = (Mathf.Abs(targetEnemy.Raw - Raw)) + (Mathf.Abs(targetEnemy.Column - Column));
            preDistanceByHuman = distanceByHuman;
            enemyFarWayTimes = 0;
            return true;
        }
    }

    //建筑非单格时计算攻击最近格子
    protected void SetSoldierAttackPos(ref byte tempRaw, ref byte tempColumn)
    {
        // The building size sets how far from its center cell the unit stands. Point and Area_1_1
        // give 1, Area_2_2 gives 2 and Area_3_3 gives 3. Any other range leaves 0, which makes
        // coordList hold only the offset 0.
        int distance = 0;
        switch (this.targetBuilding.M_BuildingRange)
        {
            case BuildingRange.Point: distance = 1; break;
            case BuildingRange.Area_1_1: distance = 1; break;
            case BuildingRange.Area_2_2: distance = 2; break;
            case BuildingRange.Area_3_3: distance = 3; break;
        }

        //算出 建筑受攻击方向
        mBuildingReceiveAttackDirection = CalculateBuildingReceiveAttackDirection(targetBuilding.Raw, targetBuilding.Column, Raw, Column);

        //记录 和当前 方向一致的 光标集合
        coordList.Clear();
        CalculateCoordList(coordList, distance);

        // Picks one offset at random along the chosen side, which spreads units attacking the same
        // building across that side.
        tempRandom_int = CRandom.Range(0, coordList.Count);

        // Example: a 2x2 building at (10,10) attacked from the Left, with coordList holding -2
        // through 2 and random index 3 (offset 1). The goal becomes row 11, column 8.
        switch (mBuildingReceiveAttackDirection)
        {
            case BuildingReceiveAttackDirection.Left:
                tempRaw = (byte)(targetBuilding.Raw + coordList[tempRandom_int]);
                tempColumn = (byte)(targetBuilding.Column - distance);
                break;
            case BuildingReceiveAttackDirection.Right:
                tempRaw = (byte)(targetBuilding.Raw + coordList[tempRandom_int]);
                tempColumn = (byte)(targetBuilding.Column + distance);
                break;
            case BuildingReceiveAttackDirection.Top:
                tempRaw = (byte)(targetBuilding.Raw - distance);
                tempColumn = (byte)(targetBuilding.Column + coordList[tempRandom_int]);
                break;
            case BuildingReceiveAttackDirection.Bottom:
                tempRaw = (byte)(targetBuilding.Raw + distance);
                tempColumn = (byte)(targetBuilding.Column + coordList[tempRandom_int]);
                break;
        }
    }

    protected void SetSoldierAttackPosByHuman(ref byte tempRaw, ref byte tempColumn)
    {
        // Uses the enemy's cell at this moment. UpdateMovement re-paths if the enemy keeps moving
        // away.
        tempRaw = targetEnemy.Raw;
        tempColumn = targetEnemy.Column;
    }

    protected void StopAttackWall()     //攻击城墙结束后，范围内的敌方士兵停下来重新寻路
    {
        // Scans Map.AllEnemyArmyMan on every call. It skips dead units and units already
        // attacking, and restarts pathing for the rest inside the square set by DISTANCE.
        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            if (Map.AllEnemyArmyMan[i].IsDead || Map.AllEnemyArmyMan[i].IsAttack)
            {
                continue;
            }
            // Example: this unit is at (30,30) and an enemy is at (45,12). disRaw is 15 and
            // disColumn is 18, both within 20, so that enemy is made to re-path.
            disRaw = Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw);
            disColumn = Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column);
            if (disRaw <= DISTANCE && disColumn <= DISTANCE)
            {
                Map.AllEnemyArmyMan[i].IsAttackWall = false;
                Map.AllEnemyArmyMan[i].IsMovement = false;
                // The coroutine runs on this unit's MonoBehaviour but executes the other unit's
                // method.
                StartCoroutine(Map.AllEnemyArmyMan[i].StopAttackWallAndMovement());
            }
        }
    }

    public IEnumerator StopAttackWallAndMovement()
    {
        // Waits while movement.IsStop is set. It then moves the unit onto its current path cell
        // and re-paths to the goal held in tempRaw and tempColumn.
        while (movement.IsStop)
        {
            yield return null;
        }
        moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
        Movement(tempRaw, tempColumn);
    }

    protected virtual bool AttackTargetBuilding(Building building)
    {
        // Damage to a building or wall is Damage × DamageFactor × AttackSpeed × buff factor,
        // truncated to an int. For example, 20 × 1.5 × 1 × 1 gives 30.
        return building.EnemyAttacks((int)(Damage * DamageFactor * AttackSpeed * GetAttackFactor()));
    }

    protected virtual bool AttackTargetEnemy(ArmyMan enemy)
    {
        // Damage to a unit leaves out DamageFactor. For example, Damage 20, AttackSpeed 0.8 and
        // buff factor 1.25 give 20 damage.
        return enemy.ByEnemyAttack((int)(Damage * AttackSpeed * GetAttackFactor()), this);
    }

    public bool ByEnemyAttack(int damage)
    {
        // Returns true both when the unit was already dead and when this hit kills it. Callers
        // treat true as "target gone".
        if (IsDead)
        {
            return true;
        }
        // A damage value of 0 is raised to 1, so every hit lowers Life.
        damage = damage == 0 ? 1 : damage;
        Life -= damage;
        Life = Mathf.Clamp(Life, 0, 10000000);

        if (!lifeObj.active)
        {
            lifeObj.SetActiveRecursively(true);
        }
        // Only attack-side units start the hide timer here. Defenders keep their bar visible.
        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            isHideLifeBar = true;
            curTime_HideLifeBar = 0;
        }

        //Scope with adjustments to the actual amount of blood
        lifeBar.fillAmount = Life * 1.0f / MaxLife;
        //Death
        if (Life == 0)
        {
            // Dead clears every target and flag and starts the death coroutine.
            Dead();
            return true;
        }
        return false;
    }

    public bool ByEnemyAttack(int damage, ArmyMan attackSelfEnemy)
    {
        if (IsDead)
        {
            return true;
        }
        // The hit is recorded before Life changes, so a unit that is attacking a building or wall
        // can switch to Revenge even if this hit kills it.
        BeingAttackStats(damage, attackSelfEnemy);
        damage = damage == 0 ? 1 : damage;
        Life -= damage;

        //兵士死于反弹 并且血为0 ，则血为1
        if (attackSelfEnemy == this && Life <= 0)
        {
            // A unit cannot die from its own reflected damage. For example, Life 5 minus a
            // self-inflicted 8 gives -3, which is set to 1.
            Life = 1;
        }

        Life = Mathf.Clamp(Life, 0, 10000000);

        if (!lifeObj.active)
        {
            lifeObj.SetActiveRecursively(true);
        }

        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            isHideLifeBar = true;
            curTime_HideLifeBar = 0;
        }

        //Scope with adjustments to the actual amount of blood
        lifeBar.fillAmount = Life * 1.0f / MaxLife;
        //Death
        if (Life == 0)
        {
            Dead();
            return true;
        }
        return false;
    }

    //被攻击时，若正在攻击建筑或城墙，则转而攻击伤害自己的敌人
    protected virtual void BeingAttackStats(int damage, ArmyMan attackSelfEnemy)
    {
        // A hit with no attacker, or from this unit itself, never triggers Revenge.
        if (attackSelfEnemy == this || attackSelfEnemy == null) //此兵士不主动反弹给自己
        {
            return;
        }

        // Revenge triggers only while the unit is targeting a building or wall. A unit already
        // fighting another unit keeps its current target.
        if (targetBuilding != null || targetWall != null) //此兵士攻击建筑，或城墙
        {
            Revenge(attackSelfEnemy);
        }
    }

    protected override void Movement()
    {
        // Resetting the previous direction forces the first walking step to start a run clip even
        // if the direction has not changed.
        prePlayAnimDir = PlayAnimDirection.None;
        SetBeginLocation(mWayFinding, Raw, Column);

        switch (M_SoldierStatus)
        {
            case SoldierStatus.Idle:
                //返回营地
                CampActive(ref tempRaw, ref tempColumn);
                mWayFinding.IsSearchWayTarget = false;
                break;
            case SoldierStatus.GoBack:
                //返回建筑的营地
                GoBackOperator(ref tempRaw, ref tempColumn);
                mWayFinding.IsSearchWayTarget = false;
                break;
            case SoldierStatus.Attack:
                //战斗模式,优先攻击指定的英雄目标
                if (SearchFavoriteHeroTarget(ref tempRaw, ref tempColumn))
                { }
                else if (!SearchTarget(ref tempRaw, ref tempColumn))
                {
                    TargetIsHuman = false;
                    StartCoroutine(WaitSearchMode());
                    return;
                }
                // Path-to-target mode is on only when the goal is a building.
                if (TargetIsHuman)
                {
                    mWayFinding.IsSearchWayTarget = false;
                }
                else
                {
                    mWayFinding.IsSearchWayTarget = true;
                }
                break;
            case SoldierStatus.Defense:
                //防守模式
                //如果有喜爱的英雄的话
                if (isFirst)
                {
                    GetRandomPos(ref tempRaw, ref tempColumn);
                }
                else if (SearchFavoriteHeroTarget(ref tempRaw, ref tempColumn))
                { }
                else if (!SearchTargetByDefenseMode(ref tempRaw, ref tempColumn))
                {
                    StartCoroutine(DefenseWait(0));
                    return;
                }
                mWayFinding.IsSearchWayTarget = false;
                break;
        }
        // The goal cell was written by whichever search branch ran above.
        SetEndLocation(mWayFinding, tempRaw, tempColumn);

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("Movement()");

            // Marks only the first wall cell on the new path as under attack.
            for (int i = 0; i != mWayFinding.MyPath.Count; i++)
            {
                if (Map.MapsInfos[mWayFinding.MyPath[i]].M_CellState == CellState.Wall)
                {
                    Map.MapsInfos[mWayFinding.MyPath[i]].IsUnderAttack = true;
                    break;
                }
            }
        }
        else
        {
            // These fallbacks run only when no path was found, using flags set outside this
            // method. The fly-target retry can run alongside the retarget or the ignore-wall
            // retry, while the retarget takes precedence over the ignore-wall retry.
            if (IsFindFlyTarget)
            {
                IsFindFlyTarget = false;
                StartCoroutine(TowardToFlyTargetMovement());
            }
            //定义目标再追击
            if (IsFindTargetAgain)
            {
                StartCoroutine(AgainMovement());
            }
            //忽略墙寻路
            else if (IsIgnoreWall)
            {
                IsIgnoreWall = false;
                StartCoroutine(IgnoreWallMovement());
            }
        }
    }

    //根据“传参地块”寻路
    protected override void Movement(byte tempRaw, byte tempColumn)
    {
        // Same pathing as Movement(), but toward a given cell with no search. Path-to-target mode
        // follows TargetIsHuman.
        prePlayAnimDir = PlayAnimDirection.None;
        SetBeginLocation(mWayFinding, Raw, Column);
        SetEndLocation(mWayFinding, tempRaw, tempColumn);

        if (TargetIsHuman)
        {
            mWayFinding.IsSearchWayTarget = false;
        }
        else
        {
            mWayFinding.IsSearchWayTarget = true;
        }

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("Movement(byte tempRaw, byte tempColumn)");
        }
        else
        {
            if (IsFindFlyTarget)
            {
                IsFindFlyTarget = false;
                StartCoroutine(TowardToFlyTargetMovement());
            }
            //定义目标再追击
            if (IsFindTargetAgain)
            {
                StartCoroutine(AgainMovement());
            }
            //忽略墙寻路
            else if (IsIgnoreWall)
            {
                IsIgnoreWall = false;
                StartCoroutine(IgnoreWallMovement());
            }
        }
    }

    protected IEnumerator WaitSearchMode()
    {
        // Shows the stop pose facing the last walking direction, then searches again after one
        // second.
        PlayStopAnimation(mPlayAnimDir);

        yield return new WaitForSeconds(1f);
        Movement();
    }

    protected IEnumerator Wait()
    {
        // A random frame delay from CRandom spreads units that lost their target across different
        // frames.
        int tempRandom = CRandom.Range(2, 100);
        //等几帧后 继续寻找

        PlayStopAnimation(mPlayAnimDir);

        for (int i = 0; i != tempRandom; i++)
        {
            yield return null;
        }

        // An attacker searches again. Any other status goes to DefenseWait starting at 2, so only
        // one more one-second check runs before giving up.
        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            Movement();
        }
        else
        {
            StartCoroutine(DefenseWait(2));
        }
    }

    protected IEnumerator WaitSomeSecond()
    {
        PlayStopAnimation(mPlayAnimDir);

        // Waits two seconds, then also waits while movement.IsStop is set, before searching again.
        yield return new WaitForSeconds(2f);
        while (movement.IsStop)
        {
            yield return null;
        }
        Movement();
    }

    protected virtual IEnumerator Idle()
    {
        // Waits one step's duration at the current speed, then idles for a random number of frames
        // before the next Movement.
        yield return new WaitForSeconds(1f / speed);

        prePlayAnimDir = PlayAnimDirection.None;

        if (M_ArmyTpye == ArmyType.Ground)
        {
            PlayIdleAnimation();
        }

        int tempRandom = CRandom.Range(2, 100);
        for (int i = 0; i != tempRandom; i++) //等几帧后
        {
            // Yielding a plain value waits one frame, the same as yielding null.
            yield return 1;
        }

        Movement();
    }

    protected IEnumerator Defense()
    {
        // The pause at the random cell a defender walked to. After about 1/speed + 1 seconds it
        // calls Movement again, and that call still sees isFirst as true.
        yield return new WaitForSeconds(1f / speed);

        prePlayAnimDir = PlayAnimDirection.None;
        if (M_ArmyTpye == ArmyType.Ground)
        {
            PlayIdleAnimation();
        }

        yield return new WaitForSeconds(1f);

        Movement();
    }

    //防守时，等待几秒钟，继续寻怪
    protected IEnumerator DefenseWait(int times)
    {
        // Polls once per second for a live enemy that matches TargetType. Starting at 0, it checks
        // at most three times; starting at 2, it checks once.
        PlayStopAnimation(mPlayAnimDir);

        bool isWait = true;
        bool isFindTarget = false;

        do
        {
            yield return new WaitForSeconds(1f);

            for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
            {
                if (!Map.AllEnemyArmyMan[i].IsDead)
                {
                    //如果感兴趣的类型不是All，那么只针对某种兵识别即可
                    if (M_TargetType != TargetType.All && M_TargetType.ToString() != Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString())
                    {
                        continue;
                    }
                    isWait = false;
                    isFindTarget = true;
                    break;
                }
            }
            // Example: times starts at 0 and the checks run at 1, 2 and 3 seconds. After the third
            // check times is 3, which equals DefenseWaitMaxTimes, so the loop ends without a
            // target.
            times++;
            if (times >= DefenseWaitMaxTimes)
            {
                isWait = false;
                isFindTarget = false;
            }
        }
        while (isWait);

        //去英雄营重刷
        if (!isFindTarget && CampHeroBuilding != null)
        {
            // When nothing was found, the defender returns to random walking and its hero camp
            // resets defense mode.
            isFirst = true;
            CampHeroBuilding.ResetDefenseMode();
        }
        Movement();
    }


    protected IEnumerator AgainMovement()   //重新计算攻击位置并寻路
    {
        yield return null;

        // Recomputes the standing cell around targetBuilding from the current cell, with
        // path-to-target mode off. This assumes targetBuilding is still set.
        SetBeginLocation(mWayFinding, Raw, Column);
        SetSoldierAttackPos(ref tempRaw, ref tempColumn);
        SetEndLocation(mWayFinding, tempRaw, tempColumn);
        mWayFinding.IsSearchWayTarget = false;

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("AgainMovement()");
            for (int i = 0; i != mWayFinding.MyPath.Count; i++)
            {
                if (Map.MapsInfos[mWayFinding.MyPath[i]].M_CellState == CellState.Wall)
                {
                    Map.MapsInfos[mWayFinding.MyPath[i]].IsUnderAttack = true;
                    break;
                }
            }
        }
        else
        {
            //没有路径就等待后再寻路
            StartCoroutine(WaitSomeSecond());
        }
    }

    protected override IEnumerator IgnoreWallMovement()   //如果最短行走路径中有墙，那么就走起来，对着墙砸
    {
        yield return null;

        // Reuses the start and end cells already stored in mWayFinding. Ignoring walls lets the
        // path run through them, and UpdateMovement then stops at the first wall cell and attacks
        // it.
        mWayFinding.IsSearchWayTarget = false;
        mWayFinding.IsIgnoreWall = true;

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("IgnoreWallMovement()");
            for (int i = 0; i != mWayFinding.MyPath.Count; i++)
            {
                if (Map.MapsInfos[mWayFinding.MyPath[i]].M_CellState == CellState.Wall)
                {
                    Map.MapsInfos[mWayFinding.MyPath[i]].IsUnderAttack = true;
                    break;
                }
            }
        }
        else
        {
            //没有路径就等待后再寻路
            StartCoroutine(WaitSomeSecond());
        }
    }

    protected IEnumerator TowardToFlyTargetMovement()
    {
        // Waits a random number of frames from CRandom before re-pathing with closed cells and
        // walls both ignored. If this path also fails, there is no further fallback.
        int tempRandom = CRandom.Range(1, 5);
        {
            for (int i = 0; i < tempRandom; i++) { yield return null; }
        }

        SetBeginLocation(mWayFinding, Raw, Column);
        SetEndLocation(mWayFinding, tempRaw, tempColumn);
        mWayFinding.IsSearchWayTarget = false;

        mWayFinding.IsTempIgnoreClose = true;       //忽略闭合坐标
        mWayFinding.IsIgnoreWall = true;

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("TowardToFlyTargetMovement()");
            for (int i = 0; i != mWayFinding.MyPath.Count; i++)
            {
                if (Map.MapsInfos[mWayFinding.MyPath[i]].M_CellState == CellState.Wall)
                {
                    Map.MapsInfos[mWayFinding.MyPath[i]].IsUnderAttack = true;
                    break;
                }
            }
        }
    }

    protected virtual IEnumerator WaitSomeFrame()
    {
        // Waits a random number of frames and then one attack interval before searching again
        // after a target is lost.
        int tempRandom = CRandom.Range(1, 10);
        for (int i = 0; i != tempRandom; i++)
        {
            yield return 1;
        }
        yield return new WaitForSeconds(AttackSpeed);

        Movement();
    }

    public void Restart()
    {
        //生命值
        lifeBar.fillAmount = 1f;
        lifeObj.SetActiveRecursively(false);
        Life = MaxLife;
        IsDead = false;
        Movement();
    }

    protected void Dead()
    {
        // Clears all motion and target state first, so the update methods stop acting on this unit
        // before the death coroutine runs.
        IsDead = true;
        movement.IsMovement = false;
        movement.IsStop = false;
        IsMovement = false;
        IsAttack = false;
        IsAttackWall = false;
        isRevengeMode = false;
        targetBuilding = null;
        targetEnemy = null;
        targetWall = null;
        FavoriteTargetHero = null;
        beingAttackStatsList.Clear();
        //复置朝向
        prePlayAnimDir = PlayAnimDirection.None;

        StartCoroutine(DeadAsync());
    }

    protected IEnumerator DeadAsync()
    {
        GameObject tempDeadAnim;
        // Reuses a hidden death effect from Map.HideObjPools when one is available; otherwise it
        // asks ObjectPools for one.
        if (Map.HideObjPools.TryGetValue("Soldier_Dead", out tempList) && tempList.Count > 0)
        {
            tempDeadAnim = tempList[0];
            tempList.RemoveAt(0);
            tempDeadAnim.SetActiveRecursively(true);
        }
        else
        {
            tempDeadAnim = ObjectPools.self.GetNeedObject("Soldier_Dead");
        }
        // Ground units place the effect at the root position, and other units at the sprite
        // position, each raised by 0.3.
        if (M_ArmyTpye == ArmyType.Ground)
        {
            tempDeadAnim.transform.position = new Vector3(mTransform.position.x, mTransform.position.y + 0.3f, mTransform.position.z);
        }
        else
        {
            tempDeadAnim.transform.position = new Vector3(humanModelTrans.position.x, humanModelTrans.position.y + 0.3f, humanModelTrans.position.z);
        }
        HeroSkillEffect tempHeroSkillEffect = tempDeadAnim.GetComponent<HeroSkillEffect>();
        // The five listed types pass false to SetSize, and every other type passes true.
        tempHeroSkillEffect.SetSize(MType == "Soldiers_04" || MType == "Soldiers_09" || MType == "Soldiers_100" || MType == "Soldiers_101" || MType == "Soldiers_102" ? false : true);
        tempHeroSkillEffect.Play("Soldier_Dead");

        yield return null;
        // The effect gets one frame to start before this unit's object is deactivated.
        gameObject.SetActiveRecursively(false);

        PlayDeadSound();
        // A subclass that returns true from UseTheSkillByDead skips the icon lock, the Boss damage
        // refresh and the end-of-battle check.
        if (!UseTheSkillByDead())
        {
            if(SkillTest.self == null && M_SoldierStatus == SoldierStatus.Attack)
            {
                // The hero icon is locked only in a real battle, not under SkillTest, and only for
                // attack-side units.
                SoldierPanel.self.LockHeroIcon(MType);
            }


            //防守方在Boss模式下死亡时，刷新伤害值
            if (M_SoldierStatus == SoldierStatus.Defense && Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss)
            {
                // Reports MaxLife as the damage dealt, together with this unit's BattleLifeUID.
                Battle.self.RefreshDamage(MaxLife, BattleLifeUID);
            }

            //战士全死了
            if (M_SoldierStatus == SoldierStatus.Attack && SoldierPanel.self != null && SoldierPanel.self.TotalSoldiersNum == 0 && Map.CheckoutAllEnemyIsDead())
            {
                // The battle ends only when the attacker has no soldiers left in the panel and Map
                // reports every enemy unit dead. A replay shows the replay menu; any other mode
                // shows the score menu.
                Battle.self.M_BattleResult = Battle.BattleResult.SelfNoSoldier;
                if (Map.M_BattleMode == BattleMode.Replay)
                {
                    Battle.self.ShowReplayMenu();
                }
                else
                {
                    Battle.self.ShowScoreMenu();
                }
            }

        }
    }

    //目前只有英雄有
    public virtual void Revive()
    {
    }

    //被攻击时，转而攻击伤害自己的敌人
    protected void Revenge(ArmyMan attackSelfEnemy)
    {
        if (isRevengeMode)
        {
            // Entering Revenge again while it is already active does nothing, so repeated hits do
            // not restart pathing.
            return;
        }
        else
        {
            isRevengeMode = true;
        }
        //复仇模式的设置
        movement.IsMovement = false;
        // Stops every current walk and attack before chasing the attacker.
        movement.IsStop = false;

        targetBuilding = null;
        targetWall = null;
        IsMovement = false;
        IsAttack = false;
        IsAttackWall = false;
        preDistanceByHuman = 0;
        enemyFarWayTimes = 0;

        targetEnemy = attackSelfEnemy;
        // Also stored as the favorite target, so later calls to Movement keep going after this
        // attacker until it dies.
        FavoriteTargetHero = attackSelfEnemy;

        //调整当前坐标
        moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
        // Moves the unit onto its current path cell so the new path starts from a valid grid cell.
        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

        targetEnemy = attackSelfEnemy;
        TargetIsHuman = true;
        prePlayAnimDir = PlayAnimDirection.None;
        SetBeginLocation(mWayFinding, Raw, Column);
        mWayFinding.IsSearchWayTarget = false;

        // The goal is the attacker's cell at this moment.
        SetEndLocation(mWayFinding, attackSelfEnemy.Raw, attackSelfEnemy.Column);

        if (GenericPathing(mWayFinding))
        {
            BeginMovement("Revenge(ArmyMan attackSelfEnemy)");
            for (int i = 0; i != mWayFinding.MyPath.Count; i++)
            {
                if (Map.MapsInfos[mWayFinding.MyPath[i]].M_CellState == CellState.Wall)
                {
                    Map.MapsInfos[mWayFinding.MyPath[i]].IsUnderAttack = true;
                    break;
                }
            }
        }
        else
        {
            if (IsFindFlyTarget)
            {
                IsFindFlyTarget = false;
                StartCoroutine(TowardToFlyTargetMovement());
            }
            //定义目标再追击
            if (IsFindTargetAgain)
            {
                StartCoroutine(AgainMovement());
            }
            //忽略墙寻路
            else if (IsIgnoreWall)
            {
                IsIgnoreWall = false;
                StartCoroutine(IgnoreWallMovement());
            }
        }
    }

    //瞬移到指定坐标
    public IEnumerator Teleportation(int raw, int column)
    {
        // Clears all motion flags before moving, so nothing from the old path runs.
        IsMovement = false;
        movement.IsMovement = false;
        movement.IsStop = false;
        IsAttack = false;
        IsAttackWall = false;
        Raw = (byte)raw;
        Column = (byte)column;
        // Moves the transform straight to the center of the destination cell.
        mTransform.position = Map.MapsInfos[WJ_Math.CalculateIndex(raw, column, Map.Columns)].Position;

        // Waits one frame, then searches from the new cell.
        yield return null;

        Movement();
    }

    //加血
    public void AddBlood(int blood)
    {
        // A dead unit cannot be healed.
        if (IsDead)
        {
            return;
        }
        Life += blood;
        // Healing is capped at MaxLife. For example, Life 90, MaxLife 100 and 30 healing give 100.
        Life = Life >= MaxLife ? MaxLife : Life;
        lifeBar.fillAmount = Life * 1.0f / MaxLife;

        // The hide timer starts only when the bar was hidden. An already visible bar keeps its
        // current state.
        if (!lifeObj.active)
        {
            lifeObj.SetActiveRecursively(true);
            isHideLifeBar = true;
            curTime_HideLifeBar = 0;
        }
    }

    protected virtual void UpdateMovement()
    {
        // Runs only while the unit is walking, is not attacking a wall and has movement.IsStop
        // cleared.
        if (IsMovement && !IsAttackWall && !movement.IsStop)
        {
            // When the target dies during the walk, the unit stops on its current cell and
            // searches again after a random delay.
            if ((targetBuilding != null && !targetBuilding.IsExist) || (targetEnemy != null && targetEnemy.IsDead))
            {
                IsMovement = false;
                targetBuilding = null;
                targetEnemy = null;
                moveIndex = (short)Mathf.Clamp((int)moveIndex, 0, mWayFinding.MyPath.Count);
                MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
                StartCoroutine(Wait());
                return;
            }
            // preMoveIndex is the next cell toward the goal. Clamping keeps it at 0 on the last
            // step.
            preMoveIndex = (short)(moveIndex - 1);
            preMoveIndex = (short)Mathf.Clamp((int)preMoveIndex, 0, mWayFinding.MyPath.Count);
            // Updates Raw and Column to the cell the unit is leaving.
            MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

            //如果到达围墙的话，就攻击围墙
            if ((!OpenJumpMode && Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall))
            {
                // The next cell is a wall and jumping is off, so walking stops and a wall attack
                // starts. The first hit comes one full interval later because the timer starts at
                // 0.
                IsAttackWall = true;
                isCalculateAttackDirection = true;
                //not action
                mAnimation.Stop();
                curTime_attack = 0f;
                TargetIsHuman = false;
                //攻击目标是墙体
                for (int i = 0; i != Map.WallsList.Count; i++)
                {
                    // Finds the wall object whose cell matches the blocked path cell.
                    if (Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw == Map.WallsList[i].Raw && Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column == Map.WallsList[i].Column)
                    {
                        targetWall = Map.WallsList[i];
                        break;
                    }
                }
                // Turns toward the wall when UpdateAttackTheWall runs next.
                mBuildingReceiveAttackDirection = CalculateBuildingReceiveAttackDirection(targetWall.Raw, targetWall.Column, Raw, Column);
            }
            else
            {
                // While chasing a unit, its distance is checked on every step.
                if (TargetIsHuman && targetEnemy != null)
                {
                    distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
                    // Counts the steps on which the Manhattan distance to the enemy grew since
                    // the last step. When the count reaches DefenseWaitMaxTimes, Movement() runs
                    // again, so the path is recomputed toward where the enemy is now.
                    if (preDistanceByHuman < distanceByHuman)
                    {
                        enemyFarWayTimes += 1;
                    }
                    preDistanceByHuman = distanceByHuman;
                    if (enemyFarWayTimes == DefenseWaitMaxTimes)  //达到次数后重新寻找目标
                    {
                        enemyFarWayTimes = 0;
                        IsMovement = false;

                        Movement();
                        return;
                    }
                    // Manhattan distance under 3 counts as close enough. For example, an enemy 1
                    // row and 1 column away is at distance 2, so walking stops and the attack
                    // starts.
                    if (Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column) < 3)         //距离比较近，停止走路开始攻击
                    {
                        IsMovement = false;
                        switch (M_SoldierStatus)
                        {
                            case SoldierStatus.Attack:
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = BeginAttackEnemySpeed;
                                break;
                            case SoldierStatus.Defense:
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = BeginAttackEnemySpeed;
                                break;
                        }
                        return;
                    }
                }
                //开启跳跃能力判断
                if (OpenJumpMode && Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall)
                {
                    // With jumping enabled, a wall cell ahead is jumped over instead of attacked.
                    IsJump = true;
                }
                // A jump looks three cells further along the path than a normal step.
                tempPreMoveIndex = IsJump ? (short)(preMoveIndex - 3) : preMoveIndex;
                tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);

                // Facing is taken from the current cell toward the next (or jump) cell.
                mPlayAnimDir = this.CalculationAnimPlayDir(Raw, Column, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);
                //记录当前的动作方向，以便士兵定住时 播放正确的方向
                curActionDir = mPlayAnimDir;

                // The run clip restarts only when the facing changes, so the animation is not
                // restarted on every step.
                if (prePlayAnimDir != mPlayAnimDir)
                {
                    SetHumanImagePos("Run", mPlayAnimDir);
                    // The five left and vertical directions have their own clips. The three
                    // right-hand directions reuse the matching left clip with the x scale negated;
                    // for example, Right plays headName + "_1_Run_Left" mirrored.
                    switch (mPlayAnimDir)
                    {
                        case PlayAnimDirection.LeftTop:
                            mAnimation.Play(headName + "_1_Run_LeftTop");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Left:
                            mAnimation.Play(headName + "_1_Run_Left");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.LeftBottom:
                            mAnimation.Play(headName + "_1_Run_LeftBottom");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Top:
                            mAnimation.Play(headName + "_1_Run_Top");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Bottom:
                            mAnimation.Play(headName + "_1_Run_Bottom");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.RightTop:
                            mAnimation.Play(headName + "_1_Run_LeftTop");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Right:
                            mAnimation.Play(headName + "_1_Run_Left");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.RightBottom:
                            mAnimation.Play(headName + "_1_Run_LeftBottom");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                    }
                }
                prePlayAnimDir = mPlayAnimDir;

                // The buff speed factor multiplies the base movement speed on every step.
                speed = movementSpeed * GetSpeedFactor();

                //是否跳跃起来
                if (IsJump)
                {
                    // A jump lasts one step's duration at the current speed.
                    jumpTween.duration = 1f / speed;
                    Jump();
                    movement.IsJump = true;
                }

                //斜方向走路与直线走路的速度不同
                tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw && Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column ? speed / 0.7f : speed * 2;
                //当跳跃发生时，计算出跳一下的速度
                tempTempSpeed = IsJump ? tempSpeed / 3 : tempSpeed;
                // Diagonal steps use speed / 0.7 and straight steps use speed × 2. For example, at
                // speed 1 a diagonal step moves at about 1.43 and a straight step at 2, or about
                // 0.48 and 0.67 during a jump.
                movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position, tempTempSpeed);

                // A jump consumes four path cells at once. A normal step consumes one.
                if (IsJump)
                {
                    IsJump = false;
                    moveIndex -= 4;
                }
                else
                {
                    moveIndex--;
                }
                //Life bar
                lifeObj.transform.position = new Vector3(lifeObj.transform.position.x, lifeObj.transform.position.y, LifeBarAxisZ);
                
                // Keeps the buff holder's z at LifeBarAxisZ while the unit walks.
                buffParent.transform.position = new Vector3(buffParent.transform.position.x, buffParent.transform.position.y, LifeBarAxisZ);
                buffParent.position = new Vector3(buffParent.position.x, buffParent.position.y, LifeBarAxisZ);                

                // Tells Movement to carry out this step.
                movement.IsMovement = true;

                //如果到达终点 1、站住 2、继续搜寻
                if (moveIndex <= 0)
                {
                    // The end of the path has been reached: the unit snaps to the goal cell and
                    // acts according to its status.
                    IsMovement = false;
                    moveIndex = 0;
                    MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
                    switch (M_SoldierStatus)
                    {
                        case SoldierStatus.Idle:
                            StartCoroutine("Idle");
                            break;
                        case SoldierStatus.GoBack:
                            GoBackInUpdateMovement();
                            break;
                        case SoldierStatus.Attack:
                            if (TargetIsHuman)
                            {
                                // A chased unit may have moved off the goal cell. When it is still
                                // within distance 3 the attack starts; otherwise a new search
                                // runs.
                                if (Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column) < 3)         //距离比较近，开始攻击
                                {
                                    IsAttack = true;
                                    isCalculateAttackDirection = true;
                                    curTime_attack = BeginAttackEnemySpeed;
                                }
                                else
                                {
                                    Movement();
                                }
                            }
                            else
                            {
                                // Attacks on a building start with the timer at 0, so the first
                                // hit lands one interval after arrival.
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = 0f;
                            }
                            break;
                        case SoldierStatus.Defense:
                            // A defender that finished its first random walk pauses in Defense. A
                            // later arrival starts an attack, with the timer primed for units and
                            // at 0 for buildings.
                            if (isFirst)
                            {
                                StartCoroutine("Defense");
                            }
                            else
                            {
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = TargetIsHuman ? BeginAttackEnemySpeed : 0f;
                            }
                            break;
                    }
                }
            }
        }
    }

    protected void UpdateAttackTheWall()
    {
        // A wall attack runs only while movement.IsStop is cleared, and it ends early when the
        // wall has already fallen.
        if (IsAttackWall && !movement.IsStop)
        {
            //城墙已被摧毁则返回
            if (CheckoutTargetWallIsDestroy())
            {
                return;
            }

            //如果是第一次计算，就让士兵转换为正确的方向
            if (isCalculateAttackDirection)
            {
                // The facing is the opposite of the wall's attacked side. Left becomes
                // RightBottom, Right becomes LeftTop, Top becomes LeftBottom and Bottom becomes
                // RightTop.
                isCalculateAttackDirection = false;
                //士兵攻击建筑物方向
                switch (mBuildingReceiveAttackDirection)
                {
                    case BuildingReceiveAttackDirection.Left:
                        attackDirection = PlayAnimDirection.RightBottom;
                        break;
                    case BuildingReceiveAttackDirection.Right:
                        attackDirection = PlayAnimDirection.LeftTop;
                        break;
                    case BuildingReceiveAttackDirection.Top:
                        attackDirection = PlayAnimDirection.LeftBottom;
                        break;
                    case BuildingReceiveAttackDirection.Bottom:
                        attackDirection = PlayAnimDirection.RightTop;
                        break;
                }
                //记录当前动作方向、以便移动停止时，在对应方向上播放对应图片
                curActionDir = attackDirection;
                //not action
                mAnimation.Stop();
                //将该士兵面向正确的方向
                PlayStopAnimation(attackDirection);
            }
            // Example: with AttackSpeed 1, frames of 0.34 seconds reach 1.02 on the third frame. A
            // hit fires and 0.02 is carried over.
            curTime_attack += Time.deltaTime;
            if (curTime_attack >= AttackSpeed)
            {
                curTime_attack -= AttackSpeed;

                //持续计算出正确的方向
                CalculateAttackWallDir();

                //设置图片加载位置
                SetHumanImagePos(animMiddleName, attackDirection);

                switch (attackDirection)
                {
                    case PlayAnimDirection.LeftTop:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Left:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.LeftBottom:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Top:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_Top");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Bottom:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_Bottom");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.RightTop:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Right:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.RightBottom:
                        mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                }
                //攻击墙时，使用技能的方法
                if (!UseTheSkills(GetAttackFactor(), SkillTriggerType.Attack, SkillTargetType.Wall))
                {
                    // Used when no wall-triggered skill was ready this interval.
                    ExecuteAttackWall();
                }
            }
        }
    }

    /// <summary>
    /// No-op here. Subclasses may override it to change attackDirection before each wall hit.
    /// </summary>
    protected virtual void CalculateAttackWallDir()
    {
    }

    protected virtual void ExecuteAttackWall()
    {
        PlayAttackSound();
        // AttackTargetBuilding returns true when this hit destroys the wall. The unit then marks
        // the wall as gone and stops attacking.
        if (targetWall != null && AttackTargetBuilding(targetWall))
        {
            IsAttackWall = false;
            targetWall.IsExist = false;
            targetWall = null;
            isRevengeMode = false;
            // After 0.9 seconds, nearby idle attackers are told to re-path.
            StartCoroutine(StopAttackWallAsync());
        }
    }

    /// <summary>
    /// 攻击目标建筑或敌人
    /// </summary>
    protected virtual void UpdateAttackTarget()
    {
        if (IsAttack && !movement.IsStop)
        {
            // The timer advances before the facing is set, so a unit-target attack that begins
            // with the timer at AttackSpeed hits on this same frame.
            curTime_attack += Time.deltaTime;

            //如果是第一次计算，就让士兵转换为正确的方向
            if (isCalculateAttackDirection)
            {
                isCalculateAttackDirection = false;
                //士兵攻击建筑物方向
                switch (mBuildingReceiveAttackDirection)
                {
                    case BuildingReceiveAttackDirection.Left:
                        attackDirection = PlayAnimDirection.RightBottom;
                        break;
                    case BuildingReceiveAttackDirection.Right:
                        attackDirection = PlayAnimDirection.LeftTop;
                        break;
                    case BuildingReceiveAttackDirection.Top:
                        attackDirection = PlayAnimDirection.LeftBottom;
                        break;
                    case BuildingReceiveAttackDirection.Bottom:
                        attackDirection = PlayAnimDirection.RightTop;
                        break;
                }
                //记录当前动作方向、以便移动停止时，在对应方向上播放对应图片
                curActionDir = attackDirection;
                //not action
                mAnimation.Stop();
                //将该士兵面向正确的方向
                tempAttackDirection = TargetIsHuman && targetEnemy != null ? CalculationAnimPlayDir(Raw, Column, targetEnemy.Raw, targetEnemy.Column) : attackDirection;
                // A unit target is faced directly. A building target uses the facing derived from
                // its attacked side.
                PlayStopAnimation(tempAttackDirection);
            }
            // Hits happen only while the target still exists. Otherwise CheckoutTargetIsDead
            // clears it and schedules a new search.
            if (!CheckoutTargetIsDead())                            //如果目标被别人摧毁，那么就返回
            {
                if (curTime_attack >= AttackSpeed)
                {
                    curTime_attack -= AttackSpeed;
                    //目标在攻击范围外则重新寻路
                    if (TargetIsHuman)
                    {
                        // An enemy that has moved out of range cancels this hit, and a new search
                        // starts at once.
                        if (!CheckoutTargetIsInAttackRange(targetEnemy))
                        { return; }

                        //持续计算出正确的方向
                        attackDirectionByEnemy = CalculationAnimPlayDir(Raw, Column, targetEnemy.Raw, targetEnemy.Column);
                        //记录当前动作方向、以便移动停止时，在对应方向上播放对应图片
                        curActionDir = attackDirectionByEnemy;
                        //设置图片加载位置
                        SetHumanImagePos(animMiddleName, attackDirectionByEnemy);
                        switch (attackDirectionByEnemy)
                        {
                            case PlayAnimDirection.LeftTop:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Left:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.LeftBottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Top:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Top");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Bottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Bottom");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.RightTop:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Right:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.RightBottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                        }
                        //攻击敌人时，使用技能的方法
                        if (!UseTheSkills(GetAttackFactor(), SkillTriggerType.Attack, SkillTargetType.Human))
                        {
                            ExecuteAttackEnemy();
                        }
                    }
                    else
                    {
                        // Only these types, plus any type containing "Hero", re-aim at the
                        // building's cell on each hit. All other types keep the facing set when
                        // the attack began.
                        if (MType == "Soldiers_02" || MType == "Soldiers_06" || MType == "Soldiers_08" || MType == "Soldiers_102" || MType.Contains("Hero"))
                        {
                            //持续计算出正确的方向
                            attackDirection = CalculationAnimPlayDir(Map.MapsInfos[WJ_Math.CalculateIndex(targetBuilding.Raw, targetBuilding.Column, Map.Columns)].Position, mTransform.position);
                        }
                        //记录当前动作方向、以便移动停止时，在对应方向上播放对应图片
                        curActionDir = attackDirection;
                        //设置图片加载位置
                        SetHumanImagePos(animMiddleName, attackDirection);
                        switch (attackDirection)
                        {
                            case PlayAnimDirection.LeftTop:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Left:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.LeftBottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Top:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Top");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Bottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Bottom");
                                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.RightTop:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftTop");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.Right:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_Left");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                            case PlayAnimDirection.RightBottom:
                                mAnimation.Play(headName + "_1_" + animMiddleName + "_LeftBottom");
                                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                                break;
                        }

                        //攻击建筑时，使用技能的方法
                        if (!UseTheSkills(GetAttackFactor(), SkillTriggerType.Attack, SkillTargetType.Building))
                        {
                            // Used when no building-triggered skill was ready this interval.
                            ExecuteAttackBuilding();
                        }
                    }
                }
            }
        }
    }

    //是否死亡
    protected virtual bool CheckoutTargetIsDead()
    {
        if (TargetIsHuman)
        {
            // A lost target clears the attack and starts a new search after WaitSomeFrame.
            if (targetEnemy == null || targetEnemy.IsDead)
            {
                IsAttack = false;
                targetEnemy = null;
                curTime_attack = 0;
                isRevengeMode = false;
                StartCoroutine(WaitSomeFrame());
                return true;
            }
        }
        else if (targetBuilding == null || !targetBuilding.IsExist)
        {
            IsAttack = false;
            targetBuilding = null;
            curTime_attack = 0;
            isRevengeMode = false;
            StartCoroutine(WaitSomeFrame());
            return true;
        }

        return false;
    }

    //墙是否死亡
    protected virtual bool CheckoutTargetWallIsDestroy()
    {
        // Same clean-up as CheckoutTargetIsDead, but for a wall target.
        if (targetWall == null || !targetWall.IsExist)
        {
            IsAttackWall = false;
            targetWall = null;
            isRevengeMode = false;
            StartCoroutine(WaitSomeFrame());
            return true;
        }

        return false;
    }

    protected bool CheckoutTargetIsInAttackRange(ArmyMan targetEnemy)
    {
        // Uses squared local-position distance, which avoids a square root.
        float distance = (Map.MapsInfos[WJ_Math.CalculateIndex(targetEnemy.Raw, targetEnemy.Column, Map.Columns)].LocalPosition - Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude;
        // Example: AttackDistance 3 gives a threshold of 9. A separation of (2,2) gives 8, which
        // is in range; (3,1) gives 10, which is out of range.
        if (distance > AttackDistance * AttackDistance)                         //AttackDistance为攻击距离
        {
            IsAttack = false;
            targetEnemy = null;
            // An out-of-range target triggers a new search immediately.
            Movement();
            return false;
        }
        return true;
    }

    //攻击到目标建筑
    protected virtual void ExecuteAttackBuilding()
    {
        PlayAttackSound();
        // A destroyed building is marked as gone here, so other units skip it in their searches.
        if (targetBuilding != null && AttackTargetBuilding(targetBuilding))
        {
            IsAttack = false;
            targetBuilding.IsExist = false;
            targetBuilding = null;
            isRevengeMode = false;

            //继续巡逻
            StartCoroutine(ContinuePatrol());
        }
    }

    //攻击到目标敌人
    protected virtual void ExecuteAttackEnemy()
    {
        PlayAttackSound();
        // ByEnemyAttack returns true when the enemy is dead. The unit then drops it and searches
        // again after 0.9 seconds.
        if (AttackTargetEnemy(targetEnemy))
        {
            IsAttack = false;
            targetEnemy = null;
            isRevengeMode = false;

            //继续巡逻
            StartCoroutine(ContinuePatrol());
        }
    }

    //返回true时，死亡后不再执行后续处理
    protected virtual bool UseTheSkillByDead()
    {
        // The base class always returns false, so death always continues into the end-of-battle
        // checks.
        return false;
    }

    //死亡声音
    protected virtual void PlayDeadSound()
    {
        if(MusicManagers.self != null)
        {
            MusicManagers.self.PlaySoldiersSound(MType, SoundType.Dead.ToString());
        }
    }

    //攻击声音
    protected virtual void PlayAttackSound()
    {
        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlaySoldiersSound(MType, SoundType.Attack.ToString());
        }
    }

    protected IEnumerator ContinuePatrol()
    {
        // Short pause after destroying a target before the next search.
        yield return new WaitForSeconds(0.9f);
        Movement();
    }
    protected IEnumerator StopAttackWallAsync()
    {
        yield return new WaitForSeconds(0.9f);
        StopAttackWall();
    }

    //使用一个准备就绪的技能
    protected virtual bool UseTheSkills(float buffFactor, SkillTriggerType triggerType, SkillTargetType targetType)
    {
        int skillListIndex = 0;
        // Returns true when a skill fired, and the caller then skips its normal hit. False means
        // the normal hit runs.
        if (GetOneCoolingSkill(ref skillListIndex, triggerType))               //如果某个技能准备就绪
        {
            //声音
            if(MusicManagers.self != null)
            {
                MusicManagers.self.PlayHeroSound(MType, SoundType.Skill.ToString());
            }
            //攻击墙时，以墙为技能目标
            tempTargetBuilding = targetType == SkillTargetType.Wall ? targetWall : targetBuilding;

            //如果是飞出技能
            if (mSkillList[skillListIndex].mSkillType == Skill.SkillType.Fly)
            {
                // A flying skill's effect object comes from the hidden pool when one is available,
                // or else from ObjectPools. In both cases it is looked up by skill type name +
                // "_Effect".
                if (Map.HideObjPools.TryGetValue(mSkillList[skillListIndex].MType.ToString() + "_Effect", out tempList) && tempList.Count > 0)
                {
                    tempSkillEffect = tempList[0];
                    tempList.RemoveAt(0);
                    tempSkillEffect.SetActiveRecursively(true);
                }
                else
                {
                    tempSkillEffect = ObjectPools.self.GetNeedObject(mSkillList[skillListIndex].MType.ToString() + "_Effect");
                }
                // The component is found through the type whose name is the skill type + "_Effect"
                // and is then used as a Ball.
                var tempBall = tempSkillEffect.GetComponent(System.Type.GetType(mSkillList[skillListIndex].MType.ToString() + "_Effect")) as Ball;
                // The ball flies from this unit toward the enemy's transform when the target is a
                // unit, or toward the building or wall otherwise.
                tempBall.Init(TargetIsHuman, targetEnemy, this, attackSelfEnemy, tempTargetBuilding, buffFactor, mSkillList[skillListIndex], mTransform.position, TargetIsHuman ? targetEnemy.transform : tempTargetBuilding.transform, 0.1f);

                tempBall.AttackRange = M_AttackRange;
                tempBall.IsFly = true;
                // Flying skills start their cooldown here. Instant skills handle it inside
                // UseTheSkill.
                mSkillList[skillListIndex].ExecuteCooling();
            }
            else if (mSkillList[skillListIndex].mSkillType == Skill.SkillType.Instant)
            {
                mSkillList[skillListIndex].UseTheSkill(TargetIsHuman, targetEnemy, this, attackSelfEnemy, tempTargetBuilding, buffFactor);
            }
            curUseSkill = mSkillList[skillListIndex];

            // The skill name appears above the unit, in red for defenders and green for attackers.
            Map.ShowSkillTitle(mTransform.position, mSkillList[skillListIndex].Name, M_SoldierStatus == SoldierStatus.Defense ? Color.red : Color.green);

            if (M_SoldierStatus == SoldierStatus.Attack)
            {
                // Only attack-side units trigger the skill card effect.
                Map.ShowSkillCardEffects(FightHeroManagers.GetSkillCardPosIndex(MType), mSkillList[skillListIndex].MType.ToString());
            }

            return true;
        }
        return false;
    }

    //获取一个准备就绪的技能
    protected bool GetOneCoolingSkill(ref int skillIndex, SkillTriggerType triggerType)
    {
        if (mSkillList.Count == 0)
        {
            return false;
        }
        // Collects the indexes of skills whose IsCooling flag is set and whose trigger type
        // matches.
        List<int> tempCoolingList = new List<int>();
        for (int i = 0; i != mSkillList.Count; i++)
        {
            if (mSkillList[i].IsCooling && mSkillList[i].TriggerType == triggerType)
            {
                tempCoolingList.Add(i);
            }
        }
        if (tempCoolingList.Count == 0)
        {
            return false;
        }
        // Picks uniformly at random; UnityEngine.Random.Range with int bounds excludes the
        // maximum. For example, if indexes 0 and 2 qualify, each has an equal chance.
        int tempRandom = UnityEngine.Random.Range(0, tempCoolingList.Count);
        skillIndex = tempCoolingList[tempRandom];
        return true;
    }

    /// <summary>
    /// Empty here. Both wait-stop updates are still called every frame from UpdateOperator.
    /// </summary>
    protected void UpdateWaitSotpMovement()
    {
    }

    protected void UpdateWaitStopAttackWall()
    {
    }

    protected virtual void UpdateHideLifeBar()
    {
        if (isHideLifeBar)
        {
            // The timer counts up until HideLifeBarDuration seconds have passed since the last hit
            // that restarted it.
            curTime_HideLifeBar += Time.deltaTime;
            if (curTime_HideLifeBar >= HideLifeBarDuration)
            {
                isHideLifeBar = false;
                lifeObj.SetActiveRecursively(false);
            }
        }
    }

    //开始防御
    public void StartDefense()
    {
        // StopCoroutine with a name stops only coroutines started by that name, which matches how
        // UpdateMovement starts "Defense".
        this.StopCoroutine("Defense");

        // Clearing isFirst makes the next Movement search for enemies instead of walking to a
        // random cell.
        isFirst = false;
        StartCoroutine(StartDefenseAsync());
    }

    IEnumerator StartDefenseAsync()
    {
        IsMovement = false;
        // Waits at most one frame while movement.IsStop is set, then searches.
        if (movement.IsStop)
        {
            yield return null;
        }
        Movement();
    }

    //根据动作和方向赋值图片初始位置
    protected void SetHumanImagePos(string action, PlayAnimDirection mAnimDir)
    {
        //1为正常，-1为水平翻转
        int mType = 1;
        // LeftBottom is the fallback for any direction outside the eight listed, such as None.
        PlayAnimDirection tempDir = PlayAnimDirection.LeftBottom;
        switch (mAnimDir)
        {
            case PlayAnimDirection.LeftTop:
                tempDir = PlayAnimDirection.LeftTop;
                mType = 1;
                break;
            case PlayAnimDirection.Left:
                tempDir = PlayAnimDirection.Left;
                mType = 1;
                break;
            case PlayAnimDirection.LeftBottom:
                tempDir = PlayAnimDirection.LeftBottom;
                mType = 1;
                break;
            case PlayAnimDirection.Top:
                tempDir = PlayAnimDirection.Top;
                mType = 1;
                break;
            case PlayAnimDirection.Bottom:
                tempDir = PlayAnimDirection.Bottom;
                mType = 1;
                break;
            case PlayAnimDirection.RightTop:
                tempDir = PlayAnimDirection.LeftTop;
                mType = -1;
                break;
            case PlayAnimDirection.Right:
                tempDir = PlayAnimDirection.Left;
                mType = -1;
                break;
            case PlayAnimDirection.RightBottom:
                tempDir = PlayAnimDirection.LeftBottom;
                mType = -1;
                break;
        }

        // The three right-hand directions look up the offset of their left-hand mirror. For
        // example, Right with offset (x, y, z) places the sprite at (-x, y, z).
        Vector3 tempPos = BuildingsDataSet.self.GetCurHumanImagePos(MType, action, tempDir);
        humanModelTrans.transform.localPosition = new Vector3(tempPos.x * mType, tempPos.y, tempPos.z);
    }

    public virtual void TargetWallDead()
    {
    }

    //目标死亡时
    public virtual void TargetDead()
    {
        IsAttack = false;
        isRevengeMode = false;
        // Snaps Raw and Column to the current path cell, then searches again after the
        // WaitSomeFrame delay.
        moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
        Raw = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw;
        Column = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column;
        //开启攻击等待
        StartCoroutine(WaitSomeFrame());
    }

    //返回
    protected virtual void GoBackOperator(ref byte tempRaw, ref byte tempColumn)
    {
        // The camp becomes the goal, and the unit is marked Idle for when it arrives.
        CampActive(ref tempRaw, ref tempColumn);
        M_SoldierStatus = SoldierStatus.Idle;
    }

    //返回时，
    protected virtual void GoBackInUpdateMovement()
    {
        // Started by name, so this Idle coroutine can be stopped by name.
        StartCoroutine("Idle");
        M_SoldierStatus = SoldierStatus.Idle;
    }

    public virtual void PlayPutDownEffect()
    {
    }

    //获取对方中一个喜爱的英雄目标
    protected bool GetOneFavoriteAttackHero(FavoriteHeroType heroType, ref byte tempRaw, ref byte tempColumn, ref ArmyMan target)
    {
        switch (heroType)
        {
            // All means no hero preference, so this returns false before any list is read.
            case FavoriteHeroType.All:
                return false;
            case FavoriteHeroType.AllHero:
                tempHeroList = HeroList;
                break;
            case FavoriteHeroType.Strength:
                tempHeroList = HeroList_Strength;
                break;
            case FavoriteHeroType.Agility:
                tempHeroList = HeroList_Agility;
                break;
            case FavoriteHeroType.Wit:
                tempHeroList = HeroList_Wit;
                break;
        }
        // Returns false for an empty list and when every hero in it is dead.
        if (tempHeroList.Count == 0)
        {
            return false;
        }
        //计算是不是所有英雄都已经死亡
        int allHeroDead = 0;
        for (int i = 0; i != tempHeroList.Count; i++)
        {
            if (tempHeroList[i].isDead)
            {
                allHeroDead += 1;
            }
        }
        if (allHeroDead == tempHeroList.Count)
        {
            return false;
        }
        //返回距离最近的英雄
        int tempMinDistance = 0;
        int index_minDistance = 0;
        bool isFind = false;
        // The first loop finds the first live hero. The second loop keeps any strictly closer one,
        // so a tie keeps the earlier hero.
        for (int i = 0; i != tempHeroList.Count; i++)
        {
            if (!tempHeroList[i].IsDead)
            {
                index_minDistance = i;
                tempMinDistance = Mathf.Abs(tempHeroList[i].Raw - Raw) + Mathf.Abs(tempHeroList[i].Column - Column);
                isFind = true;
                break;
            }
        }

        if (isFind)
        {
            for (int i = index_minDistance + 1; i < tempHeroList.Count; i++)
            {
                if (!tempHeroList[i].IsDead)
                {
                    if (tempMinDistance > Mathf.Abs(tempHeroList[i].Raw - Raw) + Mathf.Abs(tempHeroList[i].Column - Column))
                    {
                        index_minDistance = i;
                        tempMinDistance = Mathf.Abs(tempHeroList[i].Raw - Raw) + Mathf.Abs(tempHeroList[i].Column - Column);
                    }
                }
            }
            // The chosen hero is returned through target, and its current cell becomes the goal.
            target = tempHeroList[index_minDistance];
            tempRaw = target.Raw;
            tempColumn = target.Column;

            return true;
        }
        return false;
    }

    //拥有这种类型的建筑必须包括至少一座存活的建筑，否则没必要攻击这里，而是继续攻击除此外的建筑
    protected bool SearchBuildingExists(string buildingType)
    {
        if (buildingType == "Resource")
        {
            // Returns true as soon as one building of the named kind is still standing.
            for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
            {
                if (Map.ResourceBuildingList[i].IsExist)
                {
                    return true;
                }
            }
        }
        else if (buildingType == "Defense")
        {
            for (int i = 0; i != Map.DefenseBuildingList.Count; i++)
            {
                if (Map.DefenseBuildingList[i].IsExist)
                {
                    return true;
                }
            }
        }
        else if (buildingType == "Wall")
        {
            for (int i = 0; i != Map.WallsList.Count; i++)
            {
                if (Map.WallsList[i].IsExist)
                {
                    return true;
                }
            }
        }
        else
        {
            // Any name other than Resource, Defense or Wall checks all buildings.
            for (int i = 0; i != Map.BuildingList.Count; i++)
            {
                if (Map.BuildingList[i].IsExist)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //计算当前建筑的坐标集合，每个坐标集合都为某个方向上的偏移，如factor为1，则coordList集合为“-1,0,1”
    //与当前建筑攻击方向相同的新坐标集合
    protected void CalculateCoordList(List<int> coordList, int factor)
    {
        // Adds -factor through factor. For example, a factor of 2 gives -2, -1, 0, 1, 2, and a
        // factor of 0 gives only 0.
        for (int i = -factor; i != factor + 1; i++)
        {
            coordList.Add(i);
        }

        if (coordList.Count == 0)
        {
            UnityEngine.Debug.LogWarning("Line 2347 ---< " + gameObject.name + " >--- | coordList.Count == 0 ");
        }
    }


    //营地坐标
    protected virtual void CampActive(ref byte tempRaw, ref byte tempColumn)
    {
        do
        {
            // Reads the camp cell from CampBuilding, so CampBuilding must be set.
            tempRaw = CampBuilding.CampRaw;
            tempColumn = CampBuilding.CampColumn;
        }
        while (Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState != CellState.Passable);
    }

    //士兵等级
    protected int GetTempLevel()
    {
        // The level comes from Map's per-type soldier level.
        return Map.GetSingleSoldiersLevel(MType);
    }

    //1创建Skill对象 
    protected virtual IEnumerator SkillInit()
    {
        // Does nothing beyond waiting one frame here. Subclasses that have skills override it.
        yield return null;
    }

    //添加Buff
    public virtual void AddBuff(BuffStruct mBuffStrcut, int level)
    {
        BuffBase buff = null;
        //如果拥有此buff，则刷新
        if (GetBuff(ref buff, mBuffStrcut.id))
        {
            buff.Refresh(mBuffStrcut, level);
        }
        else
        {
            // The buff is added as a component whose type name is the buff id.
            buff = gameObject.AddComponent(mBuffStrcut.id.ToString()) as BuffBase;
            buff.Init(this, mBuffStrcut, level);
            mBuffList.Add(buff);
        }
        //Buff数量超过上限时移除最早的
        if (mBuffList.Count > BuffMaxCount)
        {
            // Over the cap, the oldest buff is removed. For example, adding D to A, B, C destroys
            // A and leaves B, C, D.
            Destroy(mBuffList[0]);
            mBuffList.RemoveAt(0);
        }
        if (IsDead)
        {
            // A dead unit keeps no buffs in its list.
            mBuffList.Clear();
        }
    }

    //删除某个buff
    public virtual void DeleteBuff(BuffBase buff)
    {
        for (int i = 0; i != mBuffList.Count; i++)
        {
            // Removes only the first entry that matches.
            if (mBuffList[i] == buff)
            {
                Destroy(mBuffList[i]);
                mBuffList.RemoveAt(i);
                break;
            }
        }
    }

    //获取Buff
    bool GetBuff(ref BuffBase buff, BuffType buffType)
    {
        for (int i = 0; i != mBuffList.Count; i++)
        {
            // Matches on buff type, so at most one buff of each type is tracked.
            if (buffType == mBuffList[i].MType)
            {
                buff = mBuffList[i];
                return true;
            }
        }
        return false;
    }

    //获取攻击时的加成系数，乘以此兵对应的攻击力
    protected float GetAttackFactor()
    {
        float tempFactor = 1f;
        for (int i = 0; i != mBuffList.Count; i++)
        {
            // Each buff adjusts the running factor in list order, starting from 1.
            mBuffList[i].GetDamageBuffFactor(ref tempFactor);
        }
        return tempFactor;
    }

    //获取速度系数
    protected float GetSpeedFactor()
    {
        float result = 1;
        for (int i = 0; i != mBuffList.Count; i++)
        {
            // Starts at 1 and is adjusted by each buff in turn. UpdateMovement multiplies
            // movementSpeed by the result.
            mBuffList[i].GetSpeedBuffFactor(ref result);
        }

        return result;
    }

    /// <summary>
    /// 进入眩晕状态
    /// </summary>
    public void ExecuteDizzy()
    {
        // Shows the stop pose in the last action direction if the unit has a sprite and
        // movement.IsStop is set.
        if (mAnimation != null && movement.IsStop)
        {
            PlayStopAnimation(curActionDir);
        }

        IsMovement = false;
        // Remembers whether the run clip must resume when the dizzy state ends.
        isRunByDizzy = movement.IsStop ? true : false;

        //更新坐标
        moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
        // Snaps to the current path cell so that resuming or re-pathing starts from a valid grid
        // cell.
        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

        IsAttack = false;
        IsAttackWall = false;
    }

    //取消眩晕状态
    public void CancelDizzy()
    {
        //继续移动
        IsMovement = true;
        // Walking resumes through UpdateMovement on the next frame.
        if (isRunByDizzy)
        {
            PlayRunAnimation(mPlayAnimDir);
        }
    }

    protected Color GetBuffIconColor(BuffType type)
    {
        // Buff1001 to Buff1005 map to green, red, blue, yellow and black. Any other type gives
        // white.
        Color result = Color.white;
        switch (type)
        {
            case BuffType.Buff1001:
                {
                    result = Color.green;
                } break;
            case BuffType.Buff1002:
                {
                    result = Color.red;
                    break;
                }
            case BuffType.Buff1003:
                {
                    result = Color.blue;
                    break;
                }
            case BuffType.Buff1004:
                {
                    result = Color.yellow;
                    break;
                }
            case BuffType.Buff1005:
                {
                    result = Color.black;
                    break;
                }
        }

        return result;
    }

    //播放面对某方向的停止动作
    protected void PlayStopAnimation(PlayAnimDirection tempPlayAnimDir)
    {
        // Ground units play a Stop clip. Air units keep playing their Run clip, and other types
        // play nothing.
        if (M_ArmyTpye == ArmyType.Ground)
        {
            // Hero010 has no Stop clip here, so its Run clip is used instead.
            string actionName = MType == "Hero010" ? "Run" : "Stop"; //Hero010 播放Run动作
            SetHumanImagePos(actionName, tempPlayAnimDir);

            switch (tempPlayAnimDir)
            {
                case PlayAnimDirection.LeftTop:
                    mAnimation.Play(headName + "_1_" + actionName + "_LeftTop");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Left:
                    mAnimation.Play(headName + "_1_" + actionName + "_Left");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.LeftBottom:
                    mAnimation.Play(headName + "_1_" + actionName + "_LeftBottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Top:
                    mAnimation.Play(headName + "_1_" + actionName + "_Top");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Bottom:
                    mAnimation.Play(headName + "_1_" + actionName + "_Bottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.RightTop:
                    mAnimation.Play(headName + "_1_" + actionName + "_LeftTop");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Right:
                    mAnimation.Play(headName + "_1_" + actionName + "_Left");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.RightBottom:
                    mAnimation.Play(headName + "_1_" + actionName + "_LeftBottom");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
            }
        }
        else if (M_ArmyTpye == ArmyType.Air)
        {
            // Air units face the given direction with their run loop.
            SetHumanImagePos("Run", tempPlayAnimDir);

            switch (tempPlayAnimDir)
            {
                case PlayAnimDirection.LeftTop:
                    mAnimation.Play(headName + "_1_Run_LeftTop");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Left:
                    mAnimation.Play(headName + "_1_Run_Left");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.LeftBottom:
                    mAnimation.Play(headName + "_1_Run_LeftBottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Top:
                    mAnimation.Play(headName + "_1_Run_Top");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Bottom:
                    mAnimation.Play(headName + "_1_Run_Bottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.RightTop:
                    mAnimation.Play(headName + "_1_Run_LeftTop");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Right:
                    mAnimation.Play(headName + "_1_Run_Left");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.RightBottom:
                    mAnimation.Play(headName + "_1_Run_LeftBottom");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
            }
        }
    }

    protected void PlayRunAnimation(PlayAnimDirection tempPlayAnimDir)
    {
        // Same name and mirroring scheme as UpdateMovement, but it plays the clip for any given
        // direction without a change check.
        SetHumanImagePos("Run", tempPlayAnimDir);

        switch (tempPlayAnimDir)
        {
            case PlayAnimDirection.LeftTop:
                mAnimation.Play(headName + "_1_Run_LeftTop");
                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.Left:
                mAnimation.Play(headName + "_1_Run_Left");
                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.LeftBottom:
                mAnimation.Play(headName + "_1_Run_LeftBottom");
                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.Top:
                mAnimation.Play(headName + "_1_Run_Top");
                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.Bottom:
                mAnimation.Play(headName + "_1_Run_Bottom");
                mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.RightTop:
                mAnimation.Play(headName + "_1_Run_LeftTop");
                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.Right:
                mAnimation.Play(headName + "_1_Run_Left");
                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                break;
            case PlayAnimDirection.RightBottom:
                mAnimation.Play(headName + "_1_Run_LeftBottom");
                mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                break;
        }
    }

    protected void PlayIdleAnimation()
    {
        // Idle always faces Bottom and is never mirrored.
        SetHumanImagePos("Idle", PlayAnimDirection.Bottom);

        mAnimation.Play(headName + "_1_Idle_Bottom");
        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
    }

    //开启士兵移动
    protected virtual void BeginMovement(string methodName)
    {
        IsMovement = true;
        // Walking starts at the last path index and moves toward index 0, the goal.
        moveIndex = (short)(mWayFinding.MyPath.Count - 1);
    }

    //判断对方是不是全部死亡
    bool CheckoutAllEnemyIsDead()
    {
        // An empty opposing list counts as all dead.
        for (int i = 0; i != TargetHumanList.Count; i++)
        {
            if (!TargetHumanList[i].IsDead)
            {
                return false;
            }
        }
        return true;
    }

    //停止攻击移动
    public void Stop()
    {
        // Stops attacks only. The walking flag is left as it is.
        IsAttack = false;
        IsAttackWall = false;
        PlayIdleAnimation();
    }

    //计算士兵身周围随机挑选一个格子作为位置的位置，并且不能与城墙冲突
    public void GetBodySidePos(ref int sideRaw, ref int sideColumn)
    {
        // The four diagonal neighbours are gathered, each clamped to the map edges. For example,
        // at row 0 the upper pair falls back to row 0.
        List<int> tempSideRawList = new List<int>();
        List<int> tempSideColumnList = new List<int>();
        int tempRaw = Raw;
        int tempColumn = Column;

        tempRaw = Raw - 1; tempColumn = Column - 1;
        tempRaw = Mathf.Clamp(tempRaw, 0, Map.Raws - 1);
        tempColumn = Mathf.Clamp(tempColumn, 0, Map.Columns - 1);
        tempSideRawList.Add(tempRaw);
        tempSideColumnList.Add(tempColumn);

        tempRaw = Raw - 1; tempColumn = Column + 1;
        tempRaw = Mathf.Clamp(tempRaw, 0, Map.Raws - 1);
        tempColumn = Mathf.Clamp(tempColumn, 0, Map.Columns - 1);
        tempSideRawList.Add(tempRaw);
        tempSideColumnList.Add(tempColumn);

        tempRaw = Raw + 1; tempColumn = Column + 1;
        tempRaw = Mathf.Clamp(tempRaw, 0, Map.Raws - 1);
        tempColumn = Mathf.Clamp(tempColumn, 0, Map.Columns - 1);
        tempSideRawList.Add(tempRaw);
        tempSideColumnList.Add(tempColumn);

        tempRaw = Raw + 1; tempColumn = Column - 1;
        tempRaw = Mathf.Clamp(tempRaw, 0, Map.Raws - 1);
        tempColumn = Mathf.Clamp(tempColumn, 0, Map.Columns - 1);
        tempSideRawList.Add(tempRaw);
        tempSideColumnList.Add(tempColumn);

        int index = 0;
        // Tries the gathered neighbours in random order and returns the first passable one.
        while (tempSideRawList.Count > 0)
        {
            index = CRandom.Range(0, tempSideRawList.Count);

            tempRaw = tempSideRawList[index];
            tempColumn = tempSideColumnList[index];

            if (Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == CellState.Passable)
            {
                sideRaw = tempRaw;
                sideColumn = tempColumn;
                return;
            }

            tempSideRawList.RemoveAt(index);
            tempSideColumnList.RemoveAt(index);
        }

        // When no neighbour is passable, the unit's own cell is returned.
        sideRaw = Raw;
        sideColumn = Column;
    }

    //destory self to for 召唤兵 用到
    public void DestroySelf()
    {
        // Destroys the whole GameObject rather than returning it to a pool.
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// 随机一个可行走的坐标点
    /// </summary>
    /// <param name="tempRaw">Raw.</param>
    /// <param name="tempColumn">Column.</param>
    protected virtual void GetRandomPos(ref byte tempRaw, ref byte tempColumn)
    {
        //最多尝试10次，生成随机坐标，如果是可通行的那就结束循环
        for (int i = 0; i != 10; i++)
        {
            // Makes up to ten random draws. If none of them lands on a passable cell, the last
            // draw stays in tempRaw and tempColumn anyway.
            tempRaw = (byte)CRandom.Range(0, Map.Raws);
            tempColumn = (byte)CRandom.Range(0, Map.Columns);
            if (Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == CellState.Passable)
            { break; }
        }
    }
}
