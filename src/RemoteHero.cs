/*
 * Builds and runs a hero unit on the map: it reads stats from a JSON config table, applies level
 * and equipment bonuses, and takes pooled objects for its life bar, model, shadow, level label and
 * skills. Once initialized, it attacks by firing a skill when one is ready and otherwise a pooled
 * projectile. It tracks damage taken per attacker to decide when to strike back. Outside battle it
 * wanders between random buildings and the castle, pausing at each stop. Either InitData overload
 * must run before anything else, because both set the stats, pooled objects, pathfinding and skill
 * list that every other method reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Globalization;

public class RemoteHero : RemoteSoldiers {

    private const int skillFactor = 20;
    /// <summary>
    /// Number of skill columns read from the hero table, named skill_1 to skill_3.
    /// </summary>
    private const int maxSkillCount = 3;
    /// <summary>
    /// Scratch list used only inside GoBackOperator to hold whichever map list was picked at
    /// random.
    /// </summary>
    private List<Building> tempBuildingList;
    /// <summary>
    /// Counts GoBackOperator calls so that the hero heads back to the castle periodically instead
    /// of always picking a random building.
    /// </summary>
    private int loopCount = 0;
    /// <summary>
    /// tempKey, tempMax, tempTotal and isFirstKey are scratch values reset on each BeingAttackStats
    /// call, used to find the top attacker and the total damage taken.
    /// </summary>
    private ArmyMan tempKey;
    private int tempMax;
    private int tempTotal;
    private bool isFirstKey;
    /// <summary>
    /// Seconds the hero pauses at each stop outside battle, before a random 0 to 4 extra seconds.
    /// The first InitData overload replaces it with the value from SoldierData.
    /// </summary>
    public float collectionDuration = 2;

    /// <summary>
    /// Initializes a hero from its star level, level and serialized equipment. Level is clamped to
    /// 1..300 and star level to 1..5 before anything is read. All base stats come from the config
    /// entry keyed by MType plus "_" plus StarLevel, so star 3 reads "&lt;MType&gt;_3".
    /// </summary>
    public override void InitData(int starLevel, int level, string equipInfo)
    {
        level = Mathf.Clamp(level, 1, 300);
        starLevel = Mathf.Clamp(starLevel, 1, 5);
        StarLevel = starLevel;
        Level = (byte)level;
        string mHeroTableInfo = Config.GetString(MType + "_" + StarLevel);
        JsonData data = JsonMapper.ToObject<JsonData>(mHeroTableInfo);
        int range = (int)data["range"];
        // Unity's Clamp checks the lower bound first, so a negative table range becomes 0 and a
        // non-negative one is kept.
        range = Mathf.Clamp(range, 0, range);
        M_AttackRange = (byte)range;
        Life = (int)data["health"];
        AttackDistance = (byte)(int)data["attackDistance"];
        AttackSpeed = float.Parse(data["interval"].ToString(), CultureInfo.InvariantCulture);
        movementSpeed = float.Parse(data["movementSpeed"].ToString(), CultureInfo.InvariantCulture);
        // The table stores speed scaled by 100, so a table value of 150 gives a speed of 1.5.
        movementSpeed = movementSpeed / 100;
        Damage = (short)(int)data["perDamage"];
        DamageFactor = float.Parse((string)data["multiple"], CultureInfo.InvariantCulture);
        MaxLevel = (byte)(int)data["topLevel"];
        M_ArmyTpye = (ArmyType)System.Enum.Parse(typeof(ArmyType), (string)data["soldierType"]);
        M_TargetType = (TargetType)System.Enum.Parse(typeof(TargetType), (string)data["targetType"]);
        M_FavoriteTarget = (FavoriteTarget)System.Enum.Parse(typeof(FavoriteTarget), (string)data["favoriteTarget"]);
        Description = (Map.CurLanguage == Language.English) ? (string)data["englishDes"] : (string)data["chineseDes"];
        Name = (Map.CurLanguage == Language.English) ? (string)data["englishName"] : (string)data["chineseName"];
        M_FavoriteHeroType = (FavoriteHeroType)(byte)(int)data["favoriteHeroType"];
        M_SelfType = (FavoriteHeroType)(byte)(int)data["type"];
        mAttackType = (ArmyMan.AttackType)(byte)(int)data["attackType"];
        // Level 1 gets no bonus. For example, level 10 with health 500 and lvupHealth 40 gives 500
        // + 9*40 = 860 life, and damage grows in the same way from lvupPerDamage.
        int upGradeLevel = Level - 1;
        upGradeLevel = upGradeLevel < 0 ? 0 : upGradeLevel;
        Life = Life + upGradeLevel * (int)data["lvupHealth"];
        Damage = (short)(Damage + (int)(upGradeLevel * float.Parse((string)data["lvupPerDamage"], CultureInfo.InvariantCulture)));

        List<EquipInfo> mEquipList = Map.DeserializationEquipInfo(equipInfo);
        // Each equipment piece adds its base stats plus a per-level bonus above level 1. For
        // example, a level 3 item with health 100 and health_Lvp 20 adds 100 + 2*20 = 140 life.
        for (int i = 0; i != mEquipList.Count; ++i)
        {
            string equipOriginInfo = Config.GetString(mEquipList[i].id);
            JsonData equipData = JsonMapper.ToObject<JsonData>(equipOriginInfo);
            Life = Life + (mEquipList[i].level - 1) * (int)equipData["health_Lvp"] + (int)equipData["health"];
            Damage = (short)(Damage + (int)((mEquipList[i].level - 1) * float.Parse((string)equipData["damage_Lvp"], CultureInfo.InvariantCulture)) + (int)equipData["damage"]);
        }

        // Healing skills use the final damage value as their heal amount. Life, MaxLife and
        // revengeLife are fixed only after every bonus above has been applied.
        CurePerSecond = Damage;
        MaxLife = Life;
        revengeLife = (int)(revengeFactor * MaxLife);
        #region Init Wayfinding
        // Maps the preferred target to the building category used by pathfinding. Any other value
        // leaves targetBuildingType as it was.
        switch (M_FavoriteTarget)
        {
            case FavoriteTarget.Any:
                targetBuildingType = BuildingType.All;
                break;
            case FavoriteTarget.Defenses:
                targetBuildingType = BuildingType.Defense;
                break;
            case FavoriteTarget.Resource:
                targetBuildingType = BuildingType.Resource;
                break;
            case FavoriteTarget.Wall:
                targetBuildingType = BuildingType.Wall;
                break;
        }
        mWayFinding = new WayFinding(Map.Raws, Map.Columns, targetBuildingType, this);
        // 不走弯道
        mWayFinding.IsThroughTheCorner = true;
        #endregion
        #region Init buff and skill
        mSkillTypeList.Clear();
        AllSkillType mAllSkillType;
        // Skill types are parsed from the table by name, so each skill_N string must match an
        // AllSkillType member exactly or Enum.Parse throws.
        for (int i = 0; i != maxSkillCount; i++)
        {
            mAllSkillType = (AllSkillType)System.Enum.Parse(typeof(AllSkillType), (string)data["skill_" + (i + 1)]);
            mSkillTypeList.Add(mAllSkillType);
        }
        #endregion

        #region Attack Soldiers Image
        // Per-type display and behavior data, including the search range, pause length, life bar
        // placement and shadow scale, comes from BuildingsDataSet here rather than from inherited
        // fields.
        SoldierData mData = BuildingsDataSet.self.GetCurHumanSoldierData(MType);
        searchRange = mData.searchRange;
        collectionDuration = mData.collectionDuration;

        // The life bar starts hidden and is shown only at the end of initialization, in Attack or
        // View battle modes. The level label is parented under it, so the label shows and hides
        // along with it.
        lifeObj = ObjectPools.self.GetNeedObject("Life");
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = mData.lifeBarPos;
        lifeObj.transform.localScale = mData.lifeBarSize;
        lifeBar = lifeObj.GetComponent<Life>().lifeBar;
        lifeObj.SetActiveRecursively(false);

        humanModel = ObjectPools.self.GetNeedObject(MType + "_image");
        humanModelTrans = humanModel.transform;
        humanModelTrans.parent = mTransform;
        // Positions the model for the attack pose facing down. FlyHeroImageInit then lets
        // subclasses adjust the model before the animated sprite is fetched from it.
        SetHumanImagePos("Attack", PlayAnimDirection.Bottom);
        FlyHeroImageInit();
        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();
        jumpTween = GetComponent<WJ_TweenScaleEx>();
        if (jumpTween != null) { jumpTween.SetTk2dAnimSprite(mAnimation); }

        humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
        humanShadow.transform.parent = mTransform;
        humanShadow.transform.localPosition = Vector3.forward;
        humanShadow.GetComponent<tk2dSprite>().scale = mData.shadowScale;
        // The shadow sprite is chosen by star level through the name "heroShadow_" plus StarLevel.
        humanShadow.GetComponent<tk2dSprite>().spriteId = humanShadow.GetComponent<tk2dSprite>().GetSpriteIdByName("heroShadow_" + StarLevel);
        humanShadow.GetComponent<tk2dSprite>().color = Color.white;
        movement.HumanShadowTrans = humanShadow.transform;
        movement.M_ShadowFollowMode = ShadowFollowMode.Soldier;

        levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
        levelObj.SetActiveRecursively(false);
        levelObj.transform.parent = lifeObj.transform;
        levelObj.transform.localPosition = lifeBarPos;
        SoldierLevel curLevelDisplay = levelObj.GetComponent<SoldierLevel>();
        curLevelDisplay.label.text = Level.ToString();

        // In battle the hero starts attacking; otherwise it starts idle.
        M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.Idle;
        // Skills are created by a coroutine over several frames, so mSkillList can still be partly
        // filled right after InitData returns.
        StartCoroutine(SkillInit());
        if (M_SoldierStatus == SoldierStatus.GoBack)
        {
            Raw = Map.CastleRaw;
            Column = Map.CastleColumn;
            OpenJumpMode = true;
        }
        AfterInit();
        if (Map.M_BattleMode == BattleMode.Attack || Map.M_BattleMode == BattleMode.View)
            lifeObj.SetActiveRecursively(true);
        #endregion
    }

    /// <summary>
    /// Initializes a hero from an explicit skill list instead of the table's skill columns and
    /// equipment. It does not clamp its inputs. It uses inherited lifeBarPos, lifeBarSize and
    /// shadowScale instead of SoldierData, and outside battle it starts in GoBack, placed at the
    /// castle with jump mode on.
    /// </summary>
    public override void InitData(int starLevel, int level, List<AllSkillType> skillList)
    {
        StarLevel = starLevel;
        Level = (byte)level;
        string mHeroTableInfo = Config.GetString(MType + "_" + StarLevel);
        JsonData data = JsonMapper.ToObject<JsonData>(mHeroTableInfo);
        int range = (int)data["range"];
        range = Mathf.Clamp(range, 0, range);
        M_AttackRange = (byte)range;
        Life = (int)data["health"];
        AttackDistance = (byte)(int)data["attackDistance"];
        AttackSpeed = float.Parse(data["interval"].ToString(), CultureInfo.InvariantCulture);
        movementSpeed = float.Parse(data["movementSpeed"].ToString(), CultureInfo.InvariantCulture);
        movementSpeed = movementSpeed / 100;
        Damage = (short)(int)data["perDamage"];
        DamageFactor = float.Parse((string)data["multiple"], CultureInfo.InvariantCulture);
        MaxLevel = (byte)(int)data["topLevel"];
        M_ArmyTpye = (ArmyType)System.Enum.Parse(typeof(ArmyType), (string)data["soldierType"]);
        M_TargetType = (TargetType)System.Enum.Parse(typeof(TargetType), (string)data["targetType"]);
        M_FavoriteTarget = (FavoriteTarget)System.Enum.Parse(typeof(FavoriteTarget), (string)data["favoriteTarget"]);
        Description = (Map.CurLanguage == Language.English) ? (string)data["englishDes"] : (string)data["chineseDes"];
        Name = (Map.CurLanguage == Language.English) ? (string)data["englishName"] : (string)data["chineseName"];
        M_FavoriteHeroType = (FavoriteHeroType)(byte)(int)data["favoriteHeroType"];
        M_SelfType = (FavoriteHeroType)(byte)(int)data["type"];
        mAttackType = (ArmyMan.AttackType)(byte)(int)data["attackType"];
        int upGradeLevel = Level - 1;
        upGradeLevel = upGradeLevel < 0 ? 0 : upGradeLevel;
        Life = Life + upGradeLevel * (int)data["lvupHealth"];
        Damage = (short)(Damage + (int)(upGradeLevel * float.Parse((string)data["lvupPerDamage"], CultureInfo.InvariantCulture)));
        CurePerSecond = Damage;
        MaxLife = Life;
        revengeLife = (int)(revengeFactor * MaxLife);

        #region Init Wayfinding
        switch (M_FavoriteTarget)
        {
            case FavoriteTarget.Any:
                targetBuildingType = BuildingType.All;
                break;
            case FavoriteTarget.Defenses:
                targetBuildingType = BuildingType.Defense;
                break;
            case FavoriteTarget.Resource:
                targetBuildingType = BuildingType.Resource;
                break;
            case FavoriteTarget.Wall:
                targetBuildingType = BuildingType.Wall;
                break;
        }
        mWayFinding = new WayFinding(Map.Raws, Map.Columns, targetBuildingType, this);
        // 不走弯道
        mWayFinding.IsThroughTheCorner = true;
        #endregion

        #region Init buff and skill
        mSkillTypeList.Clear();
        // The list passed in becomes mSkillList itself, so SkillInit reads the caller's list.
        mSkillTypeList = skillList;
        #endregion

        #region Attack Soldiers Image
        lifeObj = ObjectPools.self.GetNeedObject("Life");
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = lifeBarPos;
        lifeObj.transform.localScale = lifeBarSize;
        lifeBar = lifeObj.GetComponent<Life>().lifeBar;
        lifeObj.SetActiveRecursively(false);

        humanModel = ObjectPools.self.GetNeedObject(MType + "_image");
        humanModelTrans = humanModel.transform;
        humanModelTrans.parent = mTransform;
        SetHumanImagePos("Attack", PlayAnimDirection.Bottom);
        FlyHeroImageInit();
        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();
        jumpTween = GetComponent<WJ_TweenScaleEx>();
        if (jumpTween != null) { jumpTween.SetTk2dAnimSprite(mAnimation); }

        humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
        humanShadow.transform.parent = mTransform;
        humanShadow.transform.localPosition = Vector3.forward;
        humanShadow.GetComponent<tk2dSprite>().scale = shadowScale;
        humanShadow.GetComponent<tk2dSprite>().spriteId = humanShadow.GetComponent<tk2dSprite>().GetSpriteIdByName("heroShadow_" + StarLevel);
        humanShadow.GetComponent<tk2dSprite>().color = Color.white;
        movement.HumanShadowTrans = humanShadow.transform;
        movement.M_ShadowFollowMode = ShadowFollowMode.Soldier;

        levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
        levelObj.SetActiveRecursively(false);
        levelObj.transform.parent = lifeObj.transform;
        levelObj.transform.localPosition = lifeBarPos;
        SoldierLevel curLevelDisplay = levelObj.GetComponent<SoldierLevel>();
        curLevelDisplay.label.text = Level.ToString();

        M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.GoBack;
        StartCoroutine(SkillInit());
        if (M_SoldierStatus == SoldierStatus.GoBack)
        {
            Raw = Map.CastleRaw;
            Column = Map.CastleColumn;
            OpenJumpMode = true;
        }
        AfterInit();
        if (Map.M_BattleMode == BattleMode.Attack || Map.M_BattleMode == BattleMode.View)
            lifeObj.SetActiveRecursively(true);
        #endregion
    }

    /// <summary>
    /// Starts the scale tween on the shadow, so the shadow object must carry a WJ_TweenScaleEx
    /// component.
    /// </summary>
    protected override void AfterInit()
    {
        WJ_TweenScaleEx jumpTween = humanShadow.GetComponent<WJ_TweenScaleEx>();
        jumpTween.Play();
    }
    /// <summary>
    /// Empty hook that subclasses override to set up the model of flying heroes.
    /// </summary>
    protected virtual void FlyHeroImageInit() { }

    /// <summary>
    /// Damage per hit is Damage times AttackSpeed times the buff factor, rounded. For example, 40 *
    /// 1.5 * 1.2 = 72. Returns whatever EnemyAttacks reports, which callers treat as the target
    /// being destroyed.
    /// </summary>
    protected override bool AttackTargetBuilding(Building building)
    {
        return building.EnemyAttacks(Mathf.RoundToInt(Damage * AttackSpeed * GetAttackFactor()));
    }
    protected override bool AttackTargetEnemy(ArmyMan enemy)
    {
        return enemy.ByEnemyAttack(Mathf.RoundToInt(Damage * AttackSpeed * GetAttackFactor()), this);
    }

    /// <summary>
    /// Turns each skill type into a pooled Skill object under SkillParent and skips entries whose
    /// value is 0. It yields one frame after every second skill created, so three skills finish
    /// across two frames. Each skill gets damage and healing scaled by AttackSpeed.
    /// </summary>
    protected override IEnumerator SkillInit()
    {
        mSkillList.Clear();
        GameObject tempSkill = null;
        Skill tempSkillComponent = null;
        int realCount = 0;
        for (int i = 0; i != mSkillTypeList.Count; ++i)
        {
            if (((byte)mSkillTypeList[i] != 0/*Skill.None*/))
            {
                tempSkill = ObjectPools.self.GetNeedObject(mSkillTypeList[i].ToString());
                tempSkill.transform.name = mSkillTypeList[i].ToString() + "<" + gameObject.name + ">";
                tempSkill.transform.parent = SkillParent.self.gameObject.transform;
                tempSkill.transform.localPosition = Vector3.zero;
                tempSkillComponent = tempSkill.GetComponent<Skill>();
                tempSkillComponent.Init((int)(Damage * AttackSpeed), (int)(CurePerSecond * AttackSpeed), this);
                mSkillList.Add(tempSkillComponent);
                ++realCount;
                if ((realCount) % 2 == 0)
                    yield return null;
            }
        }
    }
    IEnumerator InitBuffIcon()
    {
        // Centers the icon row around 0. With 4 icons, x starts at -1.5d, giving -1.5d, -0.5d,
        // 0.5d and 1.5d. With 3 icons, integer division gives a start of -d, so the icons sit at
        // -d, 0 and d.
        float originPosX = (BuffMaxCount % 2 == 0) ? -((BuffMaxCount / 2 - 0.5f) * buffIconDistance) : -((BuffMaxCount / 2) * buffIconDistance);
        GameObject tempObj = null;
        for (int i = 0; i < BuffMaxCount; ++i)
        {
            tempObj = ObjectPools.self.GetNeedObject("BuffIcon");
            tempObj.transform.parent = buffParent;
            tempObj.transform.localPosition = new Vector3(originPosX + buffIconDistance * i, buffOriginPos.y, buffOriginPos.z);
            tempObj.transform.localScale = buffOriginScale;
            tempObj.SetActiveRecursively(false);
            buffIconList.Add(tempObj.GetComponent<BuffIcon>());
            // Yields after the icons at indices 2, 4 and so on, spreading the pool fetches over
            // frames.
            if (i != 0 && (i % 2) == 0)
                yield return null;
        }
    }
    public override void AddBuff(BuffStruct mBuffStrcut, int level)
    {
        base.AddBuff(mBuffStrcut, level);
    }
    public override void DeleteBuff(BuffBase buff)
    {
        base.DeleteBuff(buff);
    }


    /// <summary>
    /// Colors one icon per active buff and hides the rest. It needs buffIconList to hold
    /// BuffMaxCount entries and no more buffs than that.
    /// </summary>
    void ShowBuffIcon()
    {
        for (int i = 0; i != mBuffList.Count; ++i)
        {
            buffIconList[i].icon.color = GetBuffIconColor(mBuffList[i].MType);
            if (!buffIconList[i].gameObject.active)
                buffIconList[i].gameObject.SetActiveRecursively(true);
        }
        // hidden the extra icon.
        for (int i = mBuffList.Count; i < BuffMaxCount; ++i)
        {
            buffIconList[i].gameObject.SetActiveRecursively(false);
        }
    }
    #region attack
    /// <summary>
    /// Fires a ready attack skill if there is one; otherwise it launches a normal projectile
    /// carrying the same per-hit damage formula as the direct attacks.
    /// </summary>
    protected override void Shoot(bool isWall)
    {
        #region use skill
        float buffFactor = GetAttackFactor();
        SkillTargetType targetType = TargetIsHuman ? SkillTargetType.Human : SkillTargetType.Building;
        targetType = isWall ? SkillTargetType.Wall : SkillTargetType.Building;
        if (!UseTheSkills(buffFactor, SkillTriggerType.Attack, targetType))
        // not use skill
        {
            GameObject tempBall = null;
            // Reuses a hidden projectile from Map.HideObjPools when one is queued under this key,
            // and falls back to ObjectPools otherwise.
            if (Map.HideObjPools.TryGetValue(MType + "_Ball", out tempList) && tempList.Count > 0)
            {
                tempBall = tempList[0];
                tempList.RemoveAt(0);
                tempBall.SetActiveRecursively(true);
            }
            else
            {
                tempBall = ObjectPools.self.GetNeedObject(MType + "_Ball");
            }
            Ball mBallClass = tempBall.GetComponent(MType + "_Ball") as Ball;
            if (TargetIsHuman)
            {
                // Air units are aimed at their model transform, which is drawn above the ground;
                // ground units are aimed at their own transform.
                mBallClass.Init(TargetIsHuman, targetEnemy, this, targetBuilding, false, (int)(Damage * AttackSpeed * buffFactor), mTransform.position, targetEnemy.M_ArmyTpye == ArmyType.Air ? targetEnemy.HumanModelTrans : targetEnemy.transform);
                mBallClass.IsFly = true;
            }
            else if (curTargetStruct != null && curTargetStruct.target != null)
            {
                mBallClass.Init(TargetIsHuman, targetEnemy, this, curTargetStruct.target, isWall, (int)(Damage * AttackSpeed * buffFactor), mTransform.position, curTargetStruct.target.transform);
                mBallClass.IsFly = true;
            }
        }
        #endregion
    }
    /// <summary>
    /// Brings a dead hero back at full life by reactivating every visual part, refilling the life
    /// bar and restarting movement.
    /// </summary>
    public override void Revive()
    {
        gameObject.active = true;
        buffParent.gameObject.active = true;
        lifeObj.SetActiveRecursively(true);
        humanModel.SetActiveRecursively(true);
        humanShadow.SetActiveRecursively(true);
        levelObj.SetActiveRecursively(true);
        lifeBar.fillAmount = 1;
        Life = MaxLife;
        IsDead = false;
        Movement();
    }
    #endregion

    /// <summary>
    /// Asks GetOneCoolingSkill for a ready skill matching the trigger. A Fly skill spawns a pooled
    /// effect projectile and starts its cooldown here, while a None skill acts directly through
    /// UseTheSkill. Returns true only when a skill was used, and callers such as Shoot fall back to
    /// a normal attack on false.
    /// </summary>
    protected override bool UseTheSkills(float buffFactor, SkillTriggerType triggerType, SkillTargetType targetType)
    {
        #region use skill
        int skillIndex = 0;
        if (GetOneCoolingSkill(ref skillIndex, triggerType))
        {
            // play skill sound
            if (MusicManagers.self != null)
                MusicManagers.self.PlayHeroSound(MType, "Skill");

            // For building targets, the current target struct takes priority over targetBuilding
            // when it holds a building.
            tempTargetBuilding = (!TargetIsHuman && curTargetStruct.target != null) ? curTargetStruct.target : targetBuilding;
            if (mSkillList[skillIndex].mSkillType == Skill.SkillType.Fly)
            {
                GameObject tempCurSkill = null;
                if (Map.HideObjPools.TryGetValue(mSkillList[skillIndex].MType.ToString() + "_Effect", out tempList) && tempList.Count > 0)
                {
                    tempCurSkill = tempList[0];
                    tempList.RemoveAt(0);
                    tempCurSkill.SetActiveRecursively(true);
                }
                else
                {
                    tempCurSkill = ObjectPools.self.GetNeedObject(mSkillList[skillIndex].MType.ToString() + "_Effect");
                }
                // The effect component is looked up by the type name "<skill>_Effect", so a class
                // with exactly that name must exist.
                Ball mBallClass = tempCurSkill.GetComponent(System.Type.GetType(mSkillList[skillIndex].MType.ToString() + "_Effect")) as Ball;
                mBallClass.Init(TargetIsHuman, targetEnemy, this, attackSelfEnemy, tempTargetBuilding, buffFactor, mSkillList[skillIndex], mTransform.position, TargetIsHuman ? ((targetEnemy.M_ArmyTpye == ArmyType.Air) ? targetEnemy.HumanModelTrans : targetEnemy.transform) : tempTargetBuilding.transform, 0.1f);
                mBallClass.AttackRange = M_AttackRange;
                mBallClass.IsFly = true;
                mSkillList[skillIndex].ExecuteCooling();
            }
            else if (mSkillList[skillIndex].mSkillType == Skill.SkillType.None)
                mSkillList[skillIndex].UseTheSkill(TargetIsHuman, targetEnemy, this, attackSelfEnemy, tempTargetBuilding, buffFactor);
            curUseSkill = mSkillList[skillIndex];
            // The skill title is red while defending and green otherwise. The skill card effect
            // plays only while attacking.
            Map.ShowSkillTitle(mTransform.position, mSkillList[skillIndex].Name, M_SoldierStatus == SoldierStatus.Defense ? Color.red : Color.green);
            if (M_SoldierStatus == SoldierStatus.Attack)
            {
                Map.ShowSkillCardEffects(FightHeroManagers.GetSkillCardPosIndex(MType), mSkillList[skillIndex].MType.ToString());
            }
            return true;
        }
        #endregion
        return false;
    }
    /// <summary>
    /// Reacts to a hit by starting defense when needed, trying any skills triggered by being
    /// attacked, and then deciding on revenge. Hits from itself or from a null attacker are
    /// ignored.
    /// </summary>
    protected override void BeingAttackStats(int damage, ArmyMan attackSelfEnemy)
    {
        if (attackSelfEnemy == this || attackSelfEnemy == null)
            return;
        // 有敌人过来他就自动开始防守
        if (M_SoldierStatus == SoldierStatus.Defense && isFirst)
        {
            CampHeroBuilding.FindTarget();
            StartDefense();
        }
        // 用id存储一下攻击本身的士兵，如果他没有攻击过该攻击者，会加入字典，如果攻击过，会把伤害累加上
        this.attackSelfEnemy = attackSelfEnemy;
        UseTheSkills(1, SkillTriggerType.BeingAttack, SkillTargetType.Human);
        // Revenge is tracked only while the hero is targeting a building or wall.
        if (targetBuilding != null || targetWall != null)
        {
            // 如果他已经使用了技能，则不再计算反击
            if (curUseSkill == null || (curUseSkill != null && curUseSkill.MType != AllSkillType.Sk1014))
            {
                if (beingAttackStatsList.TryGetValue(attackSelfEnemy, out tempDamage))
                {
                    beingAttackStatsList[attackSelfEnemy] = tempDamage + damage;
                }
                else
                {
                    beingAttackStatsList.Add(attackSelfEnemy, damage);
                }
                tempMax = 0;
                tempTotal = 0;
                isFirstKey = true;
                // One attacker reaching revengeLife on their own triggers revenge at once.
                // Otherwise the hero retaliates against the top attacker once the total reaches
                // it. For example, with revengeLife 300, A at 120 and B at 200 gives a total of
                // 320, so B is chosen. Ties keep the attacker enumerated first. The dictionary is
                // cleared before Revenge so counting starts over.
                foreach (ArmyMan key in beingAttackStatsList.Keys)
                {
                    if (beingAttackStatsList[key] >= revengeLife)
                    {
                        beingAttackStatsList.Clear();
                        Revenge(key);
                        return;
                    }
                    // 第一次周期进入的时候，第一个攻击者为第一个key，顺便把伤害也记上
                    if (isFirstKey)
                    {
                        isFirstKey = false;
                        tempKey = key;
                        tempMax = beingAttackStatsList[tempKey];
                    }
                    // 把伤害最高的那个攻击者记录一下
                    if (beingAttackStatsList[key] > tempMax)
                    {
                        tempKey = key;
                        tempMax = beingAttackStatsList[key];
                    }
                    // 累加总伤害
                    tempTotal += beingAttackStatsList[key];
                }
                if (tempTotal >= revengeLife)
                {
                    beingAttackStatsList.Clear();
                    Revenge(tempKey);
                    return;
                }
            }
        }
    }



    #region movement

    /// <summary>
    /// Ends a go-back move: it commits the chosen cell, waits one step's time, plays the stop
    /// animation facing down, pauses, and then moves on.
    /// </summary>
    IEnumerator DoCollection()
    {
        Raw = tempRaw; Column = tempColumn;
        yield return new WaitForSeconds(1f / speed);
        mAnimation.Play(MType + "_1_Stop_Bottom");
        int tempRandom = CRandom.Range(0, 5);
        yield return new WaitForSeconds(collectionDuration + tempRandom);
        Movement();
    }
    /// <summary>
    /// Pauses in place for collectionDuration plus 0 to 4 whole seconds, because the integer
    /// overload of Random.Range excludes its upper bound. It then resumes movement. Only ground
    /// units play the idle animation.
    /// </summary>
    protected override IEnumerator Idle()
    {
        yield return new WaitForSeconds(1f / speed);
        // Clears the remembered animation direction before the idle pose.
        prePlayAnimDir = PlayAnimDirection.None;
        if (M_ArmyTpye == ArmyType.Ground)
            PlayIdleAnimation();
        int tempRandom = Random.Range(0, 5);
        yield return new WaitForSeconds(collectionDuration + tempRandom);
        Movement();
    }
    /// <summary>
    /// Waits one attack interval, AttackSpeed seconds, and then resumes movement.
    /// </summary>
    protected override IEnumerator WaitSomeFrame()
    {
        yield return new WaitForSeconds(AttackSpeed);
        Movement();
    }

    /// <summary>
    /// Picks the next go-back destination. The first five calls pick a random building, the sixth
    /// returns to the castle, and after that every fifth call does. Every call also sets
    /// targetBuilding to the first town entry.
    /// </summary>
    protected override void GoBackOperator(ref byte tempRaw, ref byte tempColumn)
    {
        targetBuilding = Map.TownList[0];
        byte rndSwitcher = 0;
        if (loopCount == 5)
        {
            loopCount = 0;
            tempRaw = Map.CastleRaw;
            tempColumn = Map.CastleColumn;
        }
        else
        {
            // Chooses the building list or the decoration list with equal odds and re-rolls until
            // the chosen list is non-empty, so at least one of them must hold entries for the loop
            // to end.
            while (true)
            {
                rndSwitcher = (byte)Random.Range(0, 2);
                switch (rndSwitcher)
                {
                    case 0:
                        tempBuildingList = Map.BuildingList;
                        break;
                    case 1:
                        tempBuildingList = Map.DecorateList;
                        break;
                }
                if (tempBuildingList.Count > 0)
                    break;
            }
            rndSwitcher = (byte)Random.Range(0, tempBuildingList.Count);
            tempRaw = tempBuildingList[rndSwitcher].Raw;
            // The destination column is offset by the building's mBuildingRange from its Column.
            tempColumn = (byte)(tempBuildingList[rndSwitcher].Column + (byte)tempBuildingList[rndSwitcher].mBuildingRange);
        }
        loopCount++;
    }
    protected override void GoBackInUpdateMovement()
    {
        StartCoroutine(DoCollection());
    }

    #endregion
    /// <summary>
    /// Fires any skill triggered by death, with an unscaled factor of 1.
    /// </summary>
    protected override bool UseTheSkillByDead()
    {
        return UseTheSkills(1, SkillTriggerType.Dead, SkillTargetType.Human);
    }

    public override void PlayPutDownEffect()
    {

    }
    /// <summary>
    /// Applies a hit 0.8 seconds after the attack starts. If the hit destroys the target, it
    /// reports the death through TargetDead, or through TargetWallDead for walls.
    /// </summary>
    IEnumerator DelayDamageToTarget(bool isWall)
    {
        yield return new WaitForSeconds(0.8f);
        // init damage
        if (TargetIsHuman)
        {
            if (targetEnemy != null && AttackTargetEnemy(targetEnemy))
                TargetDead();

        }
        else if (curTargetStruct.target != null)
        {
            if (AttackTargetBuilding(curTargetStruct.target))
            {
                if (isWall) TargetWallDead();
                else TargetDead();
            }
        }
    }

    /// <summary>
    /// Sounds play only when a MusicManagers instance exists.
    /// </summary>
    protected override void PlayDeadSound()
    {
        if (MusicManagers.self != null)
            MusicManagers.self.PlayHeroSound(MType, "Dead");
    }
    protected override void PlayAttackSound()
    {
        if (MusicManagers.self != null)
            MusicManagers.self.PlayHeroSound(MType, "Attack");
    }

    /// <summary>
    /// Takes the hero camp cell as the destination, repeating the read until that map cell reports
    /// Standby.
    /// </summary>
    protected override void CampActive(ref byte tempRaw, ref byte tempColumn)
    {
        do
        {
            tempRaw = CampHeroBuilding.CampRaw;
            tempColumn = CampHeroBuilding.CampColumn;
        }
        while (Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState != CellState.Standby);

    }

    /// <summary>
    /// RandomPosInCamp is an index into Map.MapsInfos, and the row and column are read from that
    /// cell.
    /// </summary>
    protected override void GetRandomPos(ref byte tempRaw, ref byte tempColumn)
    {
        int pos = CampHeroBuilding.RandomPosInCamp;
        tempRaw = Map.MapsInfos[pos].Raw;
        tempColumn = Map.MapsInfos[pos].Column;
    }
}
