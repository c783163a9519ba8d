/*
 * Holds the shared state and timing for one skill effect component. Init turns a config struct,
 * the level, and the caster's base damage and full life into damage, heal amount and tick count.
 * UseTheSkill then stores the targets and runs ExecuteSkill once. When executeNum is positive,
 * Update reruns it once per EXECUTE_INTERVAL seconds. Subclasses override ExecuteSkill and record
 * every unit they affect in targetsList, which ReleaseBuff reads to hand out buffs when
 * mFcBuffType is No. Side lists come from Map, chosen by the owning Skill's status, so Init must
 * run before anything reads M_SoldierStatus.
 */
using UnityEngine;
using System.Collections.Generic;

public class FcBase : MonoBehaviour 
{
	public FcType MType
	{
		get
		{
			// Parses the runtime class name, so each subclass must share its name with an FcType
			// member, or Enum.Parse throws an ArgumentException.
			return (FcType)System.Enum.Parse(typeof(FcType), this.GetType().ToString());
		}
	}

	/*
	 * 该技能是否为可叠加技能
	 */
	public FcBuffType mFcBuffType;

	public FcStruct M_FcStruct { get; set; }

    protected int level;
    protected int distance;
    protected int range;
    protected int damage;
    protected int addBlood;
    /*
     * executeNum=（持续时间）/（执行间隔）
     */
    protected int executeNum;
    protected float buffFactor;
    /*
     * 技能持续时间
     */
    protected float duration;
    /// <summary>
    /// Tick length in seconds. Init divides duration by it, so changing it later alters tick
    /// spacing but not the tick count already stored.
    /// </summary>
    protected float EXECUTE_INTERVAL = 1.0f;
    protected bool isPersistentAttack;
    protected float curTime_PersistentAttack;
    protected int number_PersistentAttack;

    /// <summary>
    /// Reads through mSkill, which only Init sets, so this property and the two list properties
    /// below need Init to have run first.
    /// </summary>
    public SoldierStatus M_SoldierStatus
    {
        get { return mSkill.M_SoldierStatus; }
    }

    /*
     * 技能指向的目标是否为human
     */
    protected bool targetIsHuman;
    /*
     * 将要受到技能攻击的目标，如果技能指向的目标是human,值为指向的目标physicalObject,否则为空
     */
    protected ArmyMan targetHuman;
    public ArmyMan M_TargetHuman
    {
        get
        {
            return targetHuman;
        }
    }
    /*
     * 对指向目标施加技能的英雄
     */
    protected ArmyMan targetSelf;
    /*
     * 周围正在攻击英雄的敌人
     */
    protected ArmyMan attackSelfEnemy;
    /*
     * 将要受到技能攻击的目标，如果技能指向的目标是human,值为空，否则指向的目标physicalObject
     */
    protected Building targetBuilding;
    /*
     * 技能受击范围内的目标敌人列表
     */
    protected List<ArmyMan> targetsList = new List<ArmyMan>();
    /// <summary>
    /// Opposing side: a Defense caster aims at Map.AllEnemyArmyMan, and any other status aims at
    /// Map.AllDefenseArmyMan. SelfHumanList is the mirror of this.
    /// </summary>
    public List<ArmyMan> TargetHumanList
    {
        get
        {
            if (M_SoldierStatus == SoldierStatus.Defense)
            {
                return Map.AllEnemyArmyMan;
            }
            else
            {
                return Map.AllDefenseArmyMan;
            }
        }
    }
    public List<ArmyMan> SelfHumanList
    {
        get
        {
            if (M_SoldierStatus == SoldierStatus.Defense)
            {
                return Map.AllDefenseArmyMan;
            }
            else
            {
                return Map.AllEnemyArmyMan;
            }
        }
    }
    protected List<ArmyMan> tempTargetsList = new List<ArmyMan>();
    protected List<int> tempDistanceList = new List<int>();

    /// <summary>
    /// Grid cell that Fc1012 uses as the centre of its area in place of a unit's cell.
    /// </summary>
    public int Raw { get; set; }
    public int Column { get; set; }

    protected Skill mSkill;

	private void Awake()
	{
		InitAwake();
	}
	
	private void Update()
    {
        if (isPersistentAttack)
        {
            // Subtracting the interval rather than zeroing keeps the overshoot, so frames that
            // reach 1.02 s leave 0.02 s toward the next tick.
            curTime_PersistentAttack += Time.deltaTime;
            if (curTime_PersistentAttack >= EXECUTE_INTERVAL)
            {
                curTime_PersistentAttack -= EXECUTE_INTERVAL;
                number_PersistentAttack++;
                // The last tick still runs ExecuteSkill after stopping. With executeNum 3 the
                // skill runs once at cast plus three ticks, four times in all.
                if (number_PersistentAttack >= executeNum)
                {
                    isPersistentAttack = false;
                    curTime_PersistentAttack = 0;
                }
                ExecuteSkill();
            }
        }
    }

	protected virtual void InitAwake()
	{
		mFcBuffType = FcBuffType.Yes;
	}

 	/*
    * 初始化技能的相关属性
    */
    public void Init(FcStruct mFcStruct, int level, int originDamage, int originAllBlood, Skill mSkill)
    {
        this.level = level;
        this.mSkill = mSkill;
        //禁止挪动三条语句，否则技能范围将会出错
        distance = mFcStruct.distance;
        range = mFcStruct.range;
        duration = mFcStruct.duration;
        // Level scales the factor linearly. With damageFactor 1.2 and lvUp 0.1, level 3 gives 1.4,
        // so originDamage 100 becomes damage 140. The same factor scales originAllBlood into
        // addBlood.
        float tempFactor = mFcStruct.damageFactor + (level - 1) * mFcStruct.lvUp;
        damage = (int)(tempFactor * originDamage);
        addBlood = (int)(tempFactor * originAllBlood);
        // Truncates, so duration 3.5 yields 3 ticks, and any duration under one interval yields 0,
        // a one-shot skill.
        executeNum = (int)(duration / EXECUTE_INTERVAL);
    }

	public void UseTheSkill(bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
    {
        targetIsHuman = isHuman;
        this.targetHuman = targetHuman;
        this.targetSelf = targetSelf;
        this.attackSelfEnemy = attackSelfEnemy;
        this.targetBuilding = targetBuilding;
        this.buffFactor = buffFactor;
        // Counters reset here so a recast restarts the full run of ticks.
        if (executeNum > 0)
        {
            isPersistentAttack = true;
            curTime_PersistentAttack = 0;
            number_PersistentAttack = 0;
        }
        ExecuteSkill();
        // Runs after ExecuteSkill so ReleaseBuff sees the targets just hit. Buffs go out once per
        // cast, never on the later ticks.
        if (mFcBuffType == FcBuffType.No)
        {
            ReleaseBuff();
        }
    }

	/*
     * 技能实现位置
     */
    public virtual void ExecuteSkill()
    {
        // Clearing here means a skill with no effect gives ReleaseBuff nobody to buff.
        targetsList.Clear();
    }

    private void ReleaseBuff()
    {
        for (int i = 0; i != M_FcStruct.buffList.Count; i++)
        {
            // Empty slots and entries whose id is BuffType.None are skipped.
            if (M_FcStruct.buffList[i] != null && (BuffType)(M_FcStruct.buffList[i].id) != BuffType.None)
            {
                for (int j = 0; j != targetsList.Count; j++)
                {
                    // Every qualifying buff goes to every recorded target, each applied at the
                    // skill level.
                    targetsList[j].AddBuff(M_FcStruct.buffList[i], level);
                }
            }
        }
    }
	
	
	/// <summary>
	/// Dumps the derived stats to the Unity console. Reading MType here carries the same class-name
	/// requirement.
	/// </summary>
	private void Output()
    {
        Debug.Log("--------------------------- <" + this.gameObject.name + " | " + MType.ToString() + "> ---------------------------");
        Debug.Log("MType : " + MType.ToString());
        Debug.Log("distance : " + distance);
        Debug.Log("range : " + range);
        Debug.Log("duration : " + duration);
        Debug.Log("damage : " + damage);
        Debug.Log("addBlood : " + addBlood);
        Debug.Log("executeNum : " + executeNum);
        Debug.Log("--------------------------- < End > ---------------------------");
    }
	
}
