/*
 * Drives one resident that wanders the grid map and can be sent home to the town. Awake picks a
 * start cell, builds the sprite and shadow from the object pool, and Start plans the first trip.
 * Movement chooses a destination and asks the path-finder for a route. Update then walks the
 * stored path from its last entry down to index 0, handing each segment to the Movement component.
 * When a route ends, DoCollection pauses and calls Movement again, so the three form a loop.
 * GoBackToTown ends the loop by setting isStopCollection and routing to the first town.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;






[AddComponentMenu("WJ_Script/Human/Dweller")]

/// <summary>
/// 居民 脚本.
/// </summary>
public class Dweller : Human
{
    /// <summary>
    /// Base pause at each destination, used by DoCollection; Awake replaces the default with a
    /// random value from 1 to 2 seconds.
    /// </summary>
    public float collectionDuration = 1.0f;

    /// <summary>
    /// Set only when a route home is found; Update then deactivates the resident at the end of the
    /// route instead of starting a collection.
    /// </summary>
    public bool IsBackTown { get; set; }
	
	public Vector3 imagePos = Vector3.zero;					//小人Image的 位置
	public Vector3 shadowScale = new Vector3(0.6f, 0.6f, 1.0f);				//人物Shadow的 缩放值

	/// <summary>
	/// Index into mWayFinding.MyPath of the segment's start cell; routing sets it to Count - 1 and
	/// Update counts it down toward 0.
	/// </summary>
	private short moveIndex = 0;
	private short preMoveIndex = 0;
	private short tempPreMoveIndex = 0;
	
	//---------------------------公共方法---------------------------
	
	/// <summary>
	/// 初始化小人数据.
	/// </summary>
	public void InitData() {
		// The pool key is the resident type plus "_image"; the sprite is parented to mTransform,
		// so Awake must cache the transform before calling this.
		humanModel = ObjectPools.self.GetNeedObject(this.MType + "_image");
		humanModel.transform.parent = mTransform;
		humanModel.transform.localPosition = imagePos;

        mAnimation = humanModel.GetComponent<tk2dAnimatedSprite>();

        // The jump tween is optional; when present it needs the animated sprite to scale.
        jumpTween = this.GetComponent<WJ_TweenScaleEx>();
		if(jumpTween != null) {
			jumpTween.SetTk2dAnimSprite(mAnimation);
		}
		
		humanShadow = ObjectPools.self.GetNeedObject("Shadow_Human");
		humanShadowTrans = humanShadow.transform;
		humanShadowTrans.parent = mTransform;
		humanShadowTrans.localPosition = Vector3.forward;
		humanShadowTrans.GetComponent<tk2dSprite>().scale = this.shadowScale; 
		
		// The Movement component moves the shadow along with the body, using the resident follow
		// mode.
		movement.HumanShadowTrans = humanShadowTrans;
        movement.M_ShadowFollowMode = ShadowFollowMode.Dweller;
    }
	
	//---------------------------内部方法---------------------------

	private void Awake() {
		// Cached first because InitData parents the image and shadow to it.
		mTransform = transform;
		
		// The path-finder covers the whole map and may cut across corners.
		mWayFinding = new WayFinding(Map.Raws, Map.Columns, targetBuildingType, this);
		mWayFinding.IsThroughTheCorner = true;
		
		movement = this.gameObject.GetComponent<Movement>();
		if(movement == null) {
			// Without Movement the rest of Awake is skipped, so no start cell, visuals or
			// originScale are set.
			Debug.LogError("Line 67 ---< DwellerManager.cs >--- | The movement is null!");
			return;
		}

        collectionDuration = UnityEngine.Random.Range(1.0f, 2.0f);

        // With no town the start is any random cell; otherwise it is the first town's row, three
        // columns to its right, e.g. a town at (10, 20) gives (10, 23).
        if(Map.TownList.Count == 0)
        {
            Raw = (byte)Random.Range(0, Map.Raws);
            Column = (byte)Random.Range(0, Map.Columns);
        }
        else
        {
            Raw = Map.TownList[0].Raw;
            Column = (byte)(Map.TownList[0].Column + 3);
        }
		
		InitData();
		// Read after InitData, because mAnimation only exists once the image is built.
		originScale = mAnimation.scale;
	}

	private void Start() {
		Movement();
	}
	
	private void Update() {
		
		// Each frame with an active route and a Movement component that is not stopped, one
		// segment from MyPath[moveIndex] toward a lower index is started.
		if(IsMovement && !movement.IsStop) {
			preMoveIndex = (short)(moveIndex - 1);

            preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);

            MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

			// A wall on the next cell turns this segment into a jump.
			if(Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall) {
				IsJump = true;
			}
			
            // A jump targets three cells past the next one, e.g. moveIndex 10 with a wall at 9
            // aims at index 6, and moveIndex then drops by 4 to 6.
            tempPreMoveIndex = IsJump ? (short)(preMoveIndex - 3) : preMoveIndex;

            tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);
            
			if(IsJump) {
				// The jump tween lasts one segment's time, 1/speed seconds.
				jumpTween.duration = 1/speed;
				Jump();
				movement.IsJump = true;
			}

            // A diagonal step, where both row and column change, uses speed / 0.7, a straight one
            // speed * 2; with speed 1 that is about 1.43 and 2, and a jump divides either by 3.
            tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw && Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column ? speed /0.7f : speed * 2;

			tempTempSpeed = IsJump ? tempSpeed/3f : tempSpeed;
			
			movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position, tempTempSpeed);
			
			if(IsJump) {
				IsJump = false;
				moveIndex -= 4;
			} else {
				moveIndex--;
			}
			
			movement.IsMovement = true;
			
			// Reaching index 0 or below ends the route.
			if(moveIndex <= 0) {
				IsMovement = false;

                if(IsBackTown)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    StartCoroutine(DoCollection());
                }
			}
		}
	}

	/// <summary>
	/// 移动方法 回调方法.
	/// </summary>
	/// <param name='raw'>Raw.</param>
	/// <param name='column'>Column.</param>
	protected override void MovementByRawColumn(byte raw, byte column) {
		Raw = raw;
		Column = column;
    }
	
	/// <summary>
	/// 移动的开始方法 - 重写父类的方法.
	/// </summary>
	protected override void Movement() {
		// Each trip starts from the resident's current cell.
		SetBeginLocation(mWayFinding, Raw, Column);

        // With no buildings the destination is any random cell.
        if (Map.BuildingList.Count == 0)
        {
            tempRaw = (byte)UnityEngine.Random.Range(0, Map.Raws);
            tempColumn = (byte)UnityEngine.Random.Range(0, Map.Columns);
        }
        else
        {
            // Every third trip goes to the town when there is one; the other trips pick a random
            // non-empty list of buildings, decorations or obstacles.
            if (loopCount >= 3 && Map.TownList.Count > 0)
            {
                loopCount = 0;
                tempBuildingList = Map.TownList;
            }
            else
            {        
                // This ends, because BuildingList, checked non-empty above, is one of the three
                // choices.
                while (true)
                {
                    tempRandom = (byte)Random.Range(0, 3);
                    switch (tempRandom)
                    {
                        case 0:
                            tempBuildingList = Map.BuildingList;
                            break;
                        case 1:
                            tempBuildingList = Map.DecorateList;
                            break;
                        case 2:
                            tempBuildingList = Map.HinderList;
                            break;
                    }

                    if (tempBuildingList.Count > 0)
                    {
                        break;
                    }
                }
            }

            loopCount++;

            // Up to five tries look for a walkable cell just right of a random item's footprint,
            // e.g. column 12 with range 3 gives column 15; if all tries fail, the last cell tried
            // is used.
            for (int i = 0; i != 5; ++i)
            {
                tempRandom = (byte)Random.Range(0, tempBuildingList.Count);
                tempRaw = tempBuildingList[tempRandom].Raw;
                tempColumn = (byte)(tempBuildingList[tempRandom].Column + tempBuildingList[tempRandom].mBuildingRange);

                if (Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == CellState.WalkArea)
                {
                    break;
                }
            }
        }
        
        
        SetEndLocation(mWayFinding, tempRaw, tempColumn);
        mWayFinding.IsSearchWayTarget = false;
        if (base.GenericPathing(mWayFinding))
        {
            IsMovement = true;
            moveIndex = (short)(mWayFinding.MyPath.Count - 1);
        }
        else if (IsIgnoreWall)
        {
            IsIgnoreWall = false;
            base.StartCoroutine(this.IgnoreWallMovement());
        }
    }

    /// <summary>
    /// Waits a second and plans a new trip with a new destination.
    /// </summary>
    protected System.Collections.IEnumerator Wait()
    {
        yield return new WaitForSeconds(1.0f);

        Movement();
    }

    //---------------------------事件回调方法---------------------------
    protected override System.Collections.IEnumerator IgnoreWallMovement()
    {
        // Retries one frame later with the same begin and end cells; if that fails too, Wait picks
        // a new destination.
        yield return null;

        mWayFinding.IsSearchWayTarget = false;
        mWayFinding.IsIgnoreWall = true;
        if (base.GenericPathing(mWayFinding))
        {
            IsMovement = true;
            moveIndex = (short)(mWayFinding.MyPath.Count - 1);
        }
        else
        {
            StartCoroutine(Wait());
        }
    }

    /// <summary>
    /// Sets isStopCollection so a pending DoCollection heads home instead of starting a new trip,
    /// and clears IsMovement so Update stops stepping. It yields while movement.IsStop is true.
    /// </summary>
    public System.Collections.IEnumerator GoBackToTown()
    {
        if(Map.TownList.Count == 0)
        {
            Debug.LogError("Line 166 ---< DwellerManager.cs >--- | Map.TownList.Count == 0 !");
            yield break;
        }

        isStopCollection = true;
        IsMovement = false;

        while(movement.IsStop)
        {
            yield return 1;
        }

        // The trip home is faster, doubled and capped at 4, e.g. 1.5 becomes 3 and 3 becomes 4.
        speed *= 2.0f;
        speed = speed > 4 ? 4 : speed;

        // The home cell is the first town's row, just right of its footprint.
        SetBeginLocation(mWayFinding, Raw, Column);
        // The trip home reads TownList[0], which is known to be non-empty here.
        SetEndLocation(mWayFinding, Map.TownList[0].Raw, (byte)(Map.TownList[0].Column + Map.TownList[0].M_BuildingRange));
        mWayFinding.IsSearchWayTarget = false;
        if (base.GenericPathing(mWayFinding))
        {
            IsMovement = true;
            moveIndex = (short)(mWayFinding.MyPath.Count - 1);
            IsBackTown = true;
        }
        else
        {
            GoBackToTownIgnoreWall();
        }
    }

    /// <summary>
    /// Does nothing unless IsIgnoreWall is set, and clears it; if the wall-ignoring route also
    /// fails, no further attempt is made here.
    /// </summary>
    private void GoBackToTownIgnoreWall()
    {
        if(IsIgnoreWall)
        {
            IsIgnoreWall = false;

            mWayFinding.IsIgnoreWall = true;
            SetBeginLocation(mWayFinding, Raw, Column);
            SetEndLocation(mWayFinding, Map.TownList[0].Raw, (byte)(Map.TownList[0].Column + Map.TownList[0].M_BuildingRange));
            if (base.GenericPathing(mWayFinding))
            {
                IsMovement = true;
                moveIndex = (short)(mWayFinding.MyPath.Count - 1);
                IsBackTown = true;
            }
        }
    }

    private byte tempRaw = 0;
    private byte tempColumn = 0; 

    private byte tempRandom = 0;
    private float tempSpeed = 0f;
    private float tempTempSpeed = 0f;
    
    private int loopCount = 0;

    private List<Building> tempBuildingList;

    /// <summary>
    /// Marks the trip's destination as the current cell, then waits 1/speed plus collectionDuration
    /// plus a random 0.1 to 2 seconds, e.g. speed 2, duration 1.5 and 0.5 give 2.5 seconds.
    /// </summary>
    private IEnumerator DoCollection()
    {
        Raw = tempRaw;
        Column = tempColumn;

        yield return new WaitForSeconds(1.0f / speed);

        float tempRandom = Random.Range(0.1f, 2.0f);

        yield return new WaitForSeconds(collectionDuration + tempRandom);

        if(isStopCollection)
        {
            // Stops this resident's other coroutines before routing home.
            StopAllCoroutines();

            GoBackToTownIgnoreWall();
        }
        else
        {
            Movement();
        }
    }

    private bool isStopCollection = false;
}
