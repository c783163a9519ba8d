/*
 * Base component for grid units: it keeps a unit's row and column in Raw and Column, and holds
 * flags for movement, attack, jumping, wall ignoring and air targeting. The virtual movement
 * methods here only log or store the position, and subclasses override them. The helper methods
 * turn grid or world offsets into a sprite facing, pick the side of a building a soldier attacks
 * from, and pass start and end points to a WayFinding before asking it for a path. Both grid-based
 * helpers write their offsets into the shared offsetX and offsetY fields.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// When this script is added in the editor, Unity also adds a WJ_TweenScaleEx and a Movement
/// component if the object lacks them.
/// </summary>
[RequireComponent(typeof(WJ_TweenScaleEx)), RequireComponent(typeof(Movement))]
public class Human : CObject
{
    public BuildingType targetBuildingType;
    public float speed = 1;
    protected float movementSpeed = 1;

    public bool IsMovement
    {
        get;
        set;
    }

    public bool IsAttack
    {
        get;
        set;
    }

    public string MType
    {
        get
        {
            // Returns the runtime type's name, so a subclass instance reports the subclass, not
            // Human.
            return GetType().ToString();
        }
    }

    protected Transform mTransform;            //战士物体模型的坐标
    protected GameObject humanModel;
    public Transform HumanModelTrans
    {
        get
        {
            return humanModelTrans;
        }
    }
    protected Transform humanModelTrans;        //战士模型坐标
    protected tk2dAnimatedSprite mAnimation;    //人物模型组件
    protected GameObject humanShadow;           //战士模型阴影的物体
    protected Transform humanShadowTrans;       //战士阴影模型物体的坐标
    protected WJ_TweenScaleEx jumpTween;       //战士跳动的动画
    protected PlayAnimDirection mPlayAnimDir;
    protected PlayAnimDirection prePlayAnimDir;
    protected Vector3 originScale;
    protected WayFinding mWayFinding;
    protected Movement movement;
    protected int tempDamage;
    /// <summary>
    /// 空中跳转的高度级别 
    /// </summary>
    public byte JumpHeight
    {
        get;
        set;
    }

    public bool IsIgnoreWall
    {
        get;
        set;
    }

    public bool IsFindFlyTarget
    {
        get;
        set;
    }

    public bool IsJump
    {
        get;
        set;
    }

    #region MovementAndJump Operation

    protected virtual void Movement()
    {
        Debug.Log("Line 42 ---< Human.cs >--- | The Human is movement !");
    }

    protected virtual void Movement(byte tempRaw, byte tempColumn)
    {
        Debug.Log("Line 54 ---< Human.cs >--- | The Human is movement(byte tempRaw, byte tempColumn) !");
    }

    protected virtual void MovementByRawColumn(byte raw, byte column)
    {
        // Only records the new cell; moving the transform and playing animations is left to
        // overrides.
        this.Raw = raw;
        this.Column = column;
    }

    protected virtual void Jump()
    {
        // Plays the scale tween held in jumpTween; the tween's settings decide the hop's look.
        jumpTween.Play();
    }

    public virtual void SetBeginPos(byte raw, byte column)
    {
        this.Raw = raw;
        this.Column = column;
    }

    protected virtual void SetEndPos(byte raw, byte column)
    {
        this.Raw = raw;
        this.Column = column;
    }

    protected virtual IEnumerator IgnoreWallMovement()
    {
        Debug.Log("Line 105 ---< Human.cs >--- | IgnoreWallMovement !");
        // Yields once after logging, so the coroutine finishes on the next frame.
        yield return null;
    }

    #endregion

    void Awake()
    {
        // Caches the transform once so later code avoids the property lookup.
        mTransform = transform;
    }

    #region Assistant Methods
    protected PlayAnimDirection CalculationAnimPlayDir(byte preRaw, byte preColumn, byte curRaw, byte curColumn)
    {
        // The byte operands are promoted to int before subtracting, so moving from column 5 to 3
        // gives offsetX -2 rather than wrapping.
        offsetX = (short)(curColumn - preColumn);
        offsetY = (short)(curRaw - preRaw);
        // Straight moves along one axis map to the diagonal facings and mixed moves map to the
        // straight ones, e.g. column -1 and row +1 gives Left.
        if (offsetX < 0 && offsetY == 0)
        {
            return PlayAnimDirection.LeftTop;
        }
        else if (offsetX > 0 && offsetY == 0)
        {
            return PlayAnimDirection.RightBottom;
        }
        else if (offsetX == 0 && offsetY > 0)
        {
            return PlayAnimDirection.LeftBottom;
        }
        else if (offsetX == 0 && offsetY < 0)
        {
            return PlayAnimDirection.RightTop;
        }
        else if (offsetX < 0 && offsetY > 0)
        {
            return PlayAnimDirection.Left;
        }
        else if (offsetX < 0 && offsetY < 0)
        {
            return PlayAnimDirection.Top;
        }
        else if (offsetX > 0 && offsetY > 0)
        {
            return PlayAnimDirection.Bottom;
        }
        else if (offsetX > 0 && offsetY < 0)
        {
            return PlayAnimDirection.Right;
        }
        // Reached only when both offsets are zero, i.e. no move, which falls back to Left.
        return PlayAnimDirection.Left;
    }

    protected PlayAnimDirection CalculationAnimPlayDir(Vector3 targetPos, Vector3 mPos)
    {
        Vector2 directionVec = new Vector2(targetPos.x - mPos.x, targetPos.y - mPos.y);
        Vector2 indexVec = Vector2.right;

        // Vector2.Angle is unsigned, 0 to 180 degrees from the right axis, so the upper and lower
        // halves are told apart below by comparing y.
        int angle = (int)Vector2.Angle(directionVec, indexVec);

        // Integer division splits 0–180 into buckets 0 to 8, with 180/22 = 8. For example, an
        // angle of 100 gives bucket 4, which is Top when the target is higher and Bottom when it
        // is lower.
        switch (angle / 22)
        {
            case 0: return PlayAnimDirection.Right;
            case 1:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.RightBottom;
                    }
                    else
                    {
                        return PlayAnimDirection.RightTop;
                    }
                }
            case 2:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.RightBottom;
                    }
                    else
                    {
                        return PlayAnimDirection.RightTop;
                    }
                }
            case 3:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.Bottom;
                    }
                    else
                    {
                        return PlayAnimDirection.Top;
                    }
                }
            case 4:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.Bottom;
                    }
                    else
                    {
                        return PlayAnimDirection.Top;
                    }
                }
            case 5:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.LeftBottom;
                    }
                    else
                    {
                        return PlayAnimDirection.LeftTop;
                    }
                }
            case 6:
                {
                    if (targetPos.y < mPos.y)
                    {
                        return PlayAnimDirection.LeftBottom;
                    }
                    else
                    {
                        return PlayAnimDirection.LeftTop;
                    }
                }
            case 7: return PlayAnimDirection.Left;
            case 8: return PlayAnimDirection.Left;
        }


        // Returned for any bucket outside 0 to 8.
        return PlayAnimDirection.None;
    }

    /// <summary>
    /// Scratch offsets written by both grid helpers, so their values are only meaningful right
    /// after one of those calls.
    /// </summary>
    short offsetX = 0;
    short offsetY = 0;
    /// <summary>
    /// Calculates the reference direction when the building to receive an attack.
    /// </summary>
    /// <returns>The BuildingReceiveAttackDirection enumeration type.</returns>
    /// <param name="buildingRaw">Building raw.</param>
    /// <param name="buildingColumn">Building column.</param>
    /// <param name="soldierRaw">Soldier raw.</param>
    /// <param name="soldierColumn">Soldier column.</param>
    public BuildingReceiveAttackDirection CalculateBuildingReceiveAttackDirection(int buildingRaw, int buildingColumn, int soldierRaw, int soldierColumn)
    {
        // The int differences are cast to short, so offsets beyond the short range wrap.
        offsetX = (short)(soldierColumn - buildingColumn);
        offsetY = (short)(soldierRaw - buildingRaw);
        
        // Picks the dominant axis. Horizontal is tested first, so exact diagonals go to Right or
        // Left: a soldier 2 rows below and 2 columns right gives offsetX 2 and offsetY 2, which is
        // Right.
        if (offsetX > 0 && Mathf.Abs(offsetY) <= offsetX)
        {
            return BuildingReceiveAttackDirection.Right;
        }
        else if (offsetX < 0 && Mathf.Abs(offsetY) <= Mathf.Abs(offsetX))
        {
            return BuildingReceiveAttackDirection.Left;
        }
        else if (offsetY > 0 && Mathf.Abs(offsetX) <= offsetY)
        {
            return BuildingReceiveAttackDirection.Bottom;
        }
        else if (offsetY < 0 && Mathf.Abs(offsetX) <= Mathf.Abs(offsetY))
        {
            return BuildingReceiveAttackDirection.Top;
        }
        // Reached when the soldier stands on the building's own cell (both offsets zero).
        return BuildingReceiveAttackDirection.Right;
    }

    protected void SetBeginLocation(WayFinding wayFinding, byte tempRaw, byte tempColumn)
    {
        wayFinding.SetBeginLocation(tempRaw, tempColumn);
    }

    protected void SetEndLocation(WayFinding wayFinding, byte tempRaw, byte tempColumn)
    {
        wayFinding.SetEndLocation(tempRaw, tempColumn);
    }

    /// <summary>
    /// Returns exactly what BeginAutoPathing reports. The begin and end cells come from the two
    /// helpers above, called on the same WayFinding.
    /// </summary>
    protected bool GenericPathing(WayFinding wayFinding)
    {
        if (wayFinding.BeginAutoPathing())
        {
            return true;
        }
        return false;
    }
    #endregion
}
