/*
 * Defines plain data holders for map cells, no-placement rectangles, worker availability, and
 * level state and rewards, plus the Movement component. Movement interpolates a transform from one
 * point to another. SetMovement stores the endpoints and speed and resets progress. The caller
 * then sets IsMovement, and from then on Update advances the transform each frame, optionally
 * adding a jump arc and moving a shadow. When progress reaches the end, Update clears IsMovement,
 * isStop and IsJump.
 */
using UnityEngine;

/// <summary>
/// Auto-properties with no checks; Raw and Column are bytes, so cell indices range from 0 to 255.
/// </summary>
public class MapCellInfo
{
	#region 服务器
	//地图行
	public byte Raw
	{
		get;
		set;
	}
	//地图列
	public byte Column
	{
		get;
		set;
	}
	//当前地图单元格位置
	public Vector3 Position
	{
		get;
		set;
	}
	//当前地图单元格本地位置
	public Vector3 LocalPosition
	{
		get;
		set;
	}
	//单元格状态
	public CellState M_CellState
	{
			get;
			set;
	}
	//草地状态
	public LawnState M_LawnState
	{
		get;
		set;
	}
	//放下士兵
	public PutSoldierState M_PutSoldierState
	{
		get;
		set;
	}
	//放下士兵的数量
	public short M_PutCount
	{
		get;
		set;
	}
	//建筑类型
	public BuildingType M_BuildingType
	{
		get;
		set;
	}

	//当前单元格上的建筑
	public Building M_Building
	{
		get;
		set;
	}

	//当前单元格的医疗包
	public Medicament M_Medicament
	{
		get;
		set;
	}
	#endregion

	//不可放区
	public DontPutArea M_DontPutArea
	{
		get;
		set;
	}
	public bool IsUnderAttack
	{
		get;
		set;
	}
}

/// <summary>
/// Rectangle of cells given by its left-top and right-bottom raw/column indices, with the isDontPut
/// flag alongside.
/// </summary>
public class DontPutArea
{
	public bool isDontPut;
	public int raw_leftTop;
	public int column_leftTop;
	public int raw_rightBottom;
	public int column_rightBottom;
}

public class WorkerInfo
{
	public bool isHaveIdleWorker;
	public WorkerHouse mWorkerHouse;
}

public class LocalLevelInfo
{
	/// <summary>
	/// 大关卡数据
	/// </summary>
	public string bigLevelData;
	/// <summary>
	/// 小关卡数据
	/// </summary>
	public string smallLevelData;
	/// <summary>
	/// 建筑剩余血量
	/// </summary>
	public int hp;
	/// <summary>
	/// 购买次数
	/// </summary>
	public int buyCount;
	/// <summary>
	/// 恢复时间
	/// </summary>
	public int recoverTime;
}

public class LocalLevelGets
{
	public int golds;
	public int elixirs;
	public int exp;
	public string equipInfo;
}

public class Movement : MonoBehaviour
{
	private Transform mTransform;
	//是否正在移动中
	private bool isStop;
	//是否在发生转勾状态
	private bool isJump = false;
	/// <summary>
	/// Progress along the path, 0 at from and 1 at to; each frame adds speed × deltaTime, so speed
	/// 2 finishes in 0.5 s.
	/// </summary>
	private float factor = 0.0f;
	private float speed = 0.0f;
	private float jumpHeight = 1.2f;
	private float jumpFactor = 0.0f;
	private float tempY = 0.0f;
	private float tempY_from = 0.0f;
	private float tempY_to = 0.0f;
	private Vector3 from = Vector3.zero;
	private Vector3 to = Vector3.zero;


	public bool IsMovement
	{
		get;
		set;
	}
	public bool IsJump
	{
		get
		{
			return isJump;
		}
		set
		{
			isJump = value;
			// The arc's endpoints are captured here, so changing JumpHeight mid-jump only affects
			// the next jump.
			if (isJump)
			{
				tempY_from = 0;
				tempY_to = JumpHeight;
			}
		}
	}
	public float JumpHeight
	{
		get
		{
			return jumpHeight;
		}
		set
		{
			jumpHeight = value;
		}
	}
	public bool IsStop
	{
		get
		{
			return isStop;
		}
		set
		{
			isStop = value;
		}
	}
	public bool IsGiantMan
	{
		get;
		set;
	}

	public Transform HumanShadowTrans
	{
		get;
		set;
	}
	public ShadowFollowMode M_ShadowFollowMode
	{
		get;
		set;
	}

	private void Awake()
	{
		mTransform = transform;
		
		if (mTransform == null)
		{
			Debug.LogError("Line 94 ---< Movement.cs >--- | Error : the Movement class is not binding gameobject!");
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (IsMovement)
		{
			factor += speed * Time.deltaTime;
			factor = Mathf.Clamp01(factor);

			tempY = IsJump ? JumpHeight : 0;
			if (IsJump)
			{
				//跳跃高度处理
				jumpFactor = factor;
				jumpFactor = Mathf.Clamp01(jumpFactor);
				// Sine of factor × π goes 0 → 1 → 0 over the move: with JumpHeight 1.2, factor
				// 0.25 lifts about 0.85 and factor 0.5 lifts the full 1.2.
				jumpFactor = Mathf.Sin(jumpFactor * Mathf.PI);
				tempY = tempY_from * (1 - jumpFactor) + tempY_to * jumpFactor;
			}
			if (IsGiantMan)
			{
				mTransform.position =
					new Vector3(
						from.x * (1 - factor) + to.x * factor,
						from.y * (1 - factor) + to.y * factor + tempY,
						from.z * (1 - factor) + (to.z - 0.01f) * factor);//为了让小兵更换遮罩

			}
			else
			{
				mTransform.position =
					new Vector3(
						from.x * (1 - factor) + to.x * factor,
						from.y * (1 - factor) + to.y * factor + tempY,
						from.z * (1 - factor) + to.z * factor);
			}

			//移动阴影
			if (HumanShadowTrans != null)
			{
				// Dweller shadows follow the ground path without the arc, shifted left by half the
				// lift and aiming 0.01 past the target z; Soldier shadows copy the mover's x and y
				// at z 0.
				if (M_ShadowFollowMode == ShadowFollowMode.Dweller)
				{
					HumanShadowTrans.position =
						new Vector3(
							from.x * (1 - factor) + to.x * factor - tempY * 0.5f,
							from.y * (1 - factor) + to.y * factor,
							from.z * (1 - factor) + (to.z + 0.01f) * factor);
				}
				else if (M_ShadowFollowMode == ShadowFollowMode.Soldier)
				{
					HumanShadowTrans.position = new Vector3(mTransform.position.x,mTransform.position.y,0);
				}
			}

			// Clamp01 lets factor reach 1, so the move ends on the arrival frame and the next
			// SetMovement starts clean.
			if (factor >= 0.999f)
			{
				IsMovement = false;
				isStop = false;
				IsJump = false;
			}
		}
	}

	/// <summary>
	/// Restarts progress at 0; nothing moves until the caller also sets IsMovement.
	/// </summary>
	public void SetMovement(Vector3 from, Vector3 to, float speed)
	{
		isStop = true;
		this.from = from;
		this.to = to;
		this.speed = speed;
		factor = 0;
	}
}
