/*
 * Runs a fixed-position defence that launches magic arrows. Init places fireTrans from the
 * building data. Each Shoot waits shootWaitTime, reuses or fetches a MagicArrow, aims it at the
 * target (its model transform for air units), configures it and reloads through Defense. Select
 * shows white and red range circles scaled to the warning areas, and MoveFinish hides them again.
 * CalculationAnimPlayDir maps the direction to a target onto one of eight facing values, or None.
 */
using UnityEngine;
using System.Collections;

public class Defense_03 : Fixed_DefenseBuilding {
	
	public Transform fireTrans;
	
	private GameObject tempMagicArrow;
	
	public override void Init (int raw, int column, bool isBuild)
	{
		base.Init (raw, column, isBuild);
		
		// The fire point is set relative to the building from its data entry, and every arrow
		// starts from fireTrans.position.
		fireTrans.localPosition = mBuildingDataItem.firePointsPos;
	}
	
	protected override void ChildInit ()
	{
		
	}
	
	protected override IEnumerator Shoot (){
		
		yield return new WaitForSeconds (shootWaitTime);
		
		if (target != null) {
			
			if(MusicManagers.self != null){
				
				MusicManagers.self.PlayDefenseBuildingSound(MType.ToString(), "Attack");
				
			}
			
			if(Map.HideObjPools.TryGetValue("MagicArrow", out tempList) && tempList.Count > 0)
			{
				
				tempMagicArrow = tempList[0];
				
				tempList.RemoveAt(0);
				
				tempMagicArrow.SetActiveRecursively(true);
				
			}else{

				tempMagicArrow = ObjectPools.self.GetNeedObject("MagicArrow");
				
			}
			
			tempMagicArrow.transform.position = fireTrans.position;
		
			MagicArrow magicArrow = tempMagicArrow.GetComponent <MagicArrow>();
			
			magicArrow.From = tempMagicArrow.transform.position;
			
			// Air units are aimed at their HumanModelTrans instead of their root transform, both
			// for the start aim To and the followed ToTarget.
			if(target.M_ArmyTpye == ArmyType.Air){

				magicArrow.To = target.HumanModelTrans.position;
				
				magicArrow.ToTarget = target.HumanModelTrans;

			}else{
				
				magicArrow.To = target.transform.position;
				
				magicArrow.ToTarget = target.transform;
				
			}
			
			magicArrow.AttackSpeed = AttackSpeed;
			
			magicArrow.Damage = Damage;
			
			magicArrow.EnemyIsHuman = true;
			
			magicArrow.SelfIsHuman = false;
			
			magicArrow.Self_Building = this;
			
			magicArrow.TargetArmyMan = target;
			
			// Init is called after every field is set and before IsFly starts the flight.
			magicArrow.Init(0.1f);
			
			magicArrow.IsFly = true;
			
		}
		
		isWait = true;
		
		curTime_Wait = 0f;
		
		Defense ();
		
	}
	
	public override void Select ()
	{
		base.Select ();
		
		if(highWarningArea > 0){
			
			whiteCircle = GetGameObject("WarningRange_White");
			
			whiteCircle.transform.parent = mTransform;
			
			// Vector3.forward offsets the circle by one unit on z from the building.
			whiteCircle.transform.localPosition = Vector3.forward;
			
			// The circle scales by 2.6 per unit of range, so a highWarningArea of 5 gives scale 13
			// on x and y.
			whiteCircle.GetComponent<tk2dSprite>().scale = new Vector3(highWarningArea * 2.6f,highWarningArea * 2.6f,1);
			
			whiteCircle.active = true;
			
			whiteCircle.GetComponent<WJ_TweenScaleEx>().Play();

		}
		
		if(lowWarningArea > 0){
			
			redCircle = GetGameObject("WarningRange_Red");
			
			redCircle.transform.parent = mTransform;
			
			redCircle.transform.localPosition = Vector3.forward;
			
			redCircle.GetComponent<tk2dSprite>().scale = new Vector3(lowWarningArea * 2.6f,lowWarningArea * 2.6f,1);
			
			redCircle.active = true;
			
			redCircle.GetComponent<WJ_TweenScaleEx>().Play();

		}
		
	}
	
	public override void MoveFinish ()
	{
		base.MoveFinish ();
		
		// The circles exist only if Select created them, which is why each is null-checked.
		if(whiteCircle != null){
			
			whiteCircle.active = false;
			
		}
		
		if(redCircle != null){
			
			redCircle.active = false;
			
		}

	}
	
	private PlayAnimDirection CalculationAnimPlayDir (Vector3 targetPos, Vector3 mPos)
	{

      
		Vector2 targetVct = new Vector2 (targetPos.x - mPos.x, targetPos.y - mPos.y);
		
		Vector2 rightVct = Vector2.right;
		
		// Vector2.Angle is unsigned, from 0 to 180, so ta / 22 runs from 0 to 8 and the y
		// comparison decides above or below. Example: 100 degrees gives case 4, which is Top if
		// the target is above or level, else Bottom; 160 degrees gives case 7, Left.
		float tempAngle = Vector2.Angle (targetVct, rightVct);
		
		int ta = (int)tempAngle;
		
		switch (ta / 22) {
		
		case 0://359  --  338
			
			return PlayAnimDirection.Right;
			
		case 1://337  --  315
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.RightBottom;
			else
				return PlayAnimDirection.RightTop;
			
		case 2://314  --  292
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.RightBottom;
			else
				return PlayAnimDirection.RightTop;
			
		case 3://292  --  270
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.Bottom;
			else
				return PlayAnimDirection.Top;
			
		case 4://269  --  247
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.Bottom;
			else
				return PlayAnimDirection.Top;
			
		case 5://248  --  225
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.LeftBottom;
			else
				return PlayAnimDirection.LeftTop;
			
		case 6://224  --  202
			if(targetPos.y < mPos.y)
				return PlayAnimDirection.LeftBottom;
			else
				return PlayAnimDirection.LeftTop;
			
		case 7://201  --  180
			return PlayAnimDirection.Left;
			
		case 8://180
			return PlayAnimDirection.Left;
			
		default:
			return PlayAnimDirection.None;
			
		}
		
      
		
	}
	
}
