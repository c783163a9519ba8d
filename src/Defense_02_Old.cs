/*
 * Keeps a wall piece's sprite, and the gap cells to neighbouring walls, in step with the map grid.
 * The four index fields hold cells two rows or columns away. SetWall recomputes them and can open
 * or close the gap cells through OpenOrCloseBetweenWall. UpdateWallSprite then picks one of four
 * sprites from the left and top neighbours. ResetWall frees this cell and opens the gaps.
 */
using UnityEngine;

public class Defense_02_Old : DefenseBuilding {
	
	private int leftIndex = 0;//左边墙面索引
	
	private int rightIndex = 0;//右边墙面索引
	
	private int topIndex = 0;//上边墙面索引
	
	private int bottomIndex = 0;//下边墙面索引
	
	public override void SetWall ()
	{
		//获取左、右、上、下墙面一格以外的目标索引
		topIndex = WJ_Math.CalculateIndex(Raw - 2, Column, Map.Columns);
		
		bottomIndex = WJ_Math.CalculateIndex(Raw + 2, Column, Map.Columns);
		
		leftIndex = WJ_Math.CalculateIndex(Raw, Column - 2, Map.Columns);
		
		rightIndex = WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
		
		// The parameterless form only re-picks the sprite, and this is what SearchingAroundWall
		// triggers on neighbours, so for this type the update never recurses.
		UpdateWallSprite();
		
	}
	
	protected override void SetWall (bool isReset)
	{
		//获取左、右、上、下墙面一格以外的目标索引
		topIndex = WJ_Math.CalculateIndex(Raw - 2, Column, Map.Columns);
		
		bottomIndex = WJ_Math.CalculateIndex(Raw + 2, Column, Map.Columns);
		
		leftIndex = WJ_Math.CalculateIndex(Raw, Column - 2, Map.Columns);
		
		rightIndex = WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
		
		CellState cs = isReset?CellState.CLOSE:CellState.OPEN;
		
		OpenOrCloseBetweenWall(cs);
		
		UpdateWallSprite();
		
	}
	
	/// <summary>
	/// 根据左边和上边的墙设置图片
	/// </summary>
	private void UpdateWallSprite(){
		
		// Names are built from Level, e.g. "Defense_02_Old_3_WallSingle" at level 3 with no wall
		// on the left or top.
		int level = Level;
		
		string prefix = GetType().ToString() + "_" + level;
		
		bool hasLeft = Map.MapsInfos[leftIndex].M_CellState == CellState.Wall;
		
		bool hasTop = Map.MapsInfos[topIndex].M_CellState == CellState.Wall;
		
		string suffix;
		
		if(hasLeft && hasTop){
			
			suffix = "_WallLeftRightTop";
			
		}else if(hasLeft){
			
			suffix = "_WallLeftTop";
			
		}else if(hasTop){
			
			suffix = "_WallRightTop";
			
		}else{
			
			suffix = "_WallSingle";
			
		}
		
		mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(prefix + suffix);
		
	}
	
	/// <summary>
	/// 判断四周是否有墙，并设置中间格子的状态
	/// </summary>
	private void OpenOrCloseBetweenWall(CellState cs){
		
		if (Map.MapsInfos[topIndex].M_CellState == CellState.Wall) {
			
			// The cell one step away, between this wall and the neighbour two cells off, takes cs;
			// then the neighbour's sprite is refreshed.
			Map.MapsInfos[WJ_Math.CalculateIndex(Raw - 1, Column, Map.Columns)].M_CellState = cs;
			
			SearchingAroundWall(Raw - 2, Column);
			
		}
		
		if (Map.MapsInfos[bottomIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos[WJ_Math.CalculateIndex(Raw + 1, Column, Map.Columns)].M_CellState = cs;
			
			SearchingAroundWall(Raw + 2, Column);
			
		}
		
		if (Map.MapsInfos[leftIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column - 1, Map.Columns)].M_CellState = cs;
			
			SearchingAroundWall(Raw, Column - 2);
			
		}
		
		if (Map.MapsInfos[rightIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column + 1, Map.Columns)].M_CellState = cs;
			
			SearchingAroundWall(Raw, Column + 2);
			
		}
		
	}
	
	/// <summary>
	/// Stops at the first wall found at the cell; null entries in Map.WallsList are skipped.
	/// </summary>
	private void SearchingAroundWall(int raw,int column){
		
		foreach(Building building in Map.WallsList){
			
			if(building != null && building.Raw == raw && building.Column == column){
				
				building.SetWall();
				
				break;
				
			}
			
		}
		
	}
	
	protected override void ResetWall ()
	{
		gameObject.SetActiveRecursively (false);
		
		// Freed before the neighbour refresh, so walls to the right and below stop reading this
		// cell as a wall when they re-pick their sprites.
		Map.MapsInfos [WJ_Math.CalculateIndex (Raw, Column, Map.Columns)].M_CellState = CellState.OPEN;
		//获取左、右、上、下墙面一格以外的目标索引
		topIndex = WJ_Math.CalculateIndex(Raw - 2, Column, Map.Columns);
		
		bottomIndex = WJ_Math.CalculateIndex(Raw + 2, Column, Map.Columns);
		
		leftIndex = WJ_Math.CalculateIndex(Raw, Column - 2, Map.Columns);
		
		rightIndex = WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
		
		OpenOrCloseBetweenWall(CellState.OPEN);
		
	}

}
