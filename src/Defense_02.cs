/*
 * Keeps a wall piece's sprite, and the grid cells between it and neighbouring walls, in step with
 * the map. Wall pieces sit two cells apart: topIndex, bottomIndex, leftIndex and rightIndex hold
 * the flat indexes of the cells two rows or columns away. The cell one step between is opened or
 * closed when a wall stands there. The sprite depends only on whether the left and top neighbours
 * are walls. SearchingAroundWall passes changes on by making the matching wall in Map.WallsList
 * rerun its SetWall().
 */
using LitJson;
using UnityEngine;




public class Defense_02 : DefenseBuilding {
	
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
		//判断目标是否有墙存在
		if (Map.MapsInfos[leftIndex].M_CellState == CellState.Wall && Map.MapsInfos[topIndex].M_CellState == CellState.Wall) {
			
			// Sprite names are type name, ImageLevel and suffix, e.g. "Defense_02_2_WallLeftTop"
			// at ImageLevel 2. The both-walls case is tested first so it wins over a single side.
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallLeftRightTop");
			
		}else if(Map.MapsInfos[leftIndex].M_CellState == CellState.Wall){
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallLeftTop");
			
		}else if(Map.MapsInfos[topIndex].M_CellState == CellState.Wall){
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallRightTop");
			
		}else{
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallSingle");
			
		}
		
	}
	
	protected override void SetWall (bool isReset)
	{
		//获取左、右、上、下墙面一格以外的目标索引
		topIndex = WJ_Math.CalculateIndex(Raw - 2, Column, Map.Columns);
		
		bottomIndex = WJ_Math.CalculateIndex(Raw + 2, Column, Map.Columns);
		
		leftIndex = WJ_Math.CalculateIndex(Raw, Column - 2, Map.Columns);
		
		rightIndex = WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
		
		// isReset true closes the gap cells between this wall and its wall neighbours; false opens
		// them.
		CellState cs = isReset?CellState.CLOSE:CellState.OPEN;
		//判断目标是否有墙存在
		if (Map.MapsInfos[topIndex].M_CellState == CellState.Wall) {
			Map.MapsInfos[WJ_Math.CalculateIndex(Raw - 1, Column, Map.Columns)].M_CellState = cs;
			// For a Defense_02 neighbour, SetWall() only re-picks its sprite, so the refresh stops
			// one wall away instead of running along the whole line.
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
		
		if (Map.MapsInfos[leftIndex].M_CellState == CellState.Wall && Map.MapsInfos[topIndex].M_CellState == CellState.Wall) {
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallLeftRightTop");
			
		}else if(Map.MapsInfos[leftIndex].M_CellState == CellState.Wall){
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallLeftTop");
			
		}else if(Map.MapsInfos[topIndex].M_CellState == CellState.Wall){
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallRightTop");
			
		}else{
			
			mBuildingImageSprite.spriteId = mBuildingImageSprite.GetSpriteIdByName(GetType().ToString() + "_" + ImageLevel + "_WallSingle");
			
		}
	}
	
	private void SearchingAroundWall(int raw,int column){
		
		// Linear scan over all walls; only the first wall found at the given cell is refreshed,
		// and null entries are skipped.
		foreach(Building building in Map.WallsList){
			
			if(building != null){
				
				if(building.Raw == raw && building.Column == column){
					
					building.SetWall();
					
					break;
					
				}
				
			}
			
		}
		
	}
	
	protected override void ResetWall ()
	{
		gameObject.SetActiveRecursively (false);
		
		// This cell is set to OPEN before the neighbours are refreshed. The wall to the right
		// reads this cell as its left, and the wall below reads it as its top, so both drop the
		// joined sprite.
		Map.MapsInfos [WJ_Math.CalculateIndex (Raw, Column, Map.Columns)].M_CellState = CellState.OPEN;
		//获取左、右、上、下墙面一格以外的目标索引
		topIndex = WJ_Math.CalculateIndex(Raw - 2, Column, Map.Columns);
		
		bottomIndex = WJ_Math.CalculateIndex(Raw + 2, Column, Map.Columns);
		
		leftIndex = WJ_Math.CalculateIndex(Raw, Column - 2, Map.Columns);
		
		rightIndex = WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
		
		//判断目标是否有墙存在
		if (Map.MapsInfos[topIndex].M_CellState == CellState.Wall) {
			
			// Each gap toward a remaining wall is opened, whatever its earlier state.
			Map.MapsInfos [WJ_Math.CalculateIndex (Raw - 1, Column, Map.Columns)].M_CellState = CellState.OPEN;
			
			SearchingAroundWall(Raw-2,Column);
			
		}
		
		if (Map.MapsInfos[bottomIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos [WJ_Math.CalculateIndex (Raw + 1, Column, Map.Columns)].M_CellState = CellState.OPEN;
			
			SearchingAroundWall(Raw+2,Column);
			
		}
		
		if (Map.MapsInfos[leftIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos [WJ_Math.CalculateIndex (Raw, Column - 1, Map.Columns)].M_CellState = CellState.OPEN;
			
			SearchingAroundWall(Raw,Column-2);
			
		}
		
		if (Map.MapsInfos[rightIndex].M_CellState == CellState.Wall) {
			
			Map.MapsInfos [WJ_Math.CalculateIndex (Raw, Column + 1, Map.Columns)].M_CellState = CellState.OPEN;
			
			SearchingAroundWall(Raw,Column+2);
			
		}
		
	}

}
