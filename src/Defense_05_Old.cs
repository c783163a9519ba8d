/*
 * A fixed defence building that shows a soldier model, turns it toward the current target and
 * fires a pooled magic arrow at it. ChildInit creates the model and records its animator and base
 * scale; Shoot, after waiting shootWaitTime, picks one of eight facing directions with
 * CalculationAnimPlayDir, plays the matching attack clip and launches the arrow. Right-facing
 * directions reuse the left clips mirrored by a negative x scale. Select hides the model and shows
 * range circles; MoveFinish shows the model again.
 */
using UnityEngine;
using System.Collections;

public class Defense_05_Old : Fixed_DefenseBuilding
{
    //临时的飞行碰撞物
    GameObject tempMagicArrow;

    GameObject soldierModel;
    Transform soldierModelTrans;
    public Vector3 soldierPos;
    PlayAnimDirection attackDirection;
    protected override void ChildInit()
    {
        // The model's world position is set to soldierPos, not a position relative to the
        // building.
        soldierModel = ObjectPools.self.GetNeedObject("Soldiers_02_image");
        soldierModelTrans = soldierModel.transform;
        soldierModelTrans.parent = mTransform;
        soldierModelTrans.position = soldierPos;
        mAnimation = soldierModel.GetComponent<tk2dAnimatedSprite>();
        // originScale is kept so that every attack clip can be mirrored or unmirrored from the
        // same base scale.
        originScale = mAnimation.scale;
        mAnimation.Play("Soldiers_02_1_Idle_Bottom");
    }

    protected override IEnumerator Shoot()
    {
        // Direction, arrow and cooldown all happen after this delay, so the target may have gone
        // in the meantime.
        yield return new WaitForSeconds (shootWaitTime);

        if (target != null)
        {
            // A None result matches no case below, so the previous clip and scale stay as they
            // are.
            attackDirection = CalculationAnimPlayDir(target.transform.position, mTransform.position);
            switch (attackDirection)
            {
                case PlayAnimDirection.LeftTop:
                    mAnimation.Play("Soldiers_02_1_Attack_LeftTop");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Left:
                    mAnimation.Play("Soldiers_02_1_Attack_Left");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.LeftBottom:
                    mAnimation.Play("Soldiers_02_1_Attack_LeftBottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Top:
                    mAnimation.Play("Soldiers_02_1_Attack_Top");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Bottom:
                    mAnimation.Play("Soldiers_02_1_Attack_Bottom");
                    mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                    break;
                // Only the three left-side attack clips are used for right-side directions;
                // negating originScale.x flips them horizontally.
                case PlayAnimDirection.RightTop:
                    mAnimation.Play("Soldiers_02_1_Attack_LeftTop");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.Right:
                    mAnimation.Play("Soldiers_02_1_Attack_Left");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
                case PlayAnimDirection.RightBottom:
                    mAnimation.Play("Soldiers_02_1_Attack_LeftBottom");
                    mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                    break;
            }
            //创建一个可以飞行的碰撞物
            if (Map.HideObjPools.TryGetValue("MagicArrow", out tempList) && tempList.Count > 0)
            {
                // Reuse a pooled arrow if one is available; it is removed from the list and
                // reactivated, otherwise ObjectPools supplies a new one.
                tempMagicArrow = tempList[0];
                tempList.RemoveAt(0);
                tempMagicArrow.SetActiveRecursively(true);
            }
            else
            {
                tempMagicArrow = ObjectPools.self.GetNeedObject("MagicArrow");
            }

            // The arrow starts 0.3 units above the soldier model rather than at the building
            // centre.
            tempMagicArrow.transform.position = new Vector3(soldierModelTrans.position.x, soldierModelTrans.position.y+0.3f, soldierModelTrans.position.z);
            MagicArrow magicArrow = tempMagicArrow.GetComponent<MagicArrow>();
            magicArrow.From = tempMagicArrow.transform.position;
            if (target.M_ArmyTpye == ArmyType.Air) //是飞军需要特殊处理
            {
                // Air units are aimed at HumanModelTrans, not at the unit's root transform.
                magicArrow.To = target.HumanModelTrans.position;
                magicArrow.ToTarget = target.HumanModelTrans;
            }
            else
            {
                magicArrow.To = target.transform.position;
                magicArrow.ToTarget = target.transform;
            }
            magicArrow.AttackSpeed = AttackSpeed;
            magicArrow.Damage = Damage;
            magicArrow.EnemyIsHuman = true;
            magicArrow.SelfIsHuman = false;
            magicArrow.Self_Building = this;
            magicArrow.TargetArmyMan = target;
            // All arrow fields, including speed, damage and target, are assigned before
            // Init(0.1f), and IsFly is set last.
            magicArrow.Init(0.1f);
            magicArrow.IsFly = true;	
        }
        // The cooldown is restarted and Defense is called whether or not a shot was fired.
        isWait = true;
        curTime_Wait = 0;
        Defense();
    }


    public override void Select()
    {
        base.Select();
        // The soldier model is hidden while the building is selected and is shown again in
        // MoveFinish.
        soldierModel.SetActiveRecursively(false);

        if (highWarningArea > 0)
        {
            whiteCircle = GetGameObject("WarningRange_White");
            whiteCircle.transform.parent = mTransform;
            whiteCircle.transform.localPosition = Vector3.forward;
            // Circle size scales linearly with the area, for example an area of 3 gives a sprite
            // scale of 7.8.
            whiteCircle.GetComponent<tk2dSprite>().scale = new Vector3(highWarningArea * 2.6f, highWarningArea * 2.6f, 1);
            whiteCircle.active = true;
            whiteCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }
        if (lowWarningArea > 0)
        {
            redCircle = GetGameObject("WarningRange_Red");
            redCircle.transform.parent = mTransform;
            redCircle.transform.localPosition = Vector3.forward;
            redCircle.GetComponent<tk2dSprite>().scale = new Vector3(lowWarningArea * 2.6f, lowWarningArea * 2.6f, 1);
            redCircle.active = true;
            redCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }
    }

    public override void MoveFinish()
    {
        base.MoveFinish();
        soldierModel.SetActiveRecursively(true);

        // In battle mode the range circles are left visible.
        if (Map.IsBattleMode || this.GetType().ToString() == "Defense_02")
        {
            return;
        }

        if (whiteCircle != null)
        {
            whiteCircle.active = false;
        }
        if (redCircle != null)
        {
            redCircle.active = false;
        }
    }

    /// <summary>
    /// Vector2.Angle is unsigned (0 to 180), so the bucket only gives how far from pointing right
    /// the target lies, and the sign of the y difference picks top or bottom. Buckets are 22
    /// degrees wide: 0–21 Right, 22–65 the right diagonals, 66–109 Top or Bottom, 110–153 the left
    /// diagonals, 154–180 Left. For example, a target offset by (1, 1) gives 45, bucket 2, so
    /// RightTop; an offset of (-1, -0.2) gives 168, bucket 7, so Left.
    /// </summary>
    private PlayAnimDirection CalculationAnimPlayDir(Vector3 targetPos, Vector3 mPos)
    {
        Vector2 fromTopTarget = new Vector2(targetPos.x - mPos.x, targetPos.y - mPos.y);
        Vector2 fromTopRight = Vector2.right;
        int angle = (int)Vector2.Angle(fromTopTarget, fromTopRight);
        switch (angle / 22)
        {
            case 0:
                return PlayAnimDirection.Right;
            case 1:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.RightBottom;
                }
                else
                {
                    return PlayAnimDirection.RightTop;
                }
            case 2:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.RightBottom;
                }
                else
                {
                    return PlayAnimDirection.RightTop;
                }
            case 3:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.Bottom;
                }
                else
                {
                    return PlayAnimDirection.Top;
                }
            case 4:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.Bottom;
                }
                else
                {
                    return PlayAnimDirection.Top;
                }
            case 5:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.LeftBottom;
                }
                else
                {
                    return PlayAnimDirection.LeftTop;
                }
            case 6:
                if (targetPos.y < mPos.y)
                {
                    return PlayAnimDirection.LeftBottom;
                }
                else
                {
                    return PlayAnimDirection.LeftTop;
                }
            case 7:
                // Buckets 7 and 8 cover 154–175 and 176–180 degrees; both mean Left.
                return PlayAnimDirection.Left;
            case 8:
                return PlayAnimDirection.Left;
        }

        return PlayAnimDirection.None;
    }
}
