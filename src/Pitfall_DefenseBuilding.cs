/*
 * A one-shot trap base class. Once construction is finished, Update searches every duration_search
 * seconds for a matching enemy within highWarningArea rows and columns. On a hit it waits
 * AttackSpeed, damages every matching enemy in that square and calls AttackTarget, which clears
 * IsDefense so the trap does not fire again. HideUpdateOperator runs every frame so subclasses can
 * finish their hide sequence after the attack. In battle mode, Button_OK hides the building until
 * the attack shows it again.
 */
using UnityEngine;

public class Pitfall_DefenseBuilding : DefenseBuilding
{
    protected ArmyMan target;
    protected ArmyMan preTarget;
    protected float curTime_enemy;
    protected float enemyDis;
    //判断是否开始攻击
    protected bool isAttack = false;
    protected float curTime_Attack;
    protected string clipName = string.Empty;
    //是否继续寻找敌人
    protected bool isSearchEnemy = true;
	//是否等待shoot这个时间
	protected float shootWaitTime = 0.05f;

	void Awake()
	{
        // Awake caches the transform and creates the submit-data lists before any other code uses
        // them.
        mTransform = transform;

        IsExist = true;
        keyList = new System.Collections.Generic.List<string>();
        dataList = new System.Collections.Generic.List<string>();
	    typeList = new System.Collections.Generic.List<SubmitDataType>();
	}
	

	void Update()
    {
        if (!IsConstructionFinish)
        {
			return;
        }
		if (IsDefense)
		{
            if (isSearchEnemy)
			{	
				curTime_enemy += Time.deltaTime;
				if (curTime_enemy >= duration_search)
				{
			        // Searching stops here; FindEnemy switches it back on only if no enemy is
			        // found.
			        isSearchEnemy = false;
					// Subtracting keeps the extra time: with duration_search 1 and 1.02 s
					// accumulated, the next search starts from 0.02.
					curTime_enemy -= duration_search;
					if (FindEnemy()) //寻找是否能得到敌人
					{
						isAttack = true;
					}
                    //直接进入保护状态
                    AttackSpeed = 0.5f;
				}
			}
		    
		    if (isAttack)
	        {
		        curTime_Attack += Time.deltaTime;
                // Showing the image every frame reveals a trap that Button_OK hid in battle mode.
                buildingImage.SetActiveRecursively(true);
				if (curTime_Attack >= AttackSpeed)// 判断已经过了准备时间，开始攻击
				{
					isAttack = false;
                    //查看受伤范围，受伤范围计算方式是把中心的范围增加一层
                    for (int i = 0; i != Map.AllEnemyArmyMan.Count; ++i)
                    {
						if (Map.AllEnemyArmyMan[i] == null ||
						    (M_TargetType != TargetType.All && Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != M_TargetType.ToString()))
						{
							continue;
						}
						// The area is a square in grid cells: Raw 10 with highWarningArea 1 covers
						// rows 9–11 and columns likewise, 3×3 cells. Unlike FindEnemy, this loop
						// does not skip dead units.
						if (Map.AllEnemyArmyMan[i].Raw >= Raw - highWarningArea && Map.AllEnemyArmyMan[i].Raw <= Raw + highWarningArea
						    && Map.AllEnemyArmyMan[i].Column >= Column - highWarningArea && Map.AllEnemyArmyMan[i].Column <= Column + highWarningArea)
						{
							Map.AllEnemyArmyMan[i].ByEnemyAttack((int)Damage);        
						}
					}
					AttackTarget();
				}
			}
		}
        // This runs even after IsDefense is cleared, which is what lets subclasses finish their
        // timed cleanup.
        HideUpdateOperator();

	}

    //查看是否有陷阱需要执行的东西
    protected virtual void HideUpdateOperator()
    { }

    public override void Select()
    {
        base.Select();
        //范围指示
        if (highWarningArea > 0)
        {
            whiteCircle = GetGameObject("WarningRange_White");
            whiteCircle.transform.parent = mTransform;
            whiteCircle.transform.localPosition = Vector3.forward;
            // The circle scale is 1.2 per unit of area.
            whiteCircle.GetComponent<tk2dSprite>().scale = new Vector3(highWarningArea * 1.2f, highWarningArea * 1.2f, 1);
            whiteCircle.active = true;
            whiteCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }
    }

    /// <summary>
    /// 找到敌人后执行的方法
    /// </summary>
    /// <returns></returns>
    protected bool FindEnemy()
    {
		for (int i = 0; i != Map.AllEnemyArmyMan.Count; ++i)
        {
            if (Map.AllEnemyArmyMan[i] == null || Map.AllEnemyArmyMan[i].IsDead)
            {
                continue;
            }
            // The type filter compares enum names as strings, so a TargetType member must have the
            // same name as the ArmyType it targets.
            if (M_TargetType != TargetType.All &&
                Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != M_TargetType.ToString())
            {
                continue;
            }
            if (Map.AllEnemyArmyMan[i].Raw >= Raw - highWarningArea && Map.AllEnemyArmyMan[i].Raw <= Raw + highWarningArea
                && Map.AllEnemyArmyMan[i].Column >= Column - highWarningArea && Map.AllEnemyArmyMan[i].Column <= Column + highWarningArea)
            {
                return true;
            }
        }
        isSearchEnemy = true;
		return false;
    }

    protected virtual void AttackTarget()
    {
        // This makes the trap single-use: with IsDefense false, Update only calls
        // HideUpdateOperator from then on.
        IsExist = false;
        IsDefense = false;
    }

    #region 与地图管理器的接口

    public override bool Button_OK(bool isSaveData)
    {
        isSaveData = base.Button_OK(isSaveData);
        if (Map.IsBattleMode)
        {
            ShowOrHideBuilding(false);
        }
        return isSaveData;
    }

    /// <summary>
    /// 隐藏或者添加建筑
    /// </summary>
    /// <param name="isShow"></param>
    void ShowOrHideBuilding(bool isShow)
    {
        buildingImage.SetActiveRecursively(isShow);
		// The shadow and lawn images are optional here and are skipped when null.
		if (shadowImage != null)
		{
            shadowImage.gameObject.active = isShow;
		}
        if (lawnImage != null)
        {
            lawnImage.SetActiveRecursively (isShow);
        }
    }
    #endregion
}
