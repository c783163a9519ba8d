/*
 * Runs a grid A* search for one Human or ArmyMan. The unit either walks to a fixed end cell or,
 * when IsSearchWayTarget is set, stops at the first reachable cell of the wanted building type.
 * Callers set the flags, then call SetBeginLocation, SetEndLocation and BeginAutoPathing; on true,
 * MyPath holds the route stored end first. Each round, FindSmall_F_Value pops the lowest-f open
 * cell, and SearchAroundFor8 hands each in-bounds neighbour to Calculate_H_Value, which prices it
 * by wall state. The search state lives in per-cell A_StarInfo entries plus the open and close
 * lists, and Reset wipes it after a finished search.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WayFinding : AI  
{
	#region Attribute

	/// <summary>
	/// 距離成本：平行或垂直成本
	/// </summary>
	const byte widthLength = 10;

	/// <summary>
	/// 距離成本：平行或垂直成本
	/// </summary>
	const byte heightLength = 10;

	/// <summary>
	/// 距離成本：對角線成本
	/// </summary>
	const byte diagonalLength = 14;

	/// <summary>
	/// 最大迴圈(尋路)次數
	/// </summary>
	private int maxSearchCount = 3000;

	/// <summary>
	/// 牆壁兩倍(因由軍隊尋路脫扯於建築)
	/// </summary>
	const int wallFactor = 30;
	
	/// <summary>
	/// 紀錄每個GameMapInfo所對應A*演算法的相關參數
	/// </summary>
	private A_StarInfo[] aStarInfoArray;

	/// <summary>
	/// 尋路目標的建築類型
	/// </summary>
	private BuildingType targetBuildingType;
	
	/// <summary>
	/// 初始化為false
	/// </summary>
	private bool isFindTargetBuilding = false;

	// 避免發生找不到別人卻把自己的目標也清的bug（原先找到無法到達的目標時會將自己的目標清掉）
	private bool isFindAgain = false;

	/// <summary>
	/// 指定目標所在的「列」
	/// </summary>
	private byte end_raw = 0;

	/// <summary>
	/// 指定目標所在的「行」
	/// </summary>
	private byte end_column = 0;

	/// <summary>
	/// 而目前移動位址的「列」
	/// </summary>
	private byte cur_raw = 0;

	/// <summary>
	/// 而目前移動位址的「行」
	/// </summary>
	private byte cur_column = 0;

	/// <summary>
	/// 印路開啟列表
	/// </summary>
	private List<short> openList;

	/// <summary>
	/// 尋路關閉列表
	/// </summary>
	private List<short> closeList;

	/// <summary>
	/// 最終路徑
	/// </summary>
	private List<short> myPath;

	/// <summary>
	/// 起點index
	/// </summary>
	private short beginIndex;

	/// <summary>
	/// 終點index
	/// </summary>
	private short endIndex;

	/// <summary>
	/// 父節點index
	/// </summary>
	private short parentIndex;

	/// <summary>
	/// 暫存index
	/// </summary>
	private short tempIndex = 0;

	/// <summary>
	/// 暫存widthLength
	/// </summary>
	private short tempWidthLength;

	/// <summary>
	/// 暫存heightLength
	/// </summary>
	private short tempHeightLength;

	/// <summary>
	/// 暫存diagonalLength
	/// </summary>
	private short tempDiagonalLength;

	/// <summary>
	/// 暫存牆壁兩倍
	/// </summary>
	private int tempWallFactor;
	#endregion

	#region Constructor
	public WayFinding (byte tempRaws, byte tempColumns, BuildingType targetBuildingType, Human human) : base (tempRaws,tempColumns)
	{
		// Holds one entry per grid cell, addressed by the same WJ_Math.CalculateIndex value that
		// indexes mapsInfos.
		aStarInfoArray = new A_StarInfo[Raws * Columns];
		
		end_raw = 0;
		end_column = 0;
		cur_raw = 0;
		cur_column = 0;
		
		tempIndex = 0;

		// Sets the expansion budget to the full cell count in Level battles, otherwise 30% of it;
		// a 40 by 40 map gives 1600 or 480 expansions.
		maxSearchCount = Map.M_BattleMode == BattleMode.Level ? Map.Raws * Map.Columns : (int)(Map.Raws * Map.Columns * 0.3f) ;
		
		// The other constructor sets mArmyMan instead; whichever owner is non-null gets
		// IsIgnoreWall when the budget runs out.
		mHuman = human;
		this.targetBuildingType = targetBuildingType;

		openList = new List<short>();
		closeList = new List<short>();
		myPath = new List<short> ();
	}

	public WayFinding (byte tempRaws, byte tempColumns, BuildingType targetBuildingType, ArmyMan armyMan) : base (tempRaws,tempColumns) 
	{
		aStarInfoArray = new A_StarInfo[Raws * Columns];
		
		end_raw = 0;
		end_column = 0;
		cur_raw = 0;
		cur_column = 0;

		tempIndex = 0;
		
		maxSearchCount = Map.M_BattleMode == BattleMode.Level ? Map.Raws * Map.Columns : (int)(Map.Raws * Map.Columns * 0.3f) ;
		
		// The building-target outcomes in SetAutoPathing write TargetBuilding and
		// IsFindTargetAgain on this ArmyMan.
		mArmyMan = armyMan;
		this.targetBuildingType = targetBuildingType;
		
		openList = new List<short>();
		closeList = new List<short>();
		myPath = new List<short> ();
	}
	#endregion
	
	#region Method

	/// <summary>
	/// index結尾到起始的路徑
	/// </summary>
	/// <value>My path.</value>
	public List<short> MyPath 
	{
		get 
		{
			// Returns null rather than an empty list. Only GenerateAutoPathing clears or fills
			// myPath, so a failed search leaves the previous route here.
			if (myPath.Count == 0) 
			{
				Debug.LogWarning ("Line 86 ---< AI.cs >--- MyPath.Count == 0 !");
				return null;
			}
			return myPath;
		}
	}

	/// <summary>
	/// 牆壁可否轉彎尋路（避免繞出攻擊範圍、避免有時人或軍隊會穿過牆壁）
	/// True：掛上牆尋路 False：避免掛上牆尋路
	/// </summary>
	/// <value><c>true</c> if this instance is through the corner; otherwise, <c>false</c>.</value>
	public bool IsThroughTheCorner { get; set; }

	/// <summary>
	/// !!!是否有搜到目標
	/// </summary>
	/// <value><c>true</c> if this instance is search way target; otherwise, <c>false</c>.</value>
	public bool IsSearchWayTarget { get; set; }
	
	/// <summary>
	/// 是否無視牆壁路徑，若無視，會增加牆壁耗損值需優先攻破
	/// </summary>
	/// <value><c>true</c> if this instance is ignore wall; otherwise, <c>false</c>.</value>
	public bool IsIgnoreWall { get; set; }

	/// <summary>
	/// 無視不可走區域
	/// </summary>
	/// <value><c>true</c> if this instance is ignore close; otherwise, <c>false</c>.</value>
	public bool IsIgnoreClose { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether temporary ignore close.
	/// </summary>
	/// <value><c>true</c> if this instance is ignore close; otherwise, <c>false</c>.</value>
	public bool IsTempIgnoreClose { get; set; }

	/// <summary>
	/// 設置A*演算法的起始坐標
	/// </summary>
	/// <param name="raw">開始點的「列」</param>
	/// <param name="column">開始點的「行」</param>
	public void SetBeginLocation (byte raw, byte column)
	{
		// Must run before every search. Reset sets every parent to 0, and the parent of -1 written
		// here is the only thing that stops the chain walk in GenerateAutoPathing.
		beginIndex = WJ_Math.CalculateIndex (raw, column, Columns);
		parentIndex = beginIndex;
		aStarInfoArray[beginIndex].parent = -1;
	}

	/// <summary>
	/// 設置A*演算法的結束坐標
	/// </summary>
	/// <param name="raw">結束點的「列」</param>
	/// <param name="column">結束點的「行」</param>
	public void SetEndLocation (byte raw, byte column)
	{
		// end_raw and end_column are what SetAutoPathing compares with each popped cell. endIndex
		// feeds h and may be moved to a building cell during the search.
		end_raw = raw;
		end_column = column;
		endIndex = WJ_Math.CalculateIndex (raw, column, Columns);
	}

	/// <summary>
	/// clone the shortest path
	/// </summary>
	public bool BeginAutoPathing ()
	{
		return SetAutoPathing ();
	}

	/// <summary>
	/// 清空暫存陣列(openList、closeList)
	/// </summary>
	private void Reset ()
	{
		// Also clears IsIgnoreWall and IsTempIgnoreClose and zeroes the end, so the flags and
		// SetEndLocation must be set again before the next search.
		end_raw = 0;
		end_column = 0;
		beginIndex = 0;
		endIndex = 0;
		parentIndex = 0;
		tempIndex = 0;

		openList.Clear ();
		closeList.Clear ();

		IsIgnoreWall = false;
		IsTempIgnoreClose = false;

		ResetAllPoints ();
	}

	/// <summary>
	/// 在所有搜尋之前需重設暫存參數
	/// </summary>
	private void ResetAllPoints ()
	{
		// 還原所有座標點參數為初始
		for (int i = 0; i != aStarInfoArray.Length; i++) 
		{
			aStarInfoArray[i].f = 0;
			aStarInfoArray[i].g = 0;
			aStarInfoArray[i].h = 0;
			aStarInfoArray[i].listState = ListState.NONE;	
			aStarInfoArray[i].parent = 0;
		}
	}

	/// <summary>
	/// 開始尋路
	/// </summary>
	/// <returns><c>true</c>, 若有尋找到路徑, <c>false</c> 若無尋找到路徑.</returns>
	private bool SetAutoPathing() 
	{
		// 迭代次數
		short iterations = 0;
		// 將起始位置加掛在計算清單中
		openList.Add (beginIndex);

		// Set only by popping the end cell or by Calculate_H_Value reaching a target building; an
		// emptied open list leaves it false.
		bool isFound = false;

		// 開始迭代搜尋路徑
		while (openList.Count != 0) 
		{
			// 尋找清單內正確開啟關閉參數後F值母數最小(最佳路徑)的位址
			FindSmall_F_Value ();

			// 隨時檢查是否已達終點
			if (cur_raw == end_raw && cur_column == end_column) 
			{
				isFound = true;
				break;
			}

			// 利用當時最佳母數加掛8個方位的座標，來計算等等繼續尋找F值母數最小(最佳路徑)的位址
			SearchAroundFor8 (cur_raw, cur_column);

			// 若有找到建築物 則找到路徑
			if (isFindTargetBuilding) 
			{
				isFound = true;
				break;
			}
			// 最大搜尋次數
			iterations ++;

			// 無法走動的位址就無法搜尋到終點
			if (iterations >= maxSearchCount) 
			{
				// 清空暫存
				openList.Clear ();
				closeList.Clear ();
				// 還原所有座標點參數為初始
				ResetAllPoints ();

				// Unlike Reset, this keeps the start marked with parent -1 and leaves endIndex and
				// the ignore flags as they are.
				parentIndex = beginIndex;
				aStarInfoArray[beginIndex].parent = -1;
				tempIndex = 0;

				// 無法連通 設置允許路徑走牆壁 找最短路徑繞牆壁（以達最終目標）
				if (mHuman != null) 
				{
					// Hitting the budget counts as no route: the owner gets IsIgnoreWall = true
					// and no path is built.
					mHuman.IsIgnoreWall = true;
				}

				if (mArmyMan != null) 
				{
					mArmyMan.IsIgnoreWall = true;
				}
				return false;
			}
		}

		// 沒有路徑可抵達目標 結束尋路
		if (!isFound) 
		{
			// 清空暫存
			Reset ();
			
			// 尋路失敗 ，將飛行軍設置為尋找飛行目標（避免飛行軍也去找地面目標）
			if (mArmyMan!=null && mArmyMan.M_SoldierStatus == SoldierStatus.Defense) 
			{
				// Of the two owners, only a defending ArmyMan reacts to an exhausted open list, by
				// switching to IsFindFlyTarget.
				mArmyMan.IsFindFlyTarget = true;
			}

			return false;
		} 
		// 找到建築物 找到路徑
		else 
		{
			if (isFindTargetBuilding) 
			{
				// 建築物列表只有一個
				isFindTargetBuilding = false;

				// 若要換目標
				if (isFindAgain) 
				{
					// 避免發生找不到別人卻把自己的目標也清的bug（原先找到無法到達的目標時會將自己的目標清掉）
					isFindAgain = false;
					// The reached building differs from the one at the original end cell. It
					// becomes the new TargetBuilding with IsFindTargetAgain set, and false is
					// returned with no path built.
					mArmyMan.IsFindTargetAgain = true;
					mArmyMan.TargetBuilding = mapsInfos[endIndex].M_Building;

					Reset ();
					return false;
				} 
				// 若不換目標
				else 
				{
					// The reached building is the one at the original end cell, so the path is
					// built and the unit aims at it.
					mArmyMan.IsFindTargetAgain = false;
					// 產生路徑
					GenerateAutoPathing (true);
				}
			} 
			// 找到終點 找到路徑
			else 
			{
				if (mArmyMan!=null) 
				{
					mArmyMan.IsFindTargetAgain = false;
				}

				// 產生路徑
				GenerateAutoPathing (false);
			}
		}

		// 清空暫存
		Reset ();

		return true;
	}

	/// <summary>
	/// 產生生路徑
	/// </summary>
	/// <param name="changeTarget">Change target.</param>
	private void GenerateAutoPathing (bool changeTarget)
	{
		// 結束點位置
		tempIndex = endIndex;
		// Walks parent links back from endIndex until the start's -1, so myPath runs end to start.
		// For example, parents 7→6, 6→5 and 5→-1 give [7, 6, 5].
		myPath.Clear ();

		// 實例化用來記錄路徑的array
		if (changeTarget) 
		{
			// The attack direction compares the building's own row and column with those of the
			// reached cell.
			mArmyMan.TargetBuilding = mapsInfos[endIndex].M_Building;
			mArmyMan.M_BuildingReceiveAttackDirection = 
				mArmyMan.CalculateBuildingReceiveAttackDirection (
					mArmyMan.TargetBuilding.Raw, mArmyMan.TargetBuilding.Column, 
					mapsInfos[endIndex].Raw, mapsInfos[endIndex].Column);
		}

		myPath.Add (endIndex);
		// 複製最短路徑起自終點至起始點的位置value
		while (aStarInfoArray[tempIndex].parent > -1) 
		{
			myPath.Add (aStarInfoArray[tempIndex].parent);
			tempIndex = aStarInfoArray[tempIndex].parent;
		}
	}

	/// <summary>
	/// 計算F值取最小值(最佳路徑)
	/// </summary>
	private void FindSmall_F_Value ()
	{
		// 若為起始清單(起點)塞起始座標(0)，若有搜尋過會開始計算開啟列表中的最小F值
		int tempFValue = openList.Count == 0 ? 0 : aStarInfoArray[openList[0]].f;

		#region 尋找Open列表中最小的F值(存最小父類在temp)
		// 暫存尚未檢查過的最佳路徑
		tempIndex = 0;
		// 開始尋找最小F值 (把目前清單內最佳路徑存進NowPosition(OpenList中最小F值的啟始位置))
		for (short i = 1; i != openList.Count; i++) 
		{
			// Scans linearly for the lowest f, and the strict > keeps the earliest entry on ties.
			// Here tempIndex is a position in openList, not a cell index. The open list must be
			// non-empty, which the while condition in SetAutoPathing ensures.
			if (tempFValue > aStarInfoArray[openList[i]].f) 
			{
				tempFValue = aStarInfoArray[openList[i]].f;
				tempIndex = i;
			}
		}
		#endregion
		
		// 將本次搜尋到的(最佳路徑)清單中的座標值
		parentIndex = openList[tempIndex];

		// 將本次搜尋到的(最佳路徑)加入至Close列表
		closeList.Add (openList [tempIndex]);
		// Marking the cell CLOSE makes Calculate_H_Value skip it later. parentIndex, set above, is
		// the cell whose neighbours the next SearchAroundFor8 prices.
		aStarInfoArray[openList[tempIndex]].listState = ListState.CLOSE;

		// 記錄最佳路徑該座標值
		cur_raw = mapsInfos[openList[tempIndex]].Raw;
		cur_column = mapsInfos[openList[tempIndex]].Column;

		// 將原本在Open列表內的位址移除
		openList.RemoveAt (tempIndex);
	}

	/// <summary>
	/// 搜尋本座標周圍八個方位
	/// </summary>
	/// <param name="raw">的「列」.</param>
	/// <param name="column">Column.</param>
	private void SearchAroundFor8 (byte raw, byte column) 
	{
		#region 搜尋重點影響尋找時間為點擊的建築物大小
		// Each neighbour is tried only inside the grid, so the byte casts stay in range. The
		// anchor names where the neighbour sits: column - 1 is leftMiddle, raw - 1 is middleTop.
		if (column > 0) 
		{
			tempIndex = WJ_Math.CalculateIndex (raw, (byte)(column - 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.leftMiddle);
		}
		
		if (column < Columns - 1) 
		{
			tempIndex = WJ_Math.CalculateIndex (raw, (byte)(column + 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.rightMiddle);
		}
		
		if (raw > 0) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw - 1), column, Columns);
			Calculate_H_Value (tempIndex, PointAnchor.middleTop);
		}
		
		if (raw < Raws - 1) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw + 1), column, Columns);
			Calculate_H_Value (tempIndex, PointAnchor.middleBottom);
		}
		
		// The diagonals come after the four straight neighbours, and Calculate_H_Value may still
		// reject them through AroundWallMove.
		if (column > 0 && raw > 0) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw - 1), (byte)(column - 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.leftTop);
		}
		
		if (column < Columns - 1 && raw < Raws - 1) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw + 1), (byte)(column + 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.rightBottom);
		}
		
		if (column > 0 && raw < Raws - 1) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw + 1), (byte)(column - 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.leftBottom);
		}
		
		if (column < Columns - 1 && raw > 0) 
		{
			tempIndex = WJ_Math.CalculateIndex ((byte)(raw - 1), (byte)(column + 1), Columns);
			Calculate_H_Value (tempIndex, PointAnchor.rightTop);
		}
		#endregion
	}

	/// <summary>
	/// 計算H值
	/// </summary>
	/// <param name="tempIndex">Temp index.</param>
	/// <param name="pAnchor">List index.</param>
	private void Calculate_H_Value (short tempIndex, PointAnchor pAnchor)
	{
		// 已在關閉列表就跳出
		if (aStarInfoArray[tempIndex].listState == ListState.CLOSE)
			return;
		
		// 不可走區域就跳出
		if (!IsIgnoreClose &&
			!IsTempIgnoreClose &&
			mapsInfos[tempIndex].M_CellState == CellState.CLOSE)
			return;
		
		#region 確認路徑若路徑能抵達目標指定建築物
		// 路徑能抵達目標指定建築物
		if (IsSearchWayTarget && 
			mapsInfos[tempIndex].M_BuildingType != BuildingType.None) 
		{	

			// A match is a cell of targetBuildingType or, with All, any building except Wall and
			// Obstacle. It is tested before the open state, and the rest of this SearchAroundFor8
			// call still runs, so a later matching neighbour replaces endIndex again.
			if (mapsInfos[tempIndex].M_BuildingType == targetBuildingType ||
				(targetBuildingType == BuildingType.All // 搜尋所有建築 
			    && mapsInfos[tempIndex].M_BuildingType != BuildingType.Wall 
			    && mapsInfos[tempIndex].M_BuildingType != BuildingType.Obstacle)) 
			{
				// 提示避免發生找不到別人卻把自己的目標也清的bug（原先找到無法到達的目標時會將自己的目標清掉）
				isFindAgain = mapsInfos[tempIndex].M_Building == mapsInfos[endIndex].M_Building ? false : true ;
				// 替代原先終點位置 
				endIndex = tempIndex;
				// 提示有搜尋到路徑能抵達目標
				isFindTargetBuilding = true;
				// 將暫存位置的父點改成結束點位置的父點（生成路徑才不會漏掉中間一段）
				aStarInfoArray[endIndex].parent = parentIndex;
				// No g, h or open entry is written: the building cell only needs its parent link
				// for GenerateAutoPathing.
				return;
			}
		}
		#endregion
		
		// On the first visit the cell is priced and opened; the else branch only lowers g for a
		// cell already open.
		if (aStarInfoArray[tempIndex].listState != ListState.OPEN) 
		{
			#region 若有牆壁 判斷是否可不折角走過去
			// Unless IsThroughTheCorner is set, a diagonal step that would clip a CLOSE cell on
			// either shared side is dropped. Straight steps always pass this test.
			if (!IsThroughTheCorner && AroundWallMove (tempIndex, pAnchor)) 
			{
				return;
			}
			#endregion
			
			#region 尋找周圍座標的點放置於Open列表(尚未檢查，等下會檢查是否有更佳的方法)
			// 若可改變線路(撞牆判斷) 隨時將尚未檢查過的添加到Open列表中
			// 若牆壁沒被破壞 牆壁最小單位為Wall (被攻擊到會把單位改為Ground)
			if (!IsIgnoreWall && 
			    mapsInfos[tempIndex].M_CellState == CellState.Wall) 
			{
				// Step cost scales with the cell being entered. Ground uses factor 2 (20 straight,
				// 28 diagonal), an intact wall 30 (300, 420) and an attacked wall 10 (100, 140).
				// With IsIgnoreWall, walls take the ground factor and any attacked cell takes 1
				// (10, 14).
				tempWallFactor = mapsInfos[tempIndex].IsUnderAttack ? 
					10 : wallFactor;

				tempWidthLength = (short)(widthLength * tempWallFactor);
				tempHeightLength = (short)(heightLength * tempWallFactor);
				tempDiagonalLength = (short)(diagonalLength * tempWallFactor);
			} 
			else 
			{
				tempWallFactor = IsIgnoreWall && mapsInfos[tempIndex].IsUnderAttack ? 
					1 : 2;

				tempWidthLength = (short)(widthLength * tempWallFactor);
				tempHeightLength = (short)(heightLength * tempWallFactor);
				tempDiagonalLength = (short)(diagonalLength * tempWallFactor);
			}

			openList.Add (tempIndex);
			aStarInfoArray[tempIndex].listState = ListState.OPEN;
			#endregion
			
			#region 紀錄來時路徑父節點
			// 記錄此起始點的路徑
			aStarInfoArray[tempIndex].parent = parentIndex;
			#endregion

			#region 檢查周圍八方座標位置是否為關閉清單，若不是才計算座標參數
			// Diagonal anchors add tempDiagonalLength and straight ones add the width or height
			// length. For example, parent g 40 plus a diagonal ground step gives 68.
			switch (pAnchor) 
			{
				case PointAnchor.leftTop:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempDiagonalLength);
					break;
				case PointAnchor.middleTop:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempHeightLength);
					break;
				case PointAnchor.rightTop:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempDiagonalLength);
					break;
				case PointAnchor.leftMiddle:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempWidthLength);
					break;
				case PointAnchor.rightMiddle:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempWidthLength);
					break;
				case PointAnchor.leftBottom:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempDiagonalLength);
					break;
				case PointAnchor.middleBottom:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempHeightLength);
					break;
				case PointAnchor.rightBottom:
					aStarInfoArray[tempIndex].g = 
						(short)(aStarInfoArray[parentIndex].g + tempDiagonalLength);
					break;
			}

			int tempRaw = Mathf.Abs (mapsInfos[tempIndex].Raw - mapsInfos[endIndex].Raw);
			int tempColumn = Mathf.Abs (mapsInfos[tempIndex].Column - mapsInfos[endIndex].Column);

			// h is the Manhattan distance to endIndex at 20 per cell, matching a straight ground
			// step. A cell 3 rows and 4 columns away gives (30 + 40) * 2 = 140.
			aStarInfoArray[tempIndex].h = (short)((tempRaw * 10 + tempColumn * 10) * 2);
			aStarInfoArray[tempIndex].f = (short)(aStarInfoArray[tempIndex].g + aStarInfoArray[tempIndex].h);		
			#endregion
		} 
		else 
		{
			// 若牆壁沒被破壞 牆壁最小單位為Wall (被攻擊到會把單位改為Ground)
			if (!IsIgnoreWall && 
			    mapsInfos[tempIndex].M_CellState == CellState.Wall) 
			{
				// Same pricing as on a first visit, so tempG below is compared with g on equal
				// terms.
				tempWallFactor = mapsInfos[tempIndex].IsUnderAttack ? 
					10 : wallFactor;

				tempWidthLength = (short)(widthLength * tempWallFactor);
				tempHeightLength = (short)(heightLength * tempWallFactor);
				tempDiagonalLength = (short)(diagonalLength * tempWallFactor);
			} 
			else 
			{
				tempWallFactor = IsIgnoreWall && mapsInfos[tempIndex].IsUnderAttack ? 
					1 : 2;

				tempWidthLength = (short)(widthLength * tempWallFactor);
				tempHeightLength = (short)(heightLength * tempWallFactor);
				tempDiagonalLength = (short)(diagonalLength * tempWallFactor);
			}

			// 如果開啟列內，把換算空間加給新的F值
			// g => 兩點距離，暫存這次的距離，如果more then 搜尋到的距離，更新最新的距離（找較小者的隨時更新路徑）

			#region 已經在Open列表內的話 判斷並如果可能 把起點改為父點(尋找到較短路徑) && 檢查周圍八方座標位置是否為關閉清單，若不是才計算座標參數
			int tempG = 0;
			// tempG is the g this cell would get through the current parentIndex. It is held as
			// int and narrowed only when stored.
			switch (pAnchor) 
			{
				case PointAnchor.leftTop:
					tempG = aStarInfoArray[parentIndex].g + tempDiagonalLength;
					break;
				case PointAnchor.middleTop:
					tempG = aStarInfoArray[parentIndex].g + tempHeightLength;
					break;
				case PointAnchor.rightTop:
					tempG = aStarInfoArray[parentIndex].g + tempDiagonalLength;
					break;
				case PointAnchor.leftMiddle:
					tempG = aStarInfoArray[parentIndex].g + tempWidthLength;
					break;
				case PointAnchor.rightMiddle:
					tempG = aStarInfoArray[parentIndex].g + tempWidthLength;
					break;
				case PointAnchor.leftBottom:
					tempG = aStarInfoArray[parentIndex].g + tempDiagonalLength;
					break;
				case PointAnchor.middleBottom:
					tempG = aStarInfoArray[parentIndex].g + tempHeightLength;
					break;
				case PointAnchor.rightBottom:
					tempG = aStarInfoArray[parentIndex].g + tempDiagonalLength;
					break;
			}

			// An open cell is re-parented only when going through the current parent is strictly
			// cheaper and, unless IsThroughTheCorner, the step cuts past no CLOSE corner; h never
			// changes, so f moves by the same amount as g.
			if (tempG < aStarInfoArray[tempIndex].g && 
			    (IsThroughTheCorner || !AroundWallMove (tempIndex, pAnchor))) 
			{
				// 塞入父節點
				aStarInfoArray[tempIndex].parent = parentIndex;
				aStarInfoArray[tempIndex].g = (short)tempG;
				aStarInfoArray[tempIndex].f = (short)(tempG + aStarInfoArray[tempIndex].h);					
			}				
			#endregion
		}
	}


	/// <summary>
	/// ShellSort
	/// </summary>
	private void ShellSort ()
	{
		// 計算次數
		short iter = 0;
		short current, posi;
		short increment;
		
		#region 排序清單Open
		// 暫存起始座標
		short tempPosi = 1;
		
		// 暫存清單最後面位置
		increment = (short)(openList.Count);
		// Sorts openList by ascending f using gaps of increment / 3 + 1 down to 1. Ten entries
		// give gaps 4, 2 and 1, and the last pass is a plain insertion sort.
		do {
			// 平均分群
			increment = (short)(increment / 3 + 1);
			// 選擇項(依公差法，反序分群索引遞增)
			for (current = increment; current != openList.Count; current++) 
			{
				// 若分群內反序較大值比對前一個反序較小值
				// 將最小的往Open列表最前面塞
				if (aStarInfoArray[openList[current]].f < aStarInfoArray[openList[current - increment]].f) 
				{
					// 把目前反序較大值存進暫存當作，下次跟比較小的比
					tempPosi = openList[current];
					// 決定下次另外一邊暫存的位置
					posi = (short)(current - increment);
					// 當暫存較大值比前存較小的還小時
					// posi向從開啟清單末往前走，直到暫存反序或左邊較大值被取代位置
					// 暫存較大值剩的位置每次塞上一個
					while (posi >= 0 && aStarInfoArray[openList[posi]].f > aStarInfoArray[tempPosi].f) 
					{
						// Shifts entries with a larger f one gap to the right until the held
						// cell's slot is found.
						openList[posi + increment] = openList[posi];
						posi = (short)(posi - increment);
					}
					// /暫存較大值剩的位置為空或左邊較大值被取代了塞入暫存較大值
					openList[posi + increment] = tempPosi;
				}
			}
			iter++;
		} while (increment > 1);
		#endregion
	}

	/// <summary>
	/// 是否需要轉彎
	/// </summary>
	/// <param name="index">座標index.</param>
	/// <param name="pAnchor">起始座標方位.</param>
	/// <returns><c>true</c>, if around wall move was ased, <c>false</c> otherwise.</returns>
	private bool AroundWallMove(short index, PointAnchor pAnchor)
	{
		// For a diagonal neighbour, checks the two cells it shares with the current cell by
		// stepping one row and one column back toward it. Only CellState.CLOSE blocks, and
		// straight anchors fall through to false. The method overwrites the tempIndex field.
		switch(pAnchor)
		{
			case PointAnchor.leftTop:
				tempIndex = WJ_Math.CalculateIndex (mapsInfos[index].Raw, 
				                                    (byte)(mapsInfos[index].Column + 1), Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				
				tempIndex = WJ_Math.CalculateIndex ((byte)(mapsInfos[index].Raw + 1), 
				                                    mapsInfos[index].Column, Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				break;
			case PointAnchor.rightTop:
				tempIndex = WJ_Math.CalculateIndex (mapsInfos[index].Raw, 
				                                    (byte)(mapsInfos[index].Column - 1), Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				
				tempIndex = WJ_Math.CalculateIndex ((byte)(mapsInfos[index].Raw + 1), 
				                                    mapsInfos[index].Column, Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				break;
			case PointAnchor.leftBottom:
				tempIndex = WJ_Math.CalculateIndex (mapsInfos[index].Raw, 
				                                    (byte)(mapsInfos[index].Column + 1), Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				
				tempIndex = WJ_Math.CalculateIndex ((byte)(mapsInfos[index].Raw - 1), 
				                                    mapsInfos[index].Column, Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				break;
			case PointAnchor.rightBottom:
				tempIndex = WJ_Math.CalculateIndex (mapsInfos[index].Raw, 
				                                    (byte)(mapsInfos[index].Column - 1), Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				
				tempIndex = WJ_Math.CalculateIndex ((byte)(mapsInfos[index].Raw - 1), 
				                                    mapsInfos[index].Column, Columns);
				if (mapsInfos[tempIndex].M_CellState == CellState.CLOSE) 
				{
					return true;
				}
				break;
		}
		return false;
	}
	#endregion
}
