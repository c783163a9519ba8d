/*
 * Holds attack and defense hero lists on one object that survives scene loads and is reached
 * through the static self. SetHeroInfoData turns string fields into a HeroData_Test and appends it
 * to one list, while Clear empties both lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroData_SkillTest : MonoBehaviour {

    [HideInInspector]
    static public HeroData_SkillTest self;

    public List<HeroData_Test> attackHeroInfoList = new List<HeroData_Test>();
    public List<HeroData_Test> defenseHeroInfoList = new List<HeroData_Test>(); 


    void Awake()
    {
        // Each Awake overwrites self, so it points at the most recently awakened instance.
        self = this;
        DontDestroyOnLoad(gameObject);
    }


    #region 初始化資料
    public void Clear()
    {
        attackHeroInfoList.Clear();
        defenseHeroInfoList.Clear();
    }

    /// <summary>
    /// Any mode other than exactly "attack" goes to the defense list. A bad name or number throws
    /// before anything is added.
    /// </summary>
    public void SetHeroInfoData(string name, string starLevel, string level, string skillStr, string mode)
    {
        HeroData_Test mHeroData_Test = new HeroData_Test();
        mHeroData_Test.name = (AllSoldierNames)System.Enum.Parse(typeof( AllSoldierNames ), name);
        mHeroData_Test.starLevel = int.Parse(starLevel);
        mHeroData_Test.level = int.Parse(level);
        mHeroData_Test.skillStr = skillStr;

        if (mode == "attack")
        {
            attackHeroInfoList.Add(mHeroData_Test);
        }
        else
        {
            defenseHeroInfoList.Add(mHeroData_Test);
        }
    }
    #endregion



    #region 資料
    public class HeroData_Test
    {
        public AllSoldierNames name;
        public int starLevel;
        public int level;
        public string skillStr;
    }
    #endregion

}
