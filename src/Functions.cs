/*
 * Concrete skill effects, each overriding ExecuteSkill on FcBase. Damage skills scale damage by
 * buffFactor, truncate it to int, and hit live enemy units, buildings and walls whose cell lies
 * within range rows and columns of a centre, a square area: range 1 around cell (5,5) covers rows
 * and columns 4 to 6, nine cells. Several heal skills pick the ally missing the most life near the
 * caster. Each run refills targetsList with the units touched, for FcBase.ReleaseBuff on skills
 * marked FcBuffType.No. Buildings and walls never enter that list.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Area damage centred on the chosen target. In Attack status it centres on targetHuman or
/// targetBuilding, depending on targetIsHuman. In Defense status it centres on targetHuman and hits
/// units only.
/// </summary>
public class Fc1004 : FcBase
{
    public Fc1004() { }
	 public override void ExecuteSkill()
    {
        targetsList.Clear();

        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            if (targetIsHuman)
            {
                // With no unit to centre on, nothing is hit this run. Later ticks repeat the same
                // check.
                if (targetHuman == null)
                {
                    return;
                }
                for (int i = 0; i != TargetHumanList.Count; i++)
                {
                    if (TargetHumanList[i].IsDead) continue;
                    if (TargetHumanList[i].Raw >= targetHuman.Raw - range &&
                        TargetHumanList[i].Raw <= targetHuman.Raw + range &&
                        TargetHumanList[i].Column >= targetHuman.Column - range &&
                        TargetHumanList[i].Column <= targetHuman.Column + range)
                    {
                        // Damage is truncated after scaling: 135 with buffFactor 1.1 gives 148.5,
                        // dealt as 148. The caster is passed as the attacker.
                        TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                        targetsList.Add(TargetHumanList[i]);
                    }
                }
                // Buildings and walls take the same damage but stay out of targetsList, which
                // holds only ArmyMan.
                for (int i = 0; i != Map.BuildingList.Count; i++)
                {
                    if (Map.BuildingList[i].IsDestroy) continue;
                    if (Map.BuildingList[i].Raw >= targetHuman.Raw - range &&
                        Map.BuildingList[i].Raw <= targetHuman.Raw + range &&
                        Map.BuildingList[i].Column >= targetHuman.Column - range &&
                        Map.BuildingList[i].Column <= targetHuman.Column + range)
                    {
                        Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != Map.WallsList.Count; i++)
                {
                    if (Map.WallsList[i].IsDestroy) continue;
                    if (Map.WallsList[i].Raw >= targetHuman.Raw - range &&
                        Map.WallsList[i].Raw <= targetHuman.Raw + range &&
                        Map.WallsList[i].Column >= targetHuman.Column - range &&
                        Map.WallsList[i].Column <= targetHuman.Column + range)
                    {
                        Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
            }
            else
            {
                // When aiming at a building, structures are hit before units, the reverse of the
                // unit-target order.
                if (targetBuilding == null)
                {
                    return;
                }
                for (int i = 0; i != Map.BuildingList.Count; i++)
                {
                    if (Map.BuildingList[i].IsDestroy) continue;
                    if (Map.BuildingList[i].Raw >= targetBuilding.Raw - range &&
                        Map.BuildingList[i].Raw <= targetBuilding.Raw + range &&
                        Map.BuildingList[i].Column >= targetBuilding.Column - range &&
                        Map.BuildingList[i].Column <= targetBuilding.Column + range)
                    {
                        Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != Map.WallsList.Count; i++)
                {
                    if (Map.WallsList[i].IsDestroy) continue;
                    if (Map.WallsList[i].Raw >= targetBuilding.Raw - range &&
                        Map.WallsList[i].Raw <= targetBuilding.Raw + range &&
                        Map.WallsList[i].Column >= targetBuilding.Column - range &&
                        Map.WallsList[i].Column <= targetBuilding.Column + range)
                    {
                        Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != TargetHumanList.Count; i++)
                {
                    if (TargetHumanList[i].IsDead) continue;
                    if (TargetHumanList[i].Raw >= targetBuilding.Raw - range &&
                        TargetHumanList[i].Raw <= targetBuilding.Raw + range &&
                        TargetHumanList[i].Column >= targetBuilding.Column - range &&
                        TargetHumanList[i].Column <= targetBuilding.Column + range)
                    {
                        TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                        targetsList.Add(TargetHumanList[i]);
                    }
                }
            }
        }
        else if (M_SoldierStatus == SoldierStatus.Defense)
        {
            // Defense casters strike only enemy units. Buildings and walls are left alone in this
            // branch.
            if (targetHuman == null)
            {
                return;
            }
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].IsDead) continue;
                if (TargetHumanList[i].Raw >= targetHuman.Raw - range &&
                    TargetHumanList[i].Raw <= targetHuman.Raw + range &&
                    TargetHumanList[i].Column >= targetHuman.Column - range &&
                    TargetHumanList[i].Column <= targetHuman.Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                }
            }
            
        }
    }
}

/// <summary>
/// Area damage centred on the caster itself rather than on a target. It reads targetSelf's cell
/// afresh on every run, including each persistent tick.
/// </summary>
public class Fc1005 : FcBase
{
    public Fc1005() { }
	    public override void ExecuteSkill()
    {
        targetsList.Clear();

        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].IsDead) continue;
                // The square reaches range cells in each direction from the caster: range 2 around
                // (3,3) spans rows and columns 1 to 5.
                if (TargetHumanList[i].Raw >= targetSelf.Raw - range &&
                    TargetHumanList[i].Raw <= targetSelf.Raw + range &&
                    TargetHumanList[i].Column >= targetSelf.Column - range &&
                    TargetHumanList[i].Column <= targetSelf.Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                }
            }
            for (int i = 0; i != Map.BuildingList.Count; i++)
            {
                if (Map.BuildingList[i].IsDestroy) continue;
                if (Map.BuildingList[i].Raw >= targetSelf.Raw - range &&
                    Map.BuildingList[i].Raw <= targetSelf.Raw + range &&
                    Map.BuildingList[i].Column >= targetSelf.Column - range &&
                    Map.BuildingList[i].Column <= targetSelf.Column + range)
                {
                    Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                }
            }
            for (int i = 0; i != Map.WallsList.Count; i++)
            {
                if (Map.WallsList[i].IsDestroy) continue;
                if (Map.WallsList[i].Raw >= targetSelf.Raw - range &&
                    Map.WallsList[i].Raw <= targetSelf.Raw + range &&
                    Map.WallsList[i].Column >= targetSelf.Column - range &&
                    Map.WallsList[i].Column <= targetSelf.Column + range)
                {
                    Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                }
            }
            
        }
        else if (M_SoldierStatus == SoldierStatus.Defense)
        {
            // Defense casters hit enemy units only, with no building or wall pass.
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].IsDead) continue;
                if (TargetHumanList[i].Raw >= targetSelf.Raw - range &&
                    TargetHumanList[i].Raw <= targetSelf.Raw + range &&
                    TargetHumanList[i].Column >= targetSelf.Column - range &&
                    TargetHumanList[i].Column <= targetSelf.Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                }
            }
        }
    }
}

/// <summary>
/// Revives the caster on each run. It adds nothing to targetsList, and mFcBuffType stays Yes, so no
/// buffs are released.
/// </summary>
public class Fc1006 : FcBase
{
    public Fc1006() { }
    public override void ExecuteSkill()
    {
        targetSelf.Revive();
    }
}

/// <summary>
/// Single-target heal for the most injured live ally near the caster. InitAwake marks it
/// FcBuffType.No, so UseTheSkill passes the config buffs to whichever unit is healed.
/// </summary>
public class Fc1007 : FcBase
{
    public Fc1007() { }
    
    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }

    public override void ExecuteSkill()
    {
        // The search radius is twice the caster's attack distance, recomputed each run and
        // overwriting the distance Init read from config. Attack distance 3 gives a 13 by 13
        // square.
        distance = targetSelf.AttackDistance * 2;
        tempTargetsList.Clear();
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetSelf.Raw - distance &&
                SelfHumanList[i].Raw <= targetSelf.Raw + distance &&
                SelfHumanList[i].Column >= targetSelf.Column - distance &&
                SelfHumanList[i].Column <= targetSelf.Column + distance)
            {
                tempTargetsList.Add(SelfHumanList[i]);
            }
        }
        // Seeds the maximum with the first candidate so the comparison loop can start at index 1.
        int maxLostBlood = 0;
        if (tempTargetsList.Count > 0)
        {
            targetHuman = tempTargetsList[0];
            maxLostBlood = tempTargetsList[0].MaxLife - tempTargetsList[0].Life;
        }
        int tempLostBlood = 0;
        for (int i = 1; i < tempTargetsList.Count; i++)
        {
            tempLostBlood = tempTargetsList[i].MaxLife - tempTargetsList[i].Life;
            // The strict less-than keeps the earliest ally on ties: missing life of 30, 50 and 50
            // picks the second ally.
            if (maxLostBlood < tempLostBlood)
            {
                maxLostBlood = tempLostBlood;
                targetHuman = tempTargetsList[i];
            }
        }
        // With no candidate, targetHuman keeps the value from UseTheSkill or from the previous
        // tick. Only when that value is null does the caster heal itself.
        if (targetHuman == null)
        {
            targetHuman = targetSelf;
        }

        // A dead pick, such as a fallen caster used as fallback, receives no heal.
        if (targetHuman.IsDead)
        {
            return;
        }

        targetsList.Clear();
        // addBlood was fixed in Init from the caster's full life and the level factor, so it does
        // not depend on the healed unit.
        targetHuman.AddBlood(addBlood);
        targetsList.Add(targetHuman);
    }
}

/// <summary>
/// Same selection and single-target heal as Fc1007. It searches within twice the caster's attack
/// distance, the most missing life wins, the caster is the last fallback, and buffs are released on
/// the healed unit.
/// </summary>
public class Fc1008 : FcBase
{
    public Fc1008() {}
    
    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }

    public override void ExecuteSkill()
    {
        // Overwrites the config distance each run with twice the caster's attack distance.
        distance = targetSelf.AttackDistance * 2;
        tempTargetsList.Clear();
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetSelf.Raw - distance &&
                SelfHumanList[i].Raw <= targetSelf.Raw + distance &&
                SelfHumanList[i].Column >= targetSelf.Column - distance &&
                SelfHumanList[i].Column <= targetSelf.Column + distance)
            {
                tempTargetsList.Add(SelfHumanList[i]);
            }
        }
        int maxLostBlood = 0;
        if (tempTargetsList.Count > 0)
        {
            targetHuman = tempTargetsList[0];
            maxLostBlood = tempTargetsList[0].MaxLife - tempTargetsList[0].Life;
        }
        int tempLostBlood = 0;
        // Ties keep the earlier ally because the comparison is strict.
        for (int i = 1; i < tempTargetsList.Count; i++)
        {
            tempLostBlood = tempTargetsList[i].MaxLife - tempTargetsList[i].Life;
            if (maxLostBlood < tempLostBlood)
            {
                maxLostBlood = tempLostBlood;
                targetHuman = tempTargetsList[i];
            }
        }
        // Falls back to the caster only when no ally was ever chosen.
        if (targetHuman == null)
        {
            targetHuman = targetSelf;
        }

        if (targetHuman.IsDead)
        {
            return;
        }

        targetsList.Clear();
        targetHuman.AddBlood(addBlood);
        targetsList.Add(targetHuman);
    }
}

/// <summary>
/// Finds the most injured live ally the way Fc1007 does, then heals every live ally within range of
/// that ally. The heal lands as an area around the neediest unit and, as FcBuffType.No, buffs each
/// one healed.
/// </summary>
public class Fc1009 : FcBase
{
    public Fc1009() { }
    
    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }

    public override void ExecuteSkill()
    {
        distance = targetSelf.AttackDistance * 2;
        tempTargetsList.Clear();
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetSelf.Raw - distance &&
                SelfHumanList[i].Raw <= targetSelf.Raw + distance &&
                SelfHumanList[i].Column >= targetSelf.Column - distance &&
                SelfHumanList[i].Column <= targetSelf.Column + distance)
            {
                tempTargetsList.Add(SelfHumanList[i]);
            }
        }
        int maxLostBlood = 0;
        if (tempTargetsList.Count > 0)
        {
            targetHuman = tempTargetsList[0];
            maxLostBlood = tempTargetsList[0].MaxLife - tempTargetsList[0].Life;
        }
        int tempLostBlood = 0;
        for (int i = 1; i < tempTargetsList.Count; i++)
        {
            tempLostBlood = tempTargetsList[i].MaxLife - tempTargetsList[i].Life;
            if (maxLostBlood < tempLostBlood)
            {
                maxLostBlood = tempLostBlood;
                targetHuman = tempTargetsList[i];
            }
        }
        // The fallback mirrors Fc1007. There is no dead check on the centre here because the area
        // loop skips dead units itself.
        if (targetHuman == null)
        {
            targetHuman = targetSelf;
        }

        targetsList.Clear();
        // Square area around the chosen ally. Range 1 around cell (10,4) heals live allies in rows
        // 9 to 11 and columns 3 to 5, including the chosen ally.
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetHuman.Raw - range &&
                SelfHumanList[i].Raw <= targetHuman.Raw + range &&
                SelfHumanList[i].Column >= targetHuman.Column - range &&
                SelfHumanList[i].Column <= targetHuman.Column + range)
            {
                SelfHumanList[i].AddBlood(addBlood);
                targetsList.Add(SelfHumanList[i]);
            }
        }
    }
}

/// <summary>
/// Same behaviour as Fc1009. It picks the ally missing the most life within twice the caster's
/// attack distance, then heals all live allies within range of it.
/// </summary>
public class Fc1010 : FcBase
{
    public Fc1010() { }

    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }

    public override void ExecuteSkill()
    {
        distance = targetSelf.AttackDistance * 2;
        tempTargetsList.Clear();
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetSelf.Raw - distance &&
                SelfHumanList[i].Raw <= targetSelf.Raw + distance &&
                SelfHumanList[i].Column >= targetSelf.Column - distance &&
                SelfHumanList[i].Column <= targetSelf.Column + distance)
            {
                tempTargetsList.Add(SelfHumanList[i]);
            }
        }
        int maxLostBlood = 0;
        if (tempTargetsList.Count > 0)
        {
            targetHuman = tempTargetsList[0];
            maxLostBlood = tempTargetsList[0].MaxLife - tempTargetsList[0].Life;
        }
        int tempLostBlood = 0;
        // Strict comparison again keeps the first of equally injured allies.
        for (int i = 1; i < tempTargetsList.Count; i++)
        {
            tempLostBlood = tempTargetsList[i].MaxLife - tempTargetsList[i].Life;
            if (maxLostBlood < tempLostBlood)
            {
                maxLostBlood = tempLostBlood;
                targetHuman = tempTargetsList[i];
            }
        }
        if (targetHuman == null)
        {
            targetHuman = targetSelf;
        }

        targetsList.Clear();
        // Area heal centred on the chosen ally, skipping dead units.
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetHuman.Raw - range &&
                SelfHumanList[i].Raw <= targetHuman.Raw + range &&
                SelfHumanList[i].Column >= targetHuman.Column - range &&
                SelfHumanList[i].Column <= targetHuman.Column + range)
            {
                SelfHumanList[i].AddBlood(addBlood);
                targetsList.Add(SelfHumanList[i]);
            }
        }
    }
}

/// <summary>
/// Teleports a living caster beside one enemy, preferring the unit currently attacking it over the
/// aimed-at unit, and records that enemy in targetsList.
/// </summary>
public class Fc1011 : FcBase
{
    public Fc1011() { }
    
    public override void ExecuteSkill()
    {
        targetsList.Clear();
        // A dead caster does nothing. With neither enemy set, the run also ends with targetsList
        // empty.
        if (!targetSelf.IsDead)
        {
            if (attackSelfEnemy != null || targetHuman != null)
            {
                ArmyMan tempTarget = null;
                if (attackSelfEnemy != null)
                {
                    tempTarget = attackSelfEnemy;
                }
                else if (targetHuman != null)
                {
                    tempTarget = targetHuman;
                }
                targetsList.Add(tempTarget);
                // Movement and effects run as a coroutine on this component, so ExecuteSkill
                // returns at once. With executeNum above zero, each tick starts another.
                StartCoroutine(Teleportation(tempTarget));
            }
        }
    }

    /// <summary>
    /// Timeline from start: the start effect appears at once at the caster's spot, the end effect
    /// appears at the target after 0.05 s, the start effect is hidden at 0.55 s, and the end effect
    /// is hidden at 1.55 s.
    /// </summary>
    IEnumerator Teleportation(ArmyMan tempTarget)
    {
        // Pooled effects are looked up by class name plus a suffix, so the pool needs entries
        // named after this FcType.
        GameObject startAnim = ObjectPools.self.GetNeedObject(this.MType.ToString() + "_Effect_Start");
        startAnim.transform.position = targetSelf.transform.position;
        startAnim.transform.localScale = Vector3.one;
        int tempRaw = tempTarget.Raw;
        int tempColumn = tempTarget.Column;
        // Starts from the target's cell. GetBodySidePos rewrites both values through ref, giving
        // the destination the caster moves to.
        tempTarget.GetBodySidePos(ref tempRaw, ref tempColumn);
        StartCoroutine(this.targetSelf.Teleportation(tempRaw, tempColumn));
        
        yield return new WaitForSeconds(0.05f);

        GameObject endAnim = ObjectPools.self.GetNeedObject(this.MType.ToString() + "_Effect_End");
        endAnim.transform.position = tempTarget.transform.position;
        endAnim.transform.localScale = Vector3.one;
        
        yield return new WaitForSeconds(0.5f);
        // Effects are not destroyed. Each goes back under SkillParent and is deactivated, the same
        // way Sk1005 retires its effect.
        startAnim.transform.parent = SkillParent.self.gameObject.transform;
        startAnim.gameObject.SetActiveRecursively(false);
        startAnim = null;

        yield return new WaitForSeconds(1.0f);
        endAnim.transform.parent = SkillParent.self.gameObject.transform;
        endAnim.gameObject.SetActiveRecursively(false);
        endAnim = null;
    }
}

/// <summary>
/// Area damage like Fc1004, with different centres. A unit-targeted or Defense cast centres on this
/// component's Raw and Column cell instead of on a unit. A building-targeted cast centres on
/// targetBuilding.
/// </summary>
public class Fc1012 : FcBase
{
    public Fc1012() { }
	 public override void ExecuteSkill()
    {
        targetsList.Clear();

        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            // No null check is needed here, because the centre comes from Raw and Column rather
            // than from targetHuman.
            if (targetIsHuman)
            {
                for (int i = 0; i != TargetHumanList.Count; i++)
                {
                    if (TargetHumanList[i].Raw >= Raw - range &&
                        TargetHumanList[i].Raw <= Raw + range &&
                        TargetHumanList[i].Column >= Column - range &&
                        TargetHumanList[i].Column <= Column + range)
                    {
                        TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                        targetsList.Add(TargetHumanList[i]);
                    }
                }
                for (int i = 0; i != Map.BuildingList.Count; i++)
                {
                    if (Map.BuildingList[i].Raw >= Raw - range &&
                        Map.BuildingList[i].Raw <= Raw + range &&
                        Map.BuildingList[i].Column >= Column - range &&
                        Map.BuildingList[i].Column <= Column + range)
                    {
                        Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != Map.WallsList.Count; i++)
                {
                    if (Map.WallsList[i].Raw >= Raw - range &&
                        Map.WallsList[i].Raw <= Raw + range &&
                        Map.WallsList[i].Column >= Column - range &&
                        Map.WallsList[i].Column <= Column + range)
                    {
                        Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
            }
            else
            {
                // A building-targeted cast still needs the building for its cell. Without it,
                // nothing is hit.
                if (targetBuilding == null)
                {
                    return;
                }
                for (int i = 0; i != Map.BuildingList.Count; i++)
                {
                    if (Map.BuildingList[i].Raw >= targetBuilding.Raw - range &&
                        Map.BuildingList[i].Raw <= targetBuilding.Raw + range &&
                        Map.BuildingList[i].Column >= targetBuilding.Column - range &&
                        Map.BuildingList[i].Column <= targetBuilding.Column + range)
                    {
                        Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != Map.WallsList.Count; i++)
                {
                    if (Map.WallsList[i].Raw >= targetBuilding.Raw - range &&
                        Map.WallsList[i].Raw <= targetBuilding.Raw + range &&
                        Map.WallsList[i].Column >= targetBuilding.Column - range &&
                        Map.WallsList[i].Column <= targetBuilding.Column + range)
                    {
                        Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                    }
                }
                for (int i = 0; i != TargetHumanList.Count; i++)
                {
                    if (TargetHumanList[i].Raw >= targetBuilding.Raw - range &&
                        TargetHumanList[i].Raw <= targetBuilding.Raw + range &&
                        TargetHumanList[i].Column >= targetBuilding.Column - range &&
                        TargetHumanList[i].Column <= targetBuilding.Column + range)
                    {
                        TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                        targetsList.Add(TargetHumanList[i]);
                    }
                }
            }
        }
        else if (M_SoldierStatus == SoldierStatus.Defense)
        {
            // Defense casts hit units only, centred on Raw and Column.
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].Raw >= Raw - range &&
                    TargetHumanList[i].Raw <= Raw + range &&
                    TargetHumanList[i].Column >= Column - range &&
                    TargetHumanList[i].Column <= Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                }
            }
        }
    }
}

/// <summary>
/// Heals every live ally within range of the caster's cell. Because it is marked FcBuffType.No, it
/// buffs each of them afterwards.
/// </summary>
public class Fc1013 : FcBase
{
    public Fc1013() { }

    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }

    public override void ExecuteSkill()
    {
        targetsList.Clear();
        for (int i = 0; i != SelfHumanList.Count; i++)
        {
            if (SelfHumanList[i].IsDead) continue;
            if (SelfHumanList[i].Raw >= targetSelf.Raw - range &&
                SelfHumanList[i].Raw <= targetSelf.Raw + range &&
                SelfHumanList[i].Column >= targetSelf.Column - range &&
                SelfHumanList[i].Column <= targetSelf.Column + range)
            {
                // With persistent ticks, each ally in the area gains addBlood once per interval.
                // Duration 3 gives four heals.
                SelfHumanList[i].AddBlood(addBlood);
                targetsList.Add(SelfHumanList[i]);
            }
        }
    }
}

/// <summary>
/// Strikes back at the enemy attacking the caster with the scaled damage, hitting that one target
/// only.
/// </summary>
public class Fc1014 : FcBase
{
    public Fc1014() { }

    public override void ExecuteSkill()
    {
        // With no attacker recorded at cast time, the skill hits nothing on every tick, since only
        // UseTheSkill sets attackSelfEnemy.
        if (attackSelfEnemy == null)
        {
            return;
        }
        targetsList.Clear();
        attackSelfEnemy.ByEnemyAttack((int)(damage * buffFactor), targetSelf);
        targetsList.Add(attackSelfEnemy);
    }
}

/// <summary>
/// Area damage around the caster that costs the caster life for each enemy unit struck. Buildings
/// and walls are damaged at no cost, and only in Attack status.
/// </summary>
public class Fc1015 : FcBase
{
    public Fc1015() { }
    public override void ExecuteSkill()
    {
        targetsList.Clear();

        if (M_SoldierStatus == SoldierStatus.Attack)
        {
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].IsDead) continue;
                if (TargetHumanList[i].Raw >= targetSelf.Raw - range &&
                    TargetHumanList[i].Raw <= targetSelf.Raw + range &&
                    TargetHumanList[i].Column >= targetSelf.Column - range &&
                    TargetHumanList[i].Column <= targetSelf.Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                    // The caster pays 5% of the scaled damage for each enemy unit hit; 20 hit
                    // with 100 damage cost 5 each, 100 in all.
                    targetSelf.ByEnemyAttack((int)(damage * buffFactor * 0.05f), targetSelf);
                }
            }

            // Structures add no self-cost.
            for (int i = 0; i != Map.BuildingList.Count; i++)
            {
                if (Map.BuildingList[i].IsDestroy) continue;
                if (Map.BuildingList[i].Raw >= targetSelf.Raw - range &&
                    Map.BuildingList[i].Raw <= targetSelf.Raw + range &&
                    Map.BuildingList[i].Column >= targetSelf.Column - range &&
                    Map.BuildingList[i].Column <= targetSelf.Column + range)
                {
                    Map.BuildingList[i].EnemyAttacks((int)(damage * buffFactor));
                }
            }
            for (int i = 0; i != Map.WallsList.Count; i++)
            {
                if (Map.WallsList[i].IsDestroy) continue;
                if (Map.WallsList[i].Raw >= targetSelf.Raw - range &&
                    Map.WallsList[i].Raw <= targetSelf.Raw + range &&
                    Map.WallsList[i].Column >= targetSelf.Column - range &&
                    Map.WallsList[i].Column <= targetSelf.Column + range)
                {
                    Map.WallsList[i].EnemyAttacks((int)(damage * buffFactor));
                }
            }
        }
        else if (M_SoldierStatus == SoldierStatus.Defense)
        {
            // The Defense branch hits units only, with the same per-unit cost to the caster.
            for (int i = 0; i != TargetHumanList.Count; i++)
            {
                if (TargetHumanList[i].IsDead) continue;
                if (TargetHumanList[i].Raw >= targetSelf.Raw - range &&
                    TargetHumanList[i].Raw <= targetSelf.Raw + range &&
                    TargetHumanList[i].Column >= targetSelf.Column - range &&
                    TargetHumanList[i].Column <= targetSelf.Column + range)
                {
                    TargetHumanList[i].ByEnemyAttack((int)(damage * buffFactor), targetSelf);
                    targetsList.Add(TargetHumanList[i]);
                    targetSelf.ByEnemyAttack((int)(damage * buffFactor * 0.05f), targetSelf);
                }
            }
        }
    }
}

/// <summary>
/// Heals live allies in a square around the aimed unit or building. As FcBuffType.No, it then buffs
/// each healed ally.
/// </summary>
public class Fc1016 : FcBase
{
    public Fc1016() {}
    
    protected override void InitAwake()
    {
        mFcBuffType = FcBuffType.No;
    }
    
    public override void ExecuteSkill()
    {
        targetsList.Clear();
        if (targetIsHuman)
        {
            // With no centre, nothing is healed and targetsList stays empty, so ReleaseBuff buffs
            // nobody.
            if (targetHuman == null)
            {
                return;
            }
            for (int i = 0; i != SelfHumanList.Count; i++)
            {
                if (SelfHumanList[i].IsDead) continue;
                if (SelfHumanList[i].Raw >= targetHuman.Raw - range &&
                    SelfHumanList[i].Raw <= targetHuman.Raw + range &&
                    SelfHumanList[i].Column >= targetHuman.Column - range &&
                    SelfHumanList[i].Column <= targetHuman.Column + range)
                {
                    SelfHumanList[i].AddBlood(addBlood);
                    targetsList.Add(SelfHumanList[i]);
                }
            }
        }
        else 
        {
            if (targetBuilding == null)
            {
                return;
            }
            for (int i = 0; i != SelfHumanList.Count; i++)
            {
                if (SelfHumanList[i].IsDead) continue;
                // The building's cell is the centre here, so allies standing near the aimed
                // building are healed.
                if (SelfHumanList[i].Raw >= targetBuilding.Raw - range &&
                    SelfHumanList[i].Raw <= targetBuilding.Raw + range &&
                    SelfHumanList[i].Column >= targetBuilding.Column - range &&
                    SelfHumanList[i].Column <= targetBuilding.Column + range)
                {
                    SelfHumanList[i].AddBlood(addBlood);
                    targetsList.Add(SelfHumanList[i]);
                }
            }
        }
    }
}
