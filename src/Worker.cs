/*
 * Drives a worker that walks from its house to cells around a target building, plays a work
 * animation there a few times, then walks to another cell around the same target. This repeats
 * until the worker is told to stop, when it walks back to its house and hides itself. Movement and
 * the go-home routines compute a path with WayFinding and set moveIndex to the path's last entry.
 * Update then consumes the path from that end toward index 0, handing each step to the Movement
 * component with a run animation, jumps over walls and a step speed. A failed path may be retried
 * once with the final wall cell ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("WJ_Script/Human/Dweller")]
public class Worker : Human
{
	public float workDuration = 1;
	public Vector3 imagePos;
	public Vector3 shadowScale;
	
	/// <summary>
	/// Index into mWayFinding.MyPath of the current step, walked downward from Count−1 to 0.
	/// </summary>
	private short moveIndex;
	private short preMoveIndex;
	private short tempPreMoveIndex;
	private byte tempRaw;
	private byte tempColumn;
	// 因为每个工人工作时继续调用Movement，在获取坐标位置时会在原有的基础上再多生成一个新的坐标（结果：每个工人的位置会偏离保持到任务结束。例：1人，raw=3，column=3；2人，raw=4，column=4；3人，raw = 5，column = 5……）
	private byte preTempRaw;
	private byte preTempColumn;
	
	private float tempSpeed;
	private float tempTempSpeed;
	
	private List<Building> tempBuildingList;
	private List<GameObject> tempList;
	
	private PlayAnimDirection tempPlayAnimDir;

	public WorkerHouse M_House
	{
		get;
		set;
	}
	public Building Target
	{
		get;
		set;
	}
	// 为真时停下采集
	public bool IsStopWork
	{
		get;
		set;
	}
	public bool IsBackHouse
	{
		get;
		set;
	}
	
	public void InitData ()
	{
		// Builds the visible model and shadow from pools under this transform and records the base
		// sprite scale, which the direction code flips for right-facing clips.
		humanModel = ObjectPools.self.GetNeedObject (MType + "_image");
		humanModel.transform.parent = mTransform;
		humanModel.transform.localPosition = imagePos;
		
		mAnimation = humanModel.GetComponent<tk2dAnimatedSprite> ();
		jumpTween = GetComponent<WJ_TweenScaleEx> ();
		if(jumpTween != null)
		{
			jumpTween.SetTk2dAnimSprite(mAnimation);
        }
		
		humanShadow = ObjectPools.self.GetNeedObject ("Shadow_Human");
		humanShadowTrans = humanShadow.transform;
		humanShadowTrans.parent = mTransform;
		humanShadowTrans.localPosition = Vector3.forward;
		humanShadowTrans.GetComponent<tk2dSprite> ().scale = shadowScale;
		
		originScale = mAnimation.scale;
	}
	
	private void Awake ()
	{
		mTransform = transform;
		// 默认对象是 建造建筑的工人 （采集时会有不同的目标对象）
		mWayFinding = new WayFinding(Map.Raws,Map.Columns,targetBuildingType, this);
		// 靠近建筑边缘抄小路……
		mWayFinding.IsThroughTheCorner = true;
		
		// Without a Movement component Awake returns before InitData, so no model or shadow is
		// created.
		movement = gameObject.GetComponent<Movement>();
		if(movement == null)
		{
			UnityEngine.Debug.LogError("Line 62 ---< "+gameObject.name+" >--- | The movement is null!");
			return;
		}
		InitData ();
	}
	private void Start ()
	{
		// The shadow is passed over in Start because InitData creates it during Awake.
		movement.HumanShadowTrans = humanShadowTrans;
	}
	private void Update ()
	{
		if(IsMovement && !movement.IsStop)
		{
			preMoveIndex = (short)(moveIndex - 1);
			// preMoveIndex is the next cell along the walk; clamping keeps it at 0 on the last
			// step.
			preMoveIndex = (short)Mathf.Clamp(preMoveIndex,0,mWayFinding.MyPath.Count);
			// Records the current step's cell as the grid position before the next move is issued.
			MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw,Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
			
			// 如果用户点击了 停止采集 操作
			if(IsStopWork)
			{
				IsStopWork = false;
				IsMovement = false;
				// 回工人之家
				StartCoroutine(GoBackToHouse());
			}
			else
			{
				// 建筑边缘也会开启跳跃动画
				if(Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall)
				{
					IsJump = true;
				}
				
				// A jump reaches three cells beyond the next one. From moveIndex 10 it targets
				// cell 6, and moveIndex later drops by 4 to land there.
				tempPreMoveIndex = IsJump ? (short)(preMoveIndex - 3) : preMoveIndex;
				tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex,0,mWayFinding.MyPath.Count);
				
				// 动画表现方向
				mPlayAnimDir = CalculationAnimPlayDir(Raw,Column,Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw,Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);
				// 处理动画
				if(prePlayAnimDir != mPlayAnimDir)
				{
					switch (mPlayAnimDir)
					{
					case PlayAnimDirection.LeftTop:
						mAnimation.Play(MType + "_1_Run_LeftTop");
						mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.Left:
						mAnimation.Play(MType + "_1_Run_Left");
						mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.LeftBottom:
						mAnimation.Play(MType + "_1_Run_LeftBottom");
						mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.Top:
						mAnimation.Play(MType + "_1_Run_Top");
						mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.Bottom:
						mAnimation.Play(MType + "_1_Run_Bottom");
						mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.RightTop:
						mAnimation.Play(MType + "_1_Run_LeftTop");
						mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.Right:
						mAnimation.Play(MType + "_1_Run_Left");
						mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
						break;
					case PlayAnimDirection.RightBottom:
						mAnimation.Play(MType + "_1_Run_LeftBottom");
						mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
						break;
					}
				}
				prePlayAnimDir = mPlayAnimDir;
				
				// 跳跃
				if(IsJump)
				{
					jumpTween.duration = 1 / speed;
					Jump ();
					movement.IsJump = true;
				}
				
				// Diagonal steps, where row and column both change, use speed/0.7; straight steps
				// use speed×2; a jump divides the result by 3. With speed 1 that gives about 1.43
				// diagonal, 2 straight and about 0.67 for a straight jump.
				tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw && 
					Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column ? speed / 0.7f : speed * 2;
				// move 走了
				tempTempSpeed = IsJump ? tempSpeed / 3 : tempSpeed;
				movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position,Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position,tempTempSpeed);
				// 因为跳跃中step间隔为4,默认情况为1,所以要减
				if(IsJump)
				{
					IsJump = false;
					moveIndex -= 4;
				}
				else
					moveIndex--;
				movement.IsMovement = true;
				// At the path's end the worker either hides at the house cell when IsBackHouse is
				// set, or starts the Working coroutine by name.
				if(moveIndex <= 0) 
				{
					IsMovement = false;
					if(IsBackHouse)
					{
						moveIndex = 0;
						prePlayAnimDir = PlayAnimDirection.None;
						// Resets the grid position to path cell 0 and clears the animation
						// direction before the object is deactivated.
						MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw,Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
						gameObject.SetActiveRecursively(false);
					}
					else
					{
						StartCoroutine ("Working");
					}
				}
			}
		}
	}
	/// <summary>
	/// Entry point from the house: stores the house and the target and starts the first trip.
	/// Without a house nothing moves.
	/// </summary>
	public void Work (WorkerHouse mHouse,Building target)
	{
		M_House = mHouse;
		Target = target;
		if(M_House == null)
		{
			UnityEngine.Debug.LogWarning("Line 164 ---< "+gameObject.name+" >--- | Warning : M_House == null !");
			return;
		}
		Movement ();
	}
	// 从工人之家出发去其他地方采集
	public void ContinueWork (WorkerHouse mHouse,Building target)
	{
		// Cancels any running work or go-home coroutine before reactivating the hidden worker.
		StopAllCoroutines ();
		IsBackHouse = false;
		IsMovement = false;
		if(!gameObject.active) gameObject.SetActiveRecursively(true);
		StartCoroutine(ContinueWorkAsync(mHouse,target));
	}
	private IEnumerator ContinueWorkAsync (WorkerHouse mHouse,Building target)
	{
		M_House = mHouse;
		Target = target;
		if (M_House == null)
		{
			UnityEngine.Debug.LogWarning("Line 212 ---< "+gameObject.name+" >--- | Warning : M_House == null !");
			yield break;
		}
		// yield return 1 waits one frame; the loop then waits until Movement's IsStop is false
		// before a new path is planned.
		yield return 1;
		while(movement.IsStop) yield return 1;
		Movement ();
	}
	protected override void MovementByRawColumn (byte raw, byte column)
	{
		Raw = raw;
		Column = column;
	}
	protected override void Movement ()
	{
		// The path starts from the current grid cell, which Update and Working keep in Raw and
		// Column.
		SetBeginLocation (mWayFinding,Raw,Column);
		if(M_House == null)
		{
			UnityEngine.Debug.LogWarning("Line 198 ---< "+gameObject.name+" >--- | Warning : M_House == null !");
			return;
		}
		do
		{
			// 所有工人入口
			tempPlayAnimDir = Target.GetWorkerBuiltPosition(ref tempRaw,ref tempColumn);
		}while(preTempRaw == tempRaw && preTempColumn == tempColumn);
		preTempRaw = tempRaw;
		preTempColumn = tempColumn;
		
		SetEndLocation (mWayFinding,tempRaw,tempColumn);
		mWayFinding.IsSearchWayTarget = false;
		if (GenericPathing (mWayFinding))
		{
			IsMovement = true;
			// Update walks the path from its last index down to 0.
			moveIndex = (short)(mWayFinding.MyPath.Count - 1);
		}
		else
		{
			// 采集目标接近，但2者中间无路径
			if(IsIgnoreWall)
			{
				IsIgnoreWall = false;
				StartCoroutine(IgnoreWallMovement());
				return;
			}
		}
	}
	// 忽略最后一格墙寻路
	protected override IEnumerator IgnoreWallMovement ()
	{
		// Any value that is not a YieldInstruction waits one frame. The retry reuses the begin and
		// end cells that Movement already set.
		yield return 2;
		mWayFinding.IsSearchWayTarget = false;
		mWayFinding.IsIgnoreWall = true;
		if (GenericPathing (mWayFinding))
		{
			IsMovement = true;
			moveIndex = (short)(mWayFinding.MyPath.Count - 1);
		}
		else
		{
			// 忽略最后一格墙之后还是没路对象
			UnityEngine.Debug.Log("Line 228 ---< "+MType+".cs >--- | IgnoreWallMovement failed !");
		}
	}
	// 回工人之家
	public IEnumerator GoBackToHouse ()
	{
		if(M_House == null)
		{
			UnityEngine.Debug.LogError("Line 257 ---< "+MType+" >--- | Error : M_House == null !");
		}
		IsMovement = false;
		while(movement.IsStop) yield return 1;
		SetBeginLocation (mWayFinding,Raw,Column);
		// The house entrance is taken as the cell two columns past the house's column.
		SetEndLocation (mWayFinding,M_House.Raw,(byte)(M_House.Column + 2));
		mWayFinding.IsSearchWayTarget = false;
		if (GenericPathing (mWayFinding))
		{
			IsMovement = true;
			moveIndex = (short)(mWayFinding.MyPath.Count - 1);
			// IsBackHouse makes Update hide the worker instead of starting work when this path
			// ends.
			IsBackHouse = true;
		}
		else
		{
			GoBackToHouseIgnoreWall ();
		}
	}
	private void GoBackToHouseIgnoreWall ()
	{
		// Retries once with the last wall ignored, but only if IsIgnoreWall is set; otherwise the
		// worker stays where it is.
		if(IsIgnoreWall)
		{
			IsIgnoreWall = false;
			SetBeginLocation (mWayFinding,Raw,Column);
			SetEndLocation (mWayFinding,M_House.Raw,(byte)(M_House.Column + 2));
			mWayFinding.IsIgnoreWall = true;
			if (GenericPathing (mWayFinding))
			{
				IsMovement = true;
				moveIndex = (short)(mWayFinding.MyPath.Count - 1);
				IsBackHouse = true;
			}
		}
	}
	// 工作
	private IEnumerator Working ()
	{
		// Snaps to the work cell chosen by Movement and clears the run direction, so the next walk
		// restarts its clip.
		Raw = tempRaw;
		Column = tempColumn;
		prePlayAnimDir = PlayAnimDirection.None;
		yield return new WaitForSeconds(1/speed);
		// Integer Random.Range excludes its upper bound, so each visit runs 2, 3 or 4 work cycles
		// of workDuration seconds.
		int tempRandom = Random.Range (2,5);
		int times = 0;
		while (times < tempRandom)
		{
			if(MusicManagers.self != null)
			{
				MusicManagers.self.PlaySoldiersSound(MType,"Attack");
			}
			// Uses the facing returned by GetWorkerBuiltPosition. Only Left, Top and Right are
			// handled, with Right mirroring the Left clip.
			switch (tempPlayAnimDir)
			{
			case PlayAnimDirection.Left:
				mAnimation.Play(MType + "_1_Work_Left");
				mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
				break;
			case PlayAnimDirection.Top:
				mAnimation.Play(MType + "_1_Work_Top");
				mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
				break;
			case PlayAnimDirection.Right:
				mAnimation.Play(MType + "_1_Work_Left");
				mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
				break;
			}
			yield return new WaitForSeconds (workDuration);
			// A stop request is checked after each cycle, so it takes effect within one
			// workDuration.
			if(IsStopWork) break;
			times++;
		}
		if(IsStopWork)
		{
			IsStopWork = false;
			StartCoroutine(GoBackToHouse());
		}
		else
		{
			// Otherwise the worker heads to a different work cell around the same target.
			Movement ();
		}
	}
	public void Restart ()
	{
		// Clears the go-home flag so the next path ends in Working rather than in hiding.
		IsBackHouse = false;
		Movement ();
	}
}
