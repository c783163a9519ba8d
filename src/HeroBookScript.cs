/*
 * Runs the hero encyclopedia scene. Start registers the static self, plays the cloud opening and
 * hooks the grid's MyCenterOnChild. Each time a new item is centered, that hero's star-1 config is
 * parsed to show its name, type icon, description and skills. Close stores ShowLoading as "No",
 * sets the next scene to MainLogic and plays the cloud closing toward "Loading".
 */
using LitJson;
using UnityEngine;

public class HeroBookScript : MonoBehaviour
{
    public GameObject mHeroBookItem;
    public GameObject mGrid;
    private GameObject mCenterObject;
    private JsonData mJD;

    public UILabel mLblIntro;

    public UILabel mLblName;
    public UISprite mIconType;
    public GameObject mSkillDetailPanel;

    public SkillItemScript[] mSkills = new SkillItemScript[0];

    private string[] mHeroTypes = { "power", "agility", "brains" };
    public CloudLoading cloud;



    public static HeroBookScript self = null;
    void Start()
    {
        self = this;
        StartCoroutine(CloudLoading.self.OpenDoor());
        InitFormData();
        this.mSkillDetailPanel.SetActiveRecursively(false);
    }

    public void Open()
    {
        this.gameObject.SetActiveRecursively(true);
    }

    public void Close()
    {
        PlayerPrefs.SetString("ShowLoading", "No");
        Map.NextScene = "MainLogic";
        StartCoroutine(CloudLoading.self.CloseDoor("Loading"));
    }

    private void InitFormData()
    {
        MyCenterOnChild myCenterOnChild = mGrid.GetComponent<MyCenterOnChild>();
        if (myCenterOnChild == null)
        {
            Debug.Log("Missing MyCenterOnChild Script!");
            return;
        }

        myCenterOnChild.onCenteredObjectChanged = OnCenteredObjectChanged;
        myCenterOnChild.Recenter(true);
    }
    /// <summary>
    /// Uses the JSON most recently parsed by OnCenteredObjectChanged, picking the description
    /// language the same way as the name.
    /// </summary>
    private void ShowHeroInfo()
    {
        if (mJD == null)
        {
            return;
        }

        mLblIntro.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)mJD["chineseDes"] : (string)mJD["englishDes"];
    }

    public void OnBtnCloseClick()
    {
        this.Close();
    }

    /// <summary>
    /// The config key is the book ID plus "_1", the star-1 entry. If the config is missing nothing
    /// updates and mJD keeps the previous hero's data.
    /// </summary>
    public void OnCenteredObjectChanged(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        string tmpHeroBookID = obj.GetComponent<HeroBookItemScript>().mHeroBookID;

        string tHeroConfig = Config.GetString(tmpHeroBookID + "_1");
        if (string.IsNullOrEmpty(tHeroConfig))
        {
            return;
        }

        mJD = JsonMapper.ToObject<JsonData>(tHeroConfig);

        // 名称
        this.mLblName.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)mJD["chineseName"] : (string)mJD["englishName"];

        //type
        this.mIconType.spriteName = mHeroTypes[(int)mJD["type"]];

        // 描述
        ShowHeroInfo();

        ShowHeroSkill();
    }

    //显示英雄技能
    private void ShowHeroSkill()
    {
        if (mJD == null)
        {
            return;
        }

        // Reads skill_1 to skill_4, up to the smaller of 4 and mSkills.Length. A value of "None"
        // clears the slot with an empty ID, and slots past the fourth are never touched.
        int skillCount = 4;
        int leng = mSkills.Length;

        string tmpSkillID = string.Empty;
        for (var i = 0; i < leng && i < skillCount; i++)
        {
            tmpSkillID = (string)mJD["skill_" + (i + 1)];
            if (!tmpSkillID.Equals("None"))
            {
                mSkills[i].SetItemInfo(tmpSkillID);
            }
            else
            {
                mSkills[i].SetItemInfo(string.Empty);
            }
        }
    }
}
